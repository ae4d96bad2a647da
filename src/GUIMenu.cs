using UnityEngine;
using System.Collections;

/// <summary>
/// The in-encounter menu ("GUIMenu" object): Resume, Disengage (offered only when
/// GameSettings.GetAllowDisengage allows) and Quit (after a yes/no). The game is paused while it is
/// open.
/// </summary>
public class GUIMenu : Menu
{
	public enum Mode
	{
		Main,
		QuitConfirm,	// the quit question is up
		Quit			// the mission is ending
	}
	public Mode m_mode = Mode.Main;

	private static GUIMenu instance;
	public static new GUIMenu Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject obj = GameObject.Find("GUIMenu");
				if(obj)
					instance = obj.GetComponent<GUIMenu>();
			}
			return instance;
		}
	}

	protected override void BuildItems()
	{
		AddButton("Resume", Resume);
		if(GameSettings.Instance.GetAllowDisengage())
			AddButton("Disengage", Disengage);
		AddButton("Quit", Quit);
	}

	/// <summary>
	/// Escape: resumes from the menu; does nothing while the quit question is up or the mission ends.
	/// </summary>
	public void Back()
	{
		if(m_mode == Mode.Main && m_showMenu)
			Resume();
	}

	public void Resume()
	{
		CloseMenu(true);
	}

	public void Disengage()
	{
		EndMission(GameSettings.e_MissionEndState.Disengaged);
	}

	public void Quit()
	{
		StartCoroutine(QuitConfirm());
	}

	IEnumerator QuitConfirm()
	{
		m_mode = Mode.QuitConfirm;
		CloseMenu(false);
		yield return StartCoroutine(GUIYesNoBox.Instance.QueryUser("Abandon this mission?", "Menu"));
		if(GUIYesNoBox.Instance.m_response)
		{
			EndMission(GameSettings.e_MissionEndState.Quit);
		}
		else
		{
			m_mode = Mode.Main;
			ShowMenu();
		}
	}

	// The game stays paused; GameOver shows the results and loads the next level.
	void EndMission(GameSettings.e_MissionEndState endState)
	{
		m_mode = Mode.Quit;
		CloseMenu(false);
		GameSettings.Instance.StartCoroutine(GameSettings.Instance.GameOver(endState));
	}
}
