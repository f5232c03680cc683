/*
 * Flags every instance of this StoreItem subtype as consumable on Awake.
 */
using UnityEngine;

public class ConsumableItem : StoreItem {
    void Awake()
    {
        isConsumable = true;
    }
}
