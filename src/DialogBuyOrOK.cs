using UnityEngine;

/// <summary>
/// Store dialog that asks for a yes/no confirmation before spending currency on purchaseItemName.
/// </summary>
public class DialogBuyOrOK : PopupBase 
{
	public SpriteText mainText;
	public SpriteText titleText;
	public UIButton    buyButton;
	
	public string purchaseItemName; //Unique ID for what is being purcahsed from the store. Used to key off the singleton gameValues to determine how much cash was spent 
	public MoneyType currencyType; //Bucks or Dollars?
	public int purchaseItemPrice; //Price of the item being purchased
	

	//raycastagainst dialog only
	public Camera buyOkCamera;
	
	#region delegates
	public OnCompletedPurchase myCompletionDelegate;
	#endregion
	
	// Use this for initialization
	void Start ()
	{
		Initialize();
		gameData.PlayDialogBuy();
		
		//Force the new Otho dialog size
		buyOkCamera.orthographicSize = 5.5f;
	}
	
	void PreAnimate()
	{
		
	}
	
	public void SetTitle(string s)
	{
		titleText.Text = s;
	}
	
	public void SetBody(string s)
	{
		mainText.Text = s;
	}
	
	/// <summary>
	/// Called with the result of Initialize; on failure the popup still goes through Kill so the
	/// HUD unblocks as for a normal close.
	/// </summary>
	void Initialized(bool successful)
	{
		name = GetType().ToString();
		
		buyButton.AddInputDelegate(BuyButtonDelegate);
		
		// we didn't finish init'ing, we'll just die without animating
		// EDIT: well we can't just die without animating, we won't be able to tell
		// the difference between a blocking popup and a failed load based on if we're going to
		// command the hud to unblock when we die
		{
			if (successful)
            {
            }
			else
			{
				Log.W(name + " DID NOT INITIALIZE SUCCESSFULLY!");
				Kill();
			}
		}
	}
	
	
	void BuyButtonDelegate(ref POINTER_INFO pointer)
	{
		//yes
		if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			DialogYesNo dialogToKill = popupManager.YesNoPopup("Are You Sure You Want To Buy This Item For " + purchaseItemPrice + " " + currencyType + "?", "Buy Item");
			// The yes/no dialog closes this store popup along with itself when Yes is tapped.
			dialogToKill.AdditionalPopupToKill = this;//killing the store
		}
	}
	
	/// <summary>
	/// Only "Yes" does anything; any other string is ignored.
	/// </summary>
	public void PromptClicked( string buttonClicked )
	{
		if( buttonClicked == "Yes" )
		{
			//Player doesn't have enough bucks to make the purchase.
			if(currencyType == MoneyType.Bucks && GameValues.GetCurrentBuckAmount () < purchaseItemPrice)
			{
				// Not enough Bucks opens the money popup, and nothing is saved or spent.
				popupManager.CreateDollarMoneyPopup ("DialogBuyOrOK" , true);
			}
			//Either the player has enough money currency, or bucks.
			else
			{
				// The item is saved as purchased and unlocked before the Bucks are taken off.
				GameValues.SaveIsItemPurchased (purchaseItemName , true);
				GameValues.SaveItemUnlocked(purchaseItemName, true);
				if (currencyType == MoneyType.Bucks)
				{
					// Negative amount because the price is spent.
					playerStats.ModifyBuckValue(-purchaseItemPrice, GameValues.ModifiedBuckType.Spent);
					Yerdy.PurchasedItem(purchaseItemName, "Bucks", purchaseItemPrice, false);
				}
		
				// call our delegate
				if ( myCompletionDelegate != null )
					myCompletionDelegate(); 

			}
		}
	}
	
	
	#region delegate types/wrapper functions
	public delegate void OnCompletedPurchase();
	#endregion
}
