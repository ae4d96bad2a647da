using UnityEngine;

/// <summary>
/// The sea's wave height for game code, handed on to the low-detail water ("Water_Low"), the sea
/// shown while GameSettings.m_HDWater is off; 0 (a flat sea) where the level has none.
/// </summary>
public static class OceanSelector
{
	static WaterMesh s_waterMesh;

	public static float GetWaterHeight(Vector3 pos)
	{
		if(s_waterMesh == null)
		{
			GameObject waterObj = GameObject.Find("Water_Low");
			if(waterObj)
			{
				s_waterMesh = waterObj.GetComponent<WaterMesh>();
			}
		}
		return s_waterMesh ? s_waterMesh.GetHeightAtPoint(pos) : 0f;
	}
}
