/*
 * Each unpaused frame, Update takes the ShipInfo component from SubWeapons' current target,
 * refreshes it, and fills a card of labelled text fields; fields the player does not yet know show
 * "???". Start must run before any of this: it finds the card and the torpedo solution bar by
 * scene object name, records the bar's full size, and registers seven text fields in a dictionary
 * that UpdateField looks up by name. The card is hidden when there is no target, the target has no
 * ShipInfo, the ship is not visible, or the target is behind the current camera. When computer
 * targeting is on, UpdateTargetSolution sizes the bar by targeting accuracy and picks a status
 * message and colours.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUIShipInfo : MonoBehaviour
{
    /// <summary>
    /// Public, but Update resets it to null and reassigns it on every unpaused frame, so a value
    /// set from outside lasts only until then.
    /// </summary>
    public ShipInfo m_ShipInfo;
    
    private GameObject m_shipInfoCard;
    private GameObject m_GUIroot;

    private tk2dSlicedSprite m_torpedoSolutionBar;
	private tk2dTextMesh m_torpedoSolutionText;
	/// <summary>
	/// Full-width size captured in Start; the bar width is later computed as accuracy times this x,
	/// so it must be read before any resizing.
	/// </summary>
	private Vector2 m_torpedoSolutionBarDimensions;

    /// <summary>
    /// Keyed by child object name under "Info/"; stays null when Start finds no ShipInfoCard, and
    /// UpdateInfoCard returns early in that case.
    /// </summary>
    private Dictionary<string, ShipInfoText> m_shipInfoTexts;

    /// <summary>
    /// Filled lazily from the GUI2D object and overwritten in Start by the component on
    /// ShipInfoCard when that object exists; can remain null if neither is found.
    /// </summary>
    private static GUIShipInfo instance;
    public static GUIShipInfo Instance
    {
        get
        {
            if (instance == null)
            {
                var obj = GameObject.Find("GUI2D");
                if (obj)
                {
                    instance = obj.GetComponent<GUIShipInfo>();
                }
            }
            return instance;
        }
    }

    // Specifies a new field with predefined metadata associated with it.
    private void AddTextField(string fieldname, int displayGroup)
    {
		// The card must have a child at "Info/<fieldname>" carrying a tk2dTextMesh.
		var textMesh = m_shipInfoCard.transform.FindChild("Info/"+fieldname).GetComponent<tk2dTextMesh>();

        // Dictionary.Add throws on a duplicate key, so each field name can be registered only
        // once.
        m_shipInfoTexts.Add(fieldname, new ShipInfoText(fieldname, textMesh, displayGroup));
    }

    private void Start()
    {
        var go = GameObject.Find("ShipInfoCard");
        if (go)
        {
			instance = go.GetComponent<GUIShipInfo>();
        }

		var torpedoSolutionBarTransform = GameObject.Find("TorpedoSolutionBar").transform;

		m_torpedoSolutionBar = torpedoSolutionBarTransform.FindChild("Bar").GetComponent<tk2dSlicedSprite>();
		m_torpedoSolutionText = torpedoSolutionBarTransform.FindChild("Text").GetComponent<tk2dTextMesh>();
		m_torpedoSolutionBarDimensions = m_torpedoSolutionBar.dimensions;

		// The bar is visible only when computer targeting is enabled; Update likewise calls
		// UpdateTargetSolution only in that case.
		torpedoSolutionBarTransform.gameObject.SetActive(GameSettings.Instance.m_computerTargeting);

        m_shipInfoCard = GameObject.Find("ShipInfoCard");

        if (m_shipInfoCard)
        {
            m_shipInfoTexts = new Dictionary<string, ShipInfoText>();

            AddTextField("Name", 0); // ship name
            
            AddTextField("Class", 1); // ship class
            AddTextField("Displacement", 2); // displacement in tonnes
            AddTextField("Speed", 2); // speed in knots
            AddTextField("Heading", 2); // heading
            AddTextField("Range", 1); // range in metres from submarine
            AddTextField("Bearing", 1); // bearing from submarine
        }
    }

    public void UpdateField(string field, string value)
    {
        // The indexer throws KeyNotFoundException for a name not registered in Start.
        var shipInfoText = m_shipInfoTexts[field];
        shipInfoText.UpdateValue(value);
    }

    public void UpdateInfoCard()
    {
        if (!m_shipInfoCard)
            return;

        if (!m_ShipInfo)
        {
            DisplayShipInfoCard(false);
            return;
        }
        
        if (!m_ShipInfo.Visible)
        {
            DisplayShipInfoCard(false);
            return;
        }

        Vector3 pos = SubWeapons.Instance.m_targetObject.transform.position;

        Vector3 targetDir = pos - CameraSelect.m_currentCamera.transform.position;
        // A negative dot product means the target lies behind the camera's plane; e.g. forward
        // (0,0,1) and target direction (0,0,-5) give -5, so the card is hidden.
        if (Vector3.Dot(targetDir, CameraSelect.m_currentCamera.transform.forward) < 0)
        {
            DisplayShipInfoCard(false);
            return;
        }

        if (!m_shipInfoCard.activeSelf)
            DisplayShipInfoCard(true);

        // Compare saved values and update where necessary
        string name = "???";
        string shiptype = "???";
        string displacement = "???";
        string speed = "???";
        string heading = "???";
        string range = "???";
        string bearing = "???";

        // The name depends only on the identified flag, not on the info level.
        if (m_ShipInfo.m_identifed)
            name = m_ShipInfo.Name;

        // Info levels are cumulative thresholds: level 5 reveals every field, level 2 only range
        // and bearing, level 0 none of them.
        if (m_ShipInfo.m_knownInfoLevel >= 5)
        {
            shiptype = m_ShipInfo.Type;
            // "N0" formats with group separators and no decimals, e.g. 12500 becomes "12,500 t" in
            // a culture using commas.
            displacement = m_ShipInfo.Displacement.ToString("N0") + " t";
        }

        if (m_ShipInfo.m_knownInfoLevel >= 4)
            speed = Mathf.Round((m_ShipInfo.Speed * 2) * (1f/GameSettings.m_globalSpeedMultiplier)).ToString() + " kt";

        if (m_ShipInfo.m_knownInfoLevel >= 3)
            heading = Mathf.Round(m_ShipInfo.Heading).ToString() + "°";

        if (m_ShipInfo.m_knownInfoLevel >= 2)
            range = Mathf.Round(m_ShipInfo.Range).ToString() + " m";

        if (m_ShipInfo.m_knownInfoLevel >= 1)
            bearing = Mathf.Round(m_ShipInfo.Bearing).ToString() + "°";

        // Each call redraws its text mesh only if the value differs from the one last shown.
        UpdateField("Speed", speed);
        UpdateField("Heading", heading);
        UpdateField("Range", range);
        UpdateField("Bearing", bearing);
        UpdateField("Displacement", displacement);
        UpdateField("Class", shiptype);
        UpdateField("Name", name);
    }

    private void Update()
    {
        // While paused nothing is refreshed, so the card and bar keep their last state.
        if (GameSettings.Instance.m_paused)
            return;

        // Cleared first so a lost target cannot leave stale data behind.
        m_ShipInfo = null;
        
        if (SubWeapons.Instance.m_targetObject)
        {
            m_ShipInfo = SubWeapons.Instance.m_targetObject.GetComponent<ShipInfo>();

            if (m_ShipInfo)
            {
                // Refreshed before UpdateInfoCard so the card reads current values.
                m_ShipInfo.UpdateInfo();
                UpdateInfoCard();
            }
            else
            {
                DisplayShipInfoCard(false);
            }
        }
        else
        {
            DisplayShipInfoCard(false);
        }

		if (GameSettings.Instance.m_computerTargeting)
		{
			UpdateTargetSolution();
		}
    }

    /// <summary>
    /// SetActive is called only when the requested state differs from the current one.
    /// </summary>
    private void DisplayShipInfoCard(bool display)
    {
        if (!m_shipInfoCard)
            return;

        if (display)
        {
            if (!m_shipInfoCard.activeSelf)
            {
                m_shipInfoCard.SetActive(true);
            }
        }
        else
        {
            if (m_shipInfoCard.activeSelf)
            {
                m_shipInfoCard.SetActive(false);
            }
        }
    }

    public void Hide()
    {
        DisplayShipInfoCard(false);
    }

	public void UpdateTargetSolution()
	{
		if (SubWeapons.Instance.m_targetObject)
		{

            // Width is accuracy times the full width with height unchanged; e.g. accuracy 0.4 and
            // full width 200 give 80.
            Vector2 newDimensions = new Vector2(SubWeapons.Instance.m_targetAccuracy*m_torpedoSolutionBarDimensions.x, m_torpedoSolutionBar.dimensions.y);
			m_torpedoSolutionBar.dimensions = newDimensions;

            Color barColour = Color.yellow;
            Color textColour = Color.white;
            textColour.a = 0.75f;
            string displayString = "Calculating Fire solution...";

			// Checked in priority order: submerged periscope, then no torpedoes, then full
			// accuracy. Below full accuracy with the scope up and torpedoes left, the bar stays
			// yellow with "Calculating Fire solution...".
			if (SubMovement.Instance.m_scopeSubmerged)
            {
                barColour = Color.grey;
                textColour = Color.black;
                textColour.a = 0.75f;

                displayString = "Periscope underwater";

                m_torpedoSolutionBar.dimensions = new Vector2(0, m_torpedoSolutionBar.dimensions.y); // slice end cap size
            }

			else if (SubWeapons.Instance.m_torpedoCount == 0)
            {
                barColour = Color.grey;
                textColour = Color.black;
                textColour.a = 0.75f;

                displayString = "out of torpedoes";

                m_torpedoSolutionBar.dimensions = new Vector2(0, m_torpedoSolutionBar.dimensions.y); // slice end cap size
            }
			else if (SubWeapons.Instance.m_targetAccuracy >= 1.0f)
			{

	            if (!SubWeapons.Instance.GetFireAngleIsValid())
	            {
	                displayString = "Beyond fire arc";

	                textColour = Color.black;
	                textColour.a = 0.5f;

	                barColour = Color.red;
	            }
	            else if (m_ShipInfo && m_ShipInfo.Range < Torpedo.m_armingDistance)
	            {
	                displayString = "Inside Arming Range";

	                textColour = Color.black;
	                textColour.a = 0.5f;

	                barColour = Color.red;
	            }
	            else
	            {
	                displayString = "Targeted";

	                barColour = Color.green;

					textColour = Color.white;
	                textColour.a = 1.0f;
	            }
			}

            // Colour is applied only together with a new message; each message here always uses
            // the same colour, so the two stay in step.
            if (m_torpedoSolutionText.text != displayString)
            {
                m_torpedoSolutionText.text = displayString;
				m_torpedoSolutionText.color = textColour;
                m_torpedoSolutionText.Commit();
            }

            // Bar colour is set every frame, unlike the text.
            m_torpedoSolutionBar.color = barColour;
		}
	}

    // One "Name: value" line of the ship card, written into its own TextMesh
    public class ShipInfoText
    {
        private string name;
        private string value;
        private tk2dTextMesh textMesh;
        private bool active = true;
        public ShipInfoText(string theName, tk2dTextMesh theTextMesh, int theDisplayGroup)
        {
            name = theName;
            textMesh = theTextMesh;
        }

        public void UpdateValue(string newValue)
        {
            if (!active)
                return;

            // value starts null, so the first call always writes the mesh; repeated identical
            // values skip the rebuild.
            if (newValue != value)
            {
                value = newValue;

                string valueColour = "^cFFFF"; // white
                string keyColour = "^c9DFF"; // teal

                // Produces e.g. "Range: 1200 m" with the key and value in different colours;
                // Commit rebuilds the mesh so the new text appears.
                textMesh.text = keyColour + name + ": " + valueColour + newValue;
                textMesh.Commit();
            }
        }
    }
}
