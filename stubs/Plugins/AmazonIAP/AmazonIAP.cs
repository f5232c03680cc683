// Stand-in for the Amazon Appstore In-App Purchasing Unity plug-in (AmazonIAP, AmazonIAPManager, AmazonItem,
// AmazonReceipt). The store answers unpaid: an item-data request answers with the SKUs asked for and their prices
// (after onSdkAvailableEvent(true): a test store), a user-id request with a local user id, and a purchase ends in
// purchaseFailedEvent. Answers come on a later frame (SdkAnswers).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AmazonIAP
{
	static bool sdkAnnounced;

	public static void initiateItemDataRequest(string[] items)
	{
		if (!sdkAnnounced)
		{
			sdkAnnounced = true;
			SdkAnswers.Post(() => AmazonIAPManager.RaiseSdkAvailable(true));
		}
		List<AmazonItem> available = new List<AmazonItem>();
		List<string> seen = new List<string>();
		foreach (string sku in items)
		{
			if (sku == null || seen.Contains(sku)) continue;
			seen.Add(sku);
			available.Add(new AmazonItem { sku = sku, price = SdkAnswers.PriceFor(sku), title = sku });
		}
		SdkAnswers.Post(() => AmazonIAPManager.RaiseItemDataRequestFinished(new List<string>(), available));
	}

	public static void initiateGetUserIdRequest()
	{
		SdkAnswers.Post(() => AmazonIAPManager.RaiseGetUserIdResponse("local-test-user"));
	}

	public static void initiatePurchaseRequest(string sku)
	{
		SdkAnswers.Post(() => AmazonIAPManager.RaisePurchaseFailed("Purchase not completed (store stand-in: unpaid)"));
	}
}

public class AmazonIAPManager : MonoBehaviour
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent;
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
	public static event Action<bool> onSdkAvailableEvent;
	public static event Action<string> onGetUserIdResponseEvent;

	internal static void RaiseItemDataRequestFinished(List<string> unavailable, List<AmazonItem> available) { if (itemDataRequestFinishedEvent != null) itemDataRequestFinishedEvent(unavailable, available); }
	internal static void RaisePurchaseFailed(string message) { if (purchaseFailedEvent != null) purchaseFailedEvent(message); }
	internal static void RaiseSdkAvailable(bool isTestMode) { if (onSdkAvailableEvent != null) onSdkAvailableEvent(isTestMode); }
	internal static void RaiseGetUserIdResponse(string userId) { if (onGetUserIdResponseEvent != null) onGetUserIdResponseEvent(userId); }
}

public class AmazonItem
{
	public string sku;
	public string price;
	public string title;
}

public class AmazonReceipt
{
	public string sku;
	public string token;
}
