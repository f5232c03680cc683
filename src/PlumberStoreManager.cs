/*
 * Sets up the game's store on top of StoreManager, with a fixed item path, a cloud bucket name,
 * DLC turned off and a currency label taken from GameValues. Ownership is read from saved purchase
 * or unlock flags. Equip state is read from the GameData instance's selected button names, and
 * equipping writes those names back along with the item's textures or projectile type and its stat
 * properties. Buying deducts the item's current price from the saved buck total, except for
 * currency items, which instead report their product id and receipt.
 */
using UnityEngine;

public abstract class PlumberStoreManager : StoreManager
{
#region StoreManager overrides
	protected PlumberStoreManager() : base()
	{
	}
	
    public override string STORE_ROOT_PATH()
	{
		return "StoreItems/";
	}
	public override string DLC_CLOUD_BUCKET()
	{
		return "PlumberCrack1.0";
	}
	public override bool DLC_ENABLED()
	{
		return false;
	}
	public override string CURRENCY_NAME()
	{
		return GameValues.bucksString;
	}
	
	void Start()
	{
    }
	
	#region Consumable delegates
	public override void UpdateConsumableValues()
	{
		// Both labels show the amounts saved in GameValues, so call this after any purchase to
		// keep them in step.
		bucksAmountText.Text = GameValues.GetCurrentBuckAmount().ToString();
		consumableAmountText.Text = GameValues.GetCurrentBombCount().ToString();
	}
	#endregion
	
	#region StoreItem delegates
	public override bool isPurchased(StoreItem storeItem)
	{
		// An item counts as owned if it was bought or unlocked by any other means.
		return (GameValues.LoadIsItemPurchased(storeItem.name) || GameValues.LoadItemUnlocked(storeItem.name));
	}

	public override bool isEquipped(StoreItem storeItem)
	{
		GameData gd = GameData.GetInstance;
		// With no GameData instance, nothing is reported as equipped.
		if (gd == null)
		{
			return false;
		}
		
		// The direct cast throws for any item that is not an EquipableItem, so only equipable
		// items may be passed here.
		EquipableItem eItem = (EquipableItem)storeItem;
		switch(eItem.categoryType)
		{
			case CategoryType.Outfits:
			// Both outfit categories share one outfitButton slot, so equipping a female outfit
			// unequips a male one and the reverse.
			if (gd.selectedStoreButtons.outfitButton == eItem.name)
				return true;
			break;
			
			case CategoryType.OutfitsFemale:
			if (gd.selectedStoreButtons.outfitButton == eItem.name)
				return true;
			break;
			
			case CategoryType.Tattoos:
			if (gd.selectedStoreButtons.tattooButton == eItem.name)
				return true;
			break;
			
			case CategoryType.Projectiles:
			if (gd.selectedStoreButtons.projectileButton == eItem.name)
				return true;
			break;
		}
		
		return false;
	}

	public override void purchaseItem(StoreItem storeItem)
	{
		if (!storeItem.isConsumable)
		{
			// This method does not check the balance. For example, a price of 50 is saved as a
			// change of -50 of type Spent.
			GameValues.SaveIsItemPurchased(storeItem.name, true);
			GameValues.SaveModifiedBuckAmount( -storeItem.GetCurrentPrice(this), GameValues.ModifiedBuckType.Spent);
			Yerdy.PurchasedItem(storeItem.name, "Bucks", storeItem.GetCurrentPrice(this), storeItem.isOnSale);
		}
		else
		{
			// Consumables outside the Powerups and Currency categories are neither granted nor
			// charged.
			switch(storeItem.categoryType)
			{
				case CategoryType.Powerups:
				PowerupItem pItem = (PowerupItem)storeItem;
				GameValues.IncrementBombs(pItem.numberOfBombs);
				GameValues.SaveModifiedBuckAmount( -storeItem.GetCurrentPrice(this), GameValues.ModifiedBuckType.Spent);
				Yerdy.PurchasedItem(storeItem.name, "Bucks", storeItem.GetCurrentPrice(this), storeItem.isOnSale);
				break;
				
				case CategoryType.Currency:
				CurrencyItem currencyItem = (CurrencyItem)storeItem;
				// Currency purchases change no buck amount here. Only the product id and receipt
				// are passed on.
				GameValues.ReportBuckValue(currencyItem.productId, currencyItem.receipt);
				break;
			}
		}
	}

	public override void SaveEquippedItem(StoreItem storeItem)
	{
		//save button name and item type
		if (storeItem is EquipableItem)
		{
			EquipableItem eItem = (EquipableItem)storeItem;
			GameData gd = GameData.GetInstance;
			if (gd == null)
			{
				return;
			}
			
			switch(eItem.categoryType)
			{
				case CategoryType.Outfits:
				gd.selectedStoreButtons.outfitButton = eItem.name;
				SwitchEquippedOutfit(gd, eItem);
				break;
				
				case CategoryType.OutfitsFemale:
				gd.selectedStoreButtons.outfitButton = eItem.name;
				SwitchEquippedOutfit(gd, eItem);
				break;
				
				case CategoryType.Tattoos:
				TattooItem tattooItem = (TattooItem)eItem;
				gd.selectedStoreButtons.tattooButton = eItem.name;
				// Tattoo textures go onto the current saved outfit, and SwitchEquippedOutfit
				// carries them over to any outfit equipped later.
				gd.playerSavedOutfit.tattooTexture = tattooItem.tattooTexture;
				gd.playerSavedOutfit.femaleTattooTexture = tattooItem.femaleTattooTexture;
				gd.tattooProperties.chanceForDollar = tattooItem.chanceForDollar;
				gd.tattooProperties.chanceForTrophy = tattooItem.chanceForTrophy;
				gd.tattooProperties.coinMultiplier = tattooItem.coinMultiplier;
				gd.tattooProperties.myName = tattooItem.name;
				break;
				
				case CategoryType.Projectiles:
				ProjectileItem projectileItem = (ProjectileItem)eItem;
				gd.selectedStoreButtons.projectileButton = eItem.name;
				// Sets which projectile type is spawned, and copies its stat properties.
				gd.projectileTypeToSpawn = projectileItem.projectileType;
				gd.projectileProperties.chanceForDollar = projectileItem.chanceForDollar;
				gd.projectileProperties.chanceForTrophy = projectileItem.chanceForTrophy;
				gd.projectileProperties.coinMultiplier = projectileItem.coinMultiplier;
				gd.projectileProperties.myName = projectileItem.name;
				break;
			}
		}
	}
	
	private void SwitchEquippedOutfit(GameData gd, EquipableItem equipableItem)
	{
		OutfitItem outfitItem = (OutfitItem)equipableItem;
		// The item's outfit replaces the saved one first, because SaveOutfit is called on the
		// newly assigned outfit. The equipped tattoo is kept, since GetOutfit has none.
		Texture2D tatt = gd.playerSavedOutfit.tattooTexture;
		Texture2D femaleTatt = gd.playerSavedOutfit.femaleTattooTexture;
		gd.playerSavedOutfit = outfitItem.GetOutfit();
		gd.playerSavedOutfit.tattooTexture = tatt;
		gd.playerSavedOutfit.femaleTattooTexture = femaleTatt;
		gd.playerSavedOutfit.SaveOutfit();
	}
	
	public void PreviewItem(StoreItem storeItem)
	{
	}
	#endregion
	
	#region Button delegates
	private void BuyBucksButtonDelegate(ref POINTER_INFO pointer)
	{
		// The click delegate runs only for the pressed event type and only when a handler is
		// assigned.
		if (pointer.evt == GameValues.buttonPressedType && buyBucksClickDelegate != null)
		{
			buyBucksClickDelegate();
		}
	}
	
	private void EarnBucksButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType && earnBucksClickDelegate != null)
		{
			earnBucksClickDelegate();
		}
	}
	#endregion
	


	#endregion
}
