/*
 * Serializable consumable item carrying a currency amount plus product, receipt and description
 * text.
 */
using UnityEngine;

[System.Serializable]
public class CurrencyItem : ConsumableItem {
	public int currencyAmount;
	public string productId;
	public string receipt;
	public string description;
}
