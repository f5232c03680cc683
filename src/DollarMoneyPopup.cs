/*
 * Runs the in-game currency purchase popup on Google Play and Amazon. Start waits for
 * BundleTracker, requests prices, queries Google inventory once per process into static fields,
 * then wires the button delegates. Each buy button logs stats and calls StartPurchase, which
 * records currentProductId and hands off to the platform path. Google results come back through
 * GoogleIABManager events, which are subscribed in OnEnable and removed in OnDisable. Any Google
 * product other than no-ads is consumed before rewards are granted in
 * consumePurchaseSucceededEvent, and a PurchaseFailed coroutine shows a timeout message unless the
 * success, cancel or failure flag is set first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Members used here but not declared, such as playerStats, gameData, popupManager, gameHandler,
/// myPreKillDelegate and Kill, come from PopupBase.
/// </summary>
public class DollarMoneyPopup : PopupBase {
	
	/// <summary>
	/// levelOneButton through levelFiveButton buy the 25, 125, 250, 500 and 1000 buck products, and
	/// bundleButton buys starter bundle 2.
	/// </summary>
	public UIButton levelOneButton, levelTwoButton, levelThreeButton, levelFourButton, levelFiveButton, freeButton, noAdsButton, bundleButton, restoreButton;	
	
	/// <summary>
	/// Passed to outcomeCallback when the popup is killed. It stays Closed unless StartPurchase
	/// sets AttemptedPurchase or a consumed Google purchase sets CompletedPurchase.
	/// </summary>
	public enum Outcome {
		Closed,
		AttemptedPurchase,
		CompletedPurchase
	}
	
	[HideInInspector]
	public int amountNeeded;
	int buckExchangeChange;
	string buttonClickedHolder;
	/// <summary>
	/// If this is set before Start, ContinueStart begins that purchase at once and then clears it,
	/// so it fires only once.
	/// </summary>
	public string PreselectedProductIdentifier;
	
	public SimpleSprite backgroundSprite;
	public Material noPromoCodeBgLowRes, noPromoCodeBgHighRes;
	// promo code components
	public SimpleSprite promoCodeBackground;
	public GameObject promoCodeStuff;
	public UIButton promoSubmitButton;
	public UITextField promoCodeInput;
	public Camera dollarPopupCamera;
	
	/// <summary>
	/// These flags are read by the PurchaseFailed timeout to decide whether to warn. The failed and
	/// cancelled flags are cleared at the start of each Google purchase, and productRecieved is set
	/// when a consumption succeeds.
	/// </summary>
	bool purchaseFailed = false,
		purchaseCancelled = false,
		productRecieved = false;
	/// <summary>
	/// When true, a Google cancel or failure tears down this popup and reloads scene 0.
	/// </summary>
	public bool pullMessage = false;
	/// <summary>
	/// Defaults to a no-op lambda so the pre-kill delegate can invoke it even if no caller assigns
	/// one.
	/// </summary>
	public Action<Outcome> outcomeCallback = (a) => {};
	public Outcome popupOutcome = Outcome.Closed;
	public string origin;
	
	public PromoCode promoCodeClient = null;
	OffersPopup offersPopup;
	
	public SpriteText noadsPriceLabel;
	public List<SpriteText> buckPriceLabels = new List<SpriteText>();
	public SpriteText bundlePriceLabel;
	public DollarMoneyList dollarList;
	
	/// <summary>
	/// Chooses between the test and live Google ID maps in StartPurchaseGoogle and is passed along
	/// with each reported purchase.
	/// </summary>
	bool googleSandboxEnabled = false;
	
	/// <summary>
	/// Set in StartPurchase and rewritten from the Google ID on consumption. It is cleared on
	/// completion, cancel or failure, and OnEnable/OnDisable only time a pause while it is
	/// non-null.
	/// </summary>
	public string currentProductId = null;
	/// <summary>
	/// Counts Amazon retries for this popup instance. It is never reset, so an instance gets at
	/// most 6 retries in total.
	/// </summary>
	int amazonAttempts = 0;
	
	/// <summary>
	/// These are static so that inventory from one query serves every later popup. A non-null
	/// googleSkus makes ContinueStart skip the query.
	/// </summary>
	static List<GooglePurchase> googlePurchases;
	static List<GoogleSkuInfo> googleSkus;		//Will hold our IAP pricing information, received on query.
	static bool googleSkusInited = false;
	bool someConsumptionFailed = false;
	string consumptionError;
	
	/// <summary>
	/// The timeout is in real seconds. timeLeft and timeComeBack hold realtime stamps taken in
	/// OnDisable and OnEnable while a product is pending, and their difference lengthens the
	/// timeout. For example, disabled at 100 and re-enabled at 130 gives 25 + 30 = 55 seconds.
	/// </summary>
	public float purchaseTimeOut = 25f;
	float timeLeft = 0;
	float timeComeBack = 0;

	#region On Awake
	void Awake()
	{
		Debug.Log("[DollarMoneyPopup] - Awake");
		
		// Hides the free-offers button when offers and videos are not allowed, picks the
		// background material, and enables the promo input and its background only when promo
		// codes are enabled.
		if(!OffersAndVideoAvailability.ShouldShowOffersAndVideosButton)
		{
			Debug.LogError("SOURCE TWO");
			freeButton.gameObject.SetActiveRecursively( false );
		}
		
		// set promo code background to low-res if necessary
		backgroundSprite.gameObject.renderer.material = GameValues.isShittyDevice ? noPromoCodeBgLowRes : noPromoCodeBgHighRes;

		// disable promo code stuff if they're disabled 
		if ( GameValues.promoCodesEnabled ) {
			promoCodeInput.controlIsEnabled = true;
			promoCodeBackground.renderer.enabled = true;
		} else {
			promoCodeInput.controlIsEnabled = false;
			promoCodeBackground.renderer.enabled = false;
		}
		
	}
	#endregion
	#region On start
	/// <summary>
	/// Polls once per frame with no time limit, so ContinueStart never runs if
	/// BundleTracker.instance is never created.
	/// </summary>
	IEnumerator DelayedContinueStart()
	{
		while(BundleTracker.instance == null)
			yield return null;
		
		ContinueStart();
	}
	
	void ContinueStart()
	{
		// When the tracker already existed, Start has requested prices just before this, so
		// RequestPrices runs twice on that path.
		BundleTracker.instance.RequestPrices();
		dollarPopupCamera.orthographicSize = 5.5f;
		//start up google calls if on google platform
		if( GameValues.app_platform == "Google" && GameValues.googleBillingEnabled )
		{			
			// On Google the loading popup stays up until a query event hides it, or is hidden
			// right away below if inventory is already cached.
			PopupManager.GetInstance.ShowLoadingPopup( "Contacting Google Play..." );
			if(googleSkus == null)
			{
				// BundleTracker.queryingGoogleIAB is shared across instances so that only one
				// inventory query is in flight. A second popup opened meanwhile waits on the same
				// result events.
				if(!BundleTracker.queryingGoogleIAB)
				{
					BundleTracker.queryingGoogleIAB = true;
					GoogleIAB.queryInventory (new string[] { GameValues.buyNoAds, GameValues.buy25BucksGoogle, GameValues.buy125BucksGoogle, GameValues.buy250BucksGoogle, GameValues.buy500BucksGoogle, GameValues.buy1000BucksGoogle, GameValues.buyStarterBundle1Google, GameValues.buyStarterBundle2Google});
				}
			}
			else { PopupManager.GetInstance.HideLoadingPopup(); }
		}
		if(!String.IsNullOrEmpty(PreselectedProductIdentifier))
		{
			// The purchase waits in a coroutine until Google inventory is loaded, and the
			// identifier is cleared so a later Start cannot repeat it.
			StartCoroutine(StartPurchaseAfterProductsLoaded(PreselectedProductIdentifier));
			PreselectedProductIdentifier = null;
		}
		else
		{
			gameObject.SetActiveRecursively(true);
			freeButton.gameObject.SetActiveRecursively(false);
		}
		dollarList.PopulateList();
		
		Initialize();
		
		gameData.PlayDialogYesNo();
		
		// The free button and promo UI are deactivated on every path at the end, after the earlier
		// setup.
		freeButton.gameObject.SetActiveRecursively(false);
		promoCodeStuff.SetActiveRecursively(false);
	}
	
	void Start()
	{
		Debug.Log("[DollarMoneyPopup] - Start, look for BundleTracker");
		if(BundleTracker.instance != null)
		{
			Debug.Log("BundleTracker.instance != null");
			BundleTracker.instance.RequestPrices();
			ContinueStart();
		}
		else
		{
			// Defers all startup until BundleTracker exists, because ContinueStart dereferences
			// its instance.
			StartCoroutine(DelayedContinueStart());
		}
	}
	
	IEnumerator StartPurchaseAfterProductsLoaded(string prodId)
	{
		// Only Google waits. googleSkusInited is set by both query success and query failure, so a
		// failed query still lets the purchase attempt go ahead.
		while("Google" == GamePlatform.app_platform && !googleSkusInited)
			yield return new WaitForEndOfFrame();
		Debug.Log("Ready to complete purchase");
		StartPurchase(prodId);
	}
	#endregion
	public void InitFreeButton() {
		// Runs the connectivity coroutine, which sets the free button's state from the offers
		// flag.
		StartCoroutine(InternetStatus.SetButtonStateIfConnected( freeButton.gameObject, OffersAndVideoAvailability.ShouldShowOffersAndVideosButton, null ));
	}
	
	/// <summary>
	/// Handles the result of initialization. On success it hides the restore button, fills money
	/// and price labels, and registers every button delegate. On failure it logs and kills the
	/// popup.
	/// </summary>
	void Initialized(bool successful)
	{
		Debug.LogError("DollarMoneyPopup - log Screen visit");
		Yerdy.LogFeatureUse("Buy Bucks");
		name = GetType().ToString();
		if(successful)
		{
			// Hides no-ads when the feature is off, when ads were already bought, or when
			// GameValues.isShittyDevice is set.
			if ( !GameValues.disableAdsEnabled || (GameData.GetInstance && GameData.GetInstance.adsPurchased || GameValues.isShittyDevice)) 
               noAdsButton.gameObject.SetActiveRecursively(false);
			restoreButton.gameObject.SetActiveRecursively(false);
			UpdateMoneyValues();
			UpdatePriceLabels();
			Debug.LogError("Setting buck button delegates");
			levelOneButton.AddInputDelegate(BuyLevel1ButtonDelegate);
			levelTwoButton.AddInputDelegate(BuyLevel2ButtonDelegate);
			levelThreeButton.AddInputDelegate(BuyLevel3ButtonDelegate);
			levelFourButton.AddInputDelegate(BuyLevel4ButtonDelegate);
			levelFiveButton.AddInputDelegate(BuyLevel5ButtonDelegate);
			freeButton.AddInputDelegate(FreeButtonDelegate);
			bundleButton.AddInputDelegate(BuyStarterBundleDelegate);
			promoSubmitButton.AddInputDelegate(PromoButtonDelegate);
			noAdsButton.AddInputDelegate(DisableAdsDelegate);
			noAdsButton.gameObject.SetActiveRecursively(false);
			
			CheckForBundle();
			
			// The closure reads popupOutcome when the kill happens, so the caller receives the
			// latest outcome rather than the value at registration.
			myPreKillDelegate += ()=>{
				outcomeCallback(popupOutcome);
			};
			
			if(!String.IsNullOrEmpty(origin))
			{
				// Only popups opened with an origin string log the entry event.
				StatsTracking.logEvent("EnterBuyCrackbucks","Origin",origin);
			}
		}
		else
		{
			Log.W(name + " DID NOT INITIALIZE SUCCESSFULLY!");
			Kill();
		}
	}
	
	public void CheckForBundle()
	{
		// Only hides the bundle button and never re-shows it, so availability is checked once per
		// call.
		if(!BundleTracker.instance.BundleAvailable())
		{
			bundleButton.gameObject.SetActive(false);
		}
	}
	
	public void BoughtNoAds()
	{
		// Called after a restore grants no-ads, so the purchase option disappears.
		noAdsButton.gameObject.SetActiveRecursively(false);
	}
	
	void DisableButtonDelegate(ref POINTER_INFO pointer)
	{
		if(pointer.evt == GameValues.buttonPressedType)
			popupManager.InfoPopup("Buy " + GameValues.bucksString + " to Improve your Exchange Rate!", "Not Available");
	}
	
	void PromoButtonDelegate(ref POINTER_INFO pointer)
	{
		// Only the pulse animation runs for the promo submit button.
		AnimateButton(pointer, promoSubmitButton.gameObject);
		
		if(pointer.evt == GameValues.buttonPressedType)
		{
		}
	}
	
	/// <summary>
	/// Every buy delegate follows the same pattern. It animates on each pointer event and, on a
	/// press, passes its product key and buck amount to CompletePurchase.
	/// </summary>
	void BuyLevel1ButtonDelegate(ref POINTER_INFO pointer)
	{
		AnimateButton(pointer, levelOneButton.gameObject);

		if(pointer.evt == GameValues.buttonPressedType)
		{
			Debug.LogError("Buy Button 1");
			CompletePurchase(GameValues.buy25Bucks, GameValues.level1BuckPurchaseAmount);
		}		
	}
	
	void BuyLevel2ButtonDelegate(ref POINTER_INFO pointer)
	{
		AnimateButton(pointer, levelTwoButton.gameObject);

		if(pointer.evt == GameValues.buttonPressedType) {
			Debug.LogError("Buy Button 2");
			CompletePurchase(GameValues.buy125Bucks, GameValues.level2BuckPurchaseAmount);
		}
	}
	
	void BuyLevel3ButtonDelegate(ref POINTER_INFO pointer){
		AnimateButton(pointer, levelThreeButton.gameObject);

		if(pointer.evt == GameValues.buttonPressedType)
		{
			Debug.LogError("Buy Button 3");
			CompletePurchase(GameValues.buy250Bucks, GameValues.level3BuckPurchaseAmount);
		}
	}
	
	void BuyLevel4ButtonDelegate(ref POINTER_INFO pointer)
	{
		AnimateButton(pointer, levelFourButton.gameObject);

		if(pointer.evt == GameValues.buttonPressedType)
		{
			Debug.LogError("Buy Button 4");
			CompletePurchase(GameValues.buy500Bucks, GameValues.level4BuckPurchaseAmount);
		}
	}
	
	void BuyLevel5ButtonDelegate(ref POINTER_INFO pointer){
		AnimateButton(pointer, levelFiveButton.gameObject);
		
		if(pointer.evt == GameValues.buttonPressedType)
		{
			Debug.LogError("Buy Button 5");
			CompletePurchase(GameValues.buy1000Bucks, GameValues.level5BuckPurchaseAmount);
		}
	}
	
	void FreeButtonDelegate(ref POINTER_INFO pointer){
		AnimateButton(pointer, freeButton.gameObject);
		
		if(pointer.evt == GameValues.buttonPressedType)
		{
			Debug.LogError("Buy Button Free");
			
			// Reuses an existing offers popup instead of creating a second one, then activates it
			// on the MoneyPopup layer with this popup as its parent object.
			if(!offersPopup)
				offersPopup = popupManager.CreateOffersPopup();
			else
				Debug.LogError("Already an offer popup");
			offersPopup.Activate(gameObject, LayerMask.NameToLayer("MoneyPopup"), 1);
		}
	}
	
	void BuyStarterBundleDelegate(ref POINTER_INFO pointer){
		AnimateButton(pointer, bundleButton.gameObject);
		
		if(pointer.evt == GameValues.buttonPressedType)
		{
			Debug.LogError("Buy Button Starter");
			CompletePurchase( GameValues.buyStarterBundle2, GameValues.starterBundle2PurchaseAmount);
		}
	}
	
	/// <summary>
	/// Unlike the buck buttons this one does not animate, and it logs "No Ads" as the amount before
	/// starting the purchase directly.
	/// </summary>
	void DisableAdsDelegate(ref POINTER_INFO pointer){
		if(pointer.evt == GameValues.buttonPressedType)
		{
			Debug.Log("disable ads clicked");
			StatsTracking.logEvent( "Buy Crack Bucks Clicked", "Amount", "No Ads" );
			StatsTracking.logEvent( "Buy Crack Bucks Clicked", "Platform", GameValues.app_platform );
			StatsTracking.logEvent( "Buy Crack Bucks Clicked", "Device", SystemInfo.deviceName );
			StartPurchase( GameValues.buyNoAds );
		}
	}
	
	/// <summary>
	/// Logs the click three times under one event name, once each for amount, platform and device.
	/// dollarAmount feeds only the stats; StartPurchase uses productKey alone.
	/// </summary>
	void CompletePurchase(string productKey, int dollarAmount)
	{
		StatsTracking.logEvent( "Buy Crack Bucks Clicked", "Amount", dollarAmount.ToString() );
		StatsTracking.logEvent( "Buy Crack Bucks Clicked", "Platform", GameValues.app_platform );
		StatsTracking.logEvent( "Buy Crack Bucks Clicked", "Device", SystemInfo.deviceName );
		StartPurchase( productKey );
	}
	
	public void UpdateMoneyValues()
	{
		// Refreshes player stats and, when a game handler exists, the HUD money display.
		playerStats.UpdateValues();
		if(gameHandler)
			gameHandler.Hud.UpdateMoneyValues();
	}
	
	public void UpdatePriceLabels()
	{
		// Prices come from BundleTracker keyed by product ID. Each key is matched against both the
		// Google and generic IDs, and keys that match nothing are ignored.
		Dictionary<string, string> pricesDict = BundleTracker.instance.pricesDict;
		if(pricesDict != null)
		{
			// Keys are copied to an array before the loop. buckPriceLabels needs at least five
			// entries, in the order 25, 125, 250, 500, 1000.
			string[] keys = new string[pricesDict.Count];
			pricesDict.Keys.CopyTo(keys,0);
			
			foreach(string key in keys)
			{
				if(key == GameValues.buy25BucksGoogle || key == GameValues.buy25Bucks)
					buckPriceLabels[0].Text = pricesDict[key];
				else if(key == GameValues.buy125BucksGoogle || key == GameValues.buy125Bucks)
					buckPriceLabels[1].Text = pricesDict[key];
				else if(key == GameValues.buy250BucksGoogle || key == GameValues.buy250Bucks)
					buckPriceLabels[2].Text = pricesDict[key];
				else if(key == GameValues.buy500BucksGoogle || key == GameValues.buy500Bucks)
					buckPriceLabels[3].Text = pricesDict[key];
				else if(key == GameValues.buy1000BucksGoogle || key == GameValues.buy1000Bucks)
					buckPriceLabels[4].Text = pricesDict[key];
				else if(key == GameValues.buyNoAds)
					noadsPriceLabel.Text = pricesDict[key];
				else if(key == GameValues.buyStarterBundle2Google || key == GameValues.buyStarterBundle2)
					bundlePriceLabel.Text = pricesDict[key];
			}
		}
	}
	
	void StartPurchase(string identifier)
	{
		Debug.Log("StartPurchase(" + identifier + ")");
		// Storing the identifier here is what the Amazon path and the pause timing in
		// OnEnable/OnDisable rely on.
		currentProductId = identifier;
		popupOutcome = Outcome.AttemptedPurchase;
		// Platforms other than Amazon and Google only record the attempted outcome and start
		// nothing.
		if("Amazon" == GameValues.app_platform)
		{
			StartPurchaseAmazon();
		}
		else if("Google" == GameValues.app_platform)
		{
			StartPurchaseGoogle();
		}
	}
	
	void StartPurchaseAmazon()
	{
		Debug.Log("StartPurchaseAmazon...");
		// With no network the popup shows a message, logs an incomplete purchase and closes
		// itself.
		if (Application.internetReachability == NetworkReachability.NotReachable){
			PopupManager.GetInstance.InfoPopup ("You Need An Internet Connection In Order To Make Purchases", "Not Connected");
			StatsTracking.logEvent(GameValues.purchaseIncompleteEvent, "reason", "Not Connected To The Internet");
			Kill();
		}
		else
		{
			// okList holds the products Amazon reported as available. The popup registers itself
			// as the handler target before the request so results can reach it.
			if(AmazonIAPEventHandler.okList.ContainsKey(currentProductId))
			{
				Debug.Log("StartPurchaseAmazon - initiatePurchaseRequest for " + currentProductId);
				AmazonIAPEventHandler.dollarMoneyPopup = this;
				AmazonIAP.initiatePurchaseRequest( currentProductId );
			}
			else
			{
				// An empty okList means Amazon IAP is not ready yet, so the call retries. A
				// non-empty list that lacks the product is logged and the popup is killed.
				if(AmazonIAPEventHandler.okList.Count == 0)
				{
					//sheduale a retry
					Debug.Log("StartPurchaseAmazon - amazon iap not ready, retry");
					StartCoroutine(RetryPurchaseAmazon(.5f));
					return;
				}
				else
				{
					Debug.LogError("AmazonIAP okList missing " + currentProductId + ")");
				}
				Kill();
			}
		}
	}
	
	IEnumerator RetryPurchaseAmazon( float timeout )
	{
		// Waits on realtime, so a zero timeScale does not stall the retry.
		float waitTime = Time.realtimeSinceStartup + timeout;
		while(Time.realtimeSinceStartup < waitTime) yield return null;

		// With attempts starting at 0, retries run while the count is 0 through 5. The seventh
		// failed check, about 3 seconds in, shows the store error and kills the popup.
		if(amazonAttempts < 6)
		{
			amazonAttempts++;
			StartPurchaseAmazon();
		}
		else
		{
			PopupManager.GetInstance.InfoPopup("Unable to open Amazon Store, please try another time", "Connection falied");
			Kill();
		}
	}
	
	void StartPurchaseGoogle()
	{		
		// Clears the previous attempt's flags so the new timeout coroutine judges only this
		// purchase.
		purchaseCancelled = false;
		purchaseFailed = false;
		
		//check for initialized IAB
		if(!GameValues.googleBillingEnabled)
		{
			// Returns before starting a timeout, so no second warning follows this message.
			PopupManager.GetInstance.InfoPopup("Please Enable In App Purchasing On Your Device", "Cannot Purchase");
			StatsTracking.logEvent(GameValues.purchaseIncompleteEvent, "reason", "In App Purchasing Not Enabled");
			return;
		}
		// Without network the message is shown but the popup stays open and no purchase starts.
		if (Application.internetReachability == NetworkReachability.NotReachable){
			PopupManager.GetInstance.InfoPopup("You Need An Internet Connection In Order To Make Purchases", "Not Connected");
			StatsTracking.logEvent(GameValues.purchaseIncompleteEvent, "reason", "Not Connected To The Internet");
		}
		else
		{
			// Started by name so that StopCoroutine("PurchaseFailed") in the result handlers can
			// stop it.
			StartCoroutine("PurchaseFailed");
			
			string prodId;
			if(googleSandboxEnabled)
			{
				prodId = GameValues.PROD_CODE_TO_GOOGLE_TEST_ID[currentProductId];
				if( !GameValues.PROD_CODE_TO_GOOGLE_TEST_ID.ContainsKey( currentProductId ) ) return;
				Debug.Log("NOT SUPPORTED - Sandbox purchase of product key: " + currentProductId + " using " + prodId);
			}
			else
			{
				// A product code missing from the map returns without buying, but the timeout
				// already started still shows its warning after purchaseTimeOut seconds.
				if( !GameValues.PROD_CODE_TO_GOOGLE_ID.ContainsKey( currentProductId ) ) return;
				prodId = GameValues.PROD_CODE_TO_GOOGLE_ID[currentProductId];
				Debug.Log("Google Play purchase of product key: " + currentProductId + " using " + prodId);
			}
			
			GoogleIAB.purchaseProduct (prodId);
			
		}
	}
	
	void OnEnable(){
		//add all event handlers
		if("Google" == GameValues.app_platform)
		{
			// Google handlers are attached only while the popup is enabled, so billing results
			// that arrive while it is disabled are not handled here.
			GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
			//consume purchase handlers
			GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
			GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
			//query result handlers
			GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		}
		// Stamps the return time only while a purchase is pending. It pairs with timeLeft from
		// OnDisable to extend the timeout.
		if(currentProductId != null)
		{
			timeComeBack = Time.realtimeSinceStartup;
		}
		else
		{
			timeComeBack = 0f;	
		}
	}
	
	void OnDisable()
	{
		//remove all event handlers
		if("Google" == GameValues.app_platform)
		{
			// Detaches every handler that OnEnable added, so a disabled or destroyed popup no
			// longer receives the static events.
			GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
			//consume purchase handlers
			GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
			GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
			//query result handlers
			GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		}
		
		if(currentProductId != null)
		{
			timeLeft = Time.realtimeSinceStartup;
		}
		else
		{
			timeLeft = 0f;	
		}
	}
	
	void OnApplicationQuit()
	{
		if("Google" == GameValues.app_platform)
		{
			// Releases the Google billing service binding when the application quits.
			GoogleIAB.unbindService();
		}
	}
	
	//when the User information and prices are returned this is called
	public void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos )
	{
		// Clears the shared in-flight flag, marks inventory ready for
		// StartPurchaseAfterProductsLoaded, caches the results statically, then starts on any
		// owned but unconsumed purchases.
		BundleTracker.queryingGoogleIAB = false;
		googleSkusInited = true;
		PopupManager.GetInstance.HideLoadingPopup();
		//save pricing and purchase information
		googlePurchases = purchases;
		googleSkus = skuInfos;
		ProcessOutstanding(googlePurchases);
	}
	
	string GetPrice(string sku)
	{
		// Returns "0.00USD" both when inventory was never loaded and when the SKU is not listed.
		// Otherwise it returns the first SKU whose productId matches.
		if(googleSkus == null) { return "0.00USD"; }
		foreach(GoogleSkuInfo skuInfo in googleSkus)
		{
			if(skuInfo.productId == sku) { return skuInfo.price; }
		}
		return "0.00USD";
	}
	
	void ProcessOutstanding(List<GooglePurchase> purchases)
	{
		// Handles at most one no-ads entry and one consumable per call, and removes them from the
		// list passed in, which is the shared static googlePurchases. For example, [noAds, a, b]
		// grants no-ads and consumes a, leaving b. With [a, noAds, b], a is consumed and no-ads
		// waits for the next call.
		if(purchases.Count == 0) { return; }
		
		//if no ads, just do it, no extra work
		if(purchases.Count > 0 && purchases[0].productId == GameValues.buyNoAds)
		{
		   	// No-ads is granted locally without consuming it, so the purchase stays owned on
		   	// Google.
		   	BoolPrefs.KeychainPrefsSetBool( GameValues.noAdsPrefParam, true );
    		PlayerPrefs.Save();
			if(GameData.GetInstance){ GameData.GetInstance.adsPurchased = true; }
			purchases.Remove(purchases[0]);
		}
		
		if(purchases.Count > 0 && purchases[0].productId != GameValues.buyNoAds)
		{
			//consume the purchase in our cycle
			GoogleIAB.consumeProduct(purchases[0].productId);
			purchases.Remove(purchases[0]);
		}	
	}
	
	public void queryInventoryFailedEvent( string msg )
	{
		BundleTracker.queryingGoogleIAB = false;
		// Marked inited even on failure so a preselected purchase waiting on inventory does not
		// hang.
		googleSkusInited = true;
		PopupManager.GetInstance.HideLoadingPopup();
		PopupManager.GetInstance.InfoPopup("An error occurred while contacting Google Play: " + msg, "An Error Occurred");
	}
	
	public void purchaseSucceededEvent( GooglePurchase purchase )
	{
		// No-ads is not consumable, so it goes straight to the reward handler. Everything else is
		// consumed first, and rewards are granted only after consumption succeeds.
		if(purchase.productId == GameValues.buyNoAds)
		{
			consumePurchaseSucceededEvent(purchase);
		}
		else
		{
			//google checkout success, validate and consume
			PopupManager.GetInstance.ShowLoadingPopup("Completing purchase...");
			GoogleIAB.consumeProduct(purchase.productId);
		}
	}
	
	public void consumePurchaseFailedEvent( string msg )
	{
		PopupManager.GetInstance.HideLoadingPopup();
		PopupManager.GetInstance.InfoPopup("An error occurred while finalizing your purchase: " + msg, "Cannot Purchase");
		// Setting purchaseFailed stops the timeout from showing a second warning, although the
		// coroutine itself keeps running until it expires.
		purchaseFailed = true;
		someConsumptionFailed = true;
		consumptionError = msg;
	}
	
	public void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		// Turns the Google product ID back into the internal product code that the branches below
		// compare against.
		currentProductId = GameValues.GOOGLE_ID_TO_PROD_CODE[purchase.productId];
		
		PopupManager.GetInstance.HideLoadingPopup();
		//we're in business completing validation so finish purchase
		StopCoroutine("PurchaseFailed");
		productRecieved = true;
		popupOutcome = Outcome.CompletedPurchase;
	
		// Looks up PlayerStats and GameData in the scene again, so the buck changes below go to
		// the current objects.
		playerStats = FindObjectOfType( typeof(PlayerStats) ) as PlayerStats;
		gameData = FindObjectOfType( typeof(GameData) ) as GameData;
		
		// No-ads sets the pref, reports the purchase, and tells the player to revisit the menu.
		// Closing that dialog calls CheckUnconsumed for further owned items.
		if(currentProductId == GameValues.buyNoAds){
			BoolPrefs.KeychainPrefsSetBool( GameValues.noAdsPrefParam, true );
    		PlayerPrefs.Save();
			if(GameData.GetInstance) { GameData.GetInstance.adsPurchased = true; }
			YerdyPurchase purchaseData = new YerdyPurchaseGoogle(purchase.productId, GetPrice(purchase.productId), purchase.originalJson, purchase.signature, googleSandboxEnabled);
			Yerdy.PurchasedInApp(purchaseData);
			DialogOK noadsOK = PopupManager.GetInstance.InfoPopup("Purchase successful, go to main menu and come back to remove ads now", "Purchase Complete");
			noadsOK.myPostKillDelegate = CheckUnconsumed;
		}
		else if(currentProductId == GameValues.buyStarterBundle1){
			int buckVal = GameValues.ReportBuckValue(currentProductId);
			GameValues.SaveIsItemPurchased( "Elvis", true);
			GameValues.SaveIsItemPurchased( "Female Cop", true);
			GameValues.SaveIsItemPurchased( "BouncyBall", true);
			GameValues.SaveIsItemPurchased( "Butterfly", true );
			BoolPrefs.KeychainPrefsSetBool( GameValues.noAdsPrefParam, true );
			if(GameData.GetInstance) { GameData.GetInstance.adsPurchased = true; }
			GameData.GetInstance.IncrementBombs(90);
			YerdyPurchase purchaseData = new YerdyPurchaseGoogle(purchase.productId, GetPrice(purchase.productId), purchase.originalJson, purchase.signature, googleSandboxEnabled);
			Dictionary<string,int> attributes = new Dictionary<string, int>();
			attributes.Add("Bucks", buckVal);
			attributes.Add("Bombs", 90);
			Yerdy.PurchasedInApp(purchaseData, attributes);
			playerStats.ModifyBuckValue(buckVal, GameValues.ModifiedBuckType.Purchased);
			UpdateMoneyValues();
			PopupManager.GetInstance.InfoPopup("As a bonus, you've received 90 extra bombs and unlocked the male elvis costume, the female cop costume, the bouncy ball, and butterfly tattoo! Have fun!", "Thank you for your purchase!");
		}
		else if(currentProductId == GameValues.buyStarterBundle2){
			int buckVal = GameValues.ReportBuckValue(currentProductId);
			BoolPrefs.KeychainPrefsSetBool( GameValues.noAdsPrefParam, true );
			if(GameData.GetInstance) { GameData.GetInstance.adsPurchased = true; }
			YerdyPurchase purchaseData = new YerdyPurchaseGoogle(purchase.productId, GetPrice(purchase.productId), purchase.originalJson, purchase.signature, googleSandboxEnabled);
			Yerdy.PurchasedInApp(purchaseData, "Bucks", buckVal);
			playerStats.ModifyBuckValue(buckVal, GameValues.ModifiedBuckType.Purchased);
			UpdateMoneyValues();
			BundleTracker.instance.PurchaseBundle();
		}
		else
		{
			// Plain buck packs add the product's buck value, and the confirmation dialog chains
			// CheckUnconsumed on close.
			Debug.Log("Adding bucks for productid = " + currentProductId);
			int buckValue = GameValues.ReportBuckValue(currentProductId);
			YerdyPurchase purchaseData = new YerdyPurchaseGoogle(purchase.productId, GetPrice(purchase.productId), purchase.originalJson, purchase.signature, googleSandboxEnabled);
			Yerdy.PurchasedInApp(purchaseData, "Bucks", buckValue);
			StatsTracking.logEvent("Purchase", "Completed", currentProductId);
			
			playerStats.ModifyBuckValue(buckValue, GameValues.ModifiedBuckType.Purchased);
			UpdateMoneyValues();
			DialogOK dOK = PopupManager.GetInstance.InfoPopup("Purchase successful, you now have " + GameValues.GetCurrentBuckAmount() + " " + GameValues.bucksString, "Purchase Complete");
			dOK.myPostKillDelegate = CheckUnconsumed;
		}
		
		// Refreshes the store's and the HUD's currency displays if they exist, then clears the
		// pending product so OnEnable/OnDisable stop timing.
		if(StoreManager.instance!=null) { ((SampleStoreManager)StoreManager.instance).UpdateConsumableValues(); }
		if(HUDPopup.GetInstance != null) { HUDPopup.GetInstance.UpdateMoneyValues(); }
		
		currentProductId = null;
	}
	
	public void CheckUnconsumed()
	{
		//do a check for more unconsumed stuff
		ProcessOutstanding (googlePurchases);
	}
	
	public void purchaseCancelledEvent( string msg )
	{
		// A cancel stops the timeout and is not treated as a failure. With pullMessage set, it
		// cleans up, destroys the popup and reloads scene 0.
		PopupManager.GetInstance.HideLoadingPopup();
		//shut down the purchase failed timout, this does not count as a failure
		StopCoroutine("PurchaseFailed");
		purchaseCancelled = true;
		currentProductId = null;
		if(pullMessage)
		{
			pullMessage = false;
			CleanKill();
			Destroy(gameObject);
			Application.LoadLevel(0);
		}
	}
	
	public void purchaseFailedEvent( string msg )
	{
		// Mirrors the cancel path but also marks the purchase as failed and tells the player.
		PopupManager.GetInstance.HideLoadingPopup();
		StopCoroutine("PurchaseFailed");
		purchaseFailed = true;
		currentProductId = null;
		PopupManager.GetInstance.InfoPopup("Purchase was not completed", "Purchase Failed");
		if(pullMessage)
		{
			pullMessage = false;
			CleanKill();
			Destroy(gameObject);
			Application.LoadLevel(0);
		}
	}
	
	IEnumerator PurchaseFailed()
	{
		float startTime = Time.realtimeSinceStartup;
		// The limit is re-evaluated every frame, so a pause recorded during the wait still extends
		// it. The coroutine only warns and never closes the popup.
		while(Time.realtimeSinceStartup < startTime + purchaseTimeOut + (timeComeBack - timeLeft))
			yield return null;

		if(!productRecieved && !purchaseCancelled && !purchaseFailed)
			PopupManager.GetInstance.InfoPopup("Please Check Your Internet Connection And Try Again", "Purchase Failed" );
	}
	
	void AnimateButton(POINTER_INFO pointer, GameObject button) {
		// A tap pulses the button. Move, move-off, release and release-off events shrink it back.
		if ( pointer.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			PulseButton( button );
		} else if ( pointer.evt == POINTER_INFO.INPUT_EVENT.TAP
			|| pointer.evt == POINTER_INFO.INPUT_EVENT.MOVE
			|| pointer.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF
			|| pointer.evt == POINTER_INFO.INPUT_EVENT.RELEASE
			|| pointer.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF ) {
			UnPulseButton( button );
		}
	}
	
	/// <summary>
	/// Shared circular-out easing for both the pulse and the shrink.
	/// </summary>
	EZAnimation.Interpolator EASING = EZAnimation.GetInterpolator( EZAnimation.EASING_TYPE.CircularOut );
	
	void PulseButton(GameObject currButton) {
		// Scales to 5% above the current scale, for example from 1 to 1.05, and schedules a shrink
		// one scaled second later.
		AnimateScale.Do(
		    currButton,
		    EZAnimation.ANIM_MODE.To,
		    currButton.transform.localScale * 1.05f,
		    EASING
		);
		StartCoroutine(DelayedUnpulse(currButton));
	}
	
	IEnumerator DelayedUnpulse(GameObject currButton)
	{
		yield return new WaitForSeconds(1f);
		UnPulseButton(currButton);
	}
	
	void UnPulseButton(GameObject currButton) {
		// Always returns to Vector3.one rather than to the scale before the pulse.
		AnimateScale.Do(
		    currButton,
		    EZAnimation.ANIM_MODE.To,
		    Vector3.one,
		    EASING
		);
	}
	
	string codeEntered;
	/// <summary>
	/// "reset" in any case asks for confirmation before wiping data. A numeric code also sets the
	/// test collection index and resets the trophy index. Blank codes show error "0". Other codes
	/// are stored in codeEntered for OnValidPromo.
	/// </summary>
	void Validate( string code ) {
		if ( code.ToLower() == "reset" ) {
			DialogYesNo d = popupManager.YesNoPopup("Are You Sure You Want To Delete All Save Data?", "Delete All Data");
			d.yesClickDelegate =  ResetData;
			return;
		}
		
		int numericTest;
		if ( int.TryParse(code, out numericTest) ) {
			RandomDropScript.testCollectionIdx = numericTest;
			RandomDropScript.testTrophyIdx = 0;
		}
		
		codeEntered = code;
		
		if ( code == null || code.Length == 0 || code.Trim().Length == 0 ) {
			popupManager.InfoPopup("Redemption failed: " + GameValues.LookupErrorCode("0"), "Shucks!!!");
			return;
		}
	}

	void ResetData() {
		StatsTracking.logEvent( "Promo Code Entered", "Code", "RESET" );
		// Deletes every keychain pref, then refreshes stats and the HUD so the cleared values
		// show.
		KeychainPrefs.DeleteAll();
		playerStats.UpdateValues();
		if ( gameHandler ) {
			gameHandler.Hud.UpdateMoneyValues();
		}
	}
	
	void OnValidPromo( int common, int rare ) {
		// Builds the reward text from the amounts granted. For example, common 50 and rare 3 gives
		// "50 coins and 3" followed by the bucks string. With both at zero nothing is granted and
		// the text ends after "received".
		string winMessage = "You have redeemed a promo code and received ";
		if (common > 0) {
			winMessage = winMessage + common.ToString() + " coins";
			playerStats.ModifyCoinValue(common);
		}
		if (rare > 0) {
			if (common > 0) {
				 winMessage += " and ";
			}
			winMessage = winMessage + rare.ToString() + " " + GameValues.bucksString;
			playerStats.ModifyBuckValue(rare, GameValues.ModifiedBuckType.Earned);
		}
		
		// The three listed test codes also switch RandomDropScript into test mode.
		if(codeEntered.ToUpper() == "TSTTRP1" || codeEntered.ToUpper() == "TSTTRP2" || codeEntered.ToUpper() == "TSTTRP3")
			RandomDropScript.testMode = true;
		
		StatsTracking.logEvent( "Promo Code Entered", "Code", codeEntered.ToUpper() );
		popupManager.InfoPopup(winMessage, "Yay!!!");
		playerStats.UpdateValues();
		if ( gameHandler ) {
			gameHandler.Hud.UpdateMoneyValues();
		}
	}
	
	/// <summary>
	/// Shows the server's error text and logs both the invalid entry and its error code.
	/// </summary>
	void OnInvalidPromo( string error ) {
		popupManager.InfoPopup("Redemption failed: "+error, "Shucks!!!");
		StatsTracking.logEvent("Promo Code Entered", "Code", "Invalid");
		StatsTracking.logEvent("Promo Code Errors", "Error Code", error);
	}
	
	void OnFailedPromo( string error ) {
		// This path is for connection errors, as opposed to the server rejecting a code.
		Log.L("WWW Error: "+error);
		popupManager.InfoPopup("Could not connect to promo code server", "Error");
		StatsTracking.logEvent("Promo Code Errors", "Error Code", "Failed to Connect");
	}
	
	/// <summary>
	/// While restoring is true, purchaseSuccessful collects each reported product identifier into
	/// restoredProducts.
	/// </summary>
	private bool restoring = false;
	private List<string> restoredProducts;
	
	void RestoreClicked(){ }
	
	public void RestoreSuccess()
	{
		// Hides the loading popup, ends restoring, and applies no-ads for any restored no-ads
		// product, saving the pref and hiding its button.
		popupManager.HideLoadingPopup();
		restoring = false;
		if(restoredProducts != null){
			foreach(string product in restoredProducts){
				if(product == GameValues.buyNoAds){
					BoolPrefs.KeychainPrefsSetBool( GameValues.noAdsPrefParam, true );
    				KeychainPrefs.Save();
					if(GameData.GetInstance){
						GameData.GetInstance.adsPurchased = true;
					}
					BoughtNoAds();
				}
			}
		}
	}
	
	public void RestoreFailed()
	{
		// Hides the loading popup and ends restoring without applying anything.
		popupManager.HideLoadingPopup();
		restoring = false;
	}
	
	private void purchaseSuccessful(string productIdentifier, string receipt, int quantity) {
		if(restoring) {
			restoredProducts.Add(productIdentifier);
		}
	}
}
