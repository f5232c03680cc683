// Stand-in for the publisher's BrinerexAds mediation library (banners, interstitials, video, offer wall, ApiKeys):
// inert. The managers' instance is never null, offers and videos are never available, ShowOffers/ShowVideo show
// nothing, no event fires, and ApiKeys holds no keys.
using System;

namespace BrinerexAds
{
	public enum Platform { GOOGLE, AMAZON }

	public static class BrinerexAdsPlatform
	{
		public static Platform currentPlatform { get; internal set; }
	}

	public static class BrinerexAdLib
	{
		public static void SetPlatform(Platform platform)
		{
			BrinerexAdsPlatform.currentPlatform = platform;
		}
	}
}

public class ApiKeys
{
	static readonly ApiKeys instance = new ApiKeys();

	public static ApiKeys Instance { get { return instance; } }

	public string A9_KEY_AMAZON = "";
}

public static class BrinerexBannerManager
{
	public static bool ShowBannerIfAvailable { get; set; }

	public static void CreateBanner(bool atTop)
	{
	}

	public static void DestroyBanner()
	{
	}
}

public static class BrinerexInterstitialManager
{
	public static event Action interstitialDismissed;

	public static bool HasInterstitial() { return false; }

	public static bool ShowInterstitial() { return false; }
}

public class BrinerexVideoManager
{
	static readonly BrinerexVideoManager sharedInstance = new BrinerexVideoManager();

	public static BrinerexVideoManager instance { get { return sharedInstance; } }

	public static event Action<int> videoCompleted;
	public static event Action videoInterstitialFinished;

	public bool IsVideoAvailable() { return false; }

	public bool IsVideoInterstitialAvailable() { return false; }

	public void RequestVideoOnly() { }

	public void RequestNonRewardedOnly() { }

	public void ShowVideo() { }

	public bool ShowInterstitialVideo() { return false; }
}

public class BrinerexOfferwallManager
{
	static readonly BrinerexOfferwallManager sharedInstance = new BrinerexOfferwallManager();

	public static BrinerexOfferwallManager instance { get { return sharedInstance; } }

	public static event Action<int> earnedCurrency;

	public bool CanShowOffers() { return false; }

	public void ShowOffers() { }
}
