/*
 * Each frame, tints every renderer under objects tagged Submersible by depth below y = 0, fading
 * linearly from white to dark blue-grey at m_maxDepth and deeper. Awake must set the static range
 * and colours before Update reads them.
 */
using UnityEngine;

public class UnderwaterLighting : MonoBehaviour {
    /// <summary>
    /// Static, so every instance shares one set, and each instance's Awake rewrites it.
    /// </summary>
    private static float m_maxDepth;
    private static Color m_minDepthColor;
    private static Color m_maxDepthColor;

    private void Awake() {
        m_maxDepth = 50.0f;
        m_minDepthColor = new Color(1.0f, 1.0f, 1.0f);
        m_maxDepthColor = new Color(0.1f, 0.1f, 0.15f);
    }

    private void Update() {
        GameObject[] objects = GameObject.FindGameObjectsWithTag("Submersible");

        foreach (GameObject obj in objects) {
            Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
            Color color = new Color(1.0f, 1.0f, 1.0f);

            // Objects at or above the surface keep plain white.
            if (obj.transform.position.y < 0.0f) {
                // Depth is the distance below y = 0 as a fraction of m_maxDepth, at most 1; y = -25
                // gives 0.5, so the colour is (0.55, 0.55, 0.575).
                float factor = Mathf.Clamp01(Mathf.Abs(obj.transform.position.y) / m_maxDepth);
                color = m_minDepthColor - (m_minDepthColor - m_maxDepthColor) * factor;
            }

            foreach (Renderer rend in renderers) {
                // Unity's material property gives each renderer its own copy, so the tint does not
                // change other objects sharing the asset.
                rend.material.SetColor("_Color", color);
            }
        }
    }
}
