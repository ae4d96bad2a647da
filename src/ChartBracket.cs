/*
 * Draws four corner brackets around a rectangle on the chart, one per child transform. Start
 * collects the children in hierarchy order and places them. While flashing is on, Update pulses
 * their scale and transparency.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChartBracket : MonoBehaviour {
	public float m_bracketSize;
	public float m_width;
	public float m_length;

	public bool m_flash = true;
	public float m_flashTime = 1f;
	private float m_flashTimer = 0f;
	private bool m_flashDirection = true;

	public Color m_color = Color.red;

	private List<Transform> m_bracketMeshes;
	
	// Use this for initialization
	void Start () {
		m_bracketMeshes = new List<Transform>();
		
		foreach(Transform child in transform)
		{
			m_bracketMeshes.Add(child);
		}
		
		SetSize(m_bracketSize, m_width, m_length);
		SetColor(m_color);
	}

	void SetColor(Color clr)
	{
		foreach(Transform bracket in m_bracketMeshes)
		{
			bracket.GetComponent<Renderer>().material.color = clr;
		}
	}

	public void SetSize(float s, float w, float l)
	{
		// A negative size leaves the brackets' scale as it is.
		if(s >= 0f)
		{
			SetBracketSize(s);
		}

		// Width and length are full sizes; halving them gives corner offsets, so 10 by 20 puts the
		// corners at x ±5, z ±10.
		w /= 2f;
		l /= 2f;
		
		// Child order sets the corners, clockwise from (-w,+l), and at least four children are
		// needed.
		m_bracketMeshes[0].localPosition = new Vector3(-w,0,l);
		m_bracketMeshes[1].localPosition = new Vector3(w,0,l);
		m_bracketMeshes[2].localPosition = new Vector3(w,0,-l);
		m_bracketMeshes[3].localPosition = new Vector3(-w,0,-l);
	}
	private void SetSize(float w, float l)
	{
		SetSize(0f, w, l);
	}

	private void SetBracketSize(float size)
	{
		foreach(Transform bracket in m_bracketMeshes)
		{
			bracket.localScale = new Vector3(size, size, size);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(m_flash)
		{
			m_flashTimer += Time.deltaTime;
			if(m_flashTimer >= m_flashTime)
			{
				// The timer ramps up to m_flashTime, then the direction flips, so the ratio goes
				// from 1 to 0 and back.
				m_flashDirection = !m_flashDirection;
				m_flashTimer = 0f;
			}

			float flashRatio = m_flashTimer / m_flashTime;
			if(m_flashDirection)
			{
				flashRatio = 1f - flashRatio;
			}

			// Scale swings from 0.75 to 1.25 times the base: base 2 at ratio 0.5 gives 2, and
			// alpha follows the same ratio.
			float newBrkSize = Mathf.Lerp(m_bracketSize * 0.75f, m_bracketSize * 1.25f, flashRatio);

			SetBracketSize(newBrkSize);

			m_color.a = flashRatio;

			SetColor(m_color);
		}
	}
}
