// Stand-in for the Yerdy analytics and server-messaging SDK (Yerdy, YerdyCallbacks, YerdyPurchase,
// YerdyPurchaseGoogle, YerdyPurchaseAmazon). No server is reached: every call does nothing, except that Init answers
// with YerdyCallbacks.YerdyConnected on the next frame. YerdyCallbacks keeps its static delegates so a test can call
// the game's handlers as a server message would. Licence: ConfigureGoogleLVL keeps no key and grants nothing; this
// stand-in has no licence answer other than refusal.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Yerdy
{
	public enum LogLevel { NONE, Debug }

	public enum AndroidPlatform { Unknown, Google, Amazon }

	public static bool ShouldShowAnotherMessageAfterUserCancel { get; set; }

	public static void Init(string publisherKey, string currency0 = null, string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, string currency5 = null)
	{
		SdkAnswers.Post(() => { if (YerdyCallbacks.YerdyConnected != null) YerdyCallbacks.YerdyConnected(); });
	}

	public static void SetLogLevel(LogLevel level) { }

	public static void SetAndroidPlatform(AndroidPlatform platform) { }

	// The licence check refuses: nothing is verified or granted here, and the key is not kept.
	public static void ConfigureGoogleLVL(string lvlKey) { }

	public static void PurchasedItem(string item, string currency, int currencyAmount, bool onSale = false) { }

	public static void PurchasedInApp(YerdyPurchase purchase) { }

	public static void PurchasedInApp(YerdyPurchase purchase, string currency, int amount) { }

	public static void PurchasedInApp(YerdyPurchase purchase, Dictionary<string, int> currencies) { }

	public static void StartPlayerProgression(string category, string milestone) { }

	public static void LogPlayerProgression(string category, string milestone) { }

	public static void LogFeatureUse(string feature) { }
}

public class YerdyCallbacks : MonoBehaviour
{
	public static Action YerdyConnected;
	public static Action<string> HandleInAppPurchase;
	public static Action<string> HandleItemPurchase;
	public static Action<Dictionary<string, int>> HandleRewards;
	public static Action<string> HandleNavigation;
}

public class YerdyPurchase
{
}

public class YerdyPurchaseGoogle : YerdyPurchase
{
	public YerdyPurchaseGoogle(string productIdentifier, string productValue, string receipt, string signature, bool sandbox)
	{
	}
}

public class YerdyPurchaseAmazon : YerdyPurchase
{
	public YerdyPurchaseAmazon(string productIdentifier, string productValue, string receipt, string user, bool sandbox)
	{
	}
}
