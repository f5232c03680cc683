/*
 * Sells bucks packs on Android through a Java in-app plugin called over the JNI bridge, and
 * detects completed purchases by polling the plugin's item counts instead of waiting for a
 * callback. BuyItem creates the plugin on first use and shows a one-time warning popup whose
 * delegate continues the purchase. ProceedWithPurchase then starts the buy and a coroutine that
 * polls every three seconds until the count is non-zero. CompletePurchase credits one pack per
 * counted item, resets the count to zero and shows the new balance, and InitPayment runs the same
 * completion for five bucks products that already have counts.
 */
using UnityEngine;
using System.Collections;

public class AndroidInApp : MonoBehaviour
{
    /// <summary>
    /// Both are looked up at purchase time, and the purchase is refused if either object is
    /// missing.
    /// </summary>
    protected GameData gameData;
    protected PlayerStats playerStats;
    private AndroidJavaClass unityPlayerClass;
    private AndroidJavaObject unityActivity;
    private AndroidJavaObject inAppPlugin;
    /// <summary>
    /// Per instance, and the object persists, so the pending-purchase warning appears only before
    /// the first purchase.
    /// </summary>
    private bool hasSeenWarning = false;
    /// <summary>
    /// Carries the product from BuyItem to ProceedWithPurchase, because the popup delegate that
    /// continues the purchase takes no arguments.
    /// </summary>
    private string productIdHolder;

    //new in-app api
    private string publicLicenseKey = "YOUR_GOOGLE_PLAY_PUBLIC_LICENSE_KEY";

    // Call once at start-up
    void Awake()
    {
        // Kept across scenes so that a polling coroutine started on this object is not stopped by
        // a scene change.
        DontDestroyOnLoad(this.gameObject);
    }

    // Start
    void Start()
    {
    }

    //******** iap API 1.2 Methods *****************************************

    private void InitPayment()
    {
        // Init Payment
        if (inAppPlugin != null)
            return;

        // Any exception here is swallowed; if constructing the plugin throws, inAppPlugin stays
        // null and BuyItem shows the failure popup.
        try
        {
            unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            unityActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            inAppPlugin = new AndroidJavaObject("com.obmelor.tools.inappplugin.InAppPlugin", unityActivity, publicLicenseKey);

            // Go through all products and check for pending transactions
            Debug.Log("Checking for purchase of product on init");
            // A count above zero means purchases that have not yet been credited; for example, a
            // count of 2 for the 25-bucks product credits that pack twice.
            int numberOfProduct = inAppPlugin.Call<int>("GetNumItem", GameValues.buy25BucksGoogle);
            if (numberOfProduct > 0)
            {
                CompletePurchase(GameValues.buy25BucksGoogle, numberOfProduct);
            }

            numberOfProduct = inAppPlugin.Call<int>("GetNumItem", GameValues.buy125BucksGoogle);
            if (numberOfProduct > 0)
            {
                CompletePurchase(GameValues.buy125BucksGoogle, numberOfProduct);
            }
            numberOfProduct = inAppPlugin.Call<int>("GetNumItem", GameValues.buy250BucksGoogle);
            if (numberOfProduct > 0)
            {
                CompletePurchase(GameValues.buy250BucksGoogle, numberOfProduct);
            }

            numberOfProduct = inAppPlugin.Call<int>("GetNumItem", GameValues.buy500BucksGoogle);
            if (numberOfProduct > 0)
            {
                CompletePurchase(GameValues.buy500BucksGoogle, numberOfProduct);
            }

            numberOfProduct = inAppPlugin.Call<int>("GetNumItem", GameValues.buy1000BucksGoogle);
            if (numberOfProduct > 0)
            {
                CompletePurchase(GameValues.buy1000BucksGoogle, numberOfProduct);
            }
        }
        catch { }
    }

    public void BuyItem(string prodId)
    {
        // The second null test after InitPayment detects that setting up the plugin failed.
        if (inAppPlugin == null)
            InitPayment();
        if (inAppPlugin == null)
        {
            PopupManager.GetInstance.InfoPopup("Unable to initialize payment processing.", "Purchase Failed");
            return;
        }

        productIdHolder = prodId;
        // The first purchase shows a delay warning and continues only from the popup's
        // cancel-click delegate; later purchases go straight through.
        if (!hasSeenWarning)
        {
            this.hasSeenWarning = true;
            DialogOK warningPop = PopupManager.GetInstance.InfoPopup("If you make a purchase, it may take up to a minute to appear in game.", "Purchase Pending");
            warningPop.cancelClickDelegate = new PopupBase.OnCancelClicked(ProceedWithPurchase);
        }
        else
        {
            ProceedWithPurchase();
        }
    }

    private void ProceedWithPurchase()
    {
        // Looked up again for each purchase; if either is missing, the purchase stops before the
        // plugin is asked to buy.
        playerStats = (PlayerStats)FindObjectOfType(typeof(PlayerStats));
        gameData = (GameData)FindObjectOfType(typeof(GameData));
        if (playerStats == null || gameData == null)
        {
            PopupManager.GetInstance.InfoPopup("Could not set up the purchase.", "Purchase Failed");
            return;
        }

        Debug.Log("AndroidInApp.BuyItem - productId: " + productIdHolder);
        // This call only starts the purchase; its outcome is learned by the coroutine below.
        inAppPlugin.Call("BuyItem", productIdHolder);

        StartCoroutine(CheckPurchase(productIdHolder));
    }

    /// <summary>
    /// Polls GetNumItem every three seconds and leaves the loop only when the count is non-zero,
    /// then credits that many packs.
    /// </summary>
    private IEnumerator CheckPurchase(string productId)
    {
        int numberOfProduct = 0;
        bool purchaseComplete = false;
        while (purchaseComplete == false)
        {
            Debug.Log("Checking for purchase of product");
            numberOfProduct = inAppPlugin.Call<int>("GetNumItem", productId);
            if (numberOfProduct == 0)
            {
                yield return new WaitForSeconds(3f);
            }
            else
            {
                purchaseComplete = true;
            }
        }

        Debug.Log("Found product with id:" + productId + ", with count of " + numberOfProduct);
        CompletePurchase(productId, numberOfProduct);
    }

    private void CompletePurchase(string productId, int numberOfProduct)
    {
        // Makes one ReportBuckValue call per counted item, with a null token; for example, a count
        // of 3 gives three calls and three money refreshes.
        for (int i = 0; i < numberOfProduct; i++)
        {
            Debug.Log("Adding bucks for productid = " + productId);
            int tempInt = GameValues.ReportBuckValue(productId, null);
            UpdateMoneyValues();
        }
        Debug.Log("CReset number of product " + productId+" to 0");
        // Setting the count to zero stops InitPayment or a later poll from crediting the same
        // items again; the value read back is only logged.
        inAppPlugin.Call("SetItemQuantity", productId, 0);
        int x = inAppPlugin.Call<int>("GetNumItem", productId);
        Debug.Log("After Reset number of product " + productId + " = " + x);
        PopupManager.GetInstance.InfoPopup("Purchase successful, you now have " + GameValues.GetCurrentBuckAmount() + " " + GameValues.bucksString, "Purchase Complete");
    }

    /// <summary>
    /// Looks up PlayerStats only if it is not already held, but looks up the GameHandler on every
    /// call; the HUD is updated only when a GameHandler is found.
    /// </summary>
    public void UpdateMoneyValues()
    {
        if (playerStats == null)
            playerStats = (PlayerStats)FindObjectOfType(typeof(PlayerStats));
        if (playerStats != null)
            playerStats.UpdateValues();
        GameHandler gh = (GameHandler)FindObjectOfType(typeof(GameHandler));
        if (gh)
        {
            gh.Hud.UpdateMoneyValues();
        }
    }
}
