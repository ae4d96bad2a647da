using UnityEngine;

/**
 * A convoy report on the patrol map (on GUIPatrol's m_ConvoySpotMarker prefab), at one of the map's
 * points. The sub reaching it makes it PatrolSubIcon.m_currentConvoySpot.
 */
public class ConvoySpotMarker : MonoBehaviour {

  public int m_pointIndex;
  /// <summary>
  /// Patrol progress (game minutes) when the convoy was reported.
  /// </summary>
  public int m_reportTime;

  /// <summary>
  /// Places a marker at the report point (a child of GUIPatrol's resupply point parent), under the
  /// "Convoy Spotted Markers" object.
  /// </summary>
  public static ConvoySpotMarker Add(int pointIndex, int reportTime) {
    Vector3 pos = GUIPatrol.Instance.m_resupplyPointParent.GetChild(pointIndex).position;
    GameObject markerObj = (GameObject)Instantiate(GUIPatrol.Instance.m_ConvoySpotMarker, pos, Quaternion.identity);
    markerObj.transform.parent = GameObject.Find("Convoy Spotted Markers").transform;
    ConvoySpotMarker marker = markerObj.GetComponent<ConvoySpotMarker>();
    marker.m_pointIndex = pointIndex;
    marker.m_reportTime = reportTime;
    return marker;
  }

  /// <summary>
  /// Drops the report from the patrol and the marker from the map.
  /// </summary>
  public void Remove() {
    for (int i = 0; i < Patrol.Instance.m_convoyReports.Count; i++) {
      if (Patrol.Instance.m_convoyReports[i] == m_pointIndex && Patrol.Instance.m_convoyReportTimes[i] == m_reportTime) {
        Patrol.Instance.m_convoyReports.RemoveAt(i);
        Patrol.Instance.m_convoyReportTimes.RemoveAt(i);
        break;
      }
    }
    Destroy(gameObject);
  }
}
