// Stand-in for the cross-platform store billing package. The store answers unpaid: it can be reached,
// nothing is owned, a purchase fails and a restore succeeds with nothing restored. Results are raised at
// once, inside the call (callers reset their result before calling and poll it afterwards).
// Only a test's own call to MarkOwnedForTest marks a product owned. State is cleared by Host.Reset.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UM_InAppPurchaseManager
{
	static UM_InAppPurchaseManager s_client;
	static readonly List<UM_InAppProduct> s_products = new List<UM_InAppProduct>();
	static readonly HashSet<string> s_owned = new HashSet<string>();

	static UM_InAppPurchaseManager()
	{
		Host.AddResetHook(() => { s_client = null; s_products.Clear(); s_owned.Clear(); });
	}

	public static UM_InAppPurchaseManager Client
	{
		get { return s_client ?? (s_client = new UM_InAppPurchaseManager()); }
	}

	/// <summary>The products the client has been asked about, in the order first asked.</summary>
	public static List<UM_InAppProduct> InAppProducts { get { return s_products; } }

	/// <summary>Test-only: marks a product owned, as if the player had bought it.</summary>
	public static void MarkOwnedForTest(string id)
	{
		Product(id);
		s_owned.Add(id);
	}

	internal static bool IsOwned(string id) { return s_owned.Contains(id); }

	static UM_InAppProduct Product(string id)
	{
		UM_InAppProduct p = s_products.Find(x => x.id == id);
		if (p == null)
			s_products.Add(p = new UM_InAppProduct(id));
		return p;
	}

	public event Action<UM_BillingConnectionResult> OnServiceConnected;
	public event Action<UM_PurchaseResult> OnPurchaseFinished;
	public event Action<UM_BaseResult> OnRestoreFinished;

	public void Connect()
	{
		if (OnServiceConnected != null)
			OnServiceConnected(new UM_BillingConnectionResult(true, "Billing service connected"));
	}

	public void Purchase(string id)
	{
		Product(id);
		if (OnPurchaseFinished != null)
			OnPurchaseFinished(new UM_PurchaseResult(false));
	}

	public void RestorePurchases()
	{
		if (OnRestoreFinished != null)
			OnRestoreFinished(new UM_BaseResult(true));
	}

	public bool IsProductPurchased(string id)
	{
		Product(id);
		return IsOwned(id);
	}
}

public class UM_InAppProduct
{
	public readonly string id;

	public UM_InAppProduct(string id) { this.id = id; }

	/// <summary>The last dot-separated part of the id.</summary>
	public string DisplayName { get { return id.Substring(id.LastIndexOf('.') + 1); } }

	public bool IsPurchased { get { return UM_InAppPurchaseManager.IsOwned(id); } }
}

public class UM_BaseResult
{
	public UM_BaseResult(bool succeeded) { IsSucceeded = succeeded; }

	public bool IsSucceeded { get; private set; }
}

public class UM_BillingConnectionResult
{
	public bool isSuccess;
	public string message;

	public UM_BillingConnectionResult(bool success, string message) { isSuccess = success; this.message = message; }
}

public class UM_PurchaseResult
{
	public bool isSuccess;

	public UM_PurchaseResult(bool success) { isSuccess = success; }
}
