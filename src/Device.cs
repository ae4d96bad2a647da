using UnityEngine;

public static class Device
{
	/// <summary>
	/// This device's id; Purchasing stores it with its purchase cache so a copied cache doesn't count.
	/// </summary>
	public static string GUID
	{
		get { return SystemInfo.deviceUniqueIdentifier; }
	}
}
