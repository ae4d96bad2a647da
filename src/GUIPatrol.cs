/*
 * Runs the patrol map screen. Each frame it advances the patrol clock kept on Patrol.Instance,
 * schedules convoy reports and encounters, checks fuel range and redraws the header and sun
 * lighting from that clock. Start builds resupply and convoy-spot markers from Patrol's lists, and
 * seeds those lists first when progress is zero, which marks a fresh patrol. Coroutines run the
 * modal flows (resupply, sub status, out of fuel, return to base, convoy spotted), pausing through
 * GameSettings while a box is up and unpausing afterwards. Update stops for good once
 * PatrolFinished sets the Complete end state or once the player engages a convoy, which zooms the
 * map camera and loads the combat level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/**
 * Root GUI controller for the WarPatrol mode.
 */
public class GUIPatrol : MonoBehaviour {

  // class data/methods

  private Vector2 m_daylightHours = new Vector2(5f, 18f);
  /// <summary>
  /// Hours spent fading in after m_daylightHours.x and fading out after m_daylightHours.y.
  /// </summary>
  private float m_daylightFadeDuration = 4f;
  /// <summary>
  /// Sun intensity at full night (x) and at full day (y).
  /// </summary>
  private Vector2 m_lightRange = new Vector2(.4f, 1f);
  /// <summary>
  /// Camera orthographic size where the engagement zoom stops (x), and the size treated as fully
  /// zoomed out (y).
  /// </summary>
  private Vector2 m_zoomRange = new Vector2(50f, 300f);
  /// <summary>
  /// Raised by 1.5 on every frame of ZoomToEngagement, so the zoom speeds up; nothing here resets
  /// it.
  /// </summary>
  private float m_zoomRate = .1f;
  /// <summary>
  /// When true, Update never starts ConvoySpotted, but convoy reports still appear.
  /// </summary>
  public bool m_suppressConvoyEncounters = false;

  // instance data/methods

  private tk2dTextMesh m_timeTextMesh;
  private tk2dTextMesh m_fuelTextMesh;
  private tk2dTextMesh m_fuelPercentMesh;
  private tk2dTextMesh m_fuelTextShadowMesh;
  private tk2dTextMesh m_fuelPercentShadowMesh;
  private tk2dSlicedSprite m_fuelBar;
  /// <summary>
  /// Full width of the fuel bar, read once in Awake; UpdateHeader scales this by the fuel fraction.
  /// </summary>
  private float m_fuelBarWidth;
  /// <summary>
  /// Set when the player engages a convoy; from then on Update returns at once, so the clock stops.
  /// </summary>
  private bool m_convoyEngaged;
  private Light m_sunLight;
  public float m_daylightValue;
  public float m_currentLightValue;
  private GameObject m_subIcon;
  private GameObject m_mapCamera;
  /// <summary>
  /// Ensures OutOfFuel starts only once, even though Update keeps seeing empty fuel on every frame.
  /// </summary>
  private bool m_patrolEnded = false;
  /// <summary>
  /// The range warning fires once; a completed resupply clears this flag so it can fire again.
  /// </summary>
  private bool m_rangeToBaseWarned = false;
  public Transform m_resupplyPointParent;
  public GameObject m_resupplyMarker;
  private List<GameObject> m_resupplyMarkers;
  private GameObject m_touchedResupplyMarker;
  public Transform m_destinationMarker;
  public GameObject m_ConvoySpotMarker;
  private Transform m_homeBaseMarker;
  public Bounds m_mapBounds;
  private Vector3 m_zoomStartPosition;

  /// <summary>
  /// Cached by Instance after a lookup by object name; Instance returns null if no object named
  /// GUIPatrol exists.
  /// </summary>
  private static GUIPatrol instance;
  public static GUIPatrol Instance {
    get {
      if (instance == null) {
        GameObject go = GameObject.Find("GUIPatrol");
        if (go) {
          instance = go.GetComponent<GUIPatrol>();
        }
      }
      return instance;
    }
  }

  /// <summary>
  /// Drops the static reference so a destroyed component is not handed out later.
  /// </summary>
  public void OnApplicationQuit() {
    instance = null;
  }

  /// <summary>
  /// Each lookup assumes the named object exists; if one is missing, the chained .transform or
  /// GetComponent call throws.
  /// </summary>
  void Awake() {

    m_subIcon                 = GameObject.Find("PatrolSubIcon");
    m_destinationMarker       = GameObject.Find("DestinationMarker").transform;
    m_mapCamera               = GameObject.Find("MapCamera");
    m_sunLight                = GameObject.Find("Sun").GetComponent<Light>();
    m_timeTextMesh            = GameObject.Find("TimeText").GetComponent<tk2dTextMesh>();
    m_fuelTextMesh            = GameObject.Find("FuelText").GetComponent<tk2dTextMesh>();
    m_fuelPercentMesh         = GameObject.Find("FuelPercent").GetComponent<tk2dTextMesh>();
    m_fuelTextShadowMesh      = GameObject.Find("FuelTextShadow").GetComponent<tk2dTextMesh>();
    m_fuelPercentShadowMesh   = GameObject.Find("FuelPercentShadow").GetComponent<tk2dTextMesh>();
    m_fuelBar                 = GameObject.Find("FuelBar").GetComponent<tk2dSlicedSprite>();
    m_fuelBarWidth            = m_fuelBar.dimensions.x;
    m_resupplyPointParent     = GameObject.Find("ResupplyPoints").transform;
    m_mapBounds               = GameObject.Find("PatrolBounds").GetComponent<BoxCollider>().bounds;
  }

  void Start() {

    // Initialises Patrol if its resupply list was never set up.
    if (Patrol.Instance.m_resupplyPoints == null) {
      Patrol.Instance.Init();
    }
    // Time.timeScale is not reset after level load, 
    // so in case we were paused, un-pause.
    Time.timeScale = 1f;

    if (Patrol.Instance.m_progress == 0f) {
      // Resupply points are stored as child indices of ResupplyPoints, so markers can be rebuilt
      // from them after a reload.
      Patrol.Instance.m_resupplyPoints = Extensions.GetRandomInts(new Vector2(0, m_resupplyPointParent.childCount), Patrol.Instance.m_resupplyCount);
      // Create a few convoy reports and initialize ConvoySpotMarkers
      for (int i = 1; i <= UnityEngine.Random.Range(2, 4); i++) {
        Patrol.Instance.m_convoyReports.Add(GetUnusedPointIndex());
        Patrol.Instance.m_convoyReportTimes.Add(0);
      }
      SetNextConvoySpotTime();
    }

    // create the resupply markers...
    Transform parentObject = new GameObject("Resupply Markers").transform;
    // Each marker is named with its child index; Resupply parses that name to know which point to
    // remove.
    m_resupplyMarkers = new List<GameObject>();
    foreach (int idx in Patrol.Instance.m_resupplyPoints) {
      GameObject resupplyMarker = (GameObject)Instantiate(m_resupplyMarker, m_resupplyPointParent.GetChild(idx).transform.position, Quaternion.identity);
      resupplyMarker.name = idx.ToString();
      resupplyMarker.transform.parent = parentObject;
      m_resupplyMarkers.Add(resupplyMarker);
    }

    // create convoy spot markers...
    new GameObject("Convoy Spotted Markers");
    // m_convoyReports and m_convoyReportTimes are parallel lists, read at the same index.
    for (int i = 0; i < Patrol.Instance.m_convoyReports.Count; i++) {
      ConvoySpotMarker.Add(Patrol.Instance.m_convoyReports[i], Patrol.Instance.m_convoyReportTimes[i]);
    }

    // source the destination if starting
    if (Patrol.Instance.m_progress == 0f) {
      // A fresh patrol heads first for InitialDestination; the stored target destination is
      // applied below.
      PatrolSubIcon.SetDestination(GameObject.Find("InitialDestination").transform.position);
    }

    m_homeBaseMarker = GameObject.Find("HomeBaseMarker").transform;

    CameraFade.FadeInFromBlack(1f);
    SoundManager.Instance.FadeInSounds(1.5f);
    GameSettings.Instance.m_lightRig = Lighting.e_LightRig.Random;
    GameSettings.Instance.m_timeScale = 1f;
    PatrolSubIcon.SetDestination(Patrol.Instance.m_targetDestination);
    PositionMapCamera();
    UpdateAmmoText();
  }

  /// <summary>
  /// Looks up AmmoText by name on every call; it runs at Start and after each resupply.
  /// </summary>
  private void UpdateAmmoText() {
    tk2dTextMesh ammoTextMesh = GameObject.Find("AmmoText").GetComponent<tk2dTextMesh>();
    ammoTextMesh.text = "torpedoes: " + Patrol.Instance.m_torpedoes + 
                        "        shells: " + Patrol.Instance.m_shells +
                        "        decoys: " + Patrol.Instance.m_decoys;
    
  }

  /// <summary>
  /// The order matters: the end and engagement checks run before the clock advances, and the fuel
  /// check returns before any scheduling or redraw.
  /// </summary>
  void Update() {

    // If the patrol has ended, then we're just waiting for the level to change...
    if (Patrol.Instance.m_endState == Patrol.PatrolEndState.Complete) {
      return;
    }

    if (m_convoyEngaged) {
      return;
    }

    // Progress is counted in game minutes: 600 per real second is 10 game hours per second.
    // Because it uses Time.deltaTime, the clock stops whenever the time scale is zero.
    Patrol.Instance.m_progress += Time.deltaTime * 600f;
    if (Patrol.Instance.m_fuel <= 0f) {
      if (!m_patrolEnded) {
        m_patrolEnded = true;
        StartCoroutine(OutOfFuel());
      }
      return;
    }

    // has a convoy been spotted?
    if (Patrol.Instance.m_progress >= Patrol.Instance.m_nextConvoyReportedTime) {
      int idx = GetUnusedPointIndex();
      ConvoySpotMarker.Add(idx, (int)Patrol.Instance.m_progress);
      Patrol.Instance.m_convoyReports.Add(idx);
      Patrol.Instance.m_convoyReportTimes.Add((int)Patrol.Instance.m_progress);
      SetNextConvoySpotTime();
    }

    // has a convoy encounter been triggered?
    if (Patrol.Instance.m_timeToNextEncounter <= 0f && Patrol.Instance.m_progress > 24*60f && !m_suppressConvoyEncounters) {
      StartCoroutine(ConvoySpotted());
    }

    CheckFuelRangeToBase();

    // The progress minutes become a TimeSpan: 2000 minutes is 1 day 09:20, which the header shows
    // as "Day 2, 09:20".
    TimeSpan span = TimeSpan.FromMinutes(Patrol.Instance.m_progress);
    UpdateHeader(span);
    SetLighting(span);
  }

  /// <summary>
  /// Returns a ResupplyPoints child index that no convoy report or resupply point uses, retrying
  /// through recursion. Example with 12 children: 8 reports + 3 points = 11 ≥ 11, so the reports
  /// and their times are cleared. After both checks the remaining points take at most childCount-2
  /// slots, so a free index exists and the retries end.
  /// </summary>
  public int GetUnusedPointIndex() {

    // if we don't have enough resupplyPoints to avoid repeats, clear out the list
    if (Patrol.Instance.m_convoyReports.Count + Patrol.Instance.m_resupplyPoints.Count >= Instance.m_resupplyPointParent.childCount - 1) {
      Patrol.Instance.m_convoyReports.Clear();
      Patrol.Instance.m_convoyReportTimes.Clear();
    }
    if (Patrol.Instance.m_resupplyPoints.Count >= Instance.m_resupplyPointParent.childCount - 1) {
      Patrol.Instance.m_resupplyPoints.Clear();
    }

    int idx = UnityEngine.Random.Range(0, Instance.m_resupplyPointParent.childCount);
    if (Patrol.Instance.m_convoyReports.Contains(idx) || Patrol.Instance.m_resupplyPoints.Contains(idx)) {
      return GetUnusedPointIndex();
    }
    return idx;
  }

  private void SetNextConvoySpotTime() {
    // The int overload excludes its maximum, so this gives 5 to 9 days. For 7 days from progress
    // 3000, the next report lands at 3000 + 7*1440 = 13080.
    int daysAhead = UnityEngine.Random.Range(5,10);
    int reportTime = (int)Patrol.Instance.m_progress + (daysAhead * 60 * 24);
    Patrol.Instance.m_nextConvoyReportedTime = reportTime;
  }

  #region resupply stuff
  /// <summary>
  /// Waits until the patrol clock, not real time, has advanced by duration minutes; it stalls for
  /// as long as the clock is not moving.
  /// </summary>
  public static IEnumerator WaitForProgress(float duration) {
    float end = Patrol.Instance.m_progress + duration;
    while (Patrol.Instance.m_progress < end) {
      yield return 0;
    }
  }

  /// <summary>
  /// Asks whether to resupply at the touched marker. On yes, it removes the point, refuels and
  /// waits out repairs on the patrol clock, then applies Patrol.Resupply. The game stays paused
  /// while the question is up.
  /// </summary>
  public IEnumerator Resupply(GameObject resupplyMarker) {

    m_touchedResupplyMarker = resupplyMarker;
    Pause();
    int duration = Patrol.Instance.GetResupplyDuration();
    // TotalHours of the duration; for example, 960 minutes reads as "16", while a duration that is
    // not a whole number of hours shows decimals.
    string hrs = "" + TimeSpan.FromMinutes(duration).TotalHours;

    yield return StartCoroutine(GUIYesNoBox.Instance.QueryUser("Stop for resupply/repairs?\nIt will take about " + hrs + " hours."));

    if (GUIYesNoBox.Instance.m_response) {
      // hiding behind a spread
      if (Patrol.Instance.m_timeToNextEncounter < (duration + 120)) {
        Patrol.Instance.m_timeToNextEncounter += 120;
      }

      float startTime = Patrol.Instance.m_progress;
      float endTime = Patrol.Instance.m_progress + duration;

      PatrolSubIcon.StopSub();

      // update our state so we no longer have this resupply point to hit
      int idx = int.Parse(m_touchedResupplyMarker.name);
      foreach (int pntidx in Patrol.Instance.m_resupplyPoints) {
        if (pntidx == idx) {
          // The break is required: removing from the list while its foreach keeps going would
          // invalidate the enumerator.
          Patrol.Instance.m_resupplyPoints.Remove(pntidx);
          break;
        }
      }

      Destroy(m_touchedResupplyMarker);
      // Unpausing lets the clock run again, which is what drives the progress bar and the waits
      // below.
      Unpause();

      // start the resupply animations...
      StartCoroutine(GUIProgressBar.Instance.Display(
        "Resupplying...",
        "Resupply complete!",
        delegate() { 
          // Fraction of the resupply elapsed: 0 at startTime, 1 at endTime.
          return (Patrol.Instance.m_progress - startTime) / (endTime - startTime); 
        }
      ));
      StartCoroutine(Patrol.Refuel(duration));

      // Each pass waits 12 game hours, then 4 more per destroyed location, before endTime is
      // checked again.
      while (Patrol.Instance.m_progress < endTime) {

        yield return StartCoroutine(WaitForProgress(12*60));

        // repair 1 damage per 4 hours
        foreach (SubDamage.e_Location loc in Patrol.Instance.m_subDestroyedLocations) {
          GUIProgressBar.Instance.SetText("Repairing " + loc.ToString() + "...");
          yield return StartCoroutine(WaitForProgress(4 * 60));
        }

        GUIProgressBar.Instance.SetText("Resupply complete! ");
        yield return 0;
      }

      // re-enable the sub, apply the resupply in Patrol
      PatrolSubIcon.StartSub();
      Patrol.Instance.Resupply();
      UpdateAmmoText();

      // Re-arms the fuel range warning now that fuel has been refilled.
      m_rangeToBaseWarned = false;
    }
    // Also reached when the player declines, so the pause above is always released.
    Unpause();

    yield return 0;
  }

  /// <summary>
  /// Builds a colour-tagged summary of model, ammo and destroyed sections for GUIInfoBox, and
  /// unpauses when the box closes.
  /// </summary>
  public IEnumerator ShowSubStatus() {
    string red   = "^cF00F";
    string green = "^c0F0F";
    string white = "^cFFFF";
    string blue  = "^c9DFF";
    string msg = blue + "Your sub's status:\n\n";
    msg += blue + "Model: " + white + Patrol.Instance.m_subType + "\n\n";
    msg += green + "ammo:\n";
    msg += white + "torpedoes: " + Patrol.Instance.m_torpedoes;
    msg += "     shells: " + Patrol.Instance.m_shells;
    msg += "     decoys: " + Patrol.Instance.m_decoys;
    msg += "\n\n";
    msg += red + "Damaged sections:\n";
    if (Patrol.Instance.m_subDestroyedLocations.Count == 0) {
      msg += green + "none";
    }
    else {
      msg += white;
      int columnCount = 0;
      for (int i=0; i<Patrol.Instance.m_subDestroyedLocations.Count; ++i) {
        columnCount++;
        SubDamage.e_Location loc = Patrol.Instance.m_subDestroyedLocations[i];
        msg += StringLib.CamelToSpaces(loc.ToString());
        // Adds spacing after the first three names in a row and a newline after the fourth, so
        // rows hold four names.
        if (columnCount <= 3) {
          msg += "       ";
        }
        else {
          columnCount = 0;
          msg += "\n";
        }
      }
      msg += "\n\n";
      msg += red + "These can be repaired at\nthe next resupply rendezvous.";
    }

    yield return StartCoroutine(GUIInfoBox.Instance.Display(msg));

    GameSettings.Instance.Unpause();
    yield return 0;
  }

  #endregion resupply stuff

  /// <summary>
  /// Opens the patrol menu and hides any open yes/no box, replacing the menu's reactivation list
  /// with just that box so the menu can bring it back.
  /// </summary>
  public void MenuButtonPressed() {
    MenuPatrol.Instance.ShowMenu();

    // hide this just in case it's up...
    GameObject boxObj = GameObject.Find("MenuYesNoBox(Clone)");
    if (boxObj) {
      MenuPatrol.Instance.m_reactivateObjects = new List<GameObject>();
      MenuPatrol.Instance.m_reactivateObjects.Add(boxObj);
      boxObj.SetActive(false);
    }
  }

  private IEnumerator AmmoBarPressed() {
    Pause();
    // Refreshes the score card before the status box is shown.
    Patrol.UpdateScoreCard();
    yield return StartCoroutine(GUIPatrol.Instance.ShowSubStatus());
    Unpause();
  }

  /// <summary>
  /// Pauses without pausing sounds.
  /// </summary>
  public void Pause() {
    Pause(false);
  }

  public void Pause(bool pauseSounds) {
    GameSettings.Instance.Pause(pauseSounds);
  }

  public void Unpause() {
    GameSettings.Instance.Unpause();
  }

  /// <summary>
  /// Sets time of day and sun intensity from the clock. With the defaults, sunrise runs 5 to 9, day
  /// 9 to 18, sunset 18 to 22, and night otherwise. At 07:00, light = (7-5)/4 = 0.5, so intensity =
  /// lerp(0.4, 1, 0.5) = 0.7.
  /// </summary>
  private void SetLighting(TimeSpan span) {
    float hourOfDay = span.Hours + (span.Minutes/60f);

    float duration = (m_daylightHours.y-m_daylightHours.x) + m_daylightFadeDuration;
    // Fraction through the 5 to 22 span (17 hours): at 12:00 it is 7/17 ≈ 0.41; it is 0 before
    // 05:00 and 1 after 22:00.
    m_daylightValue = Mathf.Clamp(hourOfDay - m_daylightHours.x, 0f, duration) / duration;

    float lightValue = 0f;
    GameSettings.Instance.m_timeOfDay = Lighting.e_TimeOfDay.Night;
    if (hourOfDay > m_daylightHours.x && hourOfDay < m_daylightHours.y + m_daylightFadeDuration) {
      if (hourOfDay > m_daylightHours.y) {
        // Fades from 1 down to 0 over the fade hours; at 20:00 it is 1 - 2/4 = 0.5.
        lightValue = 1f - ((hourOfDay-m_daylightHours.y) / m_daylightFadeDuration);
        GameSettings.Instance.m_timeOfDay = Lighting.e_TimeOfDay.Sunset;
      }
      else if (hourOfDay < m_daylightHours.x+m_daylightFadeDuration) {
        lightValue = (hourOfDay-m_daylightHours.x) / m_daylightFadeDuration;
        GameSettings.Instance.m_timeOfDay = Lighting.e_TimeOfDay.Sunrise;
      }
      else {
        lightValue = 1f;
        GameSettings.Instance.m_timeOfDay = Lighting.e_TimeOfDay.Daytime;
      }
    }
    m_currentLightValue = lightValue;
    m_sunLight.intensity = Mathf.Lerp(m_lightRange.x, m_lightRange.y, lightValue);
  }

  #region patrol end/convoy spotted
  /// <summary>
  /// Ends the patrol. It deletes the save, records the end state (Complete makes Update return
  /// early), may advance progress, saves the local score, shows the score and stats, offers a
  /// leaderboard entry, then loads the Wrapper scene.
  /// </summary>
  public IEnumerator PatrolFinished(Patrol.PatrolEndState endState) {

    Pause();

    // since we're exiting, delete the saved game
    Patrol.DeleteSave();

    Patrol.Instance.m_endState = endState;
    Patrol.UpdateScoreCard();

    // if the user just completed a warpatrol that they're playing, advance progress
    if ((int)GameSettings.Difficulty == GameSettings.GetProgress(GameSettings.e_GameType.Patrol) &&
        ScoreCard.Instance.m_shipsSunk.Count > 0) {
      GameSettings.AdvanceProgress(GameSettings.e_GameType.Patrol);
    }    

    GameStats.Stop();

    // save the score and display the scorecard
    Highscores.SaveLocalPatrolScore();

    yield return StartCoroutine(ScoreCard.Instance.ShowScoreSheet("Patrol Ended. Final Score:", "Day"));

    yield return StartCoroutine(GameStats.Instance.DisplayStats());
    // Custom-difficulty patrols are not checked against the online leaderboard.
    if (GameSettings.Difficulty < GameSettings.e_Difficulty.Custom) {
      int score = ScoreCard.GetTotalScore();
      if (score > 0) {
        yield return StartCoroutine(Highscores.Instance.GetMinLeaderboardScore(GameSettings.Difficulty, GameSettings.Instance.m_gameType, GameSettings.GetGameIndex()));
        if (ScoreCard.GetTotalScore() > Highscores.Instance.m_minHighScore) {
          // we made it to the highscores list!
          yield return StartCoroutine(GameStats.Instance.AskSaveNetworkHighScore(score, 0f));
        }
      }
    }
    LoadingScreen.loadLevel("Wrapper");
  }

  /// <summary>
  /// Returns an empty string only for 1, so 0 and 2 both get "s".
  /// </summary>
  private string pluralize(int val) {
    if (val == 1) {
      return string.Empty;
    }
    return "s";
  }

  /// <summary>
  /// Rescue chance falls linearly from 1 at 25 units from base to 0.5 at 325 units and beyond. At
  /// 175 units: rangeValue = 1 - 150/300 = 0.5, chance = 0.75, so a roll of 0.25 or more rescues.
  /// </summary>
  public bool RollForRescue(float rangeToBase) {
    float minChance = 0.5f;
    float maxChance = 1f;
    float farDist = 300f;
    float closeDist = 25f;
    float rangeValue = Mathf.Clamp01(1f - (rangeToBase - closeDist)/farDist);
    float rescueChance = Mathf.Lerp(minChance, maxChance, rangeValue);
    float roll = UnityEngine.Random.Range(0f, 1f);
    bool rescued = roll >= (1f-rescueChance);
    Debug.Log("rangetoBase: " + rangeToBase + " rangeValue: " + rangeValue + " rescue Chance: " + rescueChance + " roll: " +roll + " rescued: " + rescued);
    return rescued;
  }

  /// <summary>
  /// Stops the sub, reports empty fuel, and after one second rolls for rescue by distance to base;
  /// the outcome picks between the Complete and Sunk end states.
  /// </summary>
  public IEnumerator OutOfFuel() {
    PatrolSubIcon.StopSub();
    yield return StartCoroutine(GUIInfoBox.Instance.Display("You've run out of fuel."));

    yield return StartCoroutine(Extensions.WaitForSeconds(1f));

    bool rescued = RollForRescue(GetRangeToBase());
    if (rescued) {
      string msg = "Kriegsmarine HQ was able to locate and rescue your boat.\nYou and your crew live to fight another day.";
      yield return StartCoroutine(GUIInfoBox.Instance.Display(msg));

      StartCoroutine(PatrolFinished(Patrol.PatrolEndState.Complete));
    }
    else {
      string msg = "Your boat was lost at sea and never heard from again.";
      yield return StartCoroutine(GUIInfoBox.Instance.Display(msg));

      StartCoroutine(PatrolFinished(Patrol.PatrolEndState.Sunk));
    }

    yield return 0;
  }

  /// <summary>
  /// Asks whether to finish the patrol; on yes, it stops the sub and starts PatrolFinished without
  /// waiting for it.
  /// </summary>
  public IEnumerator ReturnedToBase() {
    Pause();

    string msg = "Return to base and complete your Patrol?";
    yield return StartCoroutine(GUIYesNoBox.Instance.QueryUser(msg));
    if (GUIYesNoBox.Instance.m_response) {
      PatrolSubIcon.StopSub();

      StartCoroutine(PatrolFinished(Patrol.PatrolEndState.Complete));
    }
    Unpause();
  }


  /// <summary>
  /// Handles an encounter: counts it, schedules the next one, saves, and asks whether to engage the
  /// convoy from Convoy.GetShipCounts (x transports, y escorts).
  /// </summary>
  public IEnumerator ConvoySpotted() {
    
    Patrol.Instance.m_encounterCount++;
    Pause();
    Patrol.Instance.SetNextEncounterTime();
    Patrol.Instance.Save();
    GUIProgressBar.Instance.Close();

    // Records whether the sub is on a convoy-spot marker, and removes that marker.
    Patrol.Instance.m_convoySpotted = PatrolSubIcon.m_currentConvoySpot != null;
    if (PatrolSubIcon.m_currentConvoySpot != null) {
      PatrolSubIcon.m_currentConvoySpot.Remove();
    }

    Patrol.m_convoyShipCounts = Convoy.GetShipCounts();

    // With 3 transports and 0 escorts, the message reads "3 transports with no escorts."; with 0
    // transports it ends in "No transports in sight".
    string escortCount = Patrol.m_convoyShipCounts.y.ToString();
    if (escortCount == "0") {
      escortCount = "no";
    }
    string msg = "Convoy spotted! Lookouts report\n";
    if (Patrol.m_convoyShipCounts.x > 0f) {
      msg += Patrol.m_convoyShipCounts.x + " transport" + pluralize((int)Patrol.m_convoyShipCounts.x) + " with ";
    }
    msg += escortCount + " escort" + pluralize((int)Patrol.m_convoyShipCounts.y);
    if (Patrol.m_convoyShipCounts.x == 0f) {
      msg += ".\nNo transports in sight";
    }
    msg += ".\nEngage?";

    yield return StartCoroutine(GUIYesNoBox.Instance.QueryUser(msg));
    if (GUIYesNoBox.Instance.m_response) {
      // Freezes Update for the rest of this scene.
      m_convoyEngaged = true;
      // Where the zoom starts; the camera moves from here to the sub icon.
      m_zoomStartPosition = m_mapCamera.transform.position;
      PatrolSubIcon.StopSub();
      SoundManager.Instance.PlayClip("DiveKlaxon");
      StartCoroutine(GUIInfoBox.Instance.Display("Engaging convoy. Battle stations!", false));
      yield return StartCoroutine(Extensions.WaitForSeconds(1f));
      StartCoroutine(ZoomToEngagement());
      Unpause();
    }
    else {
      Unpause();
    }
  }

  /// <summary>
  /// Shrinks the map camera each frame until its size reaches m_zoomRange.x, then loads
  /// RandomMission. Along the way, volume and camera position track the zoom and the screen fades
  /// to black.
  /// </summary>
  private IEnumerator ZoomToEngagement() {
    while (m_mapCamera.GetComponent<Camera>().orthographicSize > m_zoomRange.x) {

      // accelerate into battle...
      m_zoomRate += 1.5f;
      m_mapCamera.GetComponent<Camera>().orthographicSize += -m_zoomRate*Time.deltaTime;

      // where the camera size lies in m_zoomRange: 1 at its far end, 0 at its near end
      float zoomValue = (m_mapCamera.GetComponent<Camera>().orthographicSize - m_zoomRange.x) / (m_zoomRange.y - m_zoomRange.x);
      // Volume follows zoomValue but never goes above the player's volume setting.
      AudioListener.volume = Mathf.Clamp(zoomValue, 0f, GameSettings.Instance.m_volume);
      // At zoomValue 1 the camera stays at its start; at 0 it sits on the sub. A z of -10 keeps it
      // in front of the map.
      Vector3 camPos = Vector3.Lerp(m_zoomStartPosition, m_subIcon.transform.position, (1f - zoomValue));
      camPos.z = -10f;
      m_mapCamera.transform.position = camPos; 
      CameraFade.SetScreenOverlayColor(Color.Lerp(new Color(0, 0, 0, 0f), new Color(0, 0, 0, 1f), (1f-zoomValue))); 
      yield return 0;
    }

    // the camera is in range of the sub, and we proceed into a combat level...
    LoadingScreen.loadLevel("RandomMission");
  }

  #endregion patrol end/convoy spotted

  public static Bounds MapBounds {
    get { return Instance.m_mapBounds; }
  }

  /// <summary>
  /// Centres the camera on the sub, clamped so the view stays inside the map bounds. The
  /// orthographic size is the half height and size times aspect is the half width: with size 100
  /// and aspect 1.5, bounds shrink by 150 on x and 100 on y.
  /// </summary>
  public void PositionMapCamera() {
    Vector3 pos = m_subIcon.transform.position;
    pos.z = -10f;

    Bounds bounds = m_mapBounds;
    float size    = m_mapCamera.GetComponent<Camera>().orthographicSize;
    float buff    = size * GameSettings.Instance.m_aspectRatio;
    bounds.min    = new Vector3(bounds.min.x + buff, bounds.min.y + size, 0);
    bounds.max    = new Vector3(bounds.max.x - buff, bounds.max.y - size, 0);

    pos.x = Mathf.Clamp(pos.x, bounds.min.x, bounds.max.x);
    pos.y = Mathf.Clamp(pos.y, bounds.min.y, bounds.max.y);

    m_mapCamera.transform.position = pos;
  }

  /// <summary>
  /// Writes the clock, fuel tonnes and fuel percent (both the text meshes and their shadows), then
  /// colours and sizes the fuel bar by the fuel fraction.
  /// </summary>
  private void UpdateHeader(TimeSpan span) {
    m_timeTextMesh.text = "Day " + 
                          (span.Days+1) + 
                          ", " + 
                          span.Hours.ToString("D2") + 
                          ":" + 
                          span.Minutes.ToString("D2");

    string fuelText = Patrol.Instance.m_fuel.ToString("F2") + " t";
    m_fuelTextMesh.text = fuelText;
    m_fuelTextShadowMesh.text = fuelText;

    float fuelLevel = Patrol.Instance.m_fuel/Patrol.m_maxFuel;
    // The percent is truncated, so a fraction of 0.759 shows "(75%)".
    string fuelPercent = "(" + ((int)(fuelLevel*100)).ToString() + "%)";
    m_fuelPercentMesh.text = fuelPercent;
    m_fuelPercentShadowMesh.text = fuelPercent;

    Color barColor;
    // At fraction 0.75 the bar colour is halfway from yellow to green; at 0.25 it is halfway from
    // red to yellow.
    if (fuelLevel >= .5f) {
      barColor = Color.Lerp(Color.yellow, Color.green, (fuelLevel - .5f) * 2);
    }
    else {
      barColor = Color.Lerp(Color.red, Color.yellow, (fuelLevel*2));
    }
    m_fuelBar.color = barColor;
    m_fuelBar.dimensions = new Vector2(m_fuelBarWidth*fuelLevel, m_fuelBar.dimensions.y);
  }
  private IEnumerator WarnBaseRange(string msg) {
    Pause();
    yield return StartCoroutine(GUIInfoBox.Instance.Display(msg));
    Unpause();
  }
  /// <summary>
  /// Margin = fuel range / distance to base. For example, 110/100 = 1.1 gives the "just enough"
  /// warning and 90/100 = 0.9 gives the resupply warning. At zero distance the float division
  /// yields infinity or NaN, neither of which is ≤ 1.2, so no warning fires.
  /// </summary>
  private float CheckFuelRangeToBase() {
    float fuelRange = Patrol.GetFuelRange();
    float rangeToBase = GetRangeToBase();
    float rangeMargin = fuelRange/rangeToBase;
    if (!m_rangeToBaseWarned && rangeMargin <= 1.2f) {
      string msg = "Warning: You have just enough fuel to make it back to base.\nYou should head for home base immediately!";
      if (rangeMargin < 1f) {
        msg = "Warning: You do not have enough fuel to make it back to base.\nYou should head for the nearest resupply point immediately!";
      }
      StartCoroutine(WarnBaseRange(msg));
      m_rangeToBaseWarned = true;
    }
    return rangeMargin;
  }
  /// <summary>
  /// Straight-line distance in world units from the sub icon to the home base marker.
  /// </summary>
  private float GetRangeToBase() {
    return Vector3.Distance(PatrolSubIcon.Instance.transform.position, m_homeBaseMarker.position);
  }

  /// <summary>
  /// Always returns false.
  /// </summary>
  public static bool TouchedGUI() {
    return false;
  }
}
