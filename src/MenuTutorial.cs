using UnityEngine;

/// <summary>
/// The tutorial's menu ("MenuTutorial" object): Resume, or leave for the main menu. The game is
/// paused while it is open.
/// </summary>
public class MenuTutorial : Menu
{
	private static MenuTutorial instance;
	public static new MenuTutorial Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject obj = GameObject.Find("MenuTutorial");
				if(obj)
					instance = obj.GetComponent<MenuTutorial>();
			}
			return instance;
		}
	}

	protected override void BuildItems()
	{
		AddButton("Resume", ResumeClicked);
		AddButton("Quit Tutorial", QuitClicked);
	}

	public void MenuButtonPressed()
	{
		ShowMenu();
	}

	public void ResumeClicked()
	{
		CloseMenu(true);
	}

	public void QuitClicked()
	{
		CloseMenu(true);
		LoadingScreen.loadLevel("Wrapper");
	}
}
