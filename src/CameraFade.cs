using UnityEngine;

/// <summary>
/// A colour laid over the whole screen: dark behind menus and popups, black fading out when a level
/// starts. Fades run in real time. Made on first use when the level has none.
/// </summary>
public class CameraFade : MonoBehaviour
{
	public Color m_darkenColor = new Color(0f, 0f, 0f, 0.5f);
	public Color m_color = new Color(0f, 0f, 0f, 0f);
	Color m_fadeFrom;
	Color m_fadeTo;
	float m_fadeStartTime;
	float m_fadeDuration = 0f;

	private static CameraFade instance;
	static CameraFade Instance
	{
		get
		{
			if(instance == null)
			{
				instance = FindObjectOfType<CameraFade>();
				if(instance == null)
					instance = new GameObject("CameraFade").AddComponent<CameraFade>();
			}
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}

	/// <summary>
	/// Sets the overlay at once, ending any fade.
	/// </summary>
	public static void SetScreenOverlayColor(Color color)
	{
		Instance.m_color = color;
		Instance.m_fadeDuration = 0f;
	}

	public static void FadeInFromBlack(float seconds)
	{
		SetScreenOverlayColor(Color.black);
		Instance.m_fadeFrom = Color.black;
		Instance.m_fadeTo = new Color(0f, 0f, 0f, 0f);
		Instance.m_fadeStartTime = Time.realtimeSinceStartup;
		Instance.m_fadeDuration = seconds;
	}

	public static void DarkenGUI()
	{
		SetScreenOverlayColor(Instance.m_darkenColor);
	}

	public static void RevealGUI()
	{
		SetScreenOverlayColor(new Color(0f, 0f, 0f, 0f));
	}

	void Update()
	{
		if(m_fadeDuration <= 0f)
			return;
		float t = (Time.realtimeSinceStartup - m_fadeStartTime) / m_fadeDuration;
		m_color = Color.Lerp(m_fadeFrom, m_fadeTo, t);
		if(t >= 1f)
			m_fadeDuration = 0f;
	}

	void OnGUI()
	{
		if(m_color.a <= 0f)
			return;
		GUI.color = m_color;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
		GUI.color = Color.white;
	}
}
