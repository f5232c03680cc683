/*
 * Drives one store item's toggle button. InitWith binds it to a StoreItem and its list, sets the
 * price, sale and default overlays, colors the price, and hooks up the click handler. A press
 * resets the state, moves the selection outline, equips the item when it is owned and equippable,
 * previews it, and then either opens a purchase dialog, opens the buy-currency dialog, or saves
 * the item as equipped. Two static fields, shared by every button, track the single selected and
 * equipped button.
 */
using UnityEngine;


public class ItemButton : MonoBehaviour
{
	/// <summary>
	/// These three values go straight to the button as toggle state indices.
	/// </summary>
	const int DEFAULT_STATE = 0;
	const int EQUIPPED_STATE = 1;
	const int BUY_STATE = 2;
	
	public UIStateToggleBtn button;
	
	public SpriteText defaultOverlay;
	public SpriteText priceText;
	public SpriteText buyText;
	public GameObject priceOverlay;
	public GameObject saleOverlay;
	public GameObject selectedOverlay;
	
	public SimpleSprite buttonIconSprite;
	
	//reference to item
	public StoreItem storeItem;
	
	//track cost
	private int currentPrice;
	
	//store manager reference
	private StoreManager storeManager;
	
	//list reference
	private ItemsList itemsList;
	
	//track current selected item
	private static ItemButton currentlySelected;
	//track current equiped item
	private static ItemButton currentlyEquipped;
	
	void Start()
	{
		storeManager = StoreManager.instance;			
	}
	
	public void InitWith(StoreItem storeItem, ItemsList list)
	{
		itemsList = list;
		
		this.storeItem = storeItem;
		currentPrice = storeItem.regularPrice;
		storeItem.myButton = this;
		
		// InitWith can run before Start, so the manager is fetched here too.
		if(storeManager == null)
		{
			storeManager = StoreManager.instance;
		}
		
		selectedOverlay.active = false;
		
		if(!storeItem.isDefault)
		{
			defaultOverlay.active = false;
		}
		
		buyText.renderer.enabled = false;
		
		//check if purchased
		//if purchased, hide price outline
		if(storeItem.isDefault ||  storeManager.isPurchased(storeItem) || storeItem.GetCurrentPrice(storeManager) == 0)
		{
			priceOverlay.SetActiveRecursively(false);
			saleOverlay.active = false;
		}
		else if (!storeItem.isDefault && !storeManager.isPurchased(storeItem))
		{
			currentPrice = storeItem.GetCurrentPrice(storeManager);
			priceText.Text = currentPrice.ToString();
			if(!storeItem.isOnSale) saleOverlay.active = false;
		}
			
		if(storeItem.buttonIcon != null)
		{
			buttonIconSprite.renderer.material.mainTexture = storeItem.buttonIcon;
		}
		
		UpdateAffordability();
		
		button.AddInputDelegate(StoreItemClicked);
		
		
	}
	
	public void UpdateAffordability()
	{
		
		// A price equal to the balance counts as affordable: price 100 with balance 100 shows
		// green.
		if(storeItem.GetCurrentPrice(storeManager) <= storeManager.GetCurrentBalance())
		{
			priceText.SetColor(Color.green);
		}
		else
		{
			priceText.SetColor(Color.red);
		}
	}
	
	/// <summary>
	/// An item is equippable only when it is owned (default, purchased or free) and is an
	/// EquipableItem.
	/// </summary>
	bool isEquippable()
	{
		if (storeItem.isDefault || storeManager.isPurchased(storeItem) || storeItem.GetCurrentPrice(storeManager) == 0)
		{
				if(storeItem is EquipableItem) 
				{
					return true;
				}
		}
		
		return false;
	}
	
	//set item to selected - hide outline on other item
	public void SetSelected()
	{
		if(currentlySelected != null) {
			// This tests the new button's isEquippable, not the old one's, so an equipped old
			// button keeps its equipped look only while the new pick cannot take over.
			if (storeManager.isEquipped(currentlySelected.storeItem) && !isEquippable ()) {
				currentlySelected.SetState(EQUIPPED_STATE);
			} else {
				currentlySelected.SetState(DEFAULT_STATE);
			}
			currentlySelected.selectedOverlay.active = false;
		}
		
		currentlySelected = this;
		selectedOverlay.active = true;
		
		if(isEquippable ()) {
			// Only one button shows as equipped, so the previous holder drops back to default.
			if(currentlyEquipped)
			{
				currentlyEquipped.SetState(DEFAULT_STATE);
			}
				
			currentlyEquipped = this;
			
			//equip method would handle the required actions
			storeManager.EquipAndSaveItem(storeItem);
			
			SetState(EQUIPPED_STATE);
		}
		
		storeManager.PreviewItem(storeItem);
	}
	
	void StoreItemClicked(ref POINTER_INFO pointer)
	{
		// Clicks are ignored while the store dialog is open.
		if(storeManager.dialog.gameObject.active) return;
		
		if(pointer.evt == GameValues.buttonPressedType)
		{
			// The state is reset first because SetSelected may then raise it to EQUIPPED.
			SetState(DEFAULT_STATE);
			
			SetSelected();
			HandleBuyClick();
		}
	}
	
	public void HandleBuyClick()
	{
		// Buying applies only to non-default, priced, unowned items. Any other item that is not
		// consumable is re-saved as equipped instead.
		if( !storeItem.isDefault && storeItem.GetCurrentPrice(storeManager) > 0 && ! storeManager.isPurchased(storeItem) )
		{
			if(storeItem.GetCurrentPrice(storeManager) <= storeManager.GetCurrentBalance())
			{
				SetState(BUY_STATE);
				// The message uses the currentPrice cached in InitWith.
				storeManager.dialog.ShowYesNo("Buy Item", "Are you sure you want to buy this item for " + currentPrice + " " + storeManager.CURRENCY_NAME() + "?", "Yes", "No", PurchaseComplete, PurchaseCanceled);
			}
			else
			{
				storeManager.TriggerBuyBucksDialog();
	            DollarMoneyPopup popup = FindObjectOfType(typeof(DollarMoneyPopup)) as DollarMoneyPopup;
	            if (popup != null)
	            {
	                popup.origin = "StoreNotEnough";
	                // The handler logs a failed buy with the item name and the popup's outcome.
	                popup.outcomeCallback += (outcome) =>
	                {
						StatsTracking.logEvent("BuyFailed" + storeItem.categoryType.ToString(), Pair.Create("Item", storeItem.name), Pair.Create("NotEnough", outcome.ToString()));
	                };
	            }
			}
		}
		else if(!storeItem.isConsumable)
		{
			storeManager.SaveEquippedItem(storeItem);
		}
	}
	
	void SetState(int state)
	{
		switch(state)
		{
		case DEFAULT_STATE:
			button.SetToggleState(DEFAULT_STATE);
			buyText.renderer.enabled = false;
			buttonIconSprite.gameObject.active = true;
			break;
		// BUY_STATE leaves the icon's visibility unchanged.
		case BUY_STATE:
			button.SetToggleState(BUY_STATE);
			buyText.renderer.enabled = true;
			break;
		case EQUIPPED_STATE:
			button.SetToggleState(EQUIPPED_STATE);
			buyText.renderer.enabled = false;
			buttonIconSprite.gameObject.active = true;
			break;
		}
	}
	
	public void PurchaseComplete()
	{
		// Only equippable items lose their price and sale overlays after purchase.
		if(storeItem is EquipableItem)
		{
			priceOverlay.SetActiveRecursively(false);
			saleOverlay.active = false;
		}
		
		StatsTracking.logEvent("Buy" + storeItem.categoryType.ToString(), "Item", storeItem.name);
		updateSpentBucksAchievement(storeItem.GetCurrentPrice(storeManager));
		storeManager.purchaseAndEquipItem(storeItem);
		// Reselecting after the purchase refreshes the equip state and preview for the now-owned
		// item.
		SetSelected();
		// The balance has changed, so every button in the list recolors its price.
		itemsList.UpdateAffordability();
	}
	
	public void PurchaseCanceled()
	{
		//do nothing
	}
	
	#region Helper Functions
	
	private void updateSpentBucksAchievement(int amount)
    {
        // The same spent amount is checked against each of the three shop achievements.
        Achievements.GetInstance().CheckAchievement(Achievements.shop50, amount, false);
        Achievements.GetInstance().CheckAchievement(Achievements.shop250, amount, false);
        Achievements.GetInstance().CheckAchievement(Achievements.shop500, amount, false);
    }
	#endregion
}
