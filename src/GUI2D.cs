using UnityEngine;

/// <summary>
/// The encounter's HUD root ("GUI2D" object): periscope timers, zoom and time-scale readouts, the
/// rudder indicator and the HUD buttons, whose clicks arrive here as messages.
/// </summary>
public class GUI2D : MonoBehaviour
{
	public RotaryTimer m_periscopeUpTimer;
	public RotaryTimer m_periscopeDownTimer;
	public tk2dTextMesh m_ZoomText;
	public tk2dTextMesh m_timeScaleText;
	public GameObject m_GUIcamNoZoom;	// GUI camera that doesn't zoom; HUD markers are placed through it
	public GameObject m_scopeButton;
	public GameObject m_deckGunButton;
	public Transform m_rudderIndicator;
	public float m_rudderIndicatorAngle = 35f;	// indicator turn at full rudder

	int m_buttonFrame = -10;
	CameraSelect.CameraType m_cameraType;

	private static GUI2D instance;
	public static GUI2D Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject obj = GameObject.Find("GUI2D");
				if(obj)
					instance = obj.GetComponent<GUI2D>();
			}
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}

	void Start()
	{
		// An encounter may follow the patrol map's zoom, which leaves the sound faded out.
		CameraFade.FadeInFromBlack(1f);
		SoundManager.Instance.FadeInSounds(1.5f);
		SetTimeScalebuttonText();
		UpdateGUIVisibility();
	}

	void Update()
	{
		if(CameraSelect.m_currentCameraType != m_cameraType || m_deckGunButton.activeSelf != DeckGunViewEnabled())
			UpdateGUIVisibility();
	}

	/// <summary>
	/// Shows the HUD parts that fit the view and the sub: the zoom readout in the zooming views, the
	/// periscope button while the scope can be used, the deck gun button while its view can.
	/// </summary>
	public static void UpdateGUIVisibility()
	{
		GUI2D gui = Instance;
		gui.m_cameraType = CameraSelect.m_currentCameraType;
		gui.m_ZoomText.gameObject.SetActive(gui.m_cameraType == CameraSelect.CameraType.Periscope
			|| gui.m_cameraType == CameraSelect.CameraType.Bridge);
		gui.m_scopeButton.SetActive(CameraSelect.GetPeriscopeEnabled());
		gui.m_deckGunButton.SetActive(DeckGunViewEnabled());
	}

	/// <summary>
	/// The deck gun's view: surfaced, with the gun not destroyed.
	/// </summary>
	static bool DeckGunViewEnabled()
	{
		return !SubMovement.Instance.m_submerged
			&& SubDamage.Instance.GetDamageState(SubDamage.e_Location.deckGun) < SubDamage.e_DamageState.D;
	}

	/// <summary>
	/// True while a touch or click belongs to the HUD (a button pressed this frame or the last, or a
	/// menu open), so it doesn't also pan the view.
	/// </summary>
	public bool TouchedGUI()
	{
		return Menu.IsOpen() || Time.frameCount - m_buttonFrame <= 1;
	}

	void ButtonPressed()
	{
		m_buttonFrame = Time.frameCount;
	}

	public void SetTimeScalebuttonText()
	{
		m_timeScaleText.text = GameSettings.Instance.m_timeScale.ToString() + "X";
		m_timeScaleText.Commit();
	}

	/// <summary>
	/// -1 hard to port .. 1 hard to starboard.
	/// </summary>
	public void SetRudder(float rudder)
	{
		SubMovement.Instance.m_rudder = rudder;
		m_rudderIndicator.localEulerAngles = new Vector3(0f, 0f, -rudder * m_rudderIndicatorAngle);
	}

	// Time compression waits while the game is paused; setting it would unpause.
	public void TimeScaleButtonPressed()
	{
		ButtonPressed();
		if(GameSettings.Instance.m_paused)
			return;
		GameSettings.IncreaseTimeScale();
		SetTimeScalebuttonText();
	}

	public void TimeScaleDownButtonPressed()
	{
		ButtonPressed();
		if(GameSettings.Instance.m_paused)
			return;
		GameSettings.DecreaseTimeScale();
		SetTimeScalebuttonText();
	}

	/// <summary>
	/// Raises or lowers the periscope (raising only when the sub is shallow enough and the scope
	/// works), running the matching timer for as long as the scope takes to move.
	/// </summary>
	public void ScopeToggleButtonPressed()
	{
		ButtonPressed();
		SubMovement sub = SubMovement.Instance;
		if(!sub.m_scopeUp && !CameraSelect.GetPeriscopeEnabled())
			return;

		sub.m_scopeUp = !sub.m_scopeUp;
		SubMovement.m_periscopeSound.Play();
		float duration = SubMovement.m_periscopeSound.clip.length;
		if(sub.m_scopeUp)
		{
			m_periscopeUpTimer.StartTimer(duration);
		}
		else
		{
			m_periscopeDownTimer.StartTimer(duration);
			CameraSelect.m_goToPeriscopeWhenReady = false;
		}
	}

	public void DeckGunButtonPressed()
	{
		ButtonPressed();
		if(DeckGunViewEnabled())
			CameraSelect.SelectCamera(CameraSelect.CameraType.DeckGun);
	}

	/// <summary>
	/// Opens the in-game menu (the tutorial's in the Tutorial), unless the mission is already being left.
	/// </summary>
	public void MenuButtonPressed()
	{
		ButtonPressed();
		if(GameState.State == GameState.e_GameState.Tutorial)
			MenuTutorial.Instance.MenuButtonPressed();
		else if(GUIMenu.Instance.m_mode == GUIMenu.Mode.Main)
			GUIMenu.Instance.ShowMenu();
	}

	/// <summary>
	/// Chart: back over the sub. First person: looking along the sub's heading.
	/// </summary>
	public void CenterViewButtonPressed()
	{
		ButtonPressed();
		if(CameraSelect.m_currentCameraType == CameraSelect.CameraType.Chart)
			CameraMove.Instance.CenterView();
		else
			CameraSelect.Reset1PCamera();
	}
}
