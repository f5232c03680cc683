/*
 * A single store entry that carries its prices, its category and its display position.
 * GetCurrentPrice first has the store manager refresh this item's prices from the cloud price
 * list, then returns the sale or regular price. CompareTo orders items by ascending displayOrder,
 * so sorting a list of them follows that field.
 */
using UnityEngine;
using System;

public class StoreItem : MonoBehaviour, IComparable {
    public string name;
    public StoreManager.CategoryType categoryType;
    public int displayOrder;
    public int regularPrice;
    public bool isDefault;
    [HideInInspector]
	public int salePrice;
	[HideInInspector]
    public bool isOnSale;
    public Texture2D buttonIcon;
    public GameObject unlockItem;
    
    public bool isConsumable = false;
	
	[HideInInspector]
	public ItemButton myButton;

    // Use this for initialization
    void Start()
    {
            
    }

    /// <summary>
    /// Prices can change with each call, because the refresh may overwrite regularPrice and turn on
    /// the sale before the price is chosen.
    /// </summary>
    public int GetCurrentPrice(StoreManager storeManager) {
        storeManager.UpdateCloudPrices(this);

        if (isOnSale) {
            return salePrice;
        }
        else {
            return regularPrice;
        }
    }

    #region IComparable Members

    public int CompareTo(object otherObj) {
        StoreItem other = (StoreItem) otherObj;
        if (displayOrder > other.displayOrder) {
            return 1;
        }
        else if (displayOrder < other.displayOrder) {
            return -1;
        }
        else {
            return 0;
        }
    }

    #endregion
}
