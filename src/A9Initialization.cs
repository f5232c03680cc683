/*
 * Initializes the Amazon A9 ad SDK at most once per run. EnsureInitialized refuses on any platform
 * other than Amazon, or when the A9 key is empty. Otherwise it starts the SDK with that key,
 * attaches a handler to each banner and interstitial listener event, and records success. A failed
 * attempt leaves the class uninitialized, so every later call checks the platform and key again.
 */
using UnityEngine;
using BrinerexAds;

/// <summary>
/// Initialize Amazon A9 ads.
/// </summary>
public static class A9Initialization {
    static System.Action<string> onBannerAdLoaded;
    static System.Action<string> onBannerAdFailedToLoad;
    static System.Action<string> onBannerAdExpanded;
    static System.Action<string> onBannerAdCollapsed;
    static System.Action<string> onBannerAdDismissed;
    static System.Action<string> onInterstitialAdFailedToLoad;
    static System.Action<string> onInterstitialAdExpanded;
    static System.Action<string> onInterstitialAdCollapsed;
    static System.Action<string> onInterstitialAdDismissed;
    static System.Action<string> onInterstitialAdLoaded;

    /// <summary>
    /// Set only after a complete initialization; once true, later calls return true without
    /// touching the SDK again.
    /// </summary>
    private static bool initialized = false;

    public static bool EnsureInitialized() {
        if (!initialized) {
			// Checked before the key, so on other platforms the key is never read.
			if (BrinerexAdsPlatform.currentPlatform != Platform.AMAZON) {
				Debug.Log("Brinerex ads - Amazon A9 not available for this platform");
				return false;
			}
            string amazonKey = ApiKeys.Instance.A9_KEY_AMAZON;
            if (string.IsNullOrEmpty(amazonKey)) {
                Debug.LogWarning("BrinerexAds - Amazon A9 keys not configured. Disabling.");
                return false;
            }
            AmazonAds.init(amazonKey, true, Debug.isDebugBuild, false);
            AmazonAdListener.BannerAdLoaded += request => { };
            AmazonAdListener.BannerFailedToLoadAd += request => { };
            AmazonAdListener.BannerAdExpanded += request => { };
            AmazonAdListener.BannerAdCollapsed += request => { };
            AmazonAdListener.BannerAdDismissed += request => { };
            AmazonAdListener.InterstitialFailedToLoadAd += request => { };
            AmazonAdListener.InterstitialAdExpanded += request => { };
            AmazonAdListener.InterstitialAdCollapsed += request => { };
            AmazonAdListener.InterstitialAdDismissed += request => { };
            AmazonAdListener.InterstitialAdLoaded += request => { };
            initialized = true;
            return true;
		} else {
			return true;
		}
    }

}
