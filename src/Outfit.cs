using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// What the plumber wears: the parts of an outfit item plus the tattoo, which is chosen on its own.
/// </summary>
[System.Serializable]
public class Outfit {

	/// <summary>
	/// The names are saved (GameValues.nameModel) and name the model's resource folders.
	/// </summary>
	public enum CharacterModel { MalePlumber, FemalePlumber }

	public string outfitName;
	public CharacterModel useCharacterModel;

	public Texture2D outfitTexture;
	public Texture2D tattooTexture;
	public Texture2D femaleTattooTexture;
	public Texture2D hatTexture;
	public Texture2D hairTexture;
	public GameObject hairPrefab;
	public bool hideHair;

	public GameObject shoeLPrefab;
	public GameObject shoeRPrefab;
	public Texture2D shoeTextureL;
	public Texture2D shoeTextureR;

	public GameObject hipLAccessoryPrefab;
	public GameObject hipRAccessoryPrefab;
	public Texture2D hipLAccessoryTexture;
	public Texture2D hipRAccessoryTexture;

	public AccessoryHelper plumberAccessory;
	public List<AccessoryInfo> nonAnimAccessories = new List<AccessoryInfo>();

	/// <summary>
	/// The equipped outfit of the model: its saved outfit item (else the model's default item) with
	/// the saved tattoo item's textures (else the blank tattoo). Never null, even when no item loads.
	/// </summary>
	public static Outfit LoadSavedOutfit(GameData gameData, CharacterModel model) {
		bool female = model == CharacterModel.FemalePlumber;
		string folder = female ? "StoreItems/OutfitsFemale/" : "StoreItems/Outfits/";
		string key = female ? GameValues.nameOutfitFemale : GameValues.nameOutfit;

		OutfitItem item = null;
		if (KeychainPrefs.HasKey(key)) {
			item = Resources.Load(folder + KeychainPrefs.GetString(key), typeof(OutfitItem)) as OutfitItem;
		}
		if (item == null) {
			item = Resources.Load(folder + (female ? GameValues.defaultOutfitFemale : GameValues.defaultOutfit), typeof(OutfitItem)) as OutfitItem;
		}

		Outfit outfit = (item != null) ? item.GetOutfit() : new Outfit();
		outfit.useCharacterModel = model;

		string tattooName = KeychainPrefs.HasKey(GameValues.nameTattoo) ? KeychainPrefs.GetString(GameValues.nameTattoo) : GameValues.defaultTattoo;
		TattooItem tattoo = Resources.Load("StoreItems/Tattoos/" + tattooName, typeof(TattooItem)) as TattooItem;
		if (tattoo != null) {
			outfit.tattooTexture = tattoo.tattooTexture;
			outfit.femaleTattooTexture = tattoo.femaleTattooTexture;
		} else if (gameData != null) {
			outfit.tattooTexture = gameData.blankTattoo;
		}
		return outfit;
	}

	/// <summary>
	/// Saves this as the player's outfit: the outfit item name for its model, and the names of its
	/// parts under the same keys PlayerCustomization uses (a missing part deletes its key).
	/// </summary>
	public void SaveOutfit() {
		if (!string.IsNullOrEmpty(outfitName)) {
			PlayerPrefs.SetString(useCharacterModel == CharacterModel.FemalePlumber ? GameValues.nameOutfitFemale : GameValues.nameOutfit, outfitName);
		}
		PlayerPrefs.SetString(GameValues.savedTattooTextureName, tattooTexture != null ? tattooTexture.name : GameValues.defaultTattoo);
		SavePartName(GameValues.savedOutfitTextureName, outfitTexture);
		SavePartName(GameValues.savedAccessoryName, plumberAccessory);
		SavePartName(GameValues.savedHairPrefabName, hairPrefab);
		SavePartName(GameValues.savedHairTextureName, hairTexture);
		SavePartName(GameValues.savedHatTextureName, hatTexture);
		SavePartName(GameValues.savedShoeLPrefabName, shoeLPrefab);
		SavePartName(GameValues.savedShoeLTexName, shoeTextureL);
		SavePartName(GameValues.savedShoeRPrefabName, shoeRPrefab);
		SavePartName(GameValues.savedShoeRTexName, shoeTextureR);
		SavePartName(GameValues.savedHipLPrefabName, hipLAccessoryPrefab);
		SavePartName(GameValues.savedHipLTexName, hipLAccessoryTexture);
		SavePartName(GameValues.savedHipRPrefabName, hipRAccessoryPrefab);
		SavePartName(GameValues.savedHipRTexName, hipRAccessoryTexture);
		PlayerPrefs.Save();
	}

	static void SavePartName(string key, Object part) {
		if (part != null) {
			PlayerPrefs.SetString(key, part.name);
		} else {
			PlayerPrefs.DeleteKey(key);
		}
	}
}
