/*
 * Listens for the Amazon in-app purchase manager's events and turns them into game state. It
 * caches product data by SKU, records the sandbox flag and the user id, and on a successful
 * receipt grants the rewards, reports the purchase, refreshes the money displays and closes the
 * purchase popup. Only one instance persists across scenes, and later copies destroy themselves.
 * Awake subscribes to the events and starts the first item-data request, so okList can be filled
 * before a purchase needs a price for its report. A failed request made while nothing is cached
 * sets a flag, and the next resume from pause requests the data again.
 */
using UnityEngine;
using System.Collections.Generic;

public class AmazonIAPEventHandler : MonoBehaviour 
{
    public delegate void WhenReadyDelegate();
    public static WhenReadyDelegate whenReady;    
    /// <summary>
    /// Filled in by the user-id response and passed into every purchase report; it stays null until
    /// that response arrives.
    /// </summary>
    private string amazonUser;
    /// <summary>
    /// Set from the SDK-available event's test-mode flag and passed into purchase reports.
    /// </summary>
    private bool isSandboxed = false;
    /// <summary>
    /// Public and never assigned in this class; the failure handler logs an error and stops when it
    /// is null, and the success handler skips each popup step when it is null.
    /// </summary>
    public static DollarMoneyPopup dollarMoneyPopup;
    private static AmazonIAPEventHandler instance;
    /// <summary>
    /// Product data keyed by SKU. Each finished item-data request adds or overwrites entries, and
    /// nothing here removes them; the success handler reads each purchase's price from it.
    /// </summary>
    public static Dictionary<string, AmazonItem> okList = new Dictionary<string, AmazonItem>();
    /// <summary>
    /// Static so that the static RequestData can set it; true means the last attempt got no data
    /// and a retry is due on the next resume.
    /// </summary>
    private static bool itemDataFailed = false;
	#region MonoBehaviour Functions

    // Use this for initialization
    void Awake()
    {
        // if we've already instantiated this singleton and another instance 
        // has wandered in from another scene, dust off your hands, brush off
        // your pants and say "my work here is done" and then die.
        if (null != instance)
        {
            Destroy(this.gameObject);
            return;
        }
        // This runs before the platform test, so the singleton is kept on every platform; on other
        // platforms it never subscribes or requests.
        DontDestroyOnLoad(this.gameObject);
        instance = this;

        // On other platforms the object stays alive but does nothing.
        if (GameValues.app_platform != "Amazon")
            return;

        AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
        AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
        AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
        AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEvent;
        AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent;
        AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent;
        AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEvent;
        Debug.Log("AmazonIAPEventHandler - RequestData");
        AmazonIAPEventHandler.RequestData();
    }

    void OnApplicationPause(bool paused)
    {
        // Retries only when resuming (paused is false) after an earlier failure. The flag is
        // cleared first so that each resume does one retry, and RequestData sets it again if there
        // is still no connection.
        if (paused == false && itemDataFailed)
        {
            itemDataFailed = false;
            RequestData();
        }
    }

    void OnDestroy()
    {
        // Mirrors the platform test in Awake. A duplicate destroyed in Awake also reaches this
        // code, but removing its own handlers does not match the first instance's delegates, so
        // those subscriptions stay in place.
        if (GameValues.app_platform != "Amazon")
            return; 
        AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailedEvent;
        AmazonIAPManager.itemDataRequestFinishedEvent -= itemDataRequestFinishedEvent;
        AmazonIAPManager.purchaseFailedEvent -= purchaseFailedEvent;
        AmazonIAPManager.purchaseSuccessfulEvent -= purchaseSuccessfulEvent;
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= purchaseUpdatesRequestFailedEvent;
        AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= purchaseUpdatesRequestSuccessfulEvent;
        AmazonIAPManager.onSdkAvailableEvent -= onSdkAvailableEvent;
        AmazonIAPManager.onGetUserIdResponseEvent -= onGetUserIdResponseEvent;
    }

	#endregion
	
    #region AmazonIAPManager Event Listeners
    void itemDataRequestFailedEvent()
    {
        Debug.Log("AmazonIAPEventHandler - itemDataRequestFailedEvent!!");
        // A failure is recorded only while nothing is cached; once any product data is held, a
        // failed refresh keeps the old data and schedules no retry.
        if (okList.Count == 0)
        {
            itemDataFailed = true;
        }
    }

    void itemDataRequestFinishedEvent(List<string> unavailableSKUs, List<AmazonItem> availableItems)
    {
        Debug.Log("AmazonIAPEventHandler - itemDataRequestFinishedEvent");
        foreach (AmazonItem item in availableItems)
        {
            Debug.Log("AmazonIAPEventHandler - itemDataRequestFinishedEvent - found prod " + item.title);
            // Indexer assignment, so a repeated request overwrites SKUs that are already present
            // instead of throwing on duplicates.
            okList[item.sku] = item;
        }
        itemDataFailed = false;
    }

    void purchaseFailedEvent( string message )
    {
        Debug.Log("------->purchaseFailedEvent:" + message);
        if (null == dollarMoneyPopup)
        {
            Debug.LogError("Whoah, Nellie! Amazon purchase initiated with no dollarMoneyPopup for reporting outcome.");
            return;
        }
        if (dollarMoneyPopup.pullMessage)
        {
            dollarMoneyPopup.pullMessage = false;
        }
        // A failed purchase grants nothing; it only clears the popup's message flag and closes the
        // popup.
        dollarMoneyPopup.CleanKill();
    }

    void purchaseSuccessfulEvent(AmazonReceipt receipt)
    {
        Debug.Log("------->purchaseSuccessfulEvent:" + receipt.sku);

        // Branches on the SKU: the no-ads product, two bundles, and every other SKU, which is
        // treated as a bucks pack whose size comes from ReportBuckValue.
        if (receipt.sku == GameValues.buyNoAds)
        {
            // Written to the keychain prefs and saved straight away, then mirrored into GameData
            // when that instance exists.
            BoolPrefs.KeychainPrefsSetBool(GameValues.noAdsPrefParam, true );
            KeychainPrefs.Save();
            
            if (GameData.GetInstance) { GameData.GetInstance.adsPurchased = true; }
            
            if (dollarMoneyPopup != null) 
                dollarMoneyPopup.BoughtNoAds();


            // The price string comes from the cached item data, so this depends on an earlier
            // item-data request having returned this SKU.
            string priceString = okList[receipt.sku].price;
            YerdyPurchase yerdyPurchase = new YerdyPurchaseAmazon(receipt.sku, priceString, receipt.token, amazonUser, isSandboxed);
            Yerdy.PurchasedInApp(yerdyPurchase);
        }
        else if (receipt.sku == GameValues.buyStarterBundle1)
        {
            // ReportBuckValue gives the number of bucks this SKU is worth; the amount is credited
            // through PlayerStats below together with the fixed 90 bombs.
            int numOfBucks = GameValues.ReportBuckValue(receipt.sku, receipt.token);
            GameValues.SaveIsItemPurchased("Elvis", true);
            GameValues.SaveIsItemPurchased("Female Cop", true);
            GameValues.SaveIsItemPurchased("BouncyBall", true);
            GameValues.SaveIsItemPurchased("Butterfly", true);
            
            BoolPrefs.KeychainPrefsSetBool(GameValues.noAdsPrefParam, true);
            GameData.GetInstance.IncrementBombs(90);
            
            string priceString = okList[receipt.sku].price;
            // Bucks are added to PlayerStats first, then UpdateMoneyValues refreshes the stored
            // values and the HUD.
            PlayerStats.GetInstance.ModifyBuckValue(numOfBucks, GameValues.ModifiedBuckType.Purchased);
            UpdateMoneyValues(); 

            YerdyPurchase yerdyPurchase = new YerdyPurchaseAmazon(receipt.sku, priceString, receipt.token, amazonUser, isSandboxed);
            // The report carries both currencies: the bucks from ReportBuckValue and the same 90
            // bombs granted above.
            var currencyAmounts = new Dictionary<string, int>();            
            currencyAmounts.Add("Bucks", numOfBucks);
            currencyAmounts.Add("Bombs", 90);
            Yerdy.PurchasedInApp(yerdyPurchase, currencyAmounts);
            
            PopupManager.GetInstance.InfoPopup("As a bonus, you've received 90 extra bombs and unlocked the male elvis costume, the female cop costume, the bouncy ball, and butterfly tattoo! Have fun!", "Thank you for your purchase!");
        }
        else if ( receipt.sku == GameValues.buyStarterBundle2)
        {
            // Same as the first bundle without the item unlocks or the bonus popup; here the
            // report is sent before the bucks are credited.
            int numOfBucks = GameValues.ReportBuckValue( receipt.sku, receipt.token);
            
            BoolPrefs.KeychainPrefsSetBool(GameValues.noAdsPrefParam, true ); 
            GameData.GetInstance.IncrementBombs(90);
            
            string priceString = okList[receipt.sku].price; 
            YerdyPurchase yerdyPurchase = new YerdyPurchaseAmazon(receipt.sku, priceString, receipt.token, amazonUser, isSandboxed);
            var currencyAmounts = new Dictionary<string, int>();            
            currencyAmounts.Add("Bucks", numOfBucks);
            currencyAmounts.Add("Bombs", 90);
            Yerdy.PurchasedInApp( yerdyPurchase, currencyAmounts);
            
            PlayerStats.GetInstance.ModifyBuckValue(numOfBucks, GameValues.ModifiedBuckType.Purchased);
            UpdateMoneyValues(); 
        }
        else
        {
            // Any other SKU is a plain bucks purchase, reported with a single currency name and
            // amount.
            int numOfBucks = GameValues.ReportBuckValue(receipt.sku, receipt.token);
    
            string priceString = okList[receipt.sku].price;
            YerdyPurchase yerdyPurchase = new YerdyPurchaseAmazon(receipt.sku, priceString, receipt.token, amazonUser, isSandboxed);
            Yerdy.PurchasedInApp(yerdyPurchase,"Bucks", numOfBucks);
            
            PlayerStats.GetInstance.ModifyBuckValue(numOfBucks, GameValues.ModifiedBuckType.Purchased);
            UpdateMoneyValues();
        }
        
        // Logged for every successful SKU once its branch has finished.
        StatsTracking.logEvent("Purchase","Completed",receipt.sku);
        
        // Each popup step checks for null, because a purchase can complete while no popup is set.
        if (dollarMoneyPopup != null && dollarMoneyPopup.pullMessage)
            dollarMoneyPopup.pullMessage = false;
        
        if (dollarMoneyPopup != null)
            dollarMoneyPopup.CleanKill();
        
        
        // The store instance is cast to SampleStoreManager, so when it is present it must be of
        // that type.
        if (StoreManager.instance != null)
        {
            ((SampleStoreManager)StoreManager.instance).UpdateConsumableValues();
        }
    }

    void purchaseUpdatesRequestFailedEvent()
    {

    }

    void purchaseUpdatesRequestSuccessfulEvent( List<string> revokedSKUs, List<AmazonReceipt> receipts )
    {

    }
    /// <summary>
    /// Keeps the SDK's test-mode flag so that later purchase reports mark sandbox purchases.
    /// </summary>
    void onSdkAvailableEvent( bool isTestMode )
    {
        Debug.Log("onSdkAvailableEvent(" + isTestMode + ")");
        isSandboxed = isTestMode;
    }

    void onGetUserIdResponseEvent( string amazonUserID )
    {
        Debug.Log("onGetUserIdResponseEvent(" + amazonUserID + ")");
        amazonUser = amazonUserID;
    }
    #endregion
    
	#region Class Interfaces
	
	/// <summary>
	/// Static so it can be called without the instance. With no network it only sets the failure
	/// flag and returns, which makes OnApplicationPause retry on the next resume.
	/// </summary>
	public static void RequestData( )
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("AmazonIAPEventHandler - RequestData - no internet");
            itemDataFailed = true;
		    return;
        }
        // The SKUs requested are the keys of PROD_CODE_TO_GOOGLE_ID, copied into an array sized to
        // the key count.
        string[] skus = new string[GameValues.PROD_CODE_TO_GOOGLE_ID.Keys.Count];
        GameValues.PROD_CODE_TO_GOOGLE_ID.Keys.CopyTo(skus, 0);
        Debug.Log("AmazonIAPEventHandler - RequestData - InitiateItemDataRequest");
        AmazonIAP.initiateItemDataRequest(skus);
        Debug.Log("AmazonIAPEventHandler - RequestData - initiateGetUserIdRequest");
        // The user id is requested at the same time so purchase reports can include it; it arrives
        // through onGetUserIdResponseEvent.
        AmazonIAP.initiateGetUserIdRequest();
	}

    /// <summary>
    /// Refreshes the stored player values, then updates the HUD's money display only when a
    /// GameHandler and its HUD exist, so it also works outside gameplay scenes.
    /// </summary>
    public void UpdateMoneyValues()
    {
        PlayerStats.GetInstance.UpdateValues();
        
        if (GameHandler.GetInstance != null && GameHandler.GetInstance.Hud != null)
        {
            GameHandler.GetInstance.Hud.UpdateMoneyValues();
        }
    }
	
	#endregion
}
