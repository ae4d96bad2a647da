/*
 * Yes/No dialog built on GUIItem. QueryUser sets the query text, optionally changes the layer,
 * opens the box and yields each frame until YesClicked or NoClicked records the answer in
 * m_response, flags the press and closes the box. Instance finds the scene object or instantiates
 * the prefab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIYesNoBox : GUIItem
{
    public bool m_buttonPressed;
    public bool m_response;  // YES or NO

    private static GUIYesNoBox instance;
    
	public static GUIYesNoBox Instance
	{
		get
		{
			if (instance == null)
			{
				var obj = GameObject.Find("GUIYesNoBox");
				if (obj)
				{
                    instance = obj.GetComponent<GUIYesNoBox>();
				}

				if (instance == null)
				{
					obj = (GameObject) Instantiate(PrefabManager.GetPrefab(PrefabManager.e_Prefab.GUIYesNoBox));
                    instance = obj.GetComponent<GUIYesNoBox>();
				}
			}

			return instance;
		}
	}

    public void OnApplicationQuit()
    {
        instance = null;
    }

	public static bool IsOpen
	{
		get 
		{		
			if (instance == null)
			{
				return false;
			}

			// Any state other than closed or closing counts as open, including states while
			// opening.
			return (Instance.m_state != e_State.closed &&  Instance.m_state != e_State.closing);
		}
	}

    protected override void Awake()
    {
        m_anchorBottom.Add(transform.FindChild("YesButton"));
        m_anchorBottom.Add(transform.FindChild("NoButton"));

        base.Awake();
    }

    public IEnumerator QueryUser(string query, string LayerName)
    {
        m_buttonPressed = false;

        m_textString = query;

        if (LayerName != null)
        {
            SetLayer(LayerName);
        }

        Open();

        // Polls through Instance, which is the box ButtonClicked updates.
        while (Instance.m_buttonPressed != true)
        {
            yield return 0;
        }
    }

    public IEnumerator QueryUser(string query)
    {
        // The one-argument form waits on the two-argument one without changing the layer.
        yield return StartCoroutine(QueryUser(query,null));
    }

    void ButtonClicked(bool response)
    {
        m_buttonPressed = true;
        Close();
        // Set in the same call as the press flag, so the answer is in place before the waiting
        // coroutine resumes on the next frame.
        m_response = response;
    }

    public void YesClicked()
    {
        ButtonClicked(true);
    }

    public void NoClicked()
    {
        ButtonClicked(false);
    }
}
