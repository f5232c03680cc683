// Stand-in for the Yerdy analytics and server-messaging SDK (Yerdy, YerdyCallbacks, YerdyPurchase,
// YerdyPurchaseGoogle, YerdyPurchaseAmazon). No server is reached: every call is recorded in Yerdy.Recorded
// ("<Method>|<arg>|..." e.g. "LogFeatureUse|Store", "PurchasedInApp|<productId>|<price>|Bucks=25") and does nothing
// else. Init answers with YerdyCallbacks.YerdyConnected on the next frame. YerdyCallbacks keeps its static delegates
// so a test can call the game's handlers as a server message would. Licence: ConfigureGoogleLVL is recorded without
// its key and grants nothing; this stand-in has no licence answer other than refusal.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Yerdy
{
	public enum LogLevel { NONE, Debug }

	public enum AndroidPlatform { Unknown, Google, Amazon }

	public static readonly List<string> Recorded = new List<string>();

	public static bool ShouldShowAnotherMessageAfterUserCancel { get; set; }

	static void Record(params object[] parts)
	{
		Recorded.Add(string.Join("|", parts));
	}

	public static void Init(string publisherKey, string currency0 = null, string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, string currency5 = null)
	{
		Record("Init", currency0, currency1, currency2, currency3, currency4, currency5);
		SdkAnswers.Post(() => { if (YerdyCallbacks.YerdyConnected != null) YerdyCallbacks.YerdyConnected(); });
	}

	public static void SetLogLevel(LogLevel level) { Record("SetLogLevel", level); }

	public static void SetAndroidPlatform(AndroidPlatform platform) { Record("SetAndroidPlatform", platform); }

	// The licence check refuses: nothing is verified or granted here, and the key is not kept.
	public static void ConfigureGoogleLVL(string lvlKey) { Record("ConfigureGoogleLVL"); }

	public static void PurchasedItem(string item, string currency, int currencyAmount, bool onSale = false) { Record("PurchasedItem", item, currency, currencyAmount, onSale); }

	public static void PurchasedInApp(YerdyPurchase purchase) { Record("PurchasedInApp", purchase.productIdentifier, purchase.productValue); }

	public static void PurchasedInApp(YerdyPurchase purchase, string currency, int amount) { Record("PurchasedInApp", purchase.productIdentifier, purchase.productValue, currency + "=" + amount); }

	public static void PurchasedInApp(YerdyPurchase purchase, Dictionary<string, int> currencies)
	{
		List<object> parts = new List<object> { "PurchasedInApp", purchase.productIdentifier, purchase.productValue };
		foreach (KeyValuePair<string, int> c in currencies) parts.Add(c.Key + "=" + c.Value);
		Record(parts.ToArray());
	}

	public static void StartPlayerProgression(string category, string milestone) { Record("StartPlayerProgression", category, milestone); }

	public static void LogPlayerProgression(string category, string milestone) { Record("LogPlayerProgression", category, milestone); }

	public static void LogFeatureUse(string feature) { Record("LogFeatureUse", feature); }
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
	public readonly string productIdentifier;
	public readonly string productValue;

	protected YerdyPurchase(string productIdentifier, string productValue)
	{
		this.productIdentifier = productIdentifier;
		this.productValue = productValue;
	}
}

public class YerdyPurchaseGoogle : YerdyPurchase
{
	public YerdyPurchaseGoogle(string productIdentifier, string productValue, string receipt, string signature, bool sandbox) : base(productIdentifier, productValue)
	{
	}
}

public class YerdyPurchaseAmazon : YerdyPurchase
{
	public YerdyPurchaseAmazon(string productIdentifier, string productValue, string receipt, string user, bool sandbox) : base(productIdentifier, productValue)
	{
	}
}
