/*
 * Wraps the in-app purchase client: Start subscribes to its events and connects, and the callbacks
 * record purchase and restore outcomes in static flags that the UI polls. After a successful
 * connection, ownership is read live and mirrored into an ES2 file tied to the device GUID. After
 * a failed one, SKUPurchased reads that file instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class Purchasing : MonoBehaviour 
{
	public const int SKUCount = 4;
	
	public 	const string WAR_PATROL			= "com.ralvalia.crashdivelite.warpatrol01";
	public 	const string RANDOM_MISSION		= "com.ralvalia.crashdivelite.randommission01";
	public 	const string CHALLENGE_02		= "com.ralvalia.crashdivelite.challenge02";
	public 	const string CHALLENGE_03		= "com.ralvalia.crashdivelite.challenge03";
	
	/// <summary>
	/// ES2 file holding the last known ownership of each SKU.
	/// </summary>
	private	const string CacheFileName		= "ChallengeMissionState";
	
	public	enum e_result
	{
		none,
		success,
		fail,
	}

	/// <summary>
	/// Holds none while a request is pending, then success or fail once the client reports back.
	/// </summary>
	public static e_result	PurchaseResult;
	public static e_result	RestoreResult;
	
	/// <summary>
	/// False until a connection fails, so before connecting the live client is asked.
	/// </summary>
	private static bool UseCache;

	void Awake () {
	}
	
	static bool _isInited = false;
	
	// Use this for initialization
	void Start () 
	{
		UM_InAppPurchaseManager.Client.OnPurchaseFinished   	+= OnPurchaseFlowFinishedAction;
		UM_InAppPurchaseManager.Client.OnServiceConnected   	+= OnBillingConnectFinishedAction;		
		UM_InAppPurchaseManager.Client.OnRestoreFinished 		+= OnRestoreFinishedAction;		
		UM_InAppPurchaseManager.Client.Connect();
	}
	
	public static bool AllUnlocked
	{
		get
		{
			// False if any one of the four SKUs is not owned.
			return SKUPurchased(WAR_PATROL)
				&& SKUPurchased(RANDOM_MISSION)
				&& SKUPurchased(CHALLENGE_02)
				&& SKUPurchased(CHALLENGE_03);
		}
	}
	
	public static void PurchaseSKU(string SKU)
	{
		// Reset before the request so the caller can wait for a fresh result.
		PurchaseResult = e_result.none;
		UM_InAppPurchaseManager.Client.Purchase(SKU);
	}
	
	public static bool SKUPurchased(string SKU)
	{
		bool purchased = false;
		
		if (UseCache)
		{
			purchased = CheckCachedIAP(SKU);
		}
		else
		{
			purchased = UM_InAppPurchaseManager.Client.IsProductPurchased(SKU);
		}
		
		// Debug mode reports every SKU as owned, whatever the store or cache says.
		if (GameInfo.DebugMode)
		{
			purchased = true;
		}

		return purchased;
	}
	
	public static void RestorePurchases()
	{
		RestoreResult = e_result.none;
		UM_InAppPurchaseManager.Client.RestorePurchases();
	}
	
	static void OnRestoreFinishedAction(UM_BaseResult res)
	{
		if(res.IsSucceeded) 
		{		
			RestoreResult = e_result.success;
		} 
		else 
		{
			RestoreResult = e_result.fail;
		}
	}	

	static void OnBillingConnectFinishedAction(UM_BillingConnectionResult result) 
	{
		// The handler removes itself, so only the first connection result is handled.
		UM_InAppPurchaseManager.Client.OnServiceConnected 	-= OnBillingConnectFinishedAction;		

		if(result.isSuccess) 
		{
			UseCache = false;
			
			GetProductDetails();
			
			// Ownership is cached only after connecting, so the file reflects the store's state at
			// that moment.
			CacheIAP();
		} 
		else 
		{
			Debug.Log("Failed to connect to store.");
			
			UseCache = true;
		}
		
		Debug.Log("Connection Responce: " + result.isSuccess + " " + result.message);
	}

	public static void GetProductDetails()
	{
		List<UM_InAppProduct> products = UM_InAppPurchaseManager.InAppProducts;
		string message = "Billing init successful. Products:";
		foreach(UM_InAppProduct product in products)
		{
			message += "\n" + product.DisplayName + ":  purchased: " + product.IsPurchased + " " + product.id;
		}
		Debug.Log(message);		
	}
	
	static void OnPurchaseFlowFinishedAction(UM_PurchaseResult result) 
	{		
		if(result.isSuccess) 
		{		
			PurchaseResult = e_result.success;
		} 
		else 
		{
			PurchaseResult = e_result.fail;
		}
	}

	static void CacheIAP()
	{	
		using(ES2Writer writer = ES2Writer.Create(CacheFileName, GameSettings.Instance.m_ES2Encrypted))
		{
      		// The GUID ties the cache to this device; each flag is stored under its SKU string.
      		writer.Write(Device.GUID, "guid");
			writer.Write(SKUPurchased(WAR_PATROL), WAR_PATROL);
			writer.Write(SKUPurchased(RANDOM_MISSION), RANDOM_MISSION);
			writer.Write(SKUPurchased(CHALLENGE_02), CHALLENGE_02);
			writer.Write(SKUPurchased(CHALLENGE_03), CHALLENGE_03);
			writer.Save(true);
		}
	}
	
	private static bool CheckCachedIAP(string SKU)
	{
		try
		{
			if(ES2.Exists(CacheFileName) == false)
			{
				return false;
			}
			
			using(ES2Reader reader = ES2Reader.Create(CacheFileName, GameSettings.Instance.m_ES2Encrypted))
			{
				string guid = reader.Read<string>("guid");
				// A cache written on another device counts as not owned.
				if(guid != Device.GUID)
				{
					return false;
				}
				
				return reader.Read<bool>(SKU);
			}
		}
		catch(System.Exception ex)
		{
			// Missing keys, unreadable files and any other error all count as not owned.
			Debug.Log("Purchasing.CheckCachedIAP error: " + ex.ToString());
			
			return false;
		}
	}
}
