using UnityEngine;
using System.Collections;

public class LODSwitcher : MonoBehaviour {

	public GameObject[] m_LODs;
    public int[] m_switchDistances;
    public int m_activeLOD;
    public Transform m_box;
    //Only update every quarter second
    static float m_updateTime = 0.25f;

    //Used to close far away ships only when in direct view
    ShipInfo m_shipInfo;
    public float m_pixelSize;
	// Use this for initialization
	void Start () {
        // ShipInfo is optional; without it the model switch is never blocked by visibility.
        m_shipInfo = GetComponent<ShipInfo>();
        //Find CollisionBox in prefab
        m_box = transform.FindChild( "RollBone/CollisionBox");
        if(!m_box) {
            m_box = transform.FindChild( "CollisionBox");
        }
        //Set to lowest detail model. New models should be added to the end
        SwitchLOD(m_switchDistances.Length - 1);
        //Start updating without coming out of the function.
        StartCoroutine(SwitchTimer());
	}

    //Sets the active LOD
    void SwitchLOD(int LODIndex) {
        //if shipInfo exists (i.e., added to object) and the object isn't visible, don't do anytihng
        if(m_shipInfo && !m_shipInfo.Visible) {
            return;
        }
        //Check every LOD object to find the right one
        for(int i = 0; i < m_LODs.Length; i++) {
            if(i == LODIndex) {
                m_LODs[i].SetActive(true);
            }
            else {
                m_LODs[i].SetActive(false);
            }
        }
        //Set the lod to the object's LOD
        m_activeLOD = LODIndex;
    }

    //Called on a timer
    IEnumerator SwitchTimer() {
        while(true) {
            yield return new WaitForSeconds(m_updateTime);
            SlowUpdate();
        }
    }
    //Called on a timer
    void SlowUpdate() {
        //If no CollisionBox, return
        if(!m_box) {
            return;
        }
        //Get size on screen
        m_pixelSize = Rendering.GetScreenSize(m_box);
        //Current LOD index
        int LODIndex = 0;
        // Takes the last index whose threshold is at least the pixel size, so thresholds should
        // decrease. Example: thresholds {1000,200,50} and size 120 gives index 1; size above every
        // threshold keeps index 0.
        for(int i = 0; i < m_LODs.Length; i++) {
            //Check what our distance is
            if(m_pixelSize <= m_switchDistances[i]) {
                LODIndex = i;
            }
        }
        //If we should be some other LOD index, update the LOD
        if(LODIndex != m_activeLOD) {
            SwitchLOD(LODIndex);
        }
    }
}
