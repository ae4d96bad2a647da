/*
 * Shows a progress bar anchored to the bottom of the screen, whose width follows a fraction the
 * caller supplies. Display polls the value function every frame and scales the bar; once the value
 * reaches 1, it shows the completion text for 1.5 seconds and closes. The shorter overloads
 * forward to it with the bar's current colour. Instance finds the scene object, or instantiates
 * the prefab if there is none.
 */
using UnityEngine;
using System.Collections;
using System;

public class GUIProgressBar : GUIItem {

  private Transform m_progressRoot;
  private tk2dSlicedSprite m_progressBar;
  public float m_progress;
  /// <summary>
  /// Full bar width, read in Awake; SetProgress scales it.
  /// </summary>
  private float m_maxProgressWidth;
  
  private static GUIProgressBar instance;
  public static GUIProgressBar Instance {
    get {
      if (instance == null) {
        GameObject go = GameObject.Find("GUIProgressBar");
        if (go) {
          instance = go.GetComponent<GUIProgressBar>();
        }
        if (instance == null) {
          go = (GameObject)Instantiate(PrefabManager.GetPrefab(PrefabManager.e_Prefab.GUIProgressBar));
          instance = go.GetComponent<GUIProgressBar>();
        }
      }
      return instance;
    }
  }

  protected override void Awake() {
    m_progressRoot = transform.FindChild("ProgressBar");
    m_progressBar = m_progressRoot.FindChild("Bar").GetComponent<tk2dSlicedSprite>();
    m_maxProgressWidth = m_progressBar.dimensions.x;
    // The root is added to m_anchorBottom before base.Awake runs.
    m_anchorBottom.Add(m_progressRoot);
    base.Awake();
  }

  private void SetProgress(float progressValue) {
    // Width is proportional: 0.5 gives half of m_maxProgressWidth.
    m_progressBar.dimensions = new Vector2(m_maxProgressWidth * progressValue, m_progressBar.dimensions.y);
  }

  public void Show(string text) {
    m_textString = text;
    SetProgress(0f);
    Open();
  }

  public IEnumerator Display(string inProgressText, string completeText, Color barColor, Func<float> valueFunc) {
    m_progressBar.color = barColor;
    Show(inProgressText);
    // Polled once per frame; the loop exits only when valueFunc returns 1 or more.
    while (true) {
      float progress = valueFunc();
      SetProgress(progress);
      if (progress >= 1f) {
        break;
      }
      yield return 0;
    }
    SetText(completeText);
    yield return StartCoroutine(Extensions.WaitForSeconds(1.5f));
    Close();
  }

  public IEnumerator Display(string inProgressText, string completeText, Func<float> valueFunc) {
    yield return StartCoroutine(Display(inProgressText, completeText, m_progressBar.color, valueFunc));
  }

  public IEnumerator Display(string labelText, Func<float> valueFunc) {
    yield return StartCoroutine(Display(labelText, labelText, m_progressBar.color, valueFunc));
  }


}
