/*
 * Abstract base for the store screen, with each subclass supplying storage, balance, purchasing
 * and persistence. Awake publishes the static instance and loads the price dictionary, and a
 * subclass calls InitStoreManager to wire the buttons and build the preview. Equipping keeps one
 * item per EquipType in memory and then hands the item to the subclass to save. Preview calls are
 * passed to an optional Preview component on the same GameObject, and button presses are passed to
 * the assigned delegates.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class StoreManager : MonoBehaviour
{
    public UIButton buyBucksButton;
    public UIButton earnBucksButton;
    public UIButton backButton;

    public CategoryList categoryList;
    public ItemsList storeItemsList;

    public SpriteText bucksAmountText;
    public SpriteText consumableAmountText;

    public OnBuyBucksClicked buyBucksClickDelegate;
    public OnEarnBucksClicked earnBucksClickDelegate;
    public OnBackClicked backClickDelegate;

    public GenericDialog dialog;

    /// <summary>
    /// Assigned in Awake, so it points to whichever manager woke most recently.
    /// </summary>
    public static StoreManager instance;
    private Dictionary<string, int> priceList;

    public enum CategoryType
    {
        Outfits,
        OutfitsFemale,
        Tattoos,
        Projectiles,
        Currency,
        Powerups
    }
    
    public enum EquipType
    {
        Outfit,
        Tattoo,
        Projectile,
        Currency,
        Powerup
    }

    public enum ConsumableType {
        CrackBucks,
        Bombs
    }

    public delegate void OnBackClicked();
    public delegate void OnBuyBucksClicked();
    public delegate void OnEarnBucksClicked();
    public abstract string STORE_ROOT_PATH();
    public abstract string DLC_CLOUD_BUCKET();
    public abstract bool DLC_ENABLED();
    public abstract string CURRENCY_NAME();

    /// <summary>
    /// Holds at most one item per EquipType, and equipping another item of the same type replaces
    /// the stored one.
    /// </summary>
    private Dictionary<EquipType, EquipableItem> equippedItemByType = new Dictionary<EquipType, EquipableItem>();

    void Awake() {
        instance = this;
        priceList = FetchPrices.GetData;
    }
 
    #region Initialization
    // Use this for initialization
    protected void InitStoreManager() {
        // Each button is optional, and the Unity null check skips any that are not assigned.
        if (buyBucksButton) {
            buyBucksButton.AddInputDelegate(BuyBucksButtonDelegate);
        }

        if (earnBucksButton) {
            earnBucksButton.AddInputDelegate(EarnBucksButtonDelegate);
        }

        if (backButton) {
            backButton.AddInputDelegate(BackButtonDelegate);
        }

        // Balances are refreshed before the preview is built.
        UpdateConsumableValues();
        InitializePreview();
    }

    protected abstract void InitializePreview();
    #endregion

    #region Bucks
    public abstract void UpdateConsumableValues();
    public abstract int GetCurrentBalance();
    #endregion

    #region Categories
    public void SwitchToCategory(CategoryType categoryType) {
        if (categoryList) {
            categoryList.SwitchCategory(categoryType);
        }
    }

    public abstract CategoryType SelectCategoryAtStartup();
    #endregion

    #region Purchasing & Equipping
    public abstract bool isPurchased(StoreItem storeItem);
    public abstract bool isEquipped(StoreItem storeItem);

    public void EquipAndSaveItem(StoreItem storeItem) {
        if (storeItem is EquipableItem) {
            EquipableItem equipItem = (EquipableItem)storeItem;
            // The old entry is removed first because Dictionary.Add throws when the key already
            // exists.
            if (equippedItemByType.ContainsKey(equipItem.equipType())) {
                equippedItemByType.Remove(equipItem.equipType());
            }
            equippedItemByType.Add(equipItem.equipType(), equipItem);
        }

        // Runs for every item, including items that are not EquipableItem and so never enter the
        // map.
        SaveEquippedItem(storeItem);
    }

    /// <summary>
    /// Consumable items are bought but not equipped, and the displayed amounts are refreshed last
    /// so they reflect the purchase.
    /// </summary>
    public void purchaseAndEquipItem(StoreItem storeItem) {
        purchaseItem(storeItem);
        if(!storeItem.isConsumable)
        {
            EquipableItem eItem = (EquipableItem)storeItem;
            EquipAndSaveItem(eItem);
        }
        UpdateConsumableValues();
    }

    public abstract void purchaseItem(StoreItem storeItem);
    public abstract void SaveEquippedItem(StoreItem storeItem);

    /// <summary>
    /// Returns null when nothing of that type has been equipped in this session.
    /// </summary>
    public StoreItem GetEquippedItemOfType(EquipType type) {
        if (equippedItemByType.ContainsKey(type)) {
            return equippedItemByType[type];
        }
        return null;
    }
    #endregion

    #region Preview
    public void PreviewItem(StoreItem storeItem) {
        // Check if there is a preview
        Preview preview = this.GetComponent<Preview>();
        if (preview != null) {
            preview.ItemSelected(storeItem);
        }
    }

    public void DestroyPreview() {
        // Check if there is a preview
        Preview preview = this.GetComponent<Preview>();
        if (preview != null) {
            preview.DestroyPreview();
        }
    }

    public void ResetPreviewItems() {
        InitializePreview();
    }

    public void SetPreviewCategory(CategoryButton catButton) {
        // Check if there is a preview
        Preview preview = this.GetComponent<Preview>();
        if (preview != null) {
            preview.CategorySelected(catButton);
        }
    }

    public void ClearPreview() {
        // Check if there is a preview
        Preview preview = this.GetComponent<Preview>();
        if (preview != null) {
            preview.Clear();
        }
    }
    #endregion

    #region Cloud Prices
    /// <summary>
    /// Re-reads FetchPrices.GetData on each call, and leaves the item unchanged if that data is
    /// null. For an item named Hat, a key Hat replaces regularPrice, and a key SaleHat sets
    /// isOnSale and salePrice. Nothing here sets isOnSale back to false.
    /// </summary>
    public void UpdateCloudPrices(StoreItem item) {
        priceList = FetchPrices.GetData;

        if (priceList != null) {
            if (priceList.ContainsKey(item.name)) {
                item.regularPrice = priceList[item.name];
            }

            if (priceList.ContainsKey(("Sale" + item.name))) {
                item.isOnSale = true;
                item.salePrice = priceList[("Sale" + item.name)];
            }
        }
    }
    #endregion

    #region Input delegates
    void BackButtonDelegate(ref POINTER_INFO pointer) {
        // Only the pressed event type acts, and other pointer events on the button are ignored.
        if (pointer.evt == GameValues.buttonPressedType) {
            Debug.Log("Back clicked!");
            if (backClickDelegate != null) {
                backClickDelegate();
            }
        }
    }

    protected void BuyBucksButtonDelegate(ref POINTER_INFO pointer) {
        if (pointer.evt == GameValues.buttonPressedType) {
            Debug.Log("Buy Bucks clicked!");
            TriggerBuyBucksDialog();
        }
    }

    /// <summary>
    /// Public, so other code can open the buy flow without a button press, and it does nothing when
    /// no delegate is assigned.
    /// </summary>
    public void TriggerBuyBucksDialog() {
        if (buyBucksClickDelegate != null) {
            buyBucksClickDelegate();
        }
    }

	/// <summary>
	/// Passes the affordability refresh on to the items list.
	/// </summary>
	public void UpdateAffordability()
	{
            storeItemsList.UpdateAffordability();
	}

    void EarnBucksButtonDelegate(ref POINTER_INFO pointer) {
        if (pointer.evt == GameValues.buttonPressedType) {
            Debug.Log("Earn Bucks clicked!");
            if (earnBucksClickDelegate != null) {
                earnBucksClickDelegate();
            }
        }
    }
    #endregion
}
