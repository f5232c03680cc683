/*
 * Serializable equipable tattoo with default and female textures, reported as the Tattoo equip
 * type.
 */
using UnityEngine;

[System.Serializable]
public class TattooItem : EquipableItem {
	
	public Texture2D tattooTexture;
	public Texture2D femaleTattooTexture;
	
	public override StoreManager.EquipType equipType() { 
		return StoreManager.EquipType.Tattoo;
	}
	
}
