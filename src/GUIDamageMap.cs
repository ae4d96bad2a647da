/*
 * Shows a popup with a spinning submarine model in which the damaged location is highlighted. Show
 * fills the texts from a LocationDamage, gives the matching model part a shared red material,
 * opens the popup through GUIItem and starts Animate. Animate spins the model and pulses that
 * material until the popup starts closing.
 */
using UnityEngine;
using System.Collections;

public class GUIDamageMap : GUIItem
{
	tk2dTextMesh m_descriptionTextMesh;
	tk2dTextMesh m_titleTextMesh;
	Material m_damageMaterial;
	Material m_normalMaterial;
	Transform m_geoRoot;
	tk2dCamera m_3DCam;
	public SubDamage.LocationDamage m_locdmg;
	float m_rotSpeed = 24;

	bool m_animating;

	// singleton pattern
	private static GUIDamageMap instance;
	public static GUIDamageMap Instance
	{
		get {
			if (instance == null){
				GameObject subObj = GameObject.Find("GUIDamageMap");
				if (subObj){
					instance = subObj.GetComponent<GUIDamageMap>();
				}
				if (instance == null){
					subObj = Instantiate(Resources.Load("GUIDamageMap", typeof(GameObject))) as GameObject;
					instance = subObj.GetComponent<GUIDamageMap>();
				}
			}
			return instance;
		}
	}

	protected override void Awake ()
	{
		m_descriptionTextMesh = this.transform.FindChild("TextDescriptionMesh").GetComponent<tk2dTextMesh>();
		m_titleTextMesh = this.transform.FindChild("TextTitleMesh").GetComponent<tk2dTextMesh>();
		m_geoRoot = transform.FindChild("DamageMap/TypeVIIDamageMapMesh");
		m_normalMaterial = m_geoRoot.FindChild("AftTorpedo").GetComponent<Renderer>().material;
		// All highlighted parts share this one material instance, so Animate recolours them
		// together.
		m_damageMaterial = m_geoRoot.FindChild("DamageMatHolder").GetComponent<Renderer>().material;
		m_damageMaterial.color = Color.red;
		m_3DCam = this.transform.FindChild("DamageMap/DamageMapCamera").GetComponent<tk2dCamera>();
		base.Awake ();

	}

	protected override void Update ()
	{
		base.Update ();
		// The model camera zooms with the base scale, so the 3D view grows and shrinks with the
		// popup frame.
		if(m_state == e_State.opening || m_state == e_State.closing)
			m_3DCam.ZoomFactor = m_scale;
	}

	void OKButtonPressed()
	{
		this.Close();
	}
	
	public static bool IsOpen()
	{
		// Checking the field first keeps this query from creating the popup through Instance.
		if(instance == null) return false;
		if(Instance.m_state == e_State.closed) return false;
		if(Instance.m_state == e_State.closing) return false;
		return true;
	}

	public void Show(SubDamage.LocationDamage locdmg)
	{

		m_locdmg = locdmg;

		m_titleTextMesh.text = "Damage to " + locdmg.name;
		m_descriptionTextMesh.text = locdmg.description;
		if(locdmg.surfaceRepairOnly)
			m_descriptionTextMesh.text += Colors.ColorToHex(Color.yellow) + "\nCan only be repaired when surfaced.";

		IEnumerator e = m_geoRoot.GetEnumerator();
		while (e.MoveNext())
		{
			Transform child = (Transform)e.Current;
			if(child.name == "DamageMatHolder")
				continue;
			// Part names are compared case-insensitively with the enum name; every other part is
			// reset to the normal material.
			if(child.name.ToLower() == locdmg.location.ToString().ToLower())
				child.GetComponent<Renderer>().material = m_damageMaterial;
			 else child.GetComponent<Renderer>().material = m_normalMaterial;
		}
		this.Open();
		StartCoroutine(Animate());
	}

	IEnumerator Animate()
	{
		// Repeated Show calls return here while a loop already runs, so only one coroutine drives
		// the model.
		if(m_animating) yield break;
		float gb = 0;
		float gbRate = 2;
		while(!(m_state == e_State.closed  ||  m_state == e_State.closing))
		{
			m_animating = true;
			m_geoRoot.Rotate(Vector3.up,m_rotSpeed*Time.deltaTime);
			gb += gbRate * Time.deltaTime;
			// gb rises at 2 per second and reverses once it leaves 0..1, so green and blue swing
			// about every half second while red stays, fading the part between red and near white.
			if(gb < 0 ||gb > 1) gbRate *= -1;
			m_damageMaterial.color = new Color(m_damageMaterial.color.r, gb, gb);
			yield return 0;
		}
		m_animating = false;
	}
	
	public void Display(SubDamage.LocationDamage locdmg)
	{
		Show(locdmg);
	}
}
