using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/**
 * State of the WarPatrol in progress. Lives on the "Patrol" object, kept across level loads, so the
 * patrol map and the encounters it leads into share it; saved to "patrolSave" to be resumed.
 */
public class Patrol : MonoBehaviour {

  public enum PatrolEndState {
    InProgress,
    Complete,
    Sunk
  }

  public enum e_SubType {
    TypeVIIC
  }

  // class data/methods

  /// <summary>
  /// Full tanks, in tonnes.
  /// </summary>
  public static float m_maxFuel = 113f;
  /// <summary>
  /// Tonnes burned per map unit (10 nautical miles): full tanks last 850 units.
  /// </summary>
  public static float m_fuelPerUnit = m_maxFuel / 850f;
  public static int m_maxTorpedoes = 14;
  public static int m_maxShells = 160;
  public static int m_maxDecoys = 6;
  public static int m_saveVersion = 3;

  /// <summary>
  /// Transports (x) and escorts (y) of the convoy being engaged; Convoy builds it from these.
  /// </summary>
  public static Vector2 m_convoyShipCounts;

  // instance data/methods

  public PatrolEndState m_endState;
  public string m_name;
  public DateTime m_startTime;
  public e_SubType m_subType;
  /// <summary>
  /// Game minutes since the patrol began.
  /// </summary>
  public float m_progress;
  public Vector3 m_subPosition;
  public Vector3 m_targetDestination;
  /// <summary>
  /// Child indices of GUIPatrol's resupply points still to be visited; null until Init.
  /// </summary>
  public List<int> m_resupplyPoints;
  public int m_resupplyCount;
  public List<int> m_convoyReports;
  public List<int> m_convoyReportTimes;
  public int m_nextConvoyReportedTime;
  /// <summary>
  /// Game minutes until the next convoy is met.
  /// </summary>
  public float m_timeToNextEncounter;
  public int m_encounterCount;
  /// <summary>
  /// True when the encounter under way is the convoy of a report the sub reached.
  /// </summary>
  public bool m_convoySpotted;
  public int m_torpedoes;
  public int m_shells;
  public int m_decoys;
  public float m_fuel;
  public List<SubDamage.e_Location> m_subDestroyedLocations;

  private static Patrol instance;
  public static Patrol Instance {
    get {
      if (instance == null) {
        GameObject go = GameObject.Find("Patrol");
        if (go) {
          instance = go.GetComponent<Patrol>();
        }
        if (instance == null) {
          instance = new GameObject("Patrol").AddComponent<Patrol>();
        }
      }
      return instance;
    }
  }

  public void OnApplicationQuit() {
    instance = null;
  }

  void Awake() {
    DontDestroyOnLoad(this);
  }

  /// <summary>
  /// Starts the patrol's GameStats and the patrol: the saved one when it was left in progress,
  /// else a fresh one from home base with full tanks and ammo.
  /// </summary>
  public void Init() {
    GameStats.Start();
    if (Load()) {
      return;
    }
    m_endState = PatrolEndState.InProgress;
    m_name = GameSettings.LoadUserName();
    m_startTime = DateTime.Now;
    m_subType = e_SubType.TypeVIIC;
    m_progress = 0f;
    m_subPosition = PatrolSubIcon.Instance.transform.position;
    m_targetDestination = m_subPosition;
    m_resupplyPoints = new List<int>();
    // Easy gets four rendezvous, each harder setting one fewer, never below one.
    m_resupplyCount = Mathf.Clamp(4 - (int)GameSettings.Difficulty, 1, 4);
    m_convoyReports = new List<int>();
    m_convoyReportTimes = new List<int>();
    m_nextConvoyReportedTime = 0;
    m_encounterCount = 0;
    m_convoySpotted = false;
    m_fuel = m_maxFuel;
    m_subDestroyedLocations = new List<SubDamage.e_Location>();
    // full ammo, as after a resupply; the patrol's stats start from nothing
    Resupply();
    GameStats.Instance.convoyCount = 0;
    GameStats.Instance.resupplies = 0;
    SetNextEncounterTime();
  }

  /// <summary>
  /// Field order must match Load and GameSettings.PatchSaveFiles, since the file is read back
  /// positionally.
  /// </summary>
  public void Save() {
    try {
      using (ES2Writer writer = ES2Writer.Create("patrolSave", GameSettings.Instance.m_ES2Settings)) {
        writer.Write<int>(m_saveVersion);
        writer.Write<string>(m_name);
        writer.Write<int>((int)GameSettings.Difficulty);
        writer.Write<string>(m_startTime.ToString());
        writer.Write<float>(m_progress);
        writer.Write<Vector3>(m_subPosition);
        writer.Write<Vector3>(m_targetDestination);
        writer.Write<int>(m_resupplyPoints);
        writer.Write<int>(m_convoyReports);
        writer.Write<int>(m_convoyReportTimes);
        writer.Write<int>(m_encounterCount);
        writer.Write<int>((int)m_subType);
        writer.Write<int>(m_torpedoes);
        writer.Write<int>(m_shells);
        writer.Write<int>(m_decoys);
        writer.Write<float>(m_fuel);
        writer.Write<int>((int)m_endState);
        writer.Write<float>(m_timeToNextEncounter);
        writer.Write<int>(m_nextConvoyReportedTime);
        writer.Write<int>(m_subDestroyedLocations.ConvertAll(loc => (int)loc));
        writer.Save(false);
      }
      GameStats.Instance.Save();
    }
    catch (Exception ex) {
      ErrorHandler.ShowWriteErrorMessage(ex.Message);
    }
  }

  /// <summary>
  /// Reads the saved patrol and its GameStats; false when there is none still in progress (an
  /// encounter that sank the sub saves it ended).
  /// </summary>
  private bool Load() {
    if (!ES2.Exists("patrolSave")) {
      return false;
    }
    int difficulty;
    using (ES2Reader reader = ES2Reader.Create("patrolSave", GameSettings.Instance.m_ES2Settings)) {
      reader.Read<int>();
      m_name = reader.Read<string>();
      difficulty = reader.Read<int>();
      DateTime.TryParse(reader.Read<string>(), out m_startTime);
      m_progress = reader.Read<float>();
      m_subPosition = reader.Read<Vector3>();
      m_targetDestination = reader.Read<Vector3>();
      m_resupplyPoints = reader.Read<List<int>>();
      m_convoyReports = reader.Read<List<int>>();
      m_convoyReportTimes = reader.Read<List<int>>();
      m_encounterCount = reader.Read<int>();
      m_subType = (e_SubType)reader.Read<int>();
      m_torpedoes = reader.Read<int>();
      m_shells = reader.Read<int>();
      m_decoys = reader.Read<int>();
      m_fuel = reader.Read<float>();
      m_endState = (PatrolEndState)reader.Read<int>();
      m_timeToNextEncounter = reader.Read<float>();
      m_nextConvoyReportedTime = reader.Read<int>();
      m_subDestroyedLocations = new List<SubDamage.e_Location>();
      // Saves patched from older versions may have no damaged sections.
      try {
        foreach (int loc in reader.Read<List<int>>()) {
          m_subDestroyedLocations.Add((SubDamage.e_Location)loc);
        }
      }
      catch {
        Debug.Log("Patrol.Load: no damaged sections saved");
      }
    }
    if (m_endState != PatrolEndState.InProgress) {
      return false;
    }
    GameSettings.Difficulty = (GameSettings.e_Difficulty)difficulty;
    GameStats.Instance.Load();
    return true;
  }

  public static void DeleteSave() {
    ES2.Delete("patrolSave");
    ES2.Delete("gameStatsSave");
  }

  /// <summary>
  /// Refills the score card with every ship sunk on the patrol, by the day of its encounter.
  /// </summary>
  public static void UpdateScoreCard() {
    ScoreCard.Instance.m_shipsSunk.Clear();
    foreach (GameStats.ConvoyStats convoy in GameStats.Instance.Convoys) {
      string day = (TimeSpan.FromMinutes(convoy.gameStartTime).Days + 1).ToString();
      for (int i = 0; i < ShipDatabase.ShipTypeCount; i++) {
        ShipInfo info = ShipDatabase.GetShipInfo(i);
        for (int n = 0; n < convoy.shipTypesSunk[i]; n++) {
          ScoreCard.AddShip(new ScoreCard.ScoreShip(day, info.Type.ToString(), info.Displacement));
        }
      }
    }
  }

  /// <summary>
  /// Fills the tanks over the given game minutes of patrol progress.
  /// </summary>
  public static IEnumerator Refuel(float duration) {
    float startTime = Instance.m_progress;
    float startFuel = Instance.m_fuel;
    while (Instance.m_progress < startTime + duration) {
      Instance.m_fuel = Mathf.Lerp(startFuel, m_maxFuel, (Instance.m_progress - startTime) / duration);
      yield return 0;
    }
    Instance.m_fuel = m_maxFuel;
  }

  /// <summary>
  /// Ends a resupply: full ammo and every damaged section repaired.
  /// </summary>
  public void Resupply() {
    m_torpedoes = m_maxTorpedoes;
    m_shells = m_maxShells;
    m_decoys = m_maxDecoys;
    m_subDestroyedLocations.Clear();
    GameStats.Instance.resupplies++;
  }

  /// <summary>
  /// Game minutes a resupply takes: 12 hours, and 4 more per damaged section (as GUIPatrol.Resupply
  /// waits).
  /// </summary>
  public int GetResupplyDuration() {
    return (12 + 4 * m_subDestroyedLocations.Count) * 60;
  }

  /// <summary>
  /// The next convoy is met 2 to 5 days from now.
  /// </summary>
  public void SetNextEncounterTime() {
    m_timeToNextEncounter = UnityEngine.Random.Range(2f, 5f) * 24f * 60f;
  }

  /// <summary>
  /// Map units the fuel left will carry the sub.
  /// </summary>
  public static float GetFuelRange() {
    return Instance.m_fuel / m_fuelPerUnit;
  }
}
