using UnityEngine;

//Red or Yellow sphere and tracking line for ships sunk after being spotted
public class LastKnownPosition : MonoBehaviour {

    public Vector3 m_lastKnownPosition;
    public Vector3 m_lastKnownHeading;
    public Vector3 m_estimatedPosition;
    public float m_lastKnownSpeed;
    public static Color m_red = new Color(0.543f, 0f, 0f, 0.5625f);
    public static Color m_yellow = new Color(0.4375f, 0.316f, 0f, 0.5625f);

    Transform LKTMarker;
    Transform ETMarker;
    Transform LKTMesh;

    //Line from ship to target
    LineGenerator m_line;
    //Line showing bearing from sub to estimated position
    LineGenerator m_pointerLine;
    /// <summary>
    /// Countdown in seconds; markers and lines refresh only every 0.1s.
    /// </summary>
    float m_lastSlowUpdate = 0.1f;

    void Awake() {
        LKTMarker = transform.FindChild("LKTMarker");
        LKTMesh = transform.FindChild("LKTMarker/LKTMesh");
        ETMarker = transform.FindChild("ETMarker");
        m_line = transform.FindChild("Line").GetComponent<LineGenerator>();
        m_pointerLine = transform.FindChild("PointerLine").GetComponent<LineGenerator>();
    }
    void OnSpawned() {
        m_lastKnownPosition = transform.position;
        m_estimatedPosition = transform.position;
        LKTMarker.transform.position = m_lastKnownPosition;
        // Newly spawned markers show the estimate and track line until PositionOnly() hides them.
        PositionOnly(false);
    }
    //Set whether or not the lines appear
    public void PositionOnly( bool state ) {
        ETMarker.gameObject.SetActive(!state);
        m_line.gameObject.SetActive(!state);
    }
    public void PositionOnly() {
        PositionOnly(true);
    }
    void Update() {
        SlowUpdate();
    }
    void SlowUpdate() {
        m_lastSlowUpdate -= Time.deltaTime;
        //Update our estimate based on our other estimate.
        m_estimatedPosition += m_lastKnownHeading * m_lastKnownSpeed * Time.deltaTime;
        if(m_lastSlowUpdate > 0) {
            return;
        }
        m_lastSlowUpdate = 0.1f;
        //Update estimated position without adding weird lag
        ETMarker.transform.position = m_estimatedPosition;
        //How wide to make the line - based on size of the radius circle
        float scale = transform.localScale.x / 10.0f;
        //Build the line from the last known position to the estimate
        m_line.BuildLine(m_lastKnownPosition, m_estimatedPosition, scale);
        //Build the line from the submarine to the EP.
        Vector3 pos;
        pos = SubMovement.Instance.transform.position;
        pos.y = 0;
        Vector3 EP = m_estimatedPosition;
        EP.y = 0;
        // Pointer length is a seventh of the flat distance to the estimate; a 700-unit gap draws a
        // 100-unit line.
        float mag = Vector3.Distance(pos, EP) / 7f;
        // Both points are flattened to y = 0, so the bearing ignores depth.
        Vector3 dir = (EP - pos).normalized;
        m_pointerLine.BuildLine(pos, pos + dir * mag, scale);
    }
    //Change LAST KNOWN COLOR
    public void SetColor(Color color) {
        //Radius color
        LKTMesh.GetComponent<Renderer>().material.color = color;
        //Make line translucent
        color.a = 0.4f;
        //Line color
        m_pointerLine.GetComponent<Renderer>().material.color = color;
    }
}
