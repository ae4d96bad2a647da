/*
 * Drives one store button. Init fills in its texts for an SKU, SetState dims the button and shows
 * UnlockedText once the SKU is purchased, and clicks are passed to GUIPurchasing only while the
 * SKU can still be bought.
 */
using UnityEngine;

public class PurchaseButton : MonoBehaviour 
{
	public string m_SKU;
	
	/// <summary>
	/// True means the SKU can still be bought.
	/// </summary>
	bool m_active = true; 

	// Use this for initialization
	void Start () 
	{
	
	}
	
	public void Init(string SKU, string title, string description)
	{
		m_SKU = SKU;
		transform.FindChild("TitleText").GetComponent<tk2dTextMesh>().text = title;
		transform.FindChild("DescriptionText").GetComponent<tk2dTextMesh>().text = description;
		SetState();
	}
	
	public void SetState()
	{
		// A purchased SKU gives false, which greys the button.
		SetState(!Purchasing.SKUPurchased(m_SKU));
	}
	
	public void SetState(bool state)
	{
		m_active = state;
		
		Color titleColor = Color.green;
		Color descriptionColor = Color.white;
		
		Color unlockedTextColor = Color.yellow;
		// The unlocked label starts invisible and is shown only for an owned SKU.
		unlockedTextColor.a = 0.0f;
		
		Color bgColor = new Color(1,1,1,1);
				
		if (!state)
		{
			titleColor.a = 0.25f;
			descriptionColor.a = 0.25f;
			bgColor.a = 0.5f;
			unlockedTextColor.a = 1.0f;
		}
		
		SetTextColor("TitleText",titleColor);
		SetTextColor("DescriptionText",descriptionColor);
		SetTextColor("UnlockedText",unlockedTextColor);
		transform.FindChild("BG").GetComponent<tk2dSlicedSprite>().color = bgColor;
	}
	
	/// <summary>
	/// Expects a child with this name that has a tk2dTextMesh.
	/// </summary>
	private void SetTextColor(string objName, Color color)
	{
		transform.FindChild(objName).GetComponent<tk2dTextMesh>().color = color;
	}

	public void PurchaseButtonClicked()
	{
		if (m_active)
		{
			GUIPurchasing.BuyItem(this);
		}
	}
}
