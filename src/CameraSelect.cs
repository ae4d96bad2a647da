/*
 * Gathers the four game cameras into a static list and switches between them, enabling one and
 * disabling the rest. Awake builds the list, so it must run before any other static call here.
 * ToggleCamera alternates between the chart and the first-person view that suits the sub's state.
 * When the periscope must first be raised, it sets a flag and Update finishes the switch later.
 * Zoom maps a level to a field of view for each camera type.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraSelect : MonoBehaviour {
	public enum CameraType {
		Chart,
		Periscope,
		Bridge,
		DeckGun
	}
	
	/// <summary>
	/// Indexed by (int)CameraType, so the Add order in Awake must follow the enum order.
	/// </summary>
	public static List<GameObject> m_cameras;
	public static GameObject m_currentCamera = null;
	public static CameraType m_currentCameraType;
	public static int m_CurrentCameraIndex = 0;
	public static int m_zoomLevel = 0;
	public static bool m_goToPeriscopeWhenReady = false;

	/// <summary>
	/// Zoom levels index these arrays, and the label shows the level plus one, so level 2 reads
	/// "3X".
	/// </summary>
	public static int[] m_PeriscopeZoomFOVs = {45, 30, 20};
	public static int[] m_BridgeZoomFOVs = {60, 45, 25, 15};
	
	void Awake () {
		m_cameras = new List<GameObject>();

		m_cameras.Add(GameObject.Find("Main Camera"));
		m_cameras.Add(GameObject.Find("PeriscopeCamera"));
		m_cameras.Add(GameObject.Find("BridgeCamera"));
		m_cameras.Add(GameObject.Find("DeckGunCamera"));

		if(GameSettings.Instance.m_startSubmerged) {
			SelectCamera(CameraType.Periscope);
		} else {
			SelectCamera(CameraType.Bridge);
		}
	}
	
	void Start() {
		
	}

	void Update()
	{
		if(m_goToPeriscopeWhenReady
		&& !SubMovement.Instance.m_scopeSubmerged)
		{
			m_goToPeriscopeWhenReady = false;
			ToggleCamera();
		}
	}
	
	public static bool GetPeriscopeEnabled()
	{
		// The sub must be within half a unit of the periscope depth target or shallower, and the
		// periscope damage below state D.
		return (SubMovement.Instance.positiony >= SubMovement.m_depthTargets[(int)SubMovement.Depths.Scope] - 0.5f
		     && SubDamage.Instance.GetDamageState(SubDamage.e_Location.periscope) < SubDamage.e_DamageState.D);
	}
	
	// call after changing or killing scope
	public static CameraType GetCurrentFirstPersonCameraType()
	{
		CameraType nextType;
		// Submerging counts as submerged, so a dive already in progress picks the periscope or,
		// when it is too damaged, the chart.
		if(SubMovement.Instance.m_submerged
		|| SubMovement.m_diveState == SubMovement.e_DiveState.Submerging)
		{
			// we can't use the scope
			if(SubDamage.Instance.GetDamageState(SubDamage.e_Location.periscope) >= SubDamage.e_DamageState.D)
			{
				nextType = CameraType.Chart;
			}
			else
			{
				nextType = CameraType.Periscope;
			}
		}
		else
		{
			nextType = CameraType.Bridge;
		}
		
		return nextType;
	}

	public static void ToggleCamera()
	{
		CameraType nextType;
		if(m_currentCameraType != CameraType.Chart)
		{
			nextType = CameraType.Chart;
		}
		else
		{
			nextType = GetCurrentFirstPersonCameraType();
		}

		// periscope rising
		if(nextType == CameraType.Periscope
		&& !SubMovement.Instance.m_scopeUp)
		{
			SubMovement.Instance.m_scopeUp = true;
			m_goToPeriscopeWhenReady = true;
			SubMovement.m_periscopeSound.Play();

			if(SubMovement.Instance.m_scopeUp)
			{
				GUI2D.Instance.m_periscopeUpTimer.StartTimer(SubMovement.m_periscopeSound.clip.length);
			}
			else
			{
				GUI2D.Instance.m_periscopeDownTimer.StartTimer(SubMovement.m_periscopeSound.clip.length);
			}

			nextType = m_currentCameraType;
		}
		
		SelectCamera(nextType);
	}
	
	public static void Zoom(int zoomAmount)
	{
		if(m_currentCameraType == CameraType.Chart)
		{
			// On the chart, each zoom step changes the orthographic size by 400.
			CameraMove.Instance.ZoomY(zoomAmount * 400);
            return;
		}
		
		int[] zoomFOVs = new int[0];
		if(m_currentCameraType == CameraType.Periscope)
		{
			zoomFOVs = m_PeriscopeZoomFOVs;
		}
		else if(m_currentCameraType == CameraType.Bridge)
		{
			zoomFOVs = m_BridgeZoomFOVs;
		}
		else
		{
			// no zoom for DeckGun camera
			return;
		}

		int levelCount = zoomFOVs.Length;
		// Clamped to the array: on the bridge, level 3 plus one stays 3, which is FOV 15.
		int newZoomLevel = Mathf.Clamp(m_zoomLevel + zoomAmount, 0, levelCount - 1);
		
		if(m_currentCameraType == CameraType.Periscope)
		{
			// periscope is damaged
			if(SubDamage.Instance.GetDamageState(SubDamage.e_Location.periscope) > SubDamage.e_DamageState.Nominal)
			{
				return;
			}
		}
		else if(m_currentCameraType == CameraType.Bridge)
		{
			if(newZoomLevel == 0)
			{
				// The near clip plane is 0.5 at the widest view and 4 when zoomed.
				m_currentCamera.GetComponent<Camera>().nearClipPlane = 0.5f;
			}
			else
			{
				m_currentCamera.GetComponent<Camera>().nearClipPlane = 4f;
			}
		}
		else
		{
			return;
		}
		
		// update text
		if(GUI2D.Instance.m_ZoomText)
		{
			GUI2D.Instance.m_ZoomText.text = (newZoomLevel + 1).ToString() + "X";
			GUI2D.Instance.m_ZoomText.Commit();
		}
		
		m_currentCamera.GetComponent<Camera>().fieldOfView = zoomFOVs[newZoomLevel];
		m_zoomLevel = newZoomLevel;
	}

	public static void SelectCamera(CameraType camType)
	{
		int camIndex = (int)camType;
        CameraType prevType = m_currentCameraType;

		GameObject nextCamera = m_cameras[camIndex];

		// A camera below y 0 is refused, and every selection state is left as it was.
		if(nextCamera.transform.position.y < 0f)
		{
			Debug.Log ("Camera type " + camType + " was under water at depth " + nextCamera.transform.position.y + ".\n");
			return;
		}

		m_CurrentCameraIndex = camIndex;
		
		// enable the next camera
		nextCamera.GetComponent<Camera>().enabled = true;
		m_currentCamera = nextCamera;
        m_currentCameraType = camType;

        Messenger.Broadcast<CameraSelect.CameraType>("camera changed", m_currentCameraType);

		PerCameraVisibility.SetPerCameraVisibility();

		// switching between periscope and bridge keeps zoom level
		if(IsFirstPersonCamera(prevType) && IsFirstPersonCamera(camType))
		{
		}
		else
		{
			m_zoomLevel = 0;
		}

		// Runs after the current type is set, so the kept or reset level applies to the new
		// camera's FOV and clip plane.
		Zoom(0);

		Lighting.Instance.SetCameraLighting();

		// disable all other cameras
		for(int i=0; i < m_cameras.Count; i++)
		{
			if(i != m_CurrentCameraIndex)
			{
				m_cameras[i].GetComponent<Camera>().enabled = false;
			}
		}

		// refresh the targeter display
		SubWeapons.Instance.m_lastTargetObject = null;
	}
	
	public static void Reset1PCamera()
	{
		// actual bridge camera - done in script
		CameraPan bridgeCameraPan = m_cameras[(int)CameraType.Bridge].GetComponent<CameraPan>();
		if(bridgeCameraPan)
		{
			bridgeCameraPan.SetPanAngle(SubMovement.Instance.rotationy);
		}

		// scope camera
		CameraPan scopeCameraPan = m_cameras[(int)CameraType.Periscope].GetComponent<CameraPan>();
		if(scopeCameraPan)
		{
			scopeCameraPan.SetPanAngle(SubMovement.Instance.rotationy);
		}
	}

	public static GameObject GetCameraOfType(CameraType camType)
	{
		return m_cameras[(int)camType];
	}

    public static bool IsFirstPersonCamera(CameraType camType)
    {
        return camType == CameraType.Bridge || camType == CameraType.Periscope
            || camType == CameraType.DeckGun;
    }
    public static bool IsFirstPersonCamera()
    {
        return IsFirstPersonCamera(m_currentCameraType);
    }
}
