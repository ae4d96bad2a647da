using UnityEngine;
using System.Collections;

/**
 * The sub on the patrol map. Heads for the point the player touches, burning fuel as it goes; reaching
 * a resupply marker, the home base or a convoy report sets off what each one offers.
 */
public class PatrolSubIcon : MonoBehaviour {

  // class data/methods

  /// <summary>
  /// The convoy report the sub last reached; the next encounter is that convoy.
  /// </summary>
  public static ConvoySpotMarker m_currentConvoySpot;

  // instance data/methods

  /// <summary>
  /// Map units per second of game time (at 600 game minutes a second: 10 knots on a 10 nautical
  /// mile unit).
  /// </summary>
  public float m_speed = 10f;
  /// <summary>
  /// The sub is over a marker within this many map units of it.
  /// </summary>
  public float m_touchRadius = 10f;
  private bool m_stopped = false;
  private Camera m_mapCamera;
  private Transform m_homeBaseMarker;
  private Transform m_spotMarkers;      // GUIPatrol.Start makes both parents
  private Transform m_resupplyMarkers;
  private GameObject m_touchedMarker;
  private float m_lastProgress;
  private bool m_started = false;

  private static PatrolSubIcon instance;
  public static PatrolSubIcon Instance {
    get {
      if (instance == null) {
        GameObject go = GameObject.Find("PatrolSubIcon");
        if (go) {
          instance = go.GetComponent<PatrolSubIcon>();
        }
      }
      return instance;
    }
  }

  public void OnApplicationQuit() {
    instance = null;
    m_currentConvoySpot = null;
  }

  void Awake() {
    m_mapCamera = GameObject.Find("MapCamera").GetComponent<Camera>();
    m_homeBaseMarker = GameObject.Find("HomeBaseMarker").transform;
  }

  /// <summary>
  /// Sets the patrol's target, kept inside the map, and moves the destination marker there.
  /// </summary>
  public static void SetDestination(Vector3 destination) {
    destination.x = Mathf.Clamp(destination.x, GUIPatrol.MapBounds.min.x, GUIPatrol.MapBounds.max.x);
    destination.y = Mathf.Clamp(destination.y, GUIPatrol.MapBounds.min.y, GUIPatrol.MapBounds.max.y);
    destination.z = Instance.transform.position.z;
    Patrol.Instance.m_targetDestination = destination;
    GUIPatrol.Instance.m_destinationMarker.position = destination;
  }

  public static void StopSub() {
    Instance.m_stopped = true;
  }

  public static void StartSub() {
    Instance.m_stopped = false;
  }

  /// <summary>
  /// True when the sub is over the marker, on the map's plane.
  /// </summary>
  public bool IsOver(Transform marker) {
    return Vector2.Distance(transform.position, marker.position) <= m_touchRadius;
  }

  void Update() {
    Patrol patrol = Patrol.Instance;

    // a touch on the map, unless a box or menu holds the game, sets the destination
    if (Input.GetMouseButtonDown(0) && !GameSettings.Instance.m_paused && !Menu.IsOpen() && !GUIPatrol.TouchedGUI()) {
      SetDestination(m_mapCamera.ScreenToWorldPoint(Input.mousePosition));
    }

    Vector3 pos = patrol.m_subPosition;
    if (!m_stopped && patrol.m_fuel > 0f) {
      Vector3 newPos = Vector3.MoveTowards(pos, patrol.m_targetDestination, m_speed * Time.deltaTime);
      patrol.m_fuel = Mathf.Max(0f, patrol.m_fuel - Vector3.Distance(pos, newPos) * Patrol.m_fuelPerUnit);
      pos = newPos;
    }
    patrol.m_subPosition = pos;
    transform.position = pos;

    // encounters come as patrol time passes; the first frame only takes the state as it is
    if (m_started) {
      patrol.m_timeToNextEncounter -= patrol.m_progress - m_lastProgress;
    }
    m_lastProgress = patrol.m_progress;

    // Reaching a convoy report: that convoy is met at once.
    if (!m_spotMarkers) {
      m_spotMarkers = GameObject.Find("Convoy Spotted Markers").transform;
      m_resupplyMarkers = GameObject.Find("Resupply Markers").transform;
    }
    foreach (Transform spot in m_spotMarkers) {
      ConvoySpotMarker marker = spot.GetComponent<ConvoySpotMarker>();
      if (IsOver(spot) && marker != m_currentConvoySpot) {
        m_currentConvoySpot = marker;
        patrol.m_timeToNextEncounter = 0f;
      }
    }

    // Reaching the home base or a resupply marker offers what it holds, once on each arrival.
    GameObject touched = null;
    if (IsOver(m_homeBaseMarker)) {
      touched = m_homeBaseMarker.gameObject;
    }
    foreach (Transform marker in m_resupplyMarkers) {
      if (IsOver(marker)) {
        touched = marker.gameObject;
      }
    }
    if (m_started && touched != null && touched != m_touchedMarker) {
      if (touched.transform == m_homeBaseMarker) {
        GUIPatrol.Instance.StartCoroutine(GUIPatrol.Instance.ReturnedToBase());
      }
      else {
        GUIPatrol.Instance.StartCoroutine(GUIPatrol.Instance.Resupply(touched));
      }
    }
    m_touchedMarker = touched;
    m_started = true;
  }
}
