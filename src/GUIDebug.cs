/*
 * Draws a developer overlay: a rolling frame time and FPS readout, submarine movement, health and
 * gunnery values, and buttons that toggle particles, damage or crush the sub, time water height
 * lookups and flip the ignore-sub and god-mode settings. Update keeps a six-sample ring buffer of
 * smoothed frame times. OnGUI rebuilds the text list on every call and lays the buttons out in a
 * column down the left edge, with labels beside them. EmitParticles exposes the particle toggle to
 * other code.
 */
using UnityEngine;
using System.Collections;

public class GUIDebug : MonoBehaviour {

	// singleton pattern
	private static GUIDebug instance;
	public static GUIDebug Instance
	{
		get {
			if (instance == null){
				// An existing object named GUI2D is searched first; if it lacks this component, a
				// new GUI2D object is created instead.
				GameObject subObj = GameObject.Find("GUI2D");
				if (subObj){
					instance = subObj.GetComponent<GUIDebug>();
				}
				if (instance == null){ 
					instance = new GameObject("GUI2D").AddComponent<GUIDebug>();
				}
			}
			return instance;
		}
	}
	public void OnApplicationQuit()
	{
		// Clearing the static reference on quit means the next Instance access searches or creates
		// again.
		instance = null;
	}
	
	bool m_showParticles = true;
	public Material m_waterBasic;

	static ArrayList m_DebugItems;
	
	int m_buttonWidth;
	int m_buttonHeight;
	Rect m_debugButtonRect;
	Rect m_particleButtonRect;
	Rect m_waterButtonRect;
	
	// misc variables
	ShipInfo m_shipInfo;
	
	// Fram rate
	float[] m_frameTimes;
	float m_frameSum;
	int m_frameTime;
	int m_frameIndex;
	int m_frameNum;
	float m_frameNumInv;	// 1/m_frameNum
	
	bool m_damageDebug = false;
	public int m_perfTestCount = 0;


	void Start() 
	{
		// Buttons are sized from the screen: on a 1920x1080 screen that is 288 by 86 pixels.
		m_buttonWidth = (int)(Screen.width*0.15f);
		m_buttonHeight = (int)(Screen.height*0.08f);
		
		m_shipInfo = GameObject.Find("Sub").GetComponent<ShipInfo>();
		
		m_frameNum = 6;
		m_frameNumInv = 1.0f/m_frameNum;
		m_frameTimes = new float[m_frameNum];
		for( int i=0; i<m_frameNum; ++i )
			m_frameTimes[i] = 0;
		m_frameIndex = 0;
		m_frameTime = 0;


	}


	void Update()
	{
		// calc fram rate
		m_frameSum -= m_frameTimes[m_frameIndex];
		// The oldest sample is subtracted before being overwritten, so m_frameSum stays the sum of
		// the last six samples without rescanning the array.
		m_frameTimes[m_frameIndex] = Time.smoothDeltaTime;
		m_frameSum += m_frameTimes[m_frameIndex];
		
		++m_frameIndex;
		if( m_frameIndex >= m_frameNum )
			m_frameIndex = 0;
		
		// Average in whole milliseconds: six samples of 0.016 sum to 0.096, and times 1000 divided
		// by six gives 16.
		m_frameTime = (int)(1000.0f*m_frameSum*m_frameNumInv);
	}
	
	public void OnGUI()
	{

		// Debug output
		m_DebugItems = new ArrayList();
		
		// The guard avoids dividing by zero while the truncated average is still 0; 16 ms yields
		// 62 FPS by integer division.
		if( m_frameTime > 0 )
		{
			int frameRate = 1000/m_frameTime;
			m_DebugItems.Add("Frame Time:  " + m_frameTime + " mSec");
			m_DebugItems.Add("FPS: " + frameRate);
		}
		
		
		m_DebugItems.Add("Heading:\t\t\t" + SubMovement.Instance.rotationy);

		m_DebugItems.Add("Pos X:\t\t\t" + SubMovement.Instance.positionx);
		m_DebugItems.Add("Pos Z:\t\t\t" + SubMovement.Instance.positionz);
		m_DebugItems.Add("Throttle:\t\t\t" + SubMovement.Instance.m_throttle);
		m_DebugItems.Add("Speed:\t\t\t" + SubMovement.Instance.m_speed.ToString("F2") + "/" + SubMovement.m_currentMaxSpeed.ToString("F2"));
		m_DebugItems.Add("Depth:\t\t\t" + Mathf.Round(SubMovement.Instance.positiony));
		m_DebugItems.Add("Dive State:\t\t" + SubMovement.m_diveState.ToString());
		m_DebugItems.Add("Dive Speed:\t\t" + SubMovement.m_diveSpeed);
		m_DebugItems.Add("Health:\t\t\t" + m_shipInfo.Health + " / " + m_shipInfo.maxHealth);
		m_DebugItems.Add("Shells F/H:\t\t" + GameStats.currentConvoy.shellsFired + " / " + GameStats.currentConvoy.shellsHit);

		// Outside the Windows editor, patrol and challenge modes stop here, so no buttons or
		// labels are drawn there.
		if(Application.platform != RuntimePlatform.WindowsEditor)
			if(GameSettings.PatrolMode() || GameSettings.ChallengeMode()) return;
		
		Rect buttonShowRect = new Rect(0,0,m_buttonWidth,m_buttonHeight);
		
		if(GameSettings.Instance.m_displayDebug)//Show Debug info
		{
			if(GUI.Button(buttonShowRect, "Toggle Particles"))
				m_showParticles = !m_showParticles;
			// Each button moves the next one down by its height plus a 4-pixel gap.
			buttonShowRect.y += m_buttonHeight+4;

			if(GUI.Button(buttonShowRect, "Random Damage Sub"))
					m_shipInfo.ApplyDamage(25);
			buttonShowRect.y += m_buttonHeight+4;
			
			if(GUI.Button(buttonShowRect, "Location Damage"))
					m_damageDebug = !m_damageDebug;
			buttonShowRect.y += m_buttonHeight+4;
			
			if(GUI.Button(buttonShowRect, "Implode Sub"))
				SubDamage.CrushSub();
			buttonShowRect.y += m_buttonHeight+4;

			if(GUI.Button(buttonShowRect, "Perf test"))
				perfTest();
			buttonShowRect.y += m_buttonHeight+4;

			string caption;
			if(!GameSettings.Instance.m_ignoreSub) caption = "Ignore Sub";
			else caption = "Attack Sub";
			if(GUI.Button(buttonShowRect, caption))
				GameSettings.Instance.m_ignoreSub = !GameSettings.Instance.m_ignoreSub;
			buttonShowRect.y += m_buttonHeight+4;

			if(GameSettings.Instance.m_godMode) caption = "Turn Off God Mode";
			else caption = "Turn On God Mode";
			if(GUI.Button(buttonShowRect, caption))
				GameSettings.Instance.m_godMode = !GameSettings.Instance.m_godMode;
			buttonShowRect.y += m_buttonHeight+4;
			
			// Text Labels
			GUI.contentColor = Color.green;
			int yOffset = 10;
			for(int i = 0; i < m_DebugItems.Count; i++)
			{
				// Labels form a second column starting at the button width, 20 pixels apart.
				GUI.Label(new Rect(m_buttonWidth, yOffset, 500, 20), (string)m_DebugItems[i]);
				yOffset += 20;
			}
			GUI.contentColor = Color.white;

			
			if(m_damageDebug)
			{
				Rect buttonShowDmgRect = new Rect(m_buttonWidth,0,m_buttonWidth,m_buttonHeight);
				
				// One button per damage location enum value, stacked from the top of the same
				// column as the labels.
				foreach( SubDamage.e_Location loc in System.Enum.GetValues(typeof(SubDamage.e_Location)))
				{

					if(GUI.Button(buttonShowDmgRect, "Damage " + loc.ToString()))
						SubDamage.Instance.DamageLocation(loc);
					buttonShowDmgRect.y += m_buttonHeight+4;
				}

			}
		}

	}
	
	double perfTest()
	{
		double startTime = Time.realtimeSinceStartup;
		int nCount = m_perfTestCount;

		// test looks up
		Vector3 location = new Vector3(55,55,0);
		// With m_perfTestCount at its default of 0 no lookups run and the logged time is near
		// zero.
		for(int i = 1; i <= nCount; ++i)
			OceanSelector.GetWaterHeight(location);

		double endTime = Time.realtimeSinceStartup;
		double diff = endTime - startTime;

		Debug.Log("HD Water: " + GameSettings.Instance.m_HDWater + "  " + nCount + " = " +
		           startTime + " - " + endTime + " = " + diff);
		return diff;
	}
		
	public bool EmitParticles()
	{
		return m_showParticles;
	}

}
