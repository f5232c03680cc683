/*
 * A single persistent handler that initializes the Yerdy SDK and routes its callbacks into the
 * game. In-app purchase and item purchase callbacks wait in coroutines until the loading screen is
 * gone, then open the bucks popup or the outfits store. Rewards in the currencies "Bucks" and
 * "Bombs" are credited to the player's saved balances. A "cashplay" navigation sets up GameData
 * for SharpShooter mode and loads the game scene through the "Load" scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class YerdyHandler : MonoBehaviour
{
    private static YerdyHandler s_Instance;

    public static bool isConnected = false;

    public static YerdyHandler Instance
    {
        get { return s_Instance; }
    }

    private void Awake()
    {
        // A later copy destroys its own GameObject and returns before any subscription or Init
        // call, so only the first instance is wired up.
        if (s_Instance != null)
        {
            Object.Destroy(gameObject);
            return;
        }

        s_Instance = this;

        DontDestroyOnLoad(gameObject);

        SetupAndroid();

        YerdyCallbacks.YerdyConnected += OnConnected;

        Yerdy.SetLogLevel(Yerdy.LogLevel.NONE);
        // The currency names given here must match the reward keys tested in HandleRewards.
        Yerdy.Init("YOUR_YERDY_API_KEY", "Bucks", "Bombs", null, null, null, null);

		Yerdy.ShouldShowAnotherMessageAfterUserCancel = false;

        YerdyCallbacks.HandleInAppPurchase += HandleInAppPurchase;
        YerdyCallbacks.HandleItemPurchase += HandleItemPurchase;
        YerdyCallbacks.HandleRewards += HandleRewards;
        YerdyCallbacks.HandleNavigation += HandleNavigation;
    }

    private void OnConnected()
    {
        Debug.Log("Yerdy connected!");

        isConnected = true;
    }

    private void OnDestroy()
    {
        // A duplicate destroyed in Awake also runs this, but it removes only its own delegates,
        // which were never added, so the first instance's handlers stay subscribed.
        YerdyCallbacks.HandleInAppPurchase -= HandleInAppPurchase;
        YerdyCallbacks.HandleItemPurchase -= HandleItemPurchase;
        YerdyCallbacks.HandleRewards -= HandleRewards;
        YerdyCallbacks.HandleNavigation -= HandleNavigation;
    }

    private void SetupAndroid()
    {
        if (GameValues.app_platform == "Google")
        {
            Yerdy.SetAndroidPlatform(Yerdy.AndroidPlatform.Google);
            Yerdy.ConfigureGoogleLVL(GameValues.googlePublicKey);
        }
        else if ("Amazon" == GameValues.app_platform)
        {
            Yerdy.SetAndroidPlatform(Yerdy.AndroidPlatform.Amazon);
        }
        else
        {
            // This should never be called
            Debug.LogError("GameConstants.app_platform configured incorrectly for Android build");
            Yerdy.SetAndroidPlatform(Yerdy.AndroidPlatform.Unknown);
        }
    }

    private void HandleInAppPurchase(string productIdentifier)
    {
        string productCode = productIdentifier;

        // On the Google platform the store's product ID must map to a game product code. An
        // unknown ID is logged and dropped without showing the popup.
        if (GamePlatform.app_platform == "Google")
        {
            if (GameValues.GOOGLE_ID_TO_PROD_CODE.ContainsKey(productIdentifier))
            {
                productCode = GameValues.GOOGLE_ID_TO_PROD_CODE[productIdentifier];
            }
            else
            {
                Debug.LogError("Failed to find product code for IAP: " + productIdentifier);
                return;
            }
        }
        
        StartCoroutine(HandleInAppPurchaseAfterLoading(productCode));
    }
    IEnumerator HandleInAppPurchaseAfterLoading(string productIdentifier)
    {
        // Waits while the loading screen shows, then one more frame, before creating the popup.
        while (LoadingLevel.IsShowing)
        {
            yield return null;
        }
        yield return null;
        DollarMoneyPopup popup = PopupManager.GetInstance.CreateDollarMoneyPopup("PullMessage", false);

        if (!string.IsNullOrEmpty(productIdentifier))
        {
            popup.PreselectedProductIdentifier = productIdentifier;
        }
    }

    private void HandleItemPurchase(string itemName)
    {
        StartCoroutine(HandleItemPurchaseAfterLoading(itemName));
    }

    IEnumerator HandleItemPurchaseAfterLoading(string itemName)
    {
        while (LoadingLevel.IsShowing)
        {
            yield return null;
        }
        yield return null;
        // Sets the store page to open and the scene to return to, then goes through the "Load"
        // scene, which is expected to read nextSceneToLoad.
        GameData.GetInstance.preselectStorePage = StoreCustomizationButton.ItemType.Outfits;

        StatsTracking.LogStoreEnter("PullMessage");

        GameData.GetInstance.nextSceneToLoad = GameValues.storeScene;
        GameData.GetInstance.sceneComingFrom = GameValues.mainMenuScene;
        Application.LoadLevel("Load");
    }

    private void HandleRewards(Dictionary<string, int> rewards)
    {
        foreach (KeyValuePair<string, int> item in rewards)
        {
            string currencyFlatName = item.Key;
            int amount = item.Value;
            // Currency names other than "Bucks" and "Bombs" are ignored. Bucks are saved as
            // earned.
            if (currencyFlatName == "Bucks")
            {
                GameValues.SaveModifiedBuckAmount(amount, GameValues.ModifiedBuckType.Earned);
            }
            else if (currencyFlatName == "Bombs")
            {
                GameData.GetInstance.IncrementBombs(amount);
            }
        }
    }

    //a way for Yerdy to take player straight into SharpShooter
    public void HandleNavigation(string screenName)
    {
        // Any screen name other than "cashplay" does nothing.
        if (screenName == "cashplay")
        {
            //Loading Sharpshooter
            GameData.GetInstance.gameMode = GameHandler.GameMode.SharpShooter;
            PlayerCustomization pc = GetComponent<PlayerCustomization>();
            if (pc == null)
            {
                pc = gameObject.AddComponent<PlayerCustomization>();
            }
            // Requires the default outfit asset to exist under Resources; a null result would fail
            // on the next line.
            OutfitItem defaultOutfitProps = (OutfitItem)Resources.Load("StoreItems/Outfits/" + GameValues.defaultOutfit, typeof(OutfitItem));
            GameData.GetInstance.playerSavedOutfit = defaultOutfitProps.GetOutfit();
            pc.SwitchSavedOutfit(defaultOutfitProps.GetOutfit(), null, null, true);


            GameData.GetInstance.levelNameToLoad = GameValues.kitchenLevel;
            GameData.GetInstance.currentModel = Outfit.CharacterModel.MalePlumber;
            GameData.GetInstance.currentStoreModel = Outfit.CharacterModel.MalePlumber;

            GameData.GetInstance.LoadOutfitProperties();

            // The three buffs are zeroed after LoadOutfitProperties runs, so this mode starts with
            // no coin, dollar or trophy bonus.
            GameData.GetInstance.gameModeProperties.chanceForDollar = 0f;
            GameData.GetInstance.gameModeProperties.chanceForTrophy = 0f;
            GameData.GetInstance.gameModeProperties.coinMultiplier = 0f;
            
            GameData.GetInstance.gameModeProperties.myName = "SharpShooterMode";
            GameValues.sharpshooterCount = GameValues.sharpshooterDefault;
            GameData.GetInstance.nextSceneToLoad = GameValues.gameScene;
            GameData.GetInstance.sceneComingFrom = GameValues.mainMenuScene;

            Application.LoadLevel("Load");
        }
    }
}
