/*
 * Shows a modal text prompt. GetUserString is a coroutine: it sets the label and optional initial
 * text, shows the box, then yields each frame until OKButtonPressed copies the input into
 * m_response or CancelButtonPressed sets the cancel flag, after which it destroys the box. Callers
 * read m_response once the coroutine ends; it stays null on cancel. Instance finds the scene
 * object or instantiates the prefab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUITextInput : MonoBehaviour
{
    public string m_response;

    private bool m_Cancel;
    private bool m_open;
    private tk2dUITextInput m_textInput;
    private tk2dTextMesh m_label;

    private static GUITextInput instance;
	public static GUITextInput Instance
	{
		get
		{
			if (instance == null)
			{
				var obj = GameObject.Find("GUITextInput");
				if (obj)
				{
					instance = obj.GetComponent<GUITextInput>();
				}

				if (instance == null)
				{
					obj = (GameObject) Instantiate(PrefabManager.GetPrefab(PrefabManager.e_Prefab.GUITextInput));
					instance = obj.GetComponent<GUITextInput>();
				}
			}
			return instance;
		}
	}

    public static bool IsOpen
    {
        get 
        {
            // Tests the static field instead of Instance, so asking IsOpen never creates a box.
            if (instance == null)
            {
                return false;
            }

            return Instance.m_open;
        }
    }

    public void OnApplicationQuit()
    {
        instance = null;
    }

    private void Awake()
    {
        m_textInput = transform.FindChild("TextInput").GetComponent<tk2dUITextInput>();
        m_label = transform.FindChild("Label").GetComponent<tk2dTextMesh>();
    }

    public void CancelButtonPressed()
    {
        m_Cancel = true;
    }

    public void OKButtonPressed()
    {
        m_response = m_textInput.Text;
    }

    public IEnumerator GetUserString(string label, string initialValue)
    {
        m_response = null;
        m_Cancel = false;

        m_label.text = label;
        m_label.Commit();

        if (initialValue != null)
        {
            m_textInput.Text = initialValue;
        }

        // show box
        m_open = true;
        gameObject.SetActive(true);

        // wait for user input
        while ((m_response == null) && !m_Cancel)
        {
            yield return 0;
        }

        m_open = false;

        // hide box
        Destroy(gameObject);
    }
}
