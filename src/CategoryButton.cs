/*
 * Drives one store category tab. A tap, or a call to Select from CategoryList, asks the owning
 * CategoryList to load that category. It then flips this tab's toggle and background to the
 * selected sprite and returns the previously selected tab to deselected. A static field shared by
 * all instances remembers the selected tab, so one tab at a time shows as selected. Start shows or
 * hides the sale overlay from fetched price data, and CompareTo lets CategoryList sort tabs by
 * displayOrder.
 */
using UnityEngine;

public class CategoryButton : MonoBehaviour, System.IComparable
{

    /// <summary>
    /// Toggle state indices used for both toggleButton and backGround.
    /// </summary>
    private const int DESELECTED_STATE = 0;
    private const int SELECTED_STATE = 1;
    private const int DISABLED_STATE = 2;

    public CategoryList categoryList;
    public int displayOrder;
    public StoreManager.CategoryType categoryType;
    private UIStateToggleBtn toggleButton;
    public UIStateToggleBtn backGround;
    public GameObject saleOverlay;
    private StoreManager storeManager;

    /// <summary>
    /// Shared by every CategoryButton. Through Unity's bool conversion, a destroyed button counts
    /// as absent in Select.
    /// </summary>
    private static UIStateToggleBtn lastSelected;
    bool showGenderMessage = false;

    /// <summary>
    /// The input delegate is registered here, but ClickDelegate reads storeManager, which is only
    /// assigned in Start.
    /// </summary>
    void Awake()
    {
        toggleButton = GetComponent<UIStateToggleBtn>();
        toggleButton.AddInputDelegate(ClickDelegate);

        if (saleOverlay)
        {
            saleOverlay.active = false;
        }
    }

    void Start()
    {
        storeManager = StoreManager.instance;
        MarkCategoryAsOnSale();
    }
    
    /// <summary>
    /// True for the two outfit categories until their own key holds 1, for example
    /// "Outfits_category_seen". Each outfit category is tracked separately, and every other
    /// category returns false.
    /// </summary>
    bool ShowGenderMessage(){
        if(categoryType == StoreManager.CategoryType.OutfitsFemale || categoryType==StoreManager.CategoryType.Outfits){
            string key = categoryType+"_category_seen";
            if(KeychainPrefs.HasKey(key)){
                return KeychainPrefs.GetInt(key)!=1;
            }else{
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Taps are ignored while the store dialog is showing, and any event other than TAP is ignored
    /// as well.
    /// </summary>
    private void ClickDelegate(ref POINTER_INFO pointer)
    {
        if (storeManager.dialog.gameObject.active)
        {
            return;
        }
        if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            Debug.Log("Clicked category button: " + gameObject.name);
            Select();
        }
    }

    /// <summary>
    /// The category is loaded first and the sprites are swapped afterwards. The gender popup is
    /// skipped, with its key left unset, while another tutorial is up, so it can still show on a
    /// later select.
    /// </summary>
    public void Select()
    {
        categoryList.SwitchCategory(this);
        if (categoryType == StoreManager.CategoryType.Powerups)
        {
           	// YERDY - log Screen visit
          	Debug.LogError("Bombs - log Screen visit");
            Yerdy.LogFeatureUse("Bombs");
        }
        if (ShowGenderMessage() && !PopupManager.tutorialUp)
        {
            KeychainPrefs.SetInt(categoryType + "_category_seen", 1);
            PopupManager.GetInstance.TutorialPopup("Now buy an outfit for your plumber!");
        }
        //swap sprites to display this as the highlighted one
        toggleButton.SetToggleState(SELECTED_STATE);
        backGround.SetToggleState(SELECTED_STATE);
        // Reselecting the tab that is already selected skips the deselect and leaves the preview
        // items in place; switching to a different tab resets them.
        if (lastSelected && lastSelected != toggleButton)
        {
            lastSelected.SetToggleState(DESELECTED_STATE);
            lastSelected.GetComponent<CategoryButton>().backGround.SetToggleState(DESELECTED_STATE);
            storeManager.ResetPreviewItems();
        }
        lastSelected = toggleButton;
    }

    /// <summary>
    /// Sale state is looked up by the enum name, for example "Tattoos". The overlay is turned off
    /// when there is no sale, so calling this again refreshes it.
    /// </summary>
    public void MarkCategoryAsOnSale()
    {
        // A button without a sale overlay has nothing to mark, as Awake allows.
        if (!saleOverlay)
        {
            return;
        }
        if (FetchPrices.SectionHasSale(categoryType.ToString()))
        {
            Debug.LogError("Category was set to sale: " + categoryType.ToString());
            saleOverlay.SetActive(true);
        }
        else
        {
            saleOverlay.SetActive(false);
        }
    }

    #region IComparable Members

    /// <summary>
    /// Orders by displayOrder ascending, which is what List.Sort in CategoryList relies on. An
    /// argument that is not a CategoryButton throws InvalidCastException, and null throws
    /// NullReferenceException.
    /// </summary>
    public int CompareTo(object otherObj)
    {
        CategoryButton otherCategoryButton = (CategoryButton)otherObj;
        if (displayOrder > otherCategoryButton.displayOrder)
        {
            return 1;
        }
        else if (displayOrder < otherCategoryButton.displayOrder)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    #endregion

}
