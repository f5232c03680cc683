/*
 * Serializable consumable item that records a number of bombs.
 */
using UnityEngine;

[System.Serializable]
public class PowerupItem : ConsumableItem {
	public int numberOfBombs;
}
