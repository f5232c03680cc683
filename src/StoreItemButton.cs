/*
 * Drives one store tile: it shows or hides the item image, lock image, price, sale icon and
 * selection overlay, and colours the price by whether the player can afford it. Awake records each
 * element's original size, because elements are hidden by shrinking them to zero and shown by
 * restoring those sizes. The store calls myStart, which wires the properties components, loads the
 * saved purchase flag and runs CheckItemRestrictions. LateUpdate then recolours the price every
 * frame. Static members count how many listed items the player can buy with a given bucks amount
 * and cache that count in KeychainPrefs.
 */
using UnityEngine;

/// <summary>
/// Sorting a collection of these buttons orders them by ascending displayOrder.
/// </summary>
public class StoreItemButton : MonoBehaviour, System.IComparable
{
    public enum StoreItemButtonState { Default = 0, Equiped = 1, Buy = 2, Locked = 3 }

    /// <summary>
    /// KeychainPrefs key holding the cached count written by CalculateHowManyBuyable and read by
    /// GetHowManyBuyable.
    /// </summary>
    private static string newStoreyNamesParam = "NewItemsPurchasable";

    private UIStateToggleBtn button;
    public SimpleSprite lockedImage;
    public SimpleSprite saleIcon;
    public SimpleSprite itemImage;
    private bool onSale = false;
    public SimpleSprite coinImage;
    public SimpleSprite selectedOverlayImage;
    public string unlockDateString = null;
    public SpriteText cost;

    public UnlockItem unlockItem = null;

    public Outfit outfit;

    public Texture2D tattooTexture;

    public ProjectileType projectileType;
    public GameObject projectilePreviewPrefab;
    public int bombCount = 0;

    private BuyableProperties buyableProperties;
    private ProbablilityProperties probablilityProperties;
    /// <summary>
    /// Applied to the coin image's local x and y in Awake; its z is kept.
    /// </summary>
    public Vector2 coinImageOffset = new Vector2(-0.8f, -0.8f);

    private StorePopup storePopup;

    private bool initialized = false;

    /// <summary>
    /// Filled once in Awake and used by the Switch and Show methods to restore elements after they
    /// were hidden by SetSize(0, 0).
    /// </summary>
    private Vector2 lockedImageOriginalSize;
    private Vector2 itemImageOriginalSize;
    private Vector2 coinImageOriginalSize;
    private Vector2 selectedOverlayImageOriginalSize;
    private float costOriginalSize;

    public int displayOrder = 0;

    /// <summary>
    /// Shared by all instances; PreloadButtons fills them and HowManyOfCategory reads them.
    /// </summary>
    private static Object[] outfitButtons;
    private static Object[] projButtons;
    private static Object[] tatButtons;

    public UIStateToggleBtn Button {
        get { return button; }
        set { button = value; }
    }

    public BuyableProperties MyBuyableProperties
    {
        get
        {
            return buyableProperties;
        }
    }

    public ProbablilityProperties MyProbablilityProperties
    {
        get
        {
            return probablilityProperties;
        }
    }

    #region IComparable implementation
    /// <summary>
    /// Any object of another type compares as equal (0), so it keeps no defined order against
    /// buttons.
    /// </summary>
    public int CompareTo (object otherObj)
    {
        if (otherObj.GetType() != typeof(StoreItemButton)) {
            return 0;
        }

        StoreItemButton other = (StoreItemButton) otherObj;

        if (displayOrder > other.displayOrder) {
            return 1;
        } else if (displayOrder < other.displayOrder) {
            return -1;
        } else {
            return 0;
        }
    }
    #endregion

    void Awake()
    {
        // Re-anchors to the centre and zeroes x/y, so later SetSize calls scale the image around
        // the tile centre; z is kept.
        if(itemImage.anchor != SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER)
        {
            itemImage.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER);
            itemImage.transform.localPosition = new Vector3(0, 0, itemImage.transform.localPosition.z);
        }
        // The cleaned name feeds the uniqueName and myName set in FindPropertiesObjects.
        name = StringHelper.ParseOutClone(name);

        Texture2D lockIcon = Resources.Load("Textures/Store/lockedIcon") as Texture2D;

        if (lockIcon != null) {
            lockedImage.gameObject.renderer.material.mainTexture = lockIcon;
        }

        // These must be read before any Switch method runs, since those set sizes to zero.
        lockedImageOriginalSize = new Vector2(lockedImage.width, lockedImage.height);
        itemImageOriginalSize = new Vector2(itemImage.width, itemImage.height);
        coinImageOriginalSize = new Vector2(coinImage.width, coinImage.height);
        coinImage.transform.localPosition = new Vector3(coinImageOffset.x, coinImageOffset.y, coinImage.transform.localPosition.z);
        selectedOverlayImageOriginalSize = new Vector2(selectedOverlayImage.width, selectedOverlayImage.height);
        costOriginalSize = cost.characterSize;
        if (saleIcon != null)
            saleIcon.renderer.enabled = false;
    }

    /// <summary>
    /// Each component is fetched only once. On that first fetch, uniqueName is derived from the
    /// object name and priceInCoins is reset to 0.
    /// </summary>
    public void FindPropertiesObjects() {
        if (buyableProperties == null) {
            buyableProperties = GetComponent<BuyableProperties>();
            buyableProperties.uniqueName = StringHelper.ParseOutSpacesAndSymbols(gameObject.name);
            buyableProperties.priceInCoins = 0;
        }
        if (probablilityProperties == null) {
            probablilityProperties = GetComponent<ProbablilityProperties>();
            probablilityProperties.myName = StringHelper.ParseOutSpacesAndSymbols(gameObject.name);
        }
    }

    /// <summary>
    /// Order matters: the properties must exist before SwitchToDefaultState reads isPurchased, and
    /// the unlockItem name must replace uniqueName before LoadData uses it as the save key.
    /// </summary>
    public void myStart(StorePopup sP)
    {
        storePopup = sP;
        FindPropertiesObjects();

        button = GetComponentInChildren<UIStateToggleBtn>();
        SwitchToDefaultState();

        // Override name with unlockItem's name if it has one.
        if(unlockItem != null)
        {
            buyableProperties.uniqueName = unlockItem.unlockItemName;
        }

        LoadData();
        CheckItemRestrictions();
        // The first call only sets the default state and marks the button initialized. The second
        // call runs the actual price and affordability checks.
        CheckItemRestrictions();

        // A price of 0 or less leaves the cost text unchanged.
        if(buyableProperties.priceInBucks > 0)
        {
            cost.Text = buyableProperties.priceInBucks.ToString();
        }
        ShowSelectedOverlay(false);
    }

    /// <summary>
    /// Toggle state indexes match the StoreItemButtonState values. The price shows only while the
    /// item is not purchased.
    /// </summary>
    public void SwitchToDefaultState()
    {
        button.SetToggleState((int)StoreItemButtonState.Default);
        lockedImage.SetSize(0, 0);
        itemImage.SetSize(itemImageOriginalSize.x, itemImageOriginalSize.y);
        if(buyableProperties.isPurchased)
        {
            ShowPrice(false);
        }
        else
        {
            ShowPrice(true);
        }
    }

    public void SwitchToEquipedState()
    {
        button.SetToggleState((int)StoreItemButtonState.Equiped);
        lockedImage.SetSize(0, 0);
        itemImage.SetSize(itemImageOriginalSize.x, itemImageOriginalSize.y);
        ShowPrice(false);
    }

    /// <summary>
    /// Unlike the other states, this hides the item image, so only the price shows.
    /// </summary>
    public void SwitchToBuyState()
    {
        button.SetToggleState((int)StoreItemButtonState.Buy);
        lockedImage.SetSize(0, 0);
        itemImage.SetSize(0, 0);
        ShowPrice(true);
    }

    public void ShowSelectedOverlay(bool show)
    {
        if(show)
        {
            selectedOverlayImage.SetSize(selectedOverlayImageOriginalSize.x, selectedOverlayImageOriginalSize.y);
        }
        else
        {
            selectedOverlayImage.SetSize(0, 0);
        }
    }
    /// <summary>
    /// Ends by calling LateUpdate so the price colour and isPurchasable update at once instead of
    /// waiting a frame.
    /// </summary>
    private void ShowPrice(bool show)
    {
        if(show)
        {
            coinImage.SetSize(coinImageOriginalSize.x, coinImageOriginalSize.y);
            cost.SetCharacterSize(costOriginalSize);
        }
        else
        {
            if (saleIcon != null)
                saleIcon.renderer.enabled = false;
            coinImage.SetSize(0, 0);
            cost.SetCharacterSize(0);
        }

        LateUpdate();
    }

    /// <summary>
    /// Example: with 50 bucks, a price of 40 gives green and purchasable. A bucks price of 0 with a
    /// locked unlockItem costing 30 gives red. Any other case ends red and not purchasable.
    /// </summary>
    void LateUpdate()
    {
        if(GameValues.GetCurrentBuckAmount() >= buyableProperties.priceInBucks && buyableProperties.priceInBucks > 0)
        {
            if(!buyableProperties.isPurchasable)
            {
                buyableProperties.isPurchasable = true;
            }
            if(cost.color != Color.green)
            {
                cost.SetColor(Color.green);
            }
        }
        else if(unlockItem != null && unlockItem.IsLocked() && unlockItem.unlockPriceInBucks > 0)
        {
            if(unlockItem.unlockPriceInBucks > GameValues.GetCurrentBuckAmount())
            {
                cost.SetColor(Color.red);
            }
            else
            {
                cost.SetColor(Color.green);
            }
        }
        else
        {
            if(buyableProperties.isPurchasable)
            {
                buyableProperties.isPurchasable = false;
            }
            if(cost.color != Color.red)
            {
                cost.SetColor(Color.red);
            }
        }
    }
	
    /// <summary>
    /// Every call ends with the unlockItem check, so an item whose unlockItem is no longer locked
    /// is marked purchased whatever happened before.
    /// </summary>
    public void CheckItemRestrictions()
    {
        if (initialized)
        {
            // Ok, so you don't have it yet.
            if (!buyableProperties.isPurchased)
            {
                // Check if its a free item.
                if (buyableProperties.priceInCoins <= 0 && buyableProperties.priceInBucks <= 0)
                {
                    //hide the price, it's free.
                    buyableProperties.isPurchasable = false;
                    buyableProperties.isPurchased = true;
                    cost.Text = string.Empty;
                    SwitchToDefaultState();
                }
                else
                {
                    // this item costs bucks
                    if (buyableProperties.priceInBucks > 0 && GameValues.GetCurrentBuckAmount() >= buyableProperties.priceInBucks && !buyableProperties.isPurchasable)
                    {
                        buyableProperties.isPurchasable = true;
                        cost.SetColor(Color.green);
                    }
                    else
                    {
    					// this item costs coins
                        if (buyableProperties.priceInCoins > 0 && storePopup.MyPlayerStats.Coins >= buyableProperties.priceInCoins)
                        {
                            if (!buyableProperties.isPurchasable)
                            {
                                buyableProperties.isPurchasable = true;
                                cost.SetColor(Color.green);
                            }
                        }
                        else
                        {
    						// dont have enough for this item
                            if (buyableProperties.isPurchasable)
                            {
                                buyableProperties.isPurchasable = false;
                                cost.SetColor(Color.red);
                            }
                            else
                            {
                                cost.SetColor(Color.red);
                            }
                        }
                    }
                }
            }
            else
            {
		        // State 1 is Equiped. An owned item stays equipped; any other owned item is reset
		        // to Default.
		        if (button.StateNum != 1)
		        {
                    SwitchToDefaultState();
		        }
            }
        }
        else
        {
            if (button.StateNum != 1)
            {
                SwitchToDefaultState();
            }
            initialized = true;
        }

        // if locked items have been unlocked, we now have the item!
        if(unlockItem != null && !unlockItem.IsLocked())
        {
            buyableProperties.isPurchased = true;
            SwitchToDefaultState();
        }
	}

    /// <summary>
    /// Saves the data.
    /// </summary>
    public void SaveData()
    {
        if (bombCount > 0) {
            return;
        }

        GameValues.SaveIsItemPurchased(buyableProperties.uniqueName, buyableProperties.isPurchased);
    }
    /// <summary>
    /// Loads the data.
    /// </summary>
    public void LoadData()
    {
        // Items with a positive bombCount always load as not purchased.
        if (bombCount > 0) {
            buyableProperties.isPurchased = false;
            return;
        }

        buyableProperties.isPurchased = GameValues.LoadIsItemPurchased(buyableProperties.uniqueName);
    }

    /// <summary>
    /// The new price is stored even when it is 0 or less, but then the displayed text is left as it
    /// was.
    /// </summary>
    public void SetPrice(int newPrice)
    {
        buyableProperties.priceInBucks = newPrice;

        if(buyableProperties.priceInBucks > 0)
        {
            cost.Text = buyableProperties.priceInBucks.ToString();
        }
    }

    /// <summary>
    /// The sale icon appears only on unpurchased items. ShowPrice(false) hides it again.
    /// </summary>
    public void SetSale(int newPrice)
    {
        SetPrice(newPrice);

        if(saleIcon != null && !buyableProperties.isPurchased)
            saleIcon.renderer.enabled = true;
    }


    /// <summary>
    /// Fills the arrays on first use. It then sums the three categories, caches the total in
    /// KeychainPrefs and returns it.
    /// </summary>
    public static int CalculateHowManyBuyable(int bucks) {
        if (outfitButtons == null) {
            PreloadButtons();
        }

        int numNewStoreItems = HowManyOfCategory("Outfits", bucks, outfitButtons) + HowManyOfCategory("Projectiles", bucks, projButtons) + HowManyOfCategory("Tattoos", bucks, tatButtons);

        KeychainPrefs.SetInt(newStoreyNamesParam, numNewStoreItems);

        return numNewStoreItems;
    }

    /// <summary>
    /// Returns 0 when no count has been cached, such as after ResetNewBuyableCount.
    /// </summary>
    public static int GetHowManyBuyable() {
    	if (KeychainPrefs.HasKey(newStoreyNamesParam)) {
    		return KeychainPrefs.GetInt(newStoreyNamesParam);
    	} else {
    		return 0;
    	}
    }

    /// <summary>
    /// After this, each array is empty, so HowManyOfCategory returns 0 for each category.
    /// </summary>
    public static void PreloadButtons() {
        outfitButtons = new Object[0];
        projButtons = new Object[0];
        tatButtons = new Object[0];
    }

    /// <summary>
    /// Example: with 100 bucks, an unpurchased item costing 80 and no unlockItem counts. One
    /// costing 0 with no unlockItem does not count. An item whose unlockItem is unlocked counts
    /// when its price is at most 100.
    /// </summary>
    private static int HowManyOfCategory(string category, int bucks, Object[] buttons) {
        int num = 0;
        for (int i = 0; i < buttons.Length; i++) {
            StoreItemButton tempButton = (StoreItemButton)buttons[i];
            BuyableProperties tempProperties = tempButton.GetComponent<BuyableProperties>();
            // Derives the save key and loads the purchase flag here, because these entries have
            // not been through myStart. The unlockItem name override is not applied.
            tempProperties.uniqueName = StringHelper.ParseOutSpacesAndSymbols(tempButton.name);
            tempProperties.isPurchased = GameValues.LoadIsItemPurchased(tempProperties.uniqueName);

            // You don't have it yet.
            if (!tempProperties.isPurchased) {
                // You can buy it
                if (tempProperties.priceInBucks <= bucks) {
                    if (tempButton.unlockItem != null && !tempButton.unlockItem.IsLocked()) {
                         num++;
                    } else if(tempButton.unlockItem == null && tempProperties.priceInBucks > 0) {
						num++;
                    }
                }
            }
        }

        return num;
    }

    /// <summary>
    /// Clears the cached count and saves, so GetHowManyBuyable returns 0 until the next
    /// CalculateHowManyBuyable.
    /// </summary>
    public static void ResetNewBuyableCount() {
        Debug.Log("Resetting new store count");
        KeychainPrefs.DeleteKey(newStoreyNamesParam);
        KeychainPrefs.Save();
    }
}
