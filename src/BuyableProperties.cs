/*
 * Holds a store item's name, purchase flags and two prices. SaveData writes both flags through
 * BoolPrefs under fixed keys, and SetPrice changes only the bucks price.
 */
using UnityEngine;

public class BuyableProperties : MonoBehaviour {
	
	[HideInInspector]
	public string uniqueName;
	[HideInInspector]
	public bool isPurchasable;
	[HideInInspector]
    public bool isPurchased = false;
	[HideInInspector]
    public int priceInCoins;
    public int priceInBucks;

    public void SaveData()
    {
        BoolPrefs.KeychainPrefsSetBool(GameValues.isPurchasable, isPurchasable);
        BoolPrefs.KeychainPrefsSetBool("isPurchased", isPurchased);
    }

    public void SetPrice(int price)
    {
        priceInBucks = price;
    }
}
