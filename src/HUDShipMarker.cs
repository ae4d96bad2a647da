/*
 * Draws a HUD marker over the ship selected in GUIShipInfo, with range and torpedo time-to-impact
 * text. Each frame, Update picks up the selection, shows or hides the marker by the ship's
 * visibility, then rebuilds the text and tints the shown piece. LateUpdate projects the ship's
 * attach point from the current world camera onto the GUI camera. Start must run first, since it
 * caches the three marker pieces, their materials and the text mesh that the other methods index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HUDShipMarker : MonoBehaviour
{
    Transform m_mesh;

    List<GameObject> m_markerPieces;
    int m_markerIndex;
    List<Material> m_materials;

    ShipInfo m_shipInfo;
    ConvoyDestroyer m_destroyer;

    bool m_active = true;	// the mesh starts shown, so Start's Hide takes it down

    Transform m_followPoint;

    tk2dTextMesh m_textMesh;

    /// <summary>
    /// Expects children named "1", "2" and "3" under HUDShipMarkerMesh. List position i holds piece
    /// i+1, which matches m_markerIndex.
    /// </summary>
    void Start()
    {
        m_mesh = transform.FindChild("HUDShipMarkerMesh");

        m_markerPieces = new List<GameObject>();
        m_markerPieces.Add(m_mesh.FindChild("1").gameObject);
        m_markerPieces.Add(m_mesh.FindChild("2").gameObject);
        m_markerPieces.Add(m_mesh.FindChild("3").gameObject);

        m_materials = new List<Material>();
        m_materials.Add(m_markerPieces[0].GetComponent<Renderer>().material);
        m_materials.Add(m_markerPieces[1].GetComponent<Renderer>().material);
        m_materials.Add(m_markerPieces[2].GetComponent<Renderer>().material);

        m_textMesh = m_mesh.FindChild("TextMesh").GetComponent<tk2dTextMesh>();

        Hide();
    }

    void Update()
    {
        if (m_shipInfo != GUIShipInfo.Instance.m_ShipInfo)
        {
            m_shipInfo = GUIShipInfo.Instance.m_ShipInfo;
        }

        if (!m_shipInfo)
        {
            Hide();
        }
        else if(m_shipInfo.Visible)
        {
            Show(m_shipInfo);
        }
        else
        {
            Hide();
        }

        UpdateText();
        UpdateColor();
    }

    void LateUpdate()
    {
        if (!m_followPoint)
            return;

        Camera cam = CameraSelect.m_currentCamera.GetComponent<Camera>();
        // Maps the world position to screen pixels with the active camera and back to world space
        // with the GUI camera, so the marker sits over the ship on the HUD.
        Vector3 newPos = GUI2D.Instance.m_GUIcamNoZoom.GetComponent<Camera>().ScreenToWorldPoint(cam.WorldToScreenPoint(m_followPoint.position));
        transform.position = newPos;
    }

    void UpdateText()
    {
        string txt = string.Empty;
        // Picks piece 1 when there is no text, 2 for one line, and 3 when both range and impact
        // time are shown. For example, known level 2 with a torpedo 1.5 s out gives "120
        // m\n00:01:50" and piece 3, the last field being hundredths.
        m_markerIndex = 1;
        if (m_active && m_shipInfo)
        {
            if (m_shipInfo.m_knownInfoLevel >= 2)
            {
                m_markerIndex = 2;

                txt += Mathf.Round(m_shipInfo.Range).ToString() + " m";
            }

            float impactT = m_shipInfo.GetTimeToTorpedoImpact();

            // A time of 0 or less is treated as no torpedo running at this ship.
            if (impactT > 0)
            {
                m_markerIndex = 2;

                if (txt != string.Empty)
                {
                    txt += "\n";
                    m_markerIndex = 3;
                }

                TimeSpan t = TimeSpan.FromSeconds(impactT);
                txt += string.Format("{0:D2}:{1:D2}:{2:D2}", t.Minutes, t.Seconds, t.Milliseconds / 10);
            }
        }

        m_textMesh.text = txt;

        //Show only the marker piece for m_markerIndex
        for (int i = 1; i <= 3; i++)
        {
            m_markerPieces[i - 1].SetActive((i == m_markerIndex));
        }
    }

    void UpdateColor()
    {
        Color color = Color.yellow;

        if (m_shipInfo)
        {
            //if dead highlight grey
            if (m_shipInfo.Health <= 0)
            {
                color = Color.gray;
            }
            else if (m_destroyer && !m_destroyer.OkayToDisengage())
            {
                color = Color.red;
            }

            // Only the material of the piece chosen by UpdateText is tinted, so UpdateText must
            // run before this method.
            color.a = 0.5f;
            m_materials[m_markerIndex - 1].color = color;
        }
    }

    public void Show(ShipInfo targetShipInfo)
    {
        m_mesh.gameObject.SetActive(true);

        Transform t = targetShipInfo.transform;

        //check if follow point exists
        m_followPoint = t.FindChild("HUDMarkerAttachPoint");

        //if it doesn't, create the default one
        if (!m_followPoint)
        {
            // Without an attach point, one is made a quarter of the ship's length above its origin
            // and parented to the ship, so later Show calls find and reuse it.
            m_followPoint = new GameObject().transform;
            m_followPoint.name = "HUDMarkerAttachPoint";
            m_followPoint.parent = t;
            m_followPoint.position = t.position + new Vector3(0f, targetShipInfo.Length / 4, 0f);
        }

        //If its an escort, get the destroyer info so we know when its within the redCircle range
        m_destroyer = null;
        if (targetShipInfo.Role == ShipInfo.RoleType.Escort)
        {
            m_destroyer = targetShipInfo.gameObject.GetComponent<ConvoyDestroyer>();
        }


        m_active = true;
    }

    public void Hide()
    {
        // The m_active guard makes repeated calls do nothing after the first. Clearing m_shipInfo
        // lets Update take up the selection again on the next frame.
        if (m_active)
        {
            m_mesh.gameObject.SetActive(false);
            m_shipInfo = null;

            transform.parent = null;

            m_active = false;
        }
    }
}
