/*
 * Plays a one-off collapse effect: Implode loads and instantiates the ImplosionEffect prefab and
 * calls Init, which records the child ring's starting inner radius and starts CollapseRing. Init
 * also deletes the patrol save in patrol mode, and Update holds the submarine's positiony at -250
 * on every frame.
 */
using UnityEngine;
using System.Collections;

public class ImplosionEffect : MonoBehaviour {

    DiscGenerator m_disc;
    float m_maxDiscRadius;
    public float m_collapseTime = 1f;

    public static string m_encodedData = "P+7Qp92z5piNYL46zviCVw8aEHqJoNLDy4wfJ1ljo+h9nj1aHja0w2qg4s6DhrnpxbT87ibsH/2tv2P2GuoS8L2U8HVbHgTZwxhQs6f+upAxE";

    IEnumerator CollapseRing() {
        float startTime = Time.time;
        while(m_disc.m_innerRadius > 0.01f) {
            float elapsedTime = Time.time - startTime;
            float collapseValue = elapsedTime / m_collapseTime;
            if(collapseValue > 1f) {
                collapseValue = 1f;
            }
            // The radius shrinks linearly, e.g. radius 4 with m_collapseTime 1 is 2 at 0.5
            // seconds; clamping the fraction at 1 drives it to 0, which ends the loop.
            m_disc.m_innerRadius = m_maxDiscRadius * (1f - collapseValue);
            m_disc.UpdateMesh();
            yield return 0;
        }
    }

    void Init() {
        m_disc = transform.FindChild( "CollapsingRing" ).GetComponent<DiscGenerator>();
        m_maxDiscRadius = m_disc.m_innerRadius;
        StartCoroutine(CollapseRing());

        if(GameSettings.PatrolMode()) {
            Patrol.DeleteSave();
        }
    }

    void Update() {
        SubMovement.Instance.positiony = -250;
    }

    public static void Implode() {
        GameObject resource = (GameObject)Resources.Load("ImplosionEffect", typeof(GameObject));
        GameObject go = (GameObject)Object.Instantiate(resource);
        ImplosionEffect implosion = go.GetComponent<ImplosionEffect>();
        implosion.Init();
    }
}
