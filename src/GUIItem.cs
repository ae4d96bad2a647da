/*
 * Base behaviour for the scale-in popup boxes. A box moves through opening, typing, open, closing
 * and closed. Update scales it over m_scaleTime of real time, then reveals the text a few
 * characters at a time with a typewriter loop sound; closing shrinks it until SetState destroys
 * the GameObject. SetText, SetTexture and SetSprite call SetVSize, which resizes the background to
 * the content and shifts transforms registered as top or bottom anchors. Subclasses register extra
 * anchors before calling base.Awake, and m_textString must be set before Open.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIItem : MonoBehaviour
{
	public enum e_State
	{
		opening,
		typing,
		open,
		closing,
		closed
	}
	internal float m_scale;
	internal float m_scaleTimer;
	internal float m_scaleStartTime;
	public float m_scaleTime = 0.125f;
	public string m_textString;
	public float m_textSize;
	internal bool m_typeText = true;
	public static float m_typeSpeed = 80.0f;
	public static float m_defaultTextSize = 1.25f;
	internal float m_textTypeTimer;
	internal float m_textTypeStartTime;
	public float m_textTypeTime = 0.125f;
	internal e_State m_state = e_State.closed;
	internal void SetState(e_State newState)
	{
		m_state = newState;

		switch(newState)
		{
		// Records the index of each '^' that starts a colour code so typing never cuts one in
		// half; the last character is not scanned.
		case e_State.opening:
			m_colorIndexes = new List<int>();
			for(int i = 0; i < m_textString.Length-1; i++)
				if((m_textString[i].ToString() == "^"))
					m_colorIndexes.Add(i);
			break;
		case e_State.typing:
			SoundManager.Instance.PlayClip("SingleBell");
			m_typingSoundObj = SoundManager.Instance.PlayClip("TypewriterLoop",true);
			m_textTypeStartTime = Time.realtimeSinceStartup;
			break;
		case e_State.open:
			break;
		case e_State.closing:
			break;
		case e_State.closed:
			// Reaching closed destroys the whole object, so the singletons built on this class are
			// found or created anew on next use.
			Destroy(this.gameObject);
			break;
		}
		// Every state but typing stops the typewriter loop, so it ends as soon as all text is
		// shown or the box closes.
		if( m_state != e_State.typing ) SoundManager.Instance.StopClip(m_typingSoundObj);
	}
	
	internal Transform m_imageTexture;
	internal Material m_imageTextureMaterial;
	internal tk2dSlicedSprite m_imageSprite;
	internal tk2dTextMesh m_textMesh;
	internal tk2dSlicedSprite m_BG;
	internal float m_textMeshStartHeight;
	internal float m_BGStartHeight;
	internal List<Transform> m_anchorTop = new List<Transform>();
	internal List<Transform> m_anchorBottom = new List<Transform>();
	List<float> m_anchorTopStartYPos;
	internal List<float> m_anchorBottomStartYPos;

	GameObject m_typingSoundObj;
	List<int> m_colorIndexes;
	
	protected virtual void Awake ()
	{
		transform.localScale = new Vector3(0,0,0);
		m_textSize = m_defaultTextSize;
		Transform textMeshTransform = transform.FindChild("TextMesh");
		if(textMeshTransform) 
		{
			m_textMesh = textMeshTransform.GetComponent<tk2dTextMesh>();
			// The height of a short one-line sample string is the baseline; SetVSize grows the
			// background only by text height beyond it.
			m_textMeshStartHeight = m_textMesh.GetEstimatedMeshBoundsForString("poop").size.y;
			m_anchorTop.Add(m_textMesh.transform);	// by default, textmesh top is anchored to top
		}
		m_BG = transform.FindChild("BG").GetComponent<tk2dSlicedSprite>();
		m_BGStartHeight = m_BG.dimensions.y;
		m_imageTexture = transform.FindChild("ImageTexture");
		if(m_imageTexture) 
		{
			m_imageTextureMaterial = m_imageTexture.renderer.material;
			m_anchorTop.Add(m_imageTexture);
		}
		Transform imageSpriteTransform = transform.FindChild("ImageSprite");
		if(imageSpriteTransform) 
		{
			m_imageSprite = imageSpriteTransform.GetComponent<tk2dSlicedSprite>();
			m_anchorTop.Add(imageSpriteTransform);
		}
		

		m_anchorTopStartYPos = new List<float>();
		m_anchorBottomStartYPos = new List<float>();
		
		foreach(Transform t in m_anchorTop)
			m_anchorTopStartYPos.Add(t.localPosition.y);
		
		foreach(Transform t in m_anchorBottom)
			m_anchorBottomStartYPos.Add(t.localPosition.y);
	}
	
	protected virtual void Update()
	{
		if(m_state == e_State.opening || m_state == e_State.closing)
		{
			// Real time is used, so scaling runs even when Time.timeScale is 0; halfway through
			// the default 0.125 s the scale is 0.5.
			m_scaleTimer = Time.realtimeSinceStartup - m_scaleStartTime;
			m_scale = m_scaleTimer/m_scaleTime;
			if(m_scale > 1) m_scale = 1;
			if(m_state == e_State.closing)
			{
				// Closing mirrors the curve; below 0.01 the box counts as closed and is destroyed.
				m_scale = 1-m_scale;
				if(m_scale < 0.01f)
				{
					m_scale = 0.01f;
					SetState(e_State.closed);
				}
			}
			else if(m_state == e_State.opening && m_scale == 1)
				SetState(e_State.typing);
				
			transform.localScale = new Vector3(m_scale,m_scale,m_scale);
		}
		else if(m_state == e_State.typing)
		{
			m_textTypeTimer = Time.realtimeSinceStartup - m_textTypeStartTime;
			int numChars;
			if(!m_typeText)
				numChars = m_textString.Length;
			else
				numChars = (int)(m_textTypeTimer*m_typeSpeed);
			if(numChars >= m_textString.Length)
			{
				numChars = m_textString.Length;
				SetState(e_State.open);
			}

			string untypedColor = "^cFFF0";
			string typedColor = "^cFFFF";
			foreach(int i in m_colorIndexes)
			{
				// A cut that would land inside the six-character code starting at i is pushed past
				// it, e.g. with i = 10 a count of 12 becomes 16.
				if(numChars >= i && numChars <= i+5)
				{
					numChars = i + 6;
				}
			}

			string leftSide = m_textString.Substring(0,numChars);
			string rightSide = m_textString.Substring(numChars);
			
			// Remove any "^cRGBA" colour code (6 characters) from the untyped part
			while(rightSide.IndexOf("^") > 0)
			{
				int index = rightSide.IndexOf("^");
				rightSide = rightSide.Substring(0,index) + rightSide.Substring(index + 6);
			}

			// Typed text gets a code with alpha F and the rest one with alpha 0, so untyped
			// characters keep their layout space but stay invisible.
			SetText(typedColor + leftSide + untypedColor + rightSide);

		}
	}
	
	
	public void SetText(string text)
	{
		if(m_textMesh)
		{
			m_textMesh.text = text;
			SetVSize();
		}
	}
	internal void SetTexture(string textureName)
	{
		Texture2D tex = (Texture2D)Resources.Load(textureName, typeof(Texture2D));
		m_imageTexture.localScale = new Vector3(tex.width, tex.height, 1);
		m_imageTextureMaterial.mainTexture = tex;
		m_imageTexture.gameObject.SetActive(true);
		
		SetVSize();
	}
	
	internal void SetSprite(string spriteName)
	{
		m_imageSprite.SetSprite(spriteName);
		Bounds bounds = m_imageSprite.CurrentSprite.GetBounds();
		m_imageSprite.dimensions = new Vector2(bounds.extents.x * 2, bounds.extents.y * 2);
		m_imageSprite.gameObject.SetActive(true);
		SetVSize();
	}
	
	void SetVSize()
	{
		// BG background
		float totalTextHeight = m_textMesh.GetEstimatedMeshBoundsForString(m_textMesh.FormatText(m_textString)).size.y;
		float imageTextureHeight = 0;
		if(m_imageTexture && m_imageTexture.gameObject.activeSelf)
			imageTextureHeight = m_imageTextureMaterial.mainTexture.height;
		if(m_imageSprite && m_imageSprite.gameObject.activeSelf)
			imageTextureHeight = m_imageSprite.dimensions.y;
		totalTextHeight += imageTextureHeight;
		float heightChange = totalTextHeight - m_textMeshStartHeight;
		m_BG.dimensions = new Vector2(m_BG.dimensions.x, m_BGStartHeight + heightChange);

		// anchors
		float topOffset = (m_BG.dimensions.y - m_BGStartHeight)/2;
		for(int i = 0; i < m_anchorTop.Count; i++)
		{
			float y = m_anchorTopStartYPos[i] + topOffset;
			m_anchorTop[i].localPosition = new Vector3(m_anchorTop[i].localPosition.x, y, m_anchorTop[i].localPosition.z);
		}
		
		float bottomOffset = heightChange/2;
		for(int i = 0; i < m_anchorBottom.Count; i++)
		{
			float y = m_anchorBottomStartYPos[i] - bottomOffset;
			m_anchorBottom[i].localPosition = new Vector3(m_anchorBottom[i].localPosition.x, y, m_anchorBottom[i].localPosition.z);
		}
		// The text mesh was just reset from its top anchor, so shifting it below the image does
		// not build up over repeated calls.
		if(imageTextureHeight > 0)
		{
			Vector3 textMeshPos = m_textMesh.transform.localPosition;
			textMeshPos.y -= imageTextureHeight;
			m_textMesh.transform.localPosition = textMeshPos;
		}
	}
	
	internal void AnchorTop(Transform obj)
	{
		// Duplicates are ignored, and the current local Y becomes the start value SetVSize offsets
		// from.
		if(m_anchorTop.Contains(obj)) 
			return;
		m_anchorTop.Add(obj);
		m_anchorTopStartYPos.Add(obj.localPosition.y);
	}
	
	internal void AnchorBottom(Transform obj)
	{
		if(m_anchorBottom.Contains(obj)) 
			return;
		m_anchorBottom.Add(obj);
		m_anchorBottomStartYPos.Add(obj.localPosition.y);
	}

	internal void Open()
	{
		SetText(string.Empty);
		SetState(e_State.opening);
		this.gameObject.SetActive(true);
		if(m_textMesh)
		{
			m_textMesh.scale = new Vector3(m_textSize, m_textSize, m_textSize);
		}
		
		m_scaleStartTime = Time.realtimeSinceStartup;
	}

	public void Close()
	{
		// Only a box that is not already closing or closed restarts the shrink timer.
		if(m_state != e_State.closed && m_state != e_State.closing)
		{
			SetState(e_State.closing);
			m_scaleStartTime = Time.realtimeSinceStartup;
		}
	}
	public static void CloseAll()
	{
		// Each Instance access can find or create its box before closing it.
		GUIInfoBox.Instance.Close();
		GUIProgressBar.Instance.Close();
		GUIYesNoBox.Instance.Close();

		GUIDamageMap.Instance.Close();
		
	}
	
	public void Hide()
	{
		Vector3 vPos = transform.position;
		vPos.z = -200;
		transform.position = vPos;
	}

	public void Unhide()
	{
		Vector3 vPos = transform.position;
		vPos.z = -25;
		transform.position = vPos;
	}

	public void SetLayer(string layerName)
	{
		int layer = LayerMask.NameToLayer(layerName);
		gameObject.layer = layer;

		// Passing true includes inactive children, such as a hidden OK button or image.
		Transform[] objList = gameObject.GetComponentsInChildren<Transform>(true);
		foreach(Transform t in objList)
		{
			t.gameObject.layer = layer;
		}
	}
}
