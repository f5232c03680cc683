/*
 * Tracks a time-limited starter bundle and the store prices shown for it, as one tracker that
 * persists across scenes. On start it asks Amazon or Google billing for item prices and fills
 * pricesDict from whichever callback answers. It then either reloads a saved bundle start time
 * from KeychainPrefs or, when neither that nor "TotalHits" is stored, waits for network time and
 * saves a new start time. Each frame while the bundle is unlocked, Update checks the remaining
 * time against a 48-hour window; once it runs out, it records the bundle as purchased so it is not
 * offered again.
 */
using UnityEngine;
public class BundleTracker : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; later copies destroy their own GameObject, so this keeps pointing at
	/// the first one.
	/// </summary>
	public static BundleTracker instance = null;

	/// <summary>
	/// Static so a second Google inventory query is not started while one is still pending; both
	/// Google callbacks clear it.
	/// </summary>
	public static bool queryingGoogleIAB = false;
	public bool logTimeRemaining = false;
	/// <summary>
	/// Maps SKU or product id to the store's price string; stays null until a price callback runs,
	/// and each callback replaces it whole.
	/// </summary>
	public System.Collections.Generic.Dictionary<string, string> pricesDict;
	private System.DateTime bundleDateTime;
	private bool bundleUnlocked = false;

	private string BUNDLEDATE = "BundleDate";
	private string BUNDLEPURCHASED = "BundlePurchased";

	private void Awake()
	{
		Debug.Log("[BundleTracker] - Awake");
		if (instance != null)
		{
			Debug.Log("[BundleTracker] - Awake - duplicate instance, destroy me");
			Destroy(gameObject);
			return;
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	System.Collections.IEnumerator Start()
	{
		RequestPrices();
		if (KeychainPrefs.HasKey(BUNDLEDATE))
		{
			GetBundleDate();
		}
		else
		{
			// With no saved date, the window is started only if "TotalHits" is also absent;
			// otherwise bundleUnlocked stays false.
			if (!KeychainPrefs.HasKey("TotalHits"))
			{
				// The start date must be network time, which FetchTime has only once it answered.
				while (!FetchTime.GetInstance().TimeHasBeenFetched()) yield return null;
				StartBundleDate();
			}
		}
	}


	public void RequestPrices()
	{
		Debug.LogError("Query IAP for prices");
		System.Collections.Generic.List<string> skus = new System.Collections.Generic.List<string>();
		if ("Amazon" == GameValues.app_platform)
		{
			skus.Add(GameValues.buy25Bucks);
			skus.Add(GameValues.buy125Bucks);
			skus.Add(GameValues.buy250Bucks);
			skus.Add(GameValues.buy500Bucks);
			skus.Add(GameValues.buy1000Bucks);
			skus.Add(GameValues.buyNoAds);
			skus.Add(GameValues.buyStarterBundle1);
			skus.Add(GameValues.buyStarterBundle2);

			AmazonIAPManager.itemDataRequestFinishedEvent += AmazonPricesReceived;
			AmazonIAP.initiateItemDataRequest(skus.ToArray());
		}
		else if ("Google" == GameValues.app_platform)
		{
			if (GameValues.googleBillingEnabled)
			{
				skus.Add(GameValues.buy25BucksGoogle);
				skus.Add(GameValues.buy125BucksGoogle);
				skus.Add(GameValues.buy250BucksGoogle);
				skus.Add(GameValues.buy500BucksGoogle);
				skus.Add(GameValues.buy1000BucksGoogle);
				skus.Add(GameValues.buyNoAds);
				skus.Add(GameValues.buyStarterBundle1Google);
				skus.Add(GameValues.buyStarterBundle2Google);
				GoogleIABManager.queryInventorySucceededEvent += GooglePricesReceived;
				GoogleIABManager.queryInventoryFailedEvent += GooglePricesFailed;
				if (!queryingGoogleIAB)
				{
					queryingGoogleIAB = true;
					GoogleIAB.queryInventory(skus.ToArray());
				}
			}
			else
			{
				// With Google billing disabled nothing is queried; this retries once a second
				// until it is enabled.
				StartCoroutine(DelayedRetry());
			}
		}
	}

	private System.Collections.IEnumerator DelayedRetry()
	{
		yield return new WaitForSeconds(1f);
		RequestPrices();
	}

	public void AmazonPricesReceived(System.Collections.Generic.List<string> unavailableSkus, System.Collections.Generic.List<AmazonItem> availableItems)
	{
		Debug.LogError("Creating Prices Dictionary");
		pricesDict = new System.Collections.Generic.Dictionary<string, string>();
		for (int i = 0; i < availableItems.Count; i++)
		{
			// Dictionary.Add throws if the same SKU comes back twice.
			pricesDict.Add(availableItems[i].sku, availableItems[i].price);
		}
		Debug.LogError("Created prices dict with " + pricesDict.Count + " items");
		// Removing the handler after one response means a later RequestPrices call must subscribe
		// it again.
		AmazonIAPManager.itemDataRequestFinishedEvent -= AmazonPricesReceived;
	}

	public void GooglePricesFailed(string msg)
	{
		// Clearing the flag lets the next RequestPrices call query again.
		queryingGoogleIAB = false;
		GoogleIABManager.queryInventoryFailedEvent -= GooglePricesFailed;
	}

	public void GooglePricesReceived(System.Collections.Generic.List<GooglePurchase> purchases, System.Collections.Generic.List<GoogleSkuInfo> skus)
	{
		queryingGoogleIAB = false;
		Debug.LogError("Creating Prices Dictionary");
		pricesDict = new System.Collections.Generic.Dictionary<string, string>();
		for (int i = 0; i < skus.Count; i++)
		{
			pricesDict.Add(skus[i].productId, skus[i].price);
		}
		Debug.LogError("Created prices dict with " + pricesDict.Count + " items");
		GoogleIABManager.queryInventorySucceededEvent -= GooglePricesReceived;
	}

	void Update()
	{
		if (bundleUnlocked)
		{
			if (logTimeRemaining)
			{
				Debug.LogError(("Time left is " + GetTimeRemainingString()));
			}
			if (SecondsToFill() <= 0)
			{
				Debug.LogError("Starter Bundle Expired");
				// Expiry goes through PurchaseBundle, so an expired bundle is stored exactly like
				// a bought one.
				PurchaseBundle();
			}
		}
	}


	public void StartBundleDate()
	{
		System.DateTime today = FetchTime.GetInstance().GetNtpTime();
		bundleDateTime = today;
		// Saved as text in DateTime.ToString form, which GetBundleDate reads back with
		// Convert.ToDateTime.
		KeychainPrefs.SetString(BUNDLEDATE, today.ToString());
		KeychainPrefs.Save();
		bundleUnlocked = true;
		Debug.LogError("Bundle date set to " + today.ToString());
	}

	public void GetBundleDate()
	{
		// A purchased or expired bundle returns here, leaving bundleUnlocked false and
		// bundleDateTime unset.
		if (BundlePurchased())
			return;
		bundleDateTime = System.Convert.ToDateTime(KeychainPrefs.GetString(BUNDLEDATE));
		bundleUnlocked = !BundlePurchased();
		Debug.LogError("Bundle was unlocked on " + bundleDateTime.ToString() + ". Seconds remaining is " + SecondsToFill());
	}

	public void PurchaseBundle()
	{
		// BundlePurchased checks only that the key exists; the value 1 is not read.
		KeychainPrefs.SetInt(BUNDLEPURCHASED, 1);
		KeychainPrefs.Save();
		bundleUnlocked = false;
	}

	public bool BundlePurchased()
	{
		return KeychainPrefs.HasKey(BUNDLEPURCHASED);
	}

	public bool BundleAvailable()
	{
		return !BundlePurchased() && bundleUnlocked;
	}

	public string GetTimeRemainingString()
	{
		int seconds = SecondsToFill();
		// Example: 79016 seconds gives hours 21, mins 1316 % 60 = 56, secs 79016 % 60 = 56.
		int mins = seconds / 60;
		int hours = seconds / 3600;
		seconds = seconds % 60;
		mins = mins % 60;
		string timeString = string.Empty;
		timeString += "Hours: " + hours + " Mins: " + mins + " Secs:" + seconds;
		return timeString;
	}

	public int SecondsToFill()
	{
		// Elapsed time since the bundle start, taken from FetchTime's network time, the same
		// source StartBundleDate saved.
		var diffDate = FetchTime.GetInstance().GetNtpTime() - bundleDateTime;
		long secs = 0;
		secs += diffDate.Seconds;
		secs += diffDate.Minutes * 60;
		secs += diffDate.Hours * 60 * 60;
		// Example: 1 day 2 h 3 min 4 s elapsed sums to 93784 seconds, leaving 172800 − 93784 =
		// 79016; 172800 seconds is 48 hours. The 24L makes the days term long.
		secs += diffDate.Days * 24L * 60 * 60;
		// Clamped into int range; the result goes negative once more than 48 hours have passed,
		// which Update treats as expired.
		return (int)System.Math.Max(System.Math.Min(172800 - secs, int.MaxValue), int.MinValue);
	}
}
