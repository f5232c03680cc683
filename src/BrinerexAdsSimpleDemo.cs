/*
 * Drives an on-screen test panel for the ad managers. Awake configures logging, Yerdy and the
 * Google ad platform, and Start subscribes to the interstitial, video and offerwall callbacks.
 * OnGUI draws buttons that request and show each ad type, with a label showing its availability.
 * Every callback and every successful show stores an Alert in currentAlert, which takes over the
 * whole GUI until it is dismissed.
 */
using UnityEngine;
using BrinerexAds;

public class BrinerexAdsSimpleDemo : MonoBehaviour {

	private Alert currentAlert;

	/// <summary>
	/// Runs before this component's Start, so the platform is set before callbacks are hooked and
	/// before the first button can be pressed.
	/// </summary>
	void Awake(){
		Yerdy.SetLogLevel(Yerdy.LogLevel.Debug);
		Yerdy.Init("YOUR_YERDY_PUBLISHER_KEY");
		Debug.Log("-------------------- USING PLATFORM GOOGLE --------------------");
		BrinerexAdLib.SetPlatform(Platform.GOOGLE);
	}
	
	void Start() {
		// Each callback replaces whatever alert is up with a dismissable one, so a waiting alert
		// set by a show button clears only when the matching callback fires.
		BrinerexInterstitialManager.interstitialDismissed += () => {
			currentAlert = new Alert {
				Message = "Interstitial dismissed!",
				ShowOk = true
			};
		};

		BrinerexVideoManager.videoCompleted += (int amount) => {
			currentAlert = new Alert {
				Message = "Video completed, got: " + amount + " coins",
				ShowOk = true
			};
		};

		BrinerexVideoManager.videoInterstitialFinished += () => {
			currentAlert = new Alert {
				Message = "Video interstitial finished",
				ShowOk = true
			};
		};

		BrinerexOfferwallManager.earnedCurrency += (int amount) => {
			currentAlert = new Alert {
				Message = "Offerwall, got: " + amount + " coins",
				ShowOk = true
			};
		};
	}

	void OnGUI() {
		// While an alert exists only the alert is drawn, so no ad button can be pressed until it
		// is dismissed.
		if (currentAlert != null) {
			OnGUIAlert();
		} else {
			OnGUIBanners();
			OnGUIInterstitials();
			OnGUIVideos();
			OnGUIOffers();
		}
	}

	// alert stuff
	private void OnGUIAlert() {

		GUI.Label(CalcRect(0.3f, 0.3f, 0.3f, 0.2f), currentAlert.Message);
		// Waiting alerts have ShowOk false and no button, so they stay up until a callback swaps
		// in a dismissable alert.
		if (currentAlert.ShowOk) {
			if (GUI.Button(CalcRect(0.3f, 0.5f, 0.3f, 0.1f), "Ok")) {
				currentAlert = null;
			}
		}
	}

	private void OnGUIBanners() {
		// banner
		if (GUI.Button(CalcRect(0.05f, 0.05f, 0.425f, 0.1f), "Create Banner")) {
			BrinerexBannerManager.CreateBanner(false);
		}

		if (GUI.Button(CalcRect(0.525f, 0.05f, 0.425f, 0.1f), "Destroy Banner")) {
			BrinerexBannerManager.DestroyBanner();
		}

		if (GUI.Button(CalcRect(0.05f, 0.175f, 0.9f, 0.1f), "Show Banner: " + BrinerexBannerManager.ShowBannerIfAvailable)) {
			// Toggles the manager's flag; the label reads the flag on every GUI pass, so it shows
			// the new value from the next draw.
			BrinerexBannerManager.ShowBannerIfAvailable = !BrinerexBannerManager.ShowBannerIfAvailable;
		}
	}

	private void OnGUIInterstitials() {
		// interstitials
		if (GUI.Button(CalcRect(0.05f, 0.3f, 0.425f, 0.09f), "Show Interstitial")) {
			// The waiting alert is raised only when ShowInterstitial reports that it started; on
			// false the panel stays as it is.
			if (BrinerexInterstitialManager.ShowInterstitial()) {
				currentAlert = new Alert {
					Message = "Showing interstitial... Waiting for interstitialDismissed callback..",
					ShowOk = false
				};
			}
		}
		GUI.Label(CalcRect(0.525f, 0.3f, 0.425f, 0.09f), "Available: " + BrinerexInterstitialManager.HasInterstitial());

		if (GUI.Button(CalcRect(0.05f, 0.4f, 0.425f, 0.09f), "Request Video Interstitial")) {
			BrinerexVideoManager.instance.RequestNonRewardedOnly();
		}
		if (GUI.Button(CalcRect(0.05f, 0.5f, 0.425f, 0.09f), "Show Video Interstitial")) {
			if (BrinerexVideoManager.instance.ShowInterstitialVideo()) {
				currentAlert = new Alert {
					Message = "Showing video... Waiting for videoInterstitialFinished callback..",
					ShowOk = false
				};
			}
		}
		GUI.Label(CalcRect(0.525f, 0.5f, 0.425f, 0.09f), "Available: " + BrinerexVideoManager.instance.IsVideoInterstitialAvailable());
	}

	private void OnGUIVideos() {
		if (GUI.Button(CalcRect(0.05f, 0.6f, 0.425f, 0.09f), "Request Rewarded Video")) {
			BrinerexVideoManager.instance.RequestVideoOnly();
		}
		if (GUI.Button(CalcRect(0.05f, 0.70f, 0.425f, 0.09f), "Show Videos")) {
			BrinerexVideoManager.instance.ShowVideo();
		}
		GUI.Label(CalcRect(0.525f, 0.7f, 0.425f, 0.09f), "Available: " + BrinerexVideoManager.instance.IsVideoAvailable());
	}
	

	private void OnGUIOffers() {
		if (GUI.Button(CalcRect(0.05f, 0.8f, 0.425f, 0.1f), "Show Offers")) {
			BrinerexOfferwallManager.instance.ShowOffers();
		}
		GUI.Label(CalcRect(0.525f, 0.8f, 0.425f, 0.1f), "CanShowOffers: " + BrinerexOfferwallManager.instance.CanShowOffers());
	}

	/// <summary>
	/// Takes position and size as fractions of the screen; on a 1000x800 screen CalcRect(0.3, 0.3,
	/// 0.3, 0.2) gives x 300, y 240, width 300, height 160.
	/// </summary>
	private Rect CalcRect(float x, float y, float width, float height) {
		int w = Screen.width;
		int h = Screen.height;
		return new Rect(x * w, y * h, width * w, height * h);
	}

	private class Alert {
		public string Message { get; set; }
		public bool ShowOk { get; set; }
	}
}
