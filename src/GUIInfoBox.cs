/*
 * Provides a resizable message box on top of GUIItem with an optional OK button. Show sets text,
 * size, offset, typing and an optional sprite, then opens the box. The Display coroutines call
 * Show and wait for m_OK, which OKButtonPressed sets, before closing. When the OK button is hidden
 * a second background sprite is shown instead, and Update copies the main background's size to it
 * each frame.
 */
using UnityEngine;
using System.Collections;

public class GUIInfoBox : GUIItem
{
	public bool m_OK;
	Transform m_OKButton;
	tk2dSlicedSprite m_BGNoButton;
	bool m_showOKButton = true;


	// singleton pattern
	private static GUIInfoBox instance;
	public static GUIInfoBox Instance
	{
		get {
			if (instance == null){
				// An object named GUIInfoBox in the scene is reused; otherwise the prefab from
				// PrefabManager is instantiated.
				GameObject subObj = GameObject.Find("GUIInfoBox");
				if (subObj){
					instance = subObj.GetComponent<GUIInfoBox>();
				}
				if (instance == null){
					subObj = (GameObject)Instantiate(PrefabManager.GetPrefab(PrefabManager.e_Prefab.GUIInfoBox));
					instance = subObj.GetComponent<GUIInfoBox>();
				}
			}
			return instance;
		}
	}
	
	public static bool IsOpen
	{
		get {
			// Tests the field rather than Instance so asking does not create a box.
			if (instance == null)
				return false;
			if (Instance.m_state == e_State.closed)
				return false;
			if (Instance.m_state == e_State.closing)
				return false;
			
			return true;
		}
	}
	
	public static Vector2 m_defaultSize = new Vector2(1000, 400);

	protected override void Awake ()
	{
		m_OKButton = transform.FindChild("OKButton");
		// Added before base.Awake so the base records the button's starting Y with the other
		// bottom anchors.
		m_anchorBottom.Add(m_OKButton);
		m_BGNoButton = this.transform.FindChild("BGNoButton").GetComponent<tk2dSlicedSprite>();
		base.Awake ();
	}

	public void OKButtonPressed()
	{
		m_OK = true;
	}

	
	public void SetSize(Vector2 size)
	{
		m_BG.dimensions = size;
		// SetVSize grows the background and moves the OK button from these start values.
		m_BGStartHeight = size.y;
		// Text wraps 20 units inside the box width, e.g. 980 for the default width of 1000.
		m_textMesh.wordWrapWidth = (int)size.x-20;
		
		// position OK button
		int y = -(int)size.y/2+50;
		m_OKButton.SetLocalY(y);
		m_anchorBottomStartYPos[m_anchorBottom.IndexOf(m_OKButton)] = y;
	}

	protected override void Update()
	{
		base.Update();
		// SetSize and SetVSize size m_BG; the background shown without the OK button follows it.
		m_BGNoButton.dimensions = m_BG.dimensions;
	}
	public void Show(string text, Vector2 size, int xOffset, float textSize, bool showOKButton, string spriteName, bool TypeText)
	{
		m_textString = text;
	
		m_textSize = textSize;
		SetSize(size);
		// m_OK is reset on each Show so an earlier press does not end a new Display at once.
		m_OK = false;
		m_showOKButton = showOKButton;
		m_typeText = TypeText;
		m_OKButton.gameObject.SetActive(showOKButton);
		m_BGNoButton.gameObject.SetActive(!showOKButton);
		m_BG.gameObject.SetActive(showOKButton);
		// xOffset is added to the current position, not set, so it accumulates across Show calls
		// on the same object.
		transform.position = new Vector3(transform.position.x + xOffset, transform.position.y, transform.position.z);
		
		if (spriteName != null)
			SetSprite(spriteName);
		
		Open();
	}
	
	public void Show(string text, Vector2 size, int xOffset, float textSize, bool showOKButton, string spriteName)
	{
		Show (text, size, xOffset, textSize, showOKButton, spriteName, true);
	}

	public void Show(string text, Vector2 size, int xOffset)
	{
		Show(text, size, xOffset, GUIItem.m_defaultTextSize, true, null);
	}
	public void Show(string text, bool showOKButton)
	{
		Show(text, m_defaultSize, 0, GUIItem.m_defaultTextSize, showOKButton, null);
	}
	public void Show(string text)
	{
		Show(text, true);
	}
	
	public IEnumerator Display(string text, Vector2 size, int xOffset, float textSize, bool showOKButton, string spriteName, bool TypeText)
	{
		Show(text, size, xOffset, textSize, showOKButton, spriteName, TypeText);
		// Polls once per frame; only m_OK being set, by the OK button or another caller, ends the
		// wait and closes the box.
		while(!m_OK)
			yield return 0;
		this.Close();
	}

	public IEnumerator Display(string text, Vector2 size, int xOffset, float textSize, bool showOKButton, string spriteName)
	{
		// The shorter Display overloads fill in defaults (1000x400 size, zero offset, default text
		// size, OK button shown, no sprite, typed text) and wait on the full version as a nested
		// coroutine.
		yield return StartCoroutine(Display(text, size, xOffset, textSize, showOKButton, spriteName, true));
	}
	
	public IEnumerator Display(string text, bool showOKButton, bool TypeText)
	{
		yield return StartCoroutine(Display(text, m_defaultSize, 0, GUIItem.m_defaultTextSize, showOKButton, null, TypeText));
	}
	public IEnumerator Display(string text, bool showOKButton)
	{
		yield return StartCoroutine(Display(text, showOKButton, true));
	}
	public IEnumerator Display(string text)
	{
		yield return StartCoroutine(Display(text, true, true));
	}
	public IEnumerator Display(string text, Vector2 size)
	{
		yield return StartCoroutine(Display(text, size, 0, GUIItem.m_defaultTextSize, true, null));
	}
	public IEnumerator Display(string text, int xOffset)
	{
		yield return StartCoroutine(Display(text, m_defaultSize, xOffset, GUIItem.m_defaultTextSize, true, null));
	}
	public IEnumerator Display(string text, float textSize)
	{
		yield return StartCoroutine(Display(text, m_defaultSize, 0, textSize, true, null));
	}
	public IEnumerator Display(string text, float textSize, string layerName)
	{
		// The layer is applied before the box opens, so it also covers the parts Show turns on.
		if(layerName != null) SetLayer(layerName);
		yield return StartCoroutine(Display(text, m_defaultSize, 0, textSize, true, null));
	}
	public IEnumerator Display(string text, string spriteName)
	{
		yield return StartCoroutine(Display(text, m_defaultSize, 0, GUIItem.m_defaultTextSize, true, spriteName));
	}
}
