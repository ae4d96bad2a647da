using UnityEngine;

/// <summary>
/// The encounter's lights ("Lighting" object). Each child is a light rig named after its
/// e_LightRig value; only the chosen rig stays active. First-person views are lit for the time of
/// day, the chart at full strength. A Random time of day or rig is chosen on first use and written
/// back to GameSettings, which the rest of the encounter reads.
/// </summary>
public class Lighting : MonoBehaviour
{
	public enum e_TimeOfDay
	{
		Random,
		Daytime,
		Sunrise,
		Sunset,
		Night
	}

	public enum e_LightRig
	{
		Random,
		Clear,
		Overcast
	}

	/// <summary>
	/// Strength of the rig's lights for each time of day, in e_TimeOfDay order.
	/// </summary>
	public float[] m_timeOfDayIntensity = { 1f, 1f, 0.6f, 0.6f, 0.2f };

	Light[] m_lights;
	float[] m_intensities;

	private static Lighting instance;
	public static Lighting Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject obj = GameObject.Find("Lighting");
				if(obj)
					instance = obj.GetComponent<Lighting>();
			}
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}

	void SetUp()
	{
		GameSettings settings = GameSettings.Instance;
		if(settings.m_timeOfDay == e_TimeOfDay.Random)
			settings.m_timeOfDay = (e_TimeOfDay)Random.Range(1, 5);
		if(settings.m_lightRig == e_LightRig.Random)
			settings.m_lightRig = (e_LightRig)Random.Range(1, 3);

		foreach(Transform rig in transform)
			rig.gameObject.SetActive(rig.name == settings.m_lightRig.ToString());

		m_lights = GetComponentsInChildren<Light>();
		m_intensities = new float[m_lights.Length];
		for(int i = 0; i < m_lights.Length; i++)
			m_intensities[i] = m_lights[i].intensity;
	}

	/// <summary>
	/// Called by CameraSelect whenever the camera changes.
	/// </summary>
	public void SetCameraLighting()
	{
		if(m_lights == null)
			SetUp();

		float level = 1f;
		if(CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart)
			level = m_timeOfDayIntensity[(int)GameSettings.Instance.m_timeOfDay];
		for(int i = 0; i < m_lights.Length; i++)
			m_lights[i].intensity = m_intensities[i] * level;
	}
}
