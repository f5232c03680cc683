// Stand-in for the Amazon Mobile Ads (A9) plug-in (AmazonAds, AmazonAdListener): inert, no ad loads, no event fires.
using System;

public static class AmazonAds
{
	public static void init(string appKey, bool enableTesting, bool enableLogging, bool geolocationEnabled)
	{
	}
}

public static class AmazonAdListener
{
	public static event Action<string> BannerAdLoaded;
	public static event Action<string> BannerFailedToLoadAd;
	public static event Action<string> BannerAdExpanded;
	public static event Action<string> BannerAdCollapsed;
	public static event Action<string> BannerAdDismissed;
	public static event Action<string> InterstitialFailedToLoadAd;
	public static event Action<string> InterstitialAdExpanded;
	public static event Action<string> InterstitialAdCollapsed;
	public static event Action<string> InterstitialAdDismissed;
	public static event Action<string> InterstitialAdLoaded;
}
