/*
 * Builds the store's category tab strip and routes category changes. Start gathers the
 * CategoryButton children, indexes them by category type, sorts them by displayOrder and adds
 * each, wrapped in its own container, to the scroll list in that order. Selection runs from
 * CategoryButton.Select into SwitchCategory, which resets the StoreManager preview and loads the
 * item list. The type-based entry points go back through Select so the tab sprites stay in step.
 */
using System.Collections.Generic;
using UnityEngine;

public class CategoryList : MonoBehaviour
{

    private UIScrollList categoryScrollList;
    public ItemsList storeItemsList;
    private StoreManager storeManager;

    private List<CategoryButton> categoryButtonList;
    /// <summary>
    /// Filled in Start. Dictionary.Add throws ArgumentException if two child buttons share a
    /// categoryType, so each type may appear only once.
    /// </summary>
    private Dictionary<StoreManager.CategoryType, CategoryButton> categoryToButtons = new Dictionary<StoreManager.CategoryType, CategoryButton>();

    private void Start()
    {
        categoryScrollList = GetComponent<UIScrollList>();

        categoryButtonList = new List<CategoryButton>();
        // This overload finds only active children, so an inactive tab is neither listed nor
        // reachable by type.
        Object[] categories = GetComponentsInChildren<CategoryButton>();
        foreach (var categoryObject in categories)
        {
            CategoryButton categoryButton = (CategoryButton)categoryObject;
            categoryToButtons.Add(categoryButton.categoryType, categoryButton);
            categoryButtonList.Add(categoryButton);
        }
        
        // Sorted through CategoryButton.CompareTo; for example, displayOrder values 3, 1, 2 are
        // added as 1, 2, 3.
        categoryButtonList.Sort();
        foreach (CategoryButton categoryButtonOne in categoryButtonList)
        {
            UIListItemContainer container = PositionButtonIntoContainer(categoryButtonOne);
            categoryScrollList.AddItem(container);
        }
        storeManager = StoreManager.instance;
    }

    /// <summary>
    /// Each button gets a fresh container that is parented to this list and zeroed. The button is
    /// then zeroed inside it so it sits at the container's origin.
    /// </summary>
    private UIListItemContainer PositionButtonIntoContainer(CategoryButton buttonOne)
    {
        UIListItemContainer uiListContainer = new GameObject("ButtonContainer").AddComponent<UIListItemContainer>();
        uiListContainer.transform.parent = transform;
        uiListContainer.transform.position = Vector3.zero;
        uiListContainer.transform.localPosition = Vector3.zero;
        uiListContainer.MakeChild(buttonOne.gameObject);
        buttonOne.transform.localPosition = new Vector3(0f, 0f, 0f);
        return uiListContainer;
    }

    public void DestroyButtons()
    {
        categoryScrollList.ClearList(true);
    }

    public void SwitchCategory(CategoryButton categoryButton)
    {
        // storeManager is only set at the end of Start. Before that, a selection still loads items
        // but leaves the preview untouched.
        if (storeManager)
        {
            storeManager.SetPreviewCategory(categoryButton);
            storeManager.ClearPreview();
        }
        storeItemsList.LoadItemsForCategory(categoryButton);
        if (categoryButton.categoryType == StoreManager.CategoryType.Tattoos && Tutorial.instance != null)
        {
            Tutorial.instance.ShowMessage(GameValues.TUT_TATTOO);
        }
    }

    /// <summary>
    /// Goes through Select rather than loading directly, so the tab sprites and popups update too.
    /// A type with no button throws KeyNotFoundException.
    /// </summary>
    public void SwitchCategory(StoreManager.CategoryType categoryType)
    {

        CategoryButton categoryButton = categoryToButtons[categoryType];
        categoryButton.Select();
    }

    /// <summary>
    /// Must run after Start, since both storeManager and the lookup table are filled there.
    /// </summary>
    public void SwitchToDefaultCategory()
    {
        StoreManager.CategoryType categoryTypeToLoad = storeManager.SelectCategoryAtStartup();
        CategoryButton categoryButtonToLoad = categoryToButtons[categoryTypeToLoad];
        categoryButtonToLoad.Select();
    }

}
