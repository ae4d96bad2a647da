/*
 * Holds build settings (product name, version, lite and debug flags, Android store target) and
 * exposes them through static properties that read Instance. Awake keeps the object across scene
 * loads and destroys any extra copy. SetLastVersionRun saves the current version under
 * "LastVersionRun" with ES2, and GetLastVersionRun reads it back with fallbacks for a missing or
 * unreadable value.
 */
using UnityEngine;
using System;

public class GameInfo : MonoBehaviour
{
	public string companyName = null;
	public string productName = null;
	public string bundleVersion = null;

	public bool liteVersion = true;
    public bool m_debugMode = false;

	public static bool m_licenseChecked = false;

    public e_androidTarget m_androidTarget;

    public enum e_androidTarget
    {
        Google,
        Amazon
    }
	
	private static GameInfo instance;
	public static GameInfo Instance
	{
		get
		{
			if (instance == null)
			{
				var obj = GameObject.Find("GameInfo");
				if (obj)
				{
					instance = obj.GetComponent<GameInfo>();
				}

				if (instance == null)
				{
					obj = (GameObject) Instantiate(PrefabManager.GetPrefab(PrefabManager.e_Prefab.GameInfo));
					instance = obj.GetComponent<GameInfo>();
				}
			}
			return instance;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad (this);
		
		//check if there is already a game info object. If so, destroy the new one
		GameInfo [] gameinfos = FindObjectsOfType (typeof(GameInfo)) as GameInfo[];
		// The count includes this object, so more than one means another GameInfo already exists
		// and this newly awakened one is removed.
		if (gameinfos.Length > 1)
		{
			Destroy (this.gameObject);
		}
	}

	public static String Product
	{
		get
		{
			return GameInfo.Instance.productName;
		}
	}

	public static String Version
	{
		get
		{
			return GameInfo.Instance.bundleVersion;
		}
	}

	public static bool LiteVersion
	{
		get
		{
			return (GameInfo.Instance.liteVersion);
		}
	}

    public static bool DebugMode
    {
        get
        {
            return (GameInfo.Instance.m_debugMode);
        }
    }

    public static bool GooglePlayLicenseCheck
    {
        get
        {
            // True only for the Google target; Amazon gives false.
            return (GameInfo.Instance.m_androidTarget == e_androidTarget.Google);
        }
    }


    public static void SetLastVersionRun()
    {
        try
        {
            ES2.Save (GameInfo.Instance.bundleVersion, "LastVersionRun");
        }
        catch (Exception e)
        {
            // A failed save shows an error message rather than propagating the exception.
            ErrorHandler.ShowWriteErrorMessage(e.Message);
        }

	}

	public static String GetLastVersionRun()
	{
		if (!ES2.Exists("LastVersionRun"))
		{
			// With no saved key, "1.1.0" is reported as the last version run.
			return "1.1.0";
		}

		try
		{
			return ES2.Load<string> ("LastVersionRun");
		}
		catch
		{
            // An unreadable value falls back to the current version, so callers see no version
            // change.
            return GameInfo.Instance.bundleVersion;
		}
	}
}
