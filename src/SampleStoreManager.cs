/*
 * Concrete StoreManager for the game's store screen, supplying its folder, bucket and currency
 * settings and the handlers for its buttons. Start scales the product frame and awning to the
 * screen's aspect, wires the buy, back, earn and bombs buttons, and brightens ambient light until
 * OnDestroy dims it again. Ownership, equip state and purchases read and write GameValues and the
 * shared GameData, and several of these paths return early or give a fixed answer when GameData is
 * null. A separate static path loads the item folders once and counts affordable unowned items,
 * caching the count in KeychainPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class SampleStoreManager : StoreManager
{
    private Dictionary<CategoryType, string> ownedEquippables;
    private Dictionary<CategoryType, int> equippedEquippables;
    private Dictionary<ConsumableType, int> ownedConsumables;

    // GameData
    private GameData gameData;

    // Buy bucks button
    public UIButton secondBuyBucksButton;

    // Buy bombs button
    public UIButton buyBombsButton;

    // Offers popup instance
    private OffersPopup offersPopup;

    // PopupManager instance
    private PopupManager popupManager;

    // Store product awning sprite
    public SimpleSprite productAwningSprite;

    // Store product frame sprite
    public SimpleSprite productFrameSprite;

    /// <summary>
    /// Filled once by PreloadButtons and shared by every instance for the life of the process.
    /// CalculateHowManyBuyable checks only outfitButtons to decide whether to load all four.
    /// </summary>
    private static Object[] outfitButtons, outfitFemaleButtons,
                            projButtons, tatButtons;

    /// <summary>
    /// KeychainPrefs key for the cached count: CalculateHowManyBuyable writes it, GetHowManyBuyable
    /// reads it and ResetNewBuyableCount deletes it.
    /// </summary>
    private static string newStoreNamesParam = "NewItemsPurchasable";

    /// <summary>
    /// Combined with a category enum name to form a Resources folder such as "StoreItems/Tattoos".
    /// The static PreloadButtons spells the same folders out literally, so the two must change
    /// together.
    /// </summary>
    public override string STORE_ROOT_PATH()
    {
        return "StoreItems/";
    }

    public override string DLC_CLOUD_BUCKET()
    {
        return "PlumberCrack";
    }

    public override bool DLC_ENABLED()
    {
        return GameValues.downloadContentEnabled;
    }
    
    public override string CURRENCY_NAME()
    {
        return("CrackBucks");
    }
    
    // Use this for initialization
    void Start()
    {
        // Clearing the cached count on every store open means GetHowManyBuyable returns 0 until
        // CalculateHowManyBuyable runs again.
        ResetNewBuyableCount();

        // Hidden first. The connectivity coroutine below may show it again, and the later check
        // hides it once more when offers and videos are unavailable.
        earnBucksButton.gameObject.SetActiveRecursively(false);

        // Screen ratio = currentScreenHeight/currentScreenWidth
        // Because our backgrounds are designed to fit 960x640 (Height/width), our aspect ratio is 1.5, or 960/640
        float storeBackgroundRatio = 1.5f;
        float screenRatio = ((float) Screen.height) / ((float) Screen.width);
        // Only the width is corrected. On a screen 1024 high and 768 wide, screenRatio is about
        // 1.333 and aspectDelta is 1.125, so both sprites are widened by 12.5%. At exactly 960 by
        // 640 the factor is 1.
        float aspectDelta = storeBackgroundRatio / screenRatio;

        Debug.Log("Screen h: " + Screen.height + ", w:" + Screen.width +
        ", screen ratio: " + screenRatio + ", 960f/640f ratio: " + storeBackgroundRatio +
        ", aspect delta: " + aspectDelta);
        productFrameSprite.transform.localScale = new Vector3(aspectDelta, 1f, 1f);
        // The awning keeps a fixed vertical scale of 0.619, while its width follows the same
        // correction as the frame.
        productAwningSprite.transform.localScale = new Vector3(aspectDelta, 0.619f, 1f);

        StartCoroutine(InternetStatus.SetButtonStateIfConnected(earnBucksButton.gameObject,
                       OffersAndVideoAvailability.ShouldShowOffersAndVideosButton));

        gameData = GameData.GetInstance;
        popupManager = PopupManager.GetInstance;		
			
        InitStoreManager();

        // Handlers the base StoreManager invokes for its buy bucks, back and earn bucks buttons.
        buyBucksClickDelegate = SpawnBuyBucksPopup;
        backClickDelegate = CloseStore;
        earnBucksClickDelegate = EarnBucksClickHandler;


        // Add input to buy buttons
        secondBuyBucksButton.AddInputDelegate(BuyBucksButtonDelegate);
        buyBombsButton.AddInputDelegate(BuyBombsButtonDelegate);
        Tutorial.instance.ShowMessage(GameValues.TUT_STORE_SREEN);

        if (!OffersAndVideoAvailability.ShouldShowOffersAndVideosButton)
            if (earnBucksButton)
                earnBucksButton.gameObject.SetActiveRecursively(false);

        // Brightened for the store; OnDestroy sets the ambient light back to a darker grey.
        RenderSettings.ambientLight = new Color(0.777f, 0.777f, 0.777f);

        // YERDY - log Screen visit
        Debug.LogError("StorePopup - log Screen visit");
        Yerdy.LogFeatureUse("Store");
    }

    /// <summary>
    /// The offers popup is created on first use and reused afterwards. Each click reactivates it on
    /// the StorePopup layer and moves it to z -0.9, in front of the store.
    /// </summary>
    private void EarnBucksClickHandler()
    {
        if (!offersPopup)
        {
            offersPopup = popupManager.CreateOffersPopup();
        }
        offersPopup.Activate(gameObject, LayerMask.NameToLayer("StorePopup"), 0.95f);
        offersPopup.transform.localPosition = new Vector3(0.0f, 0.0f, -0.9f);
    }

    private void BuyBombsButtonDelegate(ref POINTER_INFO pointer)
    {
        // Any event matching GameValues.buttonPressedType jumps straight to the Powerups tab.
        if ((pointer.evt == GameValues.buttonPressedType))
        {
            SwitchToCategory(CategoryType.Powerups);
        }
    }


    /// <summary>
    /// Does nothing when GameData is null, as when the store scene is started on its own. Otherwise
    /// it tears down the preview and item buttons and frees unused assets. The return scene is the
    /// one the store was entered from, falling back to the main menu when that is null or empty,
    /// and it is set before the "Load" scene is loaded.
    /// </summary>
    private void CloseStore()
    {
        if (gameData == null)
        {
            return;
        }

        if (PopupManager.GetInstance != null && Tutorial.instance != null)
        {
            Tutorial.instance.ShowMessage(GameValues.TUT_STORE_CLEAN, true);
        }
        DestroyPreview();
        storeItemsList.DestroyButtons();

        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        gameData.nextSceneToLoad = gameData.sceneComingFrom;

        if (gameData.nextSceneToLoad == null || gameData.nextSceneToLoad.Length == 0)
        {
            gameData.nextSceneToLoad = GameValues.mainMenuScene;
        }
        Application.LoadLevel("Load");
    }

    private void SpawnBuyBucksPopup()
    {
        PopupManager popups = PopupManager.GetInstance;
        if (popups!=null)
        {
            DollarMoneyPopup dp = popups.CreateDollarMoneyPopup("Store");
            if (dp != null)
            {
                // Cancelling the popup calls UpdateConsumableValues, which rereads the bucks and
                // bomb counts and recomputes affordability.
                dp.cancelClickDelegate = this.UpdateConsumableValues;
            }
        }
    }
    /// <summary>
    /// An explicit preselected page wins; an unrecognised page value is reset to the default and
    /// falls through. Next, the equipped outfit name is compared with every asset in the
    /// OutfitsFemale folder, and a match opens OutfitsFemale. Anything else, including no equipped
    /// outfit, opens Outfits.
    /// </summary>
    public override CategoryType SelectCategoryAtStartup()
    {
        if (gameData == null)
        { //happens when you play from the store screen
            return CategoryType.Outfits;
        }
        if (gameData.preselectStorePage != GameValues.defaultSelectedCustomizationItem)
        {
            switch (gameData.preselectStorePage)
            {
                case StoreCustomizationButton.ItemType.Outfits:
                    return CategoryType.Outfits;
                case StoreCustomizationButton.ItemType.OutfitsFemale:
                    return CategoryType.OutfitsFemale;
                case StoreCustomizationButton.ItemType.Powerups:
                    return CategoryType.Powerups;
                case StoreCustomizationButton.ItemType.Projectiles:
                    return CategoryType.Projectiles;
                case StoreCustomizationButton.ItemType.Tattoos:
                    return CategoryType.Tattoos;
                default:
                    gameData.preselectStorePage = GameValues.defaultSelectedCustomizationItem;
                    break;
            }
        }

        if (gameData.selectedStoreButtons.outfitButton != null)
        {
            var femaleOutfits = Resources.LoadAll(STORE_ROOT_PATH() + CategoryType.OutfitsFemale, typeof(EquipableItem));
            foreach (var femaleOutfit in femaleOutfits)
            {
                if (((EquipableItem)femaleOutfit).name == gameData.selectedStoreButtons.outfitButton)
                {
                    return CategoryType.OutfitsFemale;
                }
            }
        }
        return CategoryType.Outfits;
    }

    void OnDestroy()
    {
        // Restores a darker ambient light in place of the one set in Start.
        RenderSettings.ambientLight = new Color(0.1992f, 0.1992f, 0.1992f);
    }
    
    /// <summary>
    /// Previews whatever GameData marks as equipped. The single outfit name is looked up in both
    /// the male and the female folder because either category stores its choice in outfitButton.
    /// </summary>
    protected override void InitializePreview()
    {
        if (gameData == null)
        { //happens when you play from the store screen
            return;
        }
        transform.localPosition = Vector3.zero;

        var equippedOutfit = gameData.selectedStoreButtons.outfitButton;
        var equippedTattoo = gameData.selectedStoreButtons.tattooButton;
        var equippedProjectile = gameData.selectedStoreButtons.projectileButton;
        FindEquippedAndPreview(equippedOutfit, CategoryType.Outfits.ToString());
        FindEquippedAndPreview(equippedOutfit, CategoryType.OutfitsFemale.ToString());
        FindEquippedAndPreview(equippedTattoo, CategoryType.Tattoos.ToString());
        FindEquippedAndPreview(equippedProjectile, CategoryType.Projectiles.ToString());
    }

    /// <summary>
    /// Loads every EquipableItem in the folder and previews each one whose name equals equipped; a
    /// null or unmatched name previews nothing.
    /// </summary>
    private void FindEquippedAndPreview(string equipped, string path)
    {
        var buttons = Resources.LoadAll(STORE_ROOT_PATH() + path, typeof(EquipableItem));
        foreach (EquipableItem item in buttons)
        {
            if (equipped == item.name)
            {
                PreviewItem(item);
            }
        }
    }

    public override int GetCurrentBalance()
    {
        return GameValues.GetCurrentBuckAmount();
    }
    
    public override void UpdateConsumableValues()
    {
        if (bucksAmountText)
        {
            bucksAmountText.Text = GameValues.GetCurrentBuckAmount().ToString();
        }
        if (consumableAmountText)
        {
            consumableAmountText.Text = GameValues.GetCurrentBombCount().ToString();
        }
        UpdateAffordability();
    }

    public override bool isPurchased(StoreItem storeItem)
    {
        return isItemPurchased(storeItem);
    }

    /// <summary>
    /// Static, so the affordable-item count can use it without an instance. An item counts as owned
    /// if its purchase or unlock flag is set under its raw name or under its name with spaces and
    /// symbols removed. An attached UnlockItem adds a further check of its unlock name, in either
    /// form.
    /// </summary>
    private static bool isItemPurchased(StoreItem storeItem)
    {
        if (GameValues.LoadIsItemPurchased(storeItem.name) || GameValues.LoadItemUnlocked(storeItem.name))
        { // This is needed for default items
            return true;
        }

        string parsedName = StringHelper.ParseOutSpacesAndSymbols(storeItem.name);

        if (GameValues.LoadIsItemPurchased(parsedName) || GameValues.LoadItemUnlocked(parsedName))
        { // This is needed for default items, parsed out for coincidental saved state
            return true;
        }

        if (storeItem.unlockItem != null)
        {
            UnlockItem ui = storeItem.unlockItem.GetComponent<UnlockItem>();
            if (ui != null)
            {

                if (GameValues.LoadItemUnlocked(ui.unlockItemName)
                    || GameValues.LoadItemUnlocked(StringHelper.ParseOutSpacesAndSymbols(ui.unlockItemName))
                    || GameValues.LoadItemUnlocked(storeItem.name) // This is needed for default items
                    || GameValues.LoadItemUnlocked(parsedName)
                    || GameValues.LoadIsItemPurchased(ui.unlockItemName) // This is needed for default items
                    || GameValues.LoadIsItemPurchased(StringHelper.ParseOutSpacesAndSymbols(ui.unlockItemName)))
                { // This is needed for default items
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Outfits and OutfitsFemale compare against the same outfitButton field. Any other category, a
    /// non-equipable item or a missing GameData gives false.
    /// </summary>
    public override bool isEquipped(StoreItem storeItem)
    {
        if (gameData == null)
        {
            return false;
        }

        EquipableItem equipableItem = storeItem as EquipableItem;
        if (equipableItem == null) return false;
        switch (equipableItem.categoryType)
        {
            case CategoryType.Outfits:
                if (gameData.selectedStoreButtons.outfitButton == equipableItem.name)
                {
                    return true;
                }
                break;
            case CategoryType.OutfitsFemale:
                if (gameData.selectedStoreButtons.outfitButton == equipableItem.name)
                {
                    return true;
                }
            	break;
            case CategoryType.Tattoos:
                if (gameData.selectedStoreButtons.tattooButton == equipableItem.name)
                {
                    return true;
                }
            	break;
            case CategoryType.Projectiles:
                if (gameData.selectedStoreButtons.projectileButton == equipableItem.name)
                {
                    return true;
                }
            	break;
        }
        return false;
    }

    /// <summary>
    /// Non-consumables are flagged as purchased, then their current price is deducted as spent
    /// bucks and the purchase is reported to Yerdy. For consumables, Powerups add the item's bombs
    /// and deduct the price, and Currency only reports the product id and receipt, with no
    /// deduction. Other consumable categories change nothing.
    /// </summary>
    public override void purchaseItem(StoreItem storeItem)
    {
        if (!storeItem.isConsumable)
        {
            GameValues.SaveIsItemPurchased(storeItem.name, true);
            GameValues.SaveModifiedBuckAmount(-storeItem.GetCurrentPrice(this), GameValues.ModifiedBuckType.Spent);
            Yerdy.PurchasedItem(storeItem.name, "Bucks", storeItem.GetCurrentPrice(this), storeItem.isOnSale);
            
          	int price = storeItem.GetCurrentPrice(this);
        }
        else
        {
            switch (storeItem.categoryType)
            {
                case CategoryType.Powerups:
                    // The cast throws InvalidCastException if a Powerups consumable is not a
                    // PowerupItem.
                    PowerupItem powerupItem = (PowerupItem)storeItem;
                    GameValues.IncrementBombs(powerupItem.numberOfBombs);
                    GameValues.SaveModifiedBuckAmount(-storeItem.GetCurrentPrice(this), GameValues.ModifiedBuckType.Spent);
                    Yerdy.PurchasedItem(storeItem.name, "Bucks", storeItem.GetCurrentPrice(this), storeItem.isOnSale);
                    break;
                case CategoryType.Currency:
                    CurrencyItem currencyItem = (CurrencyItem)storeItem;
                    GameValues.ReportBuckValue(currencyItem.productId, currencyItem.receipt);
                    break;
            }
        }
    }

    /// <summary>
    /// Only equipable items are handled, and nothing is saved while GameData is null. Each category
    /// writes its selected-button name and its own saved data. SaveLastSelectedButtons then runs
    /// for every equipable item, including categories the switch does not list.
    /// </summary>
    public override void SaveEquippedItem(StoreItem storeItem)
    {
        EquipableItem equipableItem = storeItem as EquipableItem;
        if (equipableItem != null)
        {
            if (gameData == null)
            {
                return;
            }

            switch (equipableItem.categoryType)
            {
                case CategoryType.Outfits:
                    gameData.selectedStoreButtons.outfitButton = equipableItem.name;
                    SwitchEquippedOutfit(gameData, equipableItem);
                    gameData.SaveOutfit(equipableItem.name);
                    break;
                case CategoryType.OutfitsFemale:
                    gameData.selectedStoreButtons.outfitButton = equipableItem.name;
                    SwitchEquippedOutfit(gameData, equipableItem);
                    gameData.SaveFemaleOutfit(equipableItem.name);
                    break;
                case CategoryType.Tattoos:
                    // Both the male and the female tattoo textures are copied onto the saved
                    // outfit, which is then saved alongside the tattoo properties.
                    TattooItem tattoo = (TattooItem)equipableItem;
                    gameData.selectedStoreButtons.tattooButton = equipableItem.name;
                    gameData.playerSavedOutfit.tattooTexture = tattoo.tattooTexture;
                    gameData.playerSavedOutfit.femaleTattooTexture = tattoo.femaleTattooTexture;

                    gameData.SaveTattooProperties(equipableItem.name);
                    gameData.playerSavedOutfit.SaveOutfit();
                    break;
                case CategoryType.Projectiles:
                    ProjectileItem projectile = (ProjectileItem)equipableItem;
                    gameData.selectedStoreButtons.projectileButton = equipableItem.name;
                    // The projectile's type is stored on GameData along with its saved name.
                    gameData.projectileTypeToSpawn = projectile.projectileType;
                    gameData.SaveProjectile(equipableItem.name);
                    break;
            }
            gameData.SaveLastSelectedButtons();
        }
    }

    private void SwitchEquippedOutfit(GameData gd, EquipableItem equipableItem)
    {
        // Throws InvalidCastException if an item in an outfit category is not an OutfitItem. The
        // saved outfit is replaced and saved immediately.
        OutfitItem outfitItem = (OutfitItem)equipableItem;
        // The current tattoo (both textures) is kept across the outfit swap, since GetOutfit
        // returns the outfit's own tattoo.
        Texture2D tatt = gd.playerSavedOutfit.tattooTexture;
        Texture2D femaleTatt = gd.playerSavedOutfit.femaleTattooTexture;
        gd.playerSavedOutfit = outfitItem.GetOutfit();
        gd.playerSavedOutfit.tattooTexture = tatt;
        gd.playerSavedOutfit.femaleTattooTexture = femaleTatt;
        gd.playerSavedOutfit.SaveOutfit();
    }
    
    /// <summary>
    /// Loads the item folders on first use, then sums the affordable unowned items in the four
    /// equipable categories at the current balance. The total is stored under newStoreNamesParam
    /// before it is returned.
    /// </summary>
    public static int CalculateHowManyBuyable()
    {
        if (outfitButtons == null) {
            PreloadButtons();
        }
        int bucks = GameValues.GetCurrentBuckAmount();

        int newItems = HowManyOfCategory("Outfits", bucks, outfitButtons) +
               HowManyOfCategory("OutfitsFemale", bucks, outfitFemaleButtons) +
               HowManyOfCategory("Projectiles", bucks, projButtons) +
               HowManyOfCategory("Tattoos", bucks, tatButtons);

        KeychainPrefs.SetInt(newStoreNamesParam, newItems);
        return newItems;
    }
    
    /// <summary>
    /// Returns the last cached count, or 0 when none has been stored since the last reset.
    /// </summary>
    public static int GetHowManyBuyable()
    {
        if (KeychainPrefs.HasKey(newStoreNamesParam))
        {
            return KeychainPrefs.GetInt(newStoreNamesParam);
        }
        return 0;
    }
    
    /// <summary>
    /// Replaces all four static arrays, then runs a garbage collection and
    /// Resources.UnloadUnusedAssets.
    /// </summary>
    public static void PreloadButtons ()
    {
        outfitButtons = Resources.LoadAll("StoreItems/Outfits", typeof(StoreItem));
        outfitFemaleButtons = Resources.LoadAll("StoreItems/OutfitsFemale", typeof(StoreItem));
        projButtons = Resources.LoadAll("StoreItems/Projectiles", typeof(StoreItem));
        tatButtons = Resources.LoadAll("StoreItems/Tattoos", typeof(StoreItem));
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }
    private static void UnloadSafely(Object obj){}
    /// <summary>
    /// For each loaded object, sets the store item's icon reference to null. Outfits also have
    /// their texture and prefab references cleared, and projectiles their prefab, while the item
    /// objects themselves stay in the collection.
    /// </summary>
    private static void SanitizePreloaded(IEnumerable<Object> objects)
    {
        foreach(var obj in objects)
        {
            StoreItem item=obj as StoreItem;
            OutfitItem outfitItem = obj as OutfitItem;
            ProjectileItem proj = obj as ProjectileItem;
            if (item != null)
            {
                UnloadSafely(item.buttonIcon);
                item.buttonIcon = null;
            }
            if (outfitItem != null)
            {
                UnloadSafely(outfitItem.outfitTexture);
                UnloadSafely(outfitItem.tattooTexture);
                UnloadSafely(outfitItem.hatTexture);
                UnloadSafely(outfitItem.hairTexture);
                UnloadSafely(outfitItem.shoeLTexture);
                UnloadSafely(outfitItem.shoeRTexture);
                UnloadSafely(outfitItem.hairPrefab);
                UnloadSafely(outfitItem.shoeLPrefab);
                UnloadSafely(outfitItem.shoeRPrefab);
                UnloadSafely(outfitItem.hipLAccessoryTexture);
                UnloadSafely(outfitItem.hipRAccessoryTexture);
                UnloadSafely(outfitItem.hipLAccessoryPrefab);
                UnloadSafely(outfitItem.hipRAccessoryPrefab);
                UnloadSafely(outfitItem.plumberAccessory);
                outfitItem.outfitTexture = null;
                outfitItem.tattooTexture = null;
                outfitItem.hatTexture = null;
                outfitItem.hairTexture = null;
                outfitItem.shoeLTexture = null;
                outfitItem.shoeRTexture = null;

                outfitItem.hairPrefab = null;
                outfitItem.shoeLPrefab = null;
                outfitItem.shoeRPrefab = null;
                outfitItem.hipLAccessoryTexture = null;
                outfitItem.hipRAccessoryTexture = null;
                outfitItem.hipLAccessoryPrefab = null;
                outfitItem.hipRAccessoryPrefab = null;
                outfitItem.plumberAccessory = null;
            }
            if (proj != null)
            {
                UnloadSafely(proj.projectilePrefab);
                proj.projectilePrefab = null;
            }
        }
    }

    /// <summary>
    /// Counts items that are neither owned nor default and cost no more than bucks, using the sale
    /// price when the item is on sale. With 100 bucks, an item on sale at 80 (regular 120) counts,
    /// an item not on sale at 120 does not, and one priced exactly 100 counts.
    /// </summary>
    private static int HowManyOfCategory(string category, int bucks, Object[] buttons)
    {
        int uncounted = 0;
        for (int i = 0; i < buttons.Length; i++)
        {
            // Every entry must be a StoreItem or the cast throws; PreloadButtons loads only that
            // type.
            StoreItem item = (StoreItem)buttons[i];
            if (!isItemPurchased(item) && !item.isDefault)
            {
                if (item.isOnSale && item.salePrice <= bucks
                    || !item.isOnSale && item.regularPrice <= bucks)
                {
                    uncounted += 1;
                }
            }
        }
        return uncounted;
    }

    /// <summary>
    /// Deletes the cached count and saves KeychainPrefs right away.
    /// </summary>
    public static void ResetNewBuyableCount()
    {
        KeychainPrefs.DeleteKey(newStoreNamesParam);
        KeychainPrefs.Save();
    }
}
