/*
 * Runs the main menu: it wires the buttons, shows count badges, and turns a game-mode tap into a
 * level load through the scene and character popups. A mode tap stores the mode and its
 * probability set, then opens ChooseScenePopup, then ChoosePlumberPopup, whose callback
 * PickedPlumber calls LoadGameLevel. LoadGameLevel writes the mode, target scene and probabilities
 * into GameData and loads the "Load" scene. Other buttons set nextSceneToLoad the same way or open
 * popups that PopupManager creates on first use. Buttons work only after myStart supplies the
 * MainMenuHandler; on the first launch, Zen starts straight away without the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenu : MonoBehaviour
{
	public static string NOTIFY_OFF_PARAM = "NotificationOff";
	
	private MainMenuHandler mainMenuHandler;
	public GameObject mainMenuParent;
	
	private GameData gameData;
	//Probabilities for different modes
	public ProbablilityProperties zenProbabilities;
	public ProbablilityProperties arcadeProbabilities;
	public ProbablilityProperties timeAttackProbabilities;
	public ProbablilityProperties sharpShotProbabilities;
	
	/// <summary>
	/// Set in Awake, so GetInstance returns the most recently awakened menu, or null before any
	/// Awake has run.
	/// </summary>
	private static MainMenu myInstance = null;
	public static MainMenu GetInstance
	{
		get
		{
			return myInstance;
		}
	}
	
	/// <summary>
	/// Holds the mode and probabilities from the mode tap until PickedPlumber reads them, after the
	/// popups finish.
	/// </summary>
	private ProbablilityProperties selectedProbabilityProperties;
	private GameHandler.GameMode selectedGameMode;
	public List<Material> shadedMaterials = new List<Material>();
	
	private PopupManager popupManager;
	private Shader unlitShader;
	private Shader litShader;
	
	private Shader unlitShaderTattoo;
	private Shader litShaderTattoo;
	
	public GameObject lockedCityIcon;
	public int lastSelected = 0;
	
	//- MainMenu Buttons! -//
	public UIButton trophyButton = null;
	public UIButton storeButton = null;
	public UIButton achievementButton = null;
	public BadgeScript badgePrefab;
	public UIButton storeSaleIcon = null;
	
	public UIButton optionsButton = null;
	
	public UIButton circleJerkButton = null;
	public UIButton circleStreakerButton = null;

	public UIButton freeBucksButton = null;
	private OffersPopup offersPopup = null;
	
	public FlurryInterstitialPopup flurryInterstitialPopup;
	
	private bool skipQuestions;
	
	public GameObject cashplayButton;
	
	void Awake ()
	{
		// Kept hidden until Initialized turns it on when GameValues.enableCashplay is true.
		cashplayButton.SetActive(false);
		
		myInstance = this;
		unlitShader = Shader.Find ("Mobile/Unlit (Supports Lightmap)");
		litShader = Shader.Find ("Mobile/Diffuse");
		
		unlitShaderTattoo = Shader.Find ("Pat/PlumberTattoo");
		litShaderTattoo = Shader.Find ("Mobile/Transparent/Vertex Lit");
		
		// Deactivates popups already placed in the scene, so they appear only when a menu action
		// calls Initialize or Activate on them.
		if (choosePlumberPopup) {
			choosePlumberPopup.gameObject.SetActiveRecursively(false);
		}
	
		if(chooseScenePopup) {
			chooseScenePopup.gameObject.SetActiveRecursively(false);
		}
		
		if (optionsPopup) {
			optionsPopup.gameObject.SetActiveRecursively(false);
		}
	}

	// Use this for initialization
	void Start ()
	{
		gameData = GameData.GetInstance;
		gameData.isLoading = false;
		
		// Started by name so that OnDestroy can stop it with the same string.
		StartCoroutine("SaleIconUpdate");
		
		if(GameValues.isShittyDevice) {
			GameValues.coinDivider = 3;
		}
		
		FetchProperties.propertiesReloadedEvent += CloudUpdated;
	}
	
	void OnDestroy()
	{
		StopCoroutine("SaleIconUpdate");
		// Unsubscribing here stops the static event from calling back into a destroyed menu.
		FetchProperties.propertiesReloadedEvent -= CloudUpdated;
	}
	
	/// <summary>
	/// Polls once a second for the life of the menu and shows the sale icon while FetchPrices
	/// reports any sale.
	/// </summary>
	public IEnumerator SaleIconUpdate() {
		while(true) {
			if (FetchPrices.AnySales) {
				storeSaleIcon.renderer.enabled = true;
			} else {
				storeSaleIcon.renderer.enabled = false;
			}
			
			yield return new WaitForSeconds(1f);
		}
	}
	
	/// <summary>
	/// Must be called before any button works. It supplies mainMenuHandler, which every scene load
	/// uses, and popupManager, which creates the popups.
	/// </summary>
	public void myStart(MainMenuHandler mMH)
	{
		gameData = GameData.GetInstance;
		popupManager = PopupManager.GetInstance;
		mainMenuHandler = mMH;
		
		optionsButton.AddInputDelegate(OptionsButtonDelegate);
		achievementButton.AddInputDelegate(AchievementButtonDelegate);
		trophyButton.AddInputDelegate(TrophyButtonDelegate);
		storeButton.AddInputDelegate(StoreButtonDelegate);
		storeSaleIcon.AddInputDelegate(StoreButtonDelegate);
		circleJerkButton.AddInputDelegate(CircleJerkDelegate);
		circleStreakerButton.AddInputDelegate(StreakerDelegate);
		
		freeBucksButton.AddInputDelegate(FreeBucksDelegate);
		
		bool isJerkInstalled = false;
		bool isStreakerInstalled = false;
		
		// The visibility of these buttons is set asynchronously by InternetStatus coroutines that
		// check connectivity.
		StartCoroutine( InternetStatus.SetButtonStateIfConnected(circleJerkButton.gameObject, !isJerkInstalled) );
		StartCoroutine( InternetStatus.SetButtonStateIfConnected(circleStreakerButton.gameObject, GameValues.streakerButtonOn && !isStreakerInstalled) );
		
		UpdateEarnBucksButton();
		
		// A missing key is created as 0. Any non-zero stored value sets GameValues.isHackedDevice
		// to true.
		if (!PlayerPrefs.HasKey(GameValues.isHackedDeviceKey)) {
			PlayerPrefs.SetInt (GameValues.isHackedDeviceKey, 0);
			GameValues.isHackedDevice = false;
		} else {
			int deviceIsHacked = PlayerPrefs.GetInt(GameValues.isHackedDeviceKey);
			
			GameValues.isHackedDevice = (deviceIsHacked == 0) ? false : true;
		}
		
		// All mode buttons share MainButtonsDelegate, which tells them apart by the name of the
		// tapped object.
		for (int i = 0; i < gameModeButtons.Length; i++) {
			gameModeButtons[i].AddInputDelegate(MainButtonsDelegate);
		}
		
		Initialized(true);
	}
	
	private void UpdateEarnBucksButton() {
		StartCoroutine( InternetStatus.SetButtonStateIfConnected(freeBucksButton.gameObject, OffersAndVideoAvailability.ShouldShowOffersAndVideosButton) );
	}
	
	public UIButton[] gameModeButtons;
	
	public Transform badgePosStore;
	public Transform badgePosTrophy;
	public Transform badgePosAchieve;
	
	/// <summary>
	/// Adds a badge for each non-zero count: new trophies, buyable store items and new
	/// achievements. Then it shows the Zen tutorial, or on the first launch sets the default male
	/// outfit and loads Zen at once. The launch key is written before LoadGameLevel, so later
	/// visits take the tutorial branch.
	/// </summary>
	void Initialized (bool successful)
	{
		name = GetType().ToString();
		
		//Trophy Details
		int newTrophyCount = TrophyPopup.GetNewTrophyCount();
		if (newTrophyCount > 0) {
			BadgeScript badgeInstance = ( BadgeScript ) GameObject.Instantiate(badgePrefab, Vector3.zero, Quaternion.identity);
			Vector3 trophyPos = badgePosTrophy.position;
			badgeInstance.Initialize(trophyPos, "MainMenuHud", TrophyPopup.GetNewTrophyCount(), Vector3.one);
		}
		
		int howManyBuyable = SampleStoreManager.GetHowManyBuyable();
		if (howManyBuyable > 0) {
			BadgeScript badgeInstance = ( BadgeScript ) GameObject.Instantiate(badgePrefab, Vector3.zero, Quaternion.identity);
			Vector3 storePos = badgePosStore.position;
			badgeInstance.Initialize(storePos, "MainMenuHud", howManyBuyable, Vector3.one);
		}
		
		int achievementCount = Achievements.GetInstance().GetNewAchievementCount();
		if(achievementCount > 0)
		{
			BadgeScript badgeInstance = ( BadgeScript ) GameObject.Instantiate(badgePrefab, Vector3.zero, Quaternion.identity);
			Vector3 achPos = badgePosAchieve.position;
			badgeInstance.Initialize(achPos, "MainMenuHud", achievementCount, Vector3.one);
		}
		
		if (KeychainPrefs.HasKey ("FirStLnchIntoGame")) {
			StartCoroutine(ShowZenTutorial());	
		} else {
			InitFirstPlayOutfit();
			KeychainPrefs.SetInt ("FirStLnchIntoGame", 1);
			LoadGameLevel(GameHandler.GameMode.Zen, zenProbabilities);
		}
		
		if (GameValues.enableCashplay == true) {
			cashplayButton.SetActive(true);
		}
	}
	
	//Local delegate that is called when the cloud properties update
	void CloudUpdated ()
	{
	}
	
	/// <summary>
	/// Always applies the male default outfit and overwrites playerSavedOutfit. SwitchOutfit in the
	/// picker, by contrast, keeps an existing one.
	/// </summary>
	void InitFirstPlayOutfit ()
	{
		gameData.currentModel = Outfit.CharacterModel.MalePlumber;
		string path = "StoreItems/Outfits/";
		string storeButtonName = GameValues.defaultOutfit;
		
		gameData.currentStoreModel = Outfit.CharacterModel.MalePlumber;
		
		Debug.Log (" outfit switched to: " + storeButtonName);
		
		OutfitItem storeButton = (OutfitItem)Resources.Load (path + GameValues.defaultOutfit, typeof(OutfitItem));
		
		gameData.playerSavedOutfit = storeButton.GetOutfit ();
		gameData.selectedStoreButtons.outfitButton = storeButton.name;
		gameData.LoadOutfitProperties ();
	}
	
	IEnumerator ShowZenTutorial()
	{
		// Delays the tutorial message by one frame.
		yield return null;
		Tutorial.instance.ShowMessage(GameValues.TUT_TAP_ZEN);
	}
	
	/// <summary>
	/// Matches substrings of the tapped object's name in this order: zen, sharp, arcade, time,
	/// cashplay. A name containing two keys goes to the first match, and names containing "Unlock"
	/// are ignored. Each mode resets its counter (shots, lives or time) to its default. isCashplay
	/// is cleared first and set again only by the cashplay branch, which does not start the popups.
	/// </summary>
	void MainButtonsDelegate (ref POINTER_INFO pointer)
	{
		if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP) { 

Debug.Log("MainMenu - MainButtonsDelegate tapped!");
		if(pointer.targetObj.gameObject.name.Contains("Unlock")) //Don't do anything for Cities Unlock TV
		{
			return;
		}
		GameData.GetInstance.isCashplay = false;
		if(pointer.targetObj.gameObject.name.Contains("zen"))
		{
			StatsTracking.logEvent("Navigation", "Navigation", "Main Menu to Zen");
			StartChoosingGameDetails(GameHandler.GameMode.Zen, zenProbabilities);
		}
		else if(pointer.targetObj.gameObject.name.Contains("sharp"))
		{
			StatsTracking.logEvent("Navigation", "Navigation", "Main Menu to SharpShooter");
			GameValues.sharpshooterCount = GameValues.sharpshooterDefault;
			StartChoosingGameDetails(GameHandler.GameMode.SharpShooter, sharpShotProbabilities);
		}
		else if(pointer.targetObj.gameObject.name.Contains("arcade"))
		{
			StatsTracking.logEvent("Navigation", "Navigation", "Main Menu to Arcade");
			GameValues.arcadeLives = GameValues.arcadeDefault;
			StartChoosingGameDetails(GameHandler.GameMode.Arcade, arcadeProbabilities);
		}
		else if(pointer.targetObj.gameObject.name.Contains("time"))
		{
			StatsTracking.logEvent("Navigation", "Navigation", "Main Menu to Time Attack");
			GameValues.timeAttackTime = GameValues.timeAttackDefault;
			StartChoosingGameDetails(GameHandler.GameMode.TimeAttack, timeAttackProbabilities);
		}
		else if(pointer.targetObj.gameObject.name.Contains("cashplay"))
		{
			Debug.Log("MainMenu - MainButtonsDelegate cashplay mode tapped!");
			GameData.GetInstance.isCashplay = true;
			YerdyHandler.Instance.HandleNavigation("cashplay");

			StatsTracking.logEvent("Navigation", "Navigation", "Main Menu to Cashplay");
		}
	}
	
	}
	
	//Local Delegates
	private void StartChoosingGameDetails(GameHandler.GameMode gameMode, ProbablilityProperties properties, bool forCashplay = false)
	{
		selectedGameMode = gameMode;
		selectedProbabilityProperties = properties;
		
		// With skipQuestions or forCashplay, the level is fixed to the kitchen and the plumber
		// popup picks the male default by itself. Otherwise the scene popup comes first, and its
		// callback PickedScene opens the plumber popup with sceneAlreadyPicked true.
		if(skipQuestions || forCashplay)
		{
			gameData.levelNameToLoad = GameValues.kitchenLevel;
			ChosePlumber(false, true);
		}
		else
		{
			ChooseGameScene();
		}
	}
	
	public ChoosePlumberPopup choosePlumberPopup = null;
	 
	/// <summary>
	/// Creates the popup once through PopupManager and then reuses it. PickedPlumber is passed as
	/// the callback, so a pick leads straight to LoadGameLevel.
	/// </summary>
	public void ChosePlumber(bool sceneAlreadyPicked,  bool skipStraightToDefault = false)
	{
		if (!choosePlumberPopup) {
			choosePlumberPopup = popupManager.CreateChoosePlumberPopup();
		}
	    		   
	    choosePlumberPopup.Initialize(sceneAlreadyPicked, PickedPlumber, skipStraightToDefault);
	}
	
	public ChooseScenePopup chooseScenePopup = null;
	
	public void ChooseGameScene()
	{
		if (!chooseScenePopup) {
			chooseScenePopup = popupManager.CreateChooseScenePopup();
		}
		chooseScenePopup.Initialize(PickedScene);
	}


	void PickedPlumber ()
	{
		Debug.Log ("PICKED PLUMBER");
		LoadGameLevel(selectedGameMode, selectedProbabilityProperties);
			
	}
	
	void PickedScene ()
	{
		ChosePlumber(true);
	}
	
	IEnumerator LoadWithDelay ()
	{
		yield return new WaitForSeconds(0.3f);
		LoadGameLevel(selectedGameMode, selectedProbabilityProperties);
	}
	
	/// <summary>
	/// Keeps save data only when continuing a Zen save. Example: mode Zen with
	/// currentGameSaveData.gameMode Zen keeps it. Zen with no save data, or any other mode, resets
	/// the save data and clears the saved power-up.
	/// </summary>
	void LoadGameLevel(GameHandler.GameMode gameMode, ProbablilityProperties properties)
	{
		Debug.Log ("LoadGameLevel");
		mainMenuHandler.GetGameData.isLoading = true;
		
		bool mustResetSaveData = !(mainMenuHandler.GetGameData.currentGameSaveData != null && mainMenuHandler.GetGameData.currentGameSaveData.gameMode == GameHandler.GameMode.Zen);
		
		if(gameMode != GameHandler.GameMode.Zen || mustResetSaveData)
		{
			mainMenuHandler.GetGameData.ResetGameSaveData();
			GameValues.ClearSavedPowerUp();
		}
			
		mainMenuHandler.GetGameData.gameMode = gameMode;
		mainMenuHandler.GetGameData.nextSceneToLoad = GameValues.gameScene;
		mainMenuHandler.GetGameData.sceneComingFrom = GameValues.mainMenuScene;
		
		// Copies four fields from the chosen probability set, so properties must not be null.
		mainMenuHandler.GetGameData.gameModeProperties.chanceForDollar = properties.chanceForDollar;
		mainMenuHandler.GetGameData.gameModeProperties.chanceForTrophy = properties.chanceForTrophy;
		mainMenuHandler.GetGameData.gameModeProperties.coinMultiplier = properties.coinMultiplier;
		mainMenuHandler.GetGameData.gameModeProperties.myName = properties.myName;
		
		// Switches to the "Load" scene with nextSceneToLoad set to the game scene.
		Application.LoadLevel("Load");
	}
	
	/// <summary>
	/// The same hand-off as LoadGameLevel, but it leaves the mode and save data unchanged.
	/// </summary>
	void LoadScene(string sceneToLoad)
	{
		mainMenuHandler.GetGameData.isLoading = true;
		mainMenuHandler.GetGameData.nextSceneToLoad = sceneToLoad;
		mainMenuHandler.GetGameData.sceneComingFrom = GameValues.mainMenuScene;
		Application.LoadLevel("Load");
	}
	
	void AchievementButtonDelegate(ref POINTER_INFO pointer)
	{
		
		// Reacts to the event type set in GameValues.buttonPressedType, not to TAP directly.
		if (pointer.evt == GameValues.buttonPressedType)
		{
			Debug.LogError("Achievements - log Screen visit");
			Yerdy.LogFeatureUse("Achievements");
			LoadScene(GameValues.achievementScene);
		}
	}
	
	
	void TrophyButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{
			StatsTracking.logEvent("Navigation", "Navigation", "Main Menu to Trophy Wall");
			LoadScene(GameValues.trophyScene);
		}
	}
	
	void StoreButtonDelegate(ref POINTER_INFO pointer)
	{
		if(pointer.evt == GameValues.buttonPressedType)
		{
			StatsTracking.LogStoreEnter("MainMenu");
			StatsTracking.logEvent("Navigation", "Navigation", "Main Menu to Store");
			LoadScene(GameValues.storeScene);
		}
	}

	public OptionsPopup optionsPopup = null;

	//Options Button
	void OptionsButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{
			if (!optionsPopup) {
				optionsPopup = popupManager.CreateOptionsPopup();
			}
			
			optionsPopup.Activate();
		}
	}
	
	void CircleJerkDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{	
			DialogYesNo diag = popupManager.YesNoPopup("Would you like to check out Office Jerk, another great game by Brinerex?", "Meet the Jerk");
			// Confirming the dialog runs OfficeJerkStoreDelegate, which opens a store page.
			diag.yesClickDelegate = OfficeJerkStoreDelegate;
		}
	}
	
	void StreakerDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{	
			DialogYesNo diag = popupManager.YesNoPopup("Would you like to check out Streaker Run, another great game by Brinerex?", "Streaker Run");
			diag.yesClickDelegate = StreakerStoreDelegate;
		}
	}
	
	public void OfficeJerkStoreDelegate()
	{
		// Chooses one of two store links based on GameValues.app_platform.
		if (GameValues.app_platform != "Amazon") {
			Application.OpenURL("market://details?id=com.brinerex.OfficeJerkFree");
		} else {
			Application.OpenURL("http://www.amazon.com/gp/product/B0057J06HQ");
		}
	}
	
	public void StreakerStoreDelegate()
	{
		if (GameValues.app_platform == "Amazon") {
			Application.OpenURL(GameValues.streakerAmazonURL);
		} else {
			Application.OpenURL(GameValues.streakerGoogleURL);
		}
	}
	
	void FreeBucksDelegate(ref POINTER_INFO pointer){
		if (pointer.evt == GameValues.buttonPressedType)
		{
			if (!offersPopup) {
				offersPopup = PopupManager.GetInstance.CreateOffersPopup();
			}
			// Opens the offers popup on this menu's HUD camera and layer, creating it on first
			// use.
			offersPopup.Activate(GameObject.Find("MainMenuHudCamera"), LayerMask.NameToLayer("MainMenuHud"), 1);
		}
	}
}
