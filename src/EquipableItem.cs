/*
 * Abstract store item carrying coin and chance values and reporting its equip type.
 */
using UnityEngine;

public abstract class EquipableItem: StoreItem {
    public float coinMultiplier;
    public float chanceForDollar;
    public float chanceForTrophy;
    
    public abstract StoreManager.EquipType equipType();
}
