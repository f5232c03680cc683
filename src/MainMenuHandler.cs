/*
 * Bootstraps the main menu scene. Start frees memory, initializes Google billing on that platform,
 * caches the game's singleton managers and bumps the launch counter. It then starts the menu music
 * and runs one-time startup work before handing itself to the main menu. The cached managers are
 * exposed through read-only properties, so code given this handler can reach them. On Google
 * builds, billing availability arrives later through events subscribed in OnEnable and released in
 * OnDisable, which set a global flag, while Update turns the Escape key into a quit confirmation.
 */
#define DEBUG_LOG
#define DEBUG_WARN

using UnityEngine;
using System;

public class MainMenuHandler : MonoBehaviour
{
	private MainMenu mainMenu;
	private PlayerStats myPlayerStats;

	private GameData gameData;
	private SoundManager soundManager;

	private CollectionTracker collectionData;
	private PopupManager popupManager;
	private bool tokenReported;

	/// <summary>
	/// These properties return references cached in Start, so they read null if used before Start
	/// has run.
	/// </summary>
	public PlayerStats MyPlayerStats {
		get {
			return myPlayerStats;
		}
	}

	public GameData GetGameData {
		get {
			return gameData;
		}
	}

	public SoundManager GetSoundManager {
		get {
			return soundManager;
		}
	}

	public CollectionTracker GetCollectionData {
		get {
			return collectionData;
		}
	}

	public PopupManager GetPopupManager {
		get {
			return popupManager;
		}
	}
	
	private void Awake()
	{
	}

	private static bool hasDoneiAdPrecache = false;

	void Start()
	{
		// Releases assets and managed memory left over from the previous scene before the menu
		// sets itself up.
		Resources.UnloadUnusedAssets();
		GC.Collect();
		GameValues.initBucksBoughtToDate();
		GameValues.LoadHitsToDate();
		// Billing is initialized only on Google builds; whether it is supported is reported later
		// through billingSupportedEvent or billingNotSupportedEvent.
		if (GameValues.app_platform == "Google")
		{
			GoogleIAB.init(GameValues.googlePublicKey);
		}
		
		
		BannerHandler.PrecacheBanner();
        
		mainMenu = MainMenu.GetInstance;
		myPlayerStats = PlayerStats.GetInstance;
		
		gameData = GameData.GetInstance;
		soundManager = SoundManager.GetInstance;
		// Gives the game data the same sound manager instance the menu uses.
		gameData.soundManager = soundManager;

		popupManager = PopupManager.GetInstance;
		collectionData = CollectionTracker.GetInstance;

		CheckIOSStuff();

		int launch_count = GameValues.LoadIntPref(GameValues.LAUNCH_COUNT);

		// Stores the incremented count, so a stored 4 becomes 5 on this launch.
		KeychainPrefs.SetInt(GameValues.LAUNCH_COUNT, launch_count + 1);
		
		soundManager.PlayMusic(audio, audio.clip, true);
		
		// The flag lives on the shared game data, so coming back to the menu later in the same run
		// skips bomb regeneration, the notification reset and the service call.
		if (gameData.hasCheckedBombRegenThisStartup == false) {
			gameData.hasCheckedBombRegenThisStartup = true;
			gameData.UpdateBombRegen(true);
			
			//cancel and reset any local notifications we should have when we get back to the game.
			gameData.UpdateLocalNotifications(false);
		    if (UnityEngine.Application.isPlaying)
		    {
		        // Guarded by isPlaying so the Android bridge is only called in play mode.
		        CallServices();
		    }
		}

        // if app hasn't been played before, log it to stats.
        if (!KeychainPrefs.HasKey("F1rstPlyEvr"))
        {
            StatsTracking.logEvent("newUserFirstPlay");
            KeychainPrefs.SetInt("F1rstPlyEvr", 1);
        }
		// By this point every reference above is cached, so the menu receives a handler whose
		// properties are already set.
		mainMenu.myStart(this); // initialize last.
	}

	void OnDestroy()
	{
		StopCoroutine("IOSMessagingService");
	}

	public void billingSupportedEvent()
	{
		if (GameValues.app_platform == "Google")
		{
			Debug.Log("---------------------------- Google Billing Supported  ----------------------------");
			GameValues.googleBillingEnabled = true;
		}
	}

	public void billingNotSupportedEvent(string msg)
	{
		if (GameValues.app_platform == "Google")
		{
			Debug.Log("---------------------------- Google Billing NOT Supported - " + msg + " ----------------------------");
			GameValues.googleBillingEnabled = false;
		}
	}
	
	public void OnEnable()
	{
		if (GameValues.app_platform == "Google")
		{
			// Subscribed only on Google builds; OnDisable removes the same handlers, so a disabled
			// handler stops receiving billing callbacks.
			GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		}
	}
	
	public void OnDisable()
	{
		if (GameValues.app_platform == "Google")
		{
			GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		}
	}

    public void playerAuthenticated()
    {
        Debug.Log("player authenticated");
    }

    public void playerFailedToAuthenticate(string error)
    {
        Debug.Log("player auth error: " + error);
    }
	
	// Update is called once per frame
	public void Update()
	{		
		// On Android the back button arrives as Escape, so this asks for confirmation, and
		// choosing yes calls QuitApp.
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			DialogYesNo dialog = PopupManager.GetInstance.YesNoPopup("Are you sure you want to quit", "Confirm Exit");
			dialog.yesClickDelegate = QuitApp;
		}
	}

	public void QuitApp()
	{
		UnityEngine.Application.Quit();
	}

    private void CheckIOSStuff()
    {
		// Each component is added to a new bare GameObject only when no instance exists yet.
		if (!StoreKitManager.GetInstance)
		{
			new GameObject().AddComponent<StoreKitManager>();
        }
		if (!HomeMadeEtcetera.instance)
		{
			new GameObject().AddComponent<HomeMadeEtcetera>();
		}
    }

    private void CallServices()
    {
        bool success = false;

        // Any exception from the Java bridge is caught so startup carries on.
        try
        {
            if (GameValues.app_platform == "Google")
            {
                // Attaches this thread to the Java VM before the JNI calls, then asks the current
                // Unity activity to run sendSPCallbackNow; the using blocks dispose both Java
                // references.
                AndroidJNI.AttachCurrentThread();

                using (var pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (var activity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    activity.Call("sendSPCallbackNow");
                }
            }
        }
        catch (Exception e)
        {

        }
    }
}
