/*
 * Tints the chart material by the sub's depth and sets the tiling of its second texture by chart
 * zoom. It runs only while the chart camera is current.
 */
using UnityEngine;

public class ChartMaterial : MonoBehaviour {
	private Camera m_cam;
	public Material m_material;

	public Color m_minDepthColorSurfaced = Color.white;
	public Color m_minDepthColorSubmerged = new Color(0.75f, 0.75f, 0.8215f);
	public Color m_maxDepthColor = new Color(0.3515f, 0.3515f, 0.5f);
	public Color m_minDepthColor;
	
	// Use this for initialization
	void Start () {
		m_cam = CameraSelect.GetCameraOfType(CameraSelect.CameraType.Chart).GetComponent<Camera>();
		m_minDepthColor = m_minDepthColorSubmerged;
	}
	
	private float m_currentZoom;
	
	// Update is called once per frame
	void Update () {
		if(!m_material) return;
		if(CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart) return;
		
		if(Perception.m_submerged)
		{
			m_minDepthColor = m_minDepthColorSubmerged;
		}
		else
		{
			m_minDepthColor = m_minDepthColorSurfaced;
		}
		// 0 at the surface and 1 at depth 200, so depth 100 gives halfway; Color.Lerp clamps, so
		// anything deeper keeps the max colour.
		float depthLerp = SubMovement.Instance.positiony / -200f;
		Color newColor = Color.Lerp(m_minDepthColor,
		                             m_maxDepthColor,
		                             depthLerp);
		
		m_material.color = newColor;
		
		
		// The cached size starts at 0, so tiling is set on the first chart frame and then only
		// when the size changes.
		if(m_cam.orthographicSize == m_currentZoom) return;
		
		m_currentZoom = m_cam.orthographicSize;
		
		int tiling = 2;
		// Checks go from larger to smaller, so the smallest matching band wins: size 800 gives 5,
		// and anything over 1700 gives 2.
		if(m_cam.orthographicSize <= 2500)
		{
			tiling = 2;
		}
		if(m_cam.orthographicSize <= 1700)
		{
			tiling = 3;
		}
		if(m_cam.orthographicSize <= 900)
		{
			tiling = 5;
		}
		if(m_cam.orthographicSize <= 500)
		{
			tiling = 10;
		}
		if(m_cam.orthographicSize <= 200)
		{
			tiling = 30;
		}
		
		m_material.SetTextureScale("_Texture2", new Vector2(tiling, tiling));
	}
}
