using UnityEngine;
using System.Collections.Generic;

/**
 * The patrol map's menu (the "MenuPatrol" object): resume, or save the patrol and quit to the main
 * menu. GUIPatrol.MenuButtonPressed and Escape open it.
 */
public class MenuPatrol : Menu {

  /// <summary>
  /// Objects hidden while the menu is up (a yes/no box left open), shown again when it closes.
  /// </summary>
  public List<GameObject> m_reactivateObjects;

  private static MenuPatrol instance;
  public static new MenuPatrol Instance {
    get {
      if (instance == null) {
        GameObject go = GameObject.Find("MenuPatrol");
        if (go) {
          instance = go.GetComponent<MenuPatrol>();
        }
      }
      return instance;
    }
  }

  public new void OnApplicationQuit() {
    Menu.Instance = null;
    instance = null;
  }

  protected override void BuildItems() {
    AddButton("Resume", Back);
    AddButton("Save and Quit", SaveAndQuit);
  }

  /// <summary>
  /// Closes the menu. A box it hid comes back and keeps the game paused until answered.
  /// </summary>
  public void Back() {
    CloseMenu(m_reactivateObjects == null || m_reactivateObjects.Count == 0);
    if (m_reactivateObjects != null) {
      foreach (GameObject obj in m_reactivateObjects) {
        obj.SetActive(true);
      }
      m_reactivateObjects = null;
    }
  }

  /// <summary>
  /// War Patrol resumes the saved patrol (Patrol.Init loads it).
  /// </summary>
  private void SaveAndQuit() {
    Patrol.Instance.Save();
    CloseMenu(true);
    LoadingScreen.loadLevel("Wrapper");
  }
}
