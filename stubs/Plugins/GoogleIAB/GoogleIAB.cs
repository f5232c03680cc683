// Stand-in for the Prime31 Google Play In-App Billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). The store answers unpaid: init reports billing supported, an inventory query answers with the
// SKUs asked for and their prices, a purchase ends in purchaseFailedEvent. Only a test's own call to
// GoogleIAB.TestCompleteNextPurchase() lets the next purchase succeed; then purchaseSucceededEvent comes and
// consumeProduct answers with consumePurchaseSucceededEvent. Answers come on a later frame (SdkAnswers).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
	static bool completeNextPurchase;
	static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

	// TEST ONLY: nothing in the game or the host calls this. The next purchaseProduct succeeds.
	public static void TestCompleteNextPurchase()
	{
		completeNextPurchase = true;
	}

	/// <summary>
	/// The key is ignored and billing is always reported supported here; the plug-in checks
	/// purchase signatures with it and can raise billingNotSupportedEvent.
	/// </summary>
	public static void init(string publicKey)
	{
		SdkAnswers.Post(GoogleIABManager.RaiseBillingSupported);
	}

	public static void queryInventory(string[] skus)
	{
		List<GooglePurchase> purchases = new List<GooglePurchase>(owned);
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		List<string> seen = new List<string>();
		foreach (string sku in skus)
		{
			if (sku == null || seen.Contains(sku)) continue;
			seen.Add(sku);
			// Any non-null SKU gets a price here; the plug-in returns only products the store
			// lists.
			infos.Add(new GoogleSkuInfo(sku, SdkAnswers.PriceFor(sku)));
		}
		SdkAnswers.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, infos));
	}

	public static void purchaseProduct(string sku)
	{
		if (!completeNextPurchase)
		{
			SdkAnswers.Post(() => GoogleIABManager.RaisePurchaseFailed("Purchase not completed (store stand-in: unpaid)"));
			return;
		}
		completeNextPurchase = false;
		// The signature is empty here, unlike the plug-in's Google Play signature of originalJson.
		GooglePurchase purchase = new GooglePurchase(sku, "{\"productId\":\"" + sku + "\",\"purchaseState\":0}", "");
		owned.Add(purchase);
		SdkAnswers.Post(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = owned.Find(p => p.productId == sku);
		if (purchase == null)
		{
			SdkAnswers.Post(() => GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku));
			return;
		}
		owned.Remove(purchase);
		SdkAnswers.Post(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase));
	}

	/// <summary>
	/// Empty here; the plug-in unbinds the billing service.
	/// </summary>
	public static void unbindService()
	{
	}
}

public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); }
	internal static void RaisePurchaseSucceeded(GooglePurchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
	internal static void RaisePurchaseFailed(string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(error); }
	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }
	internal static void RaiseConsumePurchaseFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
}

public class GooglePurchase
{
	public string productId { get; private set; }
	public string originalJson { get; private set; }
	public string signature { get; private set; }

	internal GooglePurchase(string productId, string originalJson, string signature)
	{
		this.productId = productId;
		this.originalJson = originalJson;
		this.signature = signature;
	}
}

public class GoogleSkuInfo
{
	public string productId { get; private set; }
	public string price { get; private set; }

	internal GoogleSkuInfo(string productId, string price)
	{
		this.productId = productId;
		this.price = price;
	}
}
