using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Base of the game's menus: a column of items built from PrefabManager's MenuButton and MenuSlider
/// prefabs, shown through a MenuCamera. InputHandler moves the selection (Menu Up/Down) and picks
/// the item (Select); a click or touch on an item's caption picks it too. Subclasses add their
/// items in BuildItems, which runs each time the menu is shown or rebuilt.
/// </summary>
public class Menu : MonoBehaviour
{
	/// <summary>
	/// The open menu; it keeps the last one shown after it closes, so it can be shown again.
	/// </summary>
	public static Menu Instance;

	public bool m_showMenu = false;
	public int m_selected = 0;
	public float m_itemSpacing = 90f;
	public Color m_itemColor = Color.white;
	public Color m_selectedColor = Color.yellow;
	public float m_sliderStep = 0.1f;

	protected class Item
	{
		public string m_caption;
		public Action m_action;
		public Action<float> m_setValue;	// sliders only
		public float m_value;
		public GameObject m_object;
		public tk2dTextMesh m_text;
		public tk2dSlicedSprite m_bar;
		public float m_barWidth;
	}
	protected List<Item> m_items = new List<Item>();
	GameObject m_menuCamera;
	float m_lastSlideAxis;

	public void OnApplicationQuit()
	{
		Instance = null;
	}

	public static bool IsOpen()
	{
		return Instance != null && Instance.m_showMenu;
	}

	public static void SelectMoveUp()
	{
		Instance.SetSelected((Instance.m_selected + Instance.m_items.Count - 1) % Instance.m_items.Count);
	}

	public static void SelectMoveDown()
	{
		Instance.SetSelected((Instance.m_selected + 1) % Instance.m_items.Count);
	}

	public static void Select()
	{
		Instance.Activate(Instance.m_items[Instance.m_selected]);
	}

	public void ShowMenu()
	{
		ShowMenu(true);
	}

	/// <summary>
	/// Shows the menu, pausing the game first when asked.
	/// </summary>
	public virtual void ShowMenu(bool pause)
	{
		if(pause)
			GameSettings.Instance.Pause();
		Instance = this;
		m_showMenu = true;
		if(!m_menuCamera)
			m_menuCamera = (GameObject)Instantiate(PrefabManager.GetPrefab(PrefabManager.e_Prefab.MenuCamera));
		Rebuild();
	}

	/// <summary>
	/// Hides the menu, unpausing the game when asked.
	/// </summary>
	public virtual void CloseMenu(bool unpause)
	{
		m_showMenu = false;
		ClearItems();
		if(m_menuCamera)
			Destroy(m_menuCamera);
		if(unpause)
			GameSettings.Instance.Unpause();
	}

	protected virtual void BuildItems()
	{
	}

	protected void AddButton(string caption, Action action)
	{
		AddItem(caption, action, null, 0f);
	}

	protected void AddSlider(string caption, float value, Action<float> setValue)
	{
		AddItem(caption, null, setValue, value);
	}

	void AddItem(string caption, Action action, Action<float> setValue, float value)
	{
		Item item = new Item();
		item.m_caption = caption;
		item.m_action = action;
		item.m_setValue = setValue;
		PrefabManager.e_Prefab prefab = (setValue == null) ? PrefabManager.e_Prefab.MenuButton : PrefabManager.e_Prefab.MenuSlider;
		item.m_object = (GameObject)Instantiate(PrefabManager.GetPrefab(prefab));
		item.m_object.name = caption;
		item.m_object.transform.parent = transform;
		item.m_text = item.m_object.transform.FindChild("TextMesh").GetComponent<tk2dTextMesh>();
		item.m_text.text = caption;
		if(setValue != null)
		{
			item.m_bar = item.m_object.transform.FindChild("Bar").GetComponent<tk2dSlicedSprite>();
			// The prefab's bar is the full width; a value of 1 fills it.
			item.m_barWidth = item.m_bar.dimensions.x;
			SetValue(item, value);
		}
		m_items.Add(item);
	}

	/// <summary>
	/// Builds the items again (after a change of mode) with the first one selected.
	/// </summary>
	protected void Rebuild()
	{
		ClearItems();
		BuildItems();
		for(int i = 0; i < m_items.Count; i++)
		{
			float y = ((m_items.Count - 1) / 2f - i) * m_itemSpacing;
			m_items[i].m_object.transform.localPosition = new Vector3(0, y, 0);
		}
		SetSelected(0);
	}

	void ClearItems()
	{
		foreach(Item item in m_items)
			Destroy(item.m_object);
		m_items.Clear();
	}

	void SetSelected(int index)
	{
		m_selected = index;
		for(int i = 0; i < m_items.Count; i++)
		{
			m_items[i].m_text.color = (i == index) ? m_selectedColor : m_itemColor;
			m_items[i].m_text.Commit();
		}
	}

	void SetValue(Item item, float value)
	{
		item.m_value = Mathf.Clamp01(value);
		item.m_bar.dimensions = new Vector2(item.m_barWidth * item.m_value, item.m_bar.dimensions.y);
		item.m_setValue(item.m_value);
	}

	/// <summary>
	/// A button runs its action; a slider steps up a quarter, wrapping from full back to zero.
	/// </summary>
	void Activate(Item item)
	{
		if(item.m_setValue != null)
			SetValue(item, item.m_value >= 1f ? 0f : item.m_value + 0.25f);
		else
			item.m_action();
	}

	void Update()
	{
		if(!m_showMenu || m_items.Count == 0)
			return;

		// A selected slider moves one step each time Menu Left/Right is pushed over.
		Item item = m_items[m_selected];
		float axis = Input.GetAxisRaw("Menu Left/Right");
		if(item.m_setValue != null && axis != 0f && m_lastSlideAxis == 0f)
			SetValue(item, item.m_value + Mathf.Sign(axis) * m_sliderStep);
		m_lastSlideAxis = axis;
	}

	/// <summary>
	/// Clicks and touches: each caption is a button in a column at the middle of the screen.
	/// </summary>
	void OnGUI()
	{
		if(!m_showMenu)
			return;

		float height = 44f;
		float top = (Screen.height - m_items.Count * height * 1.25f) / 2f;
		for(int i = 0; i < m_items.Count; i++)
		{
			Rect rect = new Rect(Screen.width / 2f - 150f, top + i * height * 1.25f, 300f, height);
			if(GUI.Button(rect, m_items[i].m_caption))
			{
				SoundManager.Instance.PlayClip("click");
				SetSelected(i);
				Activate(m_items[i]);
				return;
			}
		}
	}
}
