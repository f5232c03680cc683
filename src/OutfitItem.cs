/*
 * Serializable equipable item that holds an outfit's textures, prefabs and accessory data, and
 * turns them into an Outfit object. The item reports Outfit as its equip type, and GetOutfit
 * copies the listed fields across, using the item's name as the outfit name.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class OutfitItem : EquipableItem {
	
	public Outfit.CharacterModel modelToUse;
	public Texture2D outfitTexture, tattooTexture, hatTexture, hairTexture, shoeLTexture, shoeRTexture;
	public GameObject hairPrefab, shoeLPrefab, shoeRPrefab;
	
	// Accessories
	public Texture2D hipLAccessoryTexture;
	public Texture2D hipRAccessoryTexture;
	
	public GameObject hipLAccessoryPrefab;
	public GameObject hipRAccessoryPrefab;
	
	public AccessoryHelper plumberAccessory;
	public List<AccessoryInfo> nonAnimAccessories = new List<AccessoryInfo>();
	
	public bool hideHair = false;
	
	public override StoreManager.EquipType equipType() { return StoreManager.EquipType.Outfit; }
	/// <summary>
	/// Builds a new Outfit on every call, and modelToUse becomes its useCharacterModel.
	/// </summary>
	public Outfit GetOutfit() {
		Outfit output = new Outfit();
		output.hairPrefab = hairPrefab;
		output.hairTexture = hairTexture;
		output.hatTexture = hatTexture;
		output.shoeLPrefab = shoeLPrefab;
		output.shoeRPrefab = shoeRPrefab;
		output.shoeTextureL = shoeLTexture;
		output.shoeTextureR = shoeRTexture;
		output.outfitTexture = outfitTexture;
		output.useCharacterModel = modelToUse;
		output.outfitName = name;
		
		// Accessories
		output.plumberAccessory = plumberAccessory;
		// The list is shared rather than copied, so later changes to nonAnimAccessories show on
		// both objects.
		output.nonAnimAccessories = nonAnimAccessories;
		output.hipLAccessoryPrefab = hipLAccessoryPrefab;
		output.hipRAccessoryPrefab = hipRAccessoryPrefab;
		output.hipLAccessoryTexture = hipLAccessoryTexture;
		output.hipRAccessoryTexture = hipRAccessoryTexture;
		output.hideHair = hideHair;
		
		return output;
	}
}
