/*
 * Runs a button that sells a game-mode upgrade for bucks. Awake registers the press handler; Start
 * finds or creates a PopupManager and removes the button at once if the item is already unlocked.
 * A press sets the mode's price from the fetched price table when it has one and opens a buy
 * dialog. BuyClicked checks the balance, unlocks the item, deducts the price, reports the purchase
 * and removes the button.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnlockShorts : MonoBehaviour {
		
	public UnlockItem unlockedItem;
	
	private PopupManager popupManager;

    public ProbablilityProperties modeProbabilities;
    /// <summary>
    /// Selects the price key and message; modes other than the three handled ones make a press do
    /// nothing.
    /// </summary>
    public GameHandler.GameMode gameMode;

    /// <summary>
    /// Optional object destroyed along with this button once the item is unlocked.
    /// </summary>
    public GameObject alsoDestroy;
	
	private UIButton button;

    public PopupManager getPopupManager {
        get { return popupManager; }
    }

    public void Awake()
    {
        button = GetComponent<UIButton>();
        button.AddInputDelegate(ButtonPressed);
    }
	// Use this for initialization
	void Start () {
        this.gameObject.active = true;
        // A PopupManager is created on a new GameObject when none exists, so getPopupManager is
        // set after Start.
        popupManager = FindObjectOfType(typeof(PopupManager)) as PopupManager;
        if (!popupManager) {
            popupManager = new GameObject(typeof(PopupManager).ToString()).AddComponent<PopupManager>();
        }

        // An already-unlocked item removes the button before it can be pressed.
        if (GameValues.LoadItemUnlocked(unlockedItem.unlockItemName))
        {
            ItemIsUnLocked();
        }
	}
    private void ButtonPressed(ref POINTER_INFO pointer)
    {
        // Only the configured press event is handled. When the price table is null or lacks the
        // mode's key, the item's existing price stays, and the message is the first localized
        // string, the price, then the second localized string.
        if (pointer.evt == GameValues.buttonPressedType)
        {
            // Get the latest upgrade button:
            Dictionary<string, int> dict = FetchPrices.GetData;
            int syringeNeeded = 0;
            string message = string.Empty;
            switch (gameMode) {
                case GameHandler.GameMode.Arcade:
                    if (dict != null && dict.ContainsKey(GameValues.UPG_ARCADE1_KEY))
                        unlockedItem.unlockPriceInBucks = dict[GameValues.UPG_ARCADE1_KEY];
                    message = Localization.LocalizedString(GameValues.UPG_ARCADE1_KEY, GameValues.UPG_ARCADE1_MSG)+ unlockedItem.unlockPriceInBucks + Localization.LocalizedString(GameValues.UPG_ARCADE2_KEY, GameValues.UPG_ARCADE2_MSG);
                    break;
                case GameHandler.GameMode.SharpShooter:
                    if(dict != null && dict.ContainsKey(GameValues.UPG_SHARPSHOOTER1_KEY))
                        unlockedItem.unlockPriceInBucks = dict[GameValues.UPG_SHARPSHOOTER1_KEY];
                    message = Localization.LocalizedString(GameValues.UPG_SHARPSHOOTER1_KEY, GameValues.UPG_SHARPSHOOTER1_MSG)+ unlockedItem.unlockPriceInBucks + Localization.LocalizedString(GameValues.UPG_SHARPSHOOTER2_KEY, GameValues.UPG_SHARPSHOOTER2_MSG);
                    break;
                case GameHandler.GameMode.TimeAttack:
                    if(dict != null && dict.ContainsKey(GameValues.UPG_TIMEATTACK1_KEY))
                        unlockedItem.unlockPriceInBucks = dict[GameValues.UPG_TIMEATTACK1_KEY];
                    message = Localization.LocalizedString(GameValues.UPG_TIMEATTACK1_KEY, GameValues.UPG_TIMEATTACK1_MSG)+ unlockedItem.unlockPriceInBucks + Localization.LocalizedString(GameValues.UPG_TIMEATTACK2_KEY, GameValues.UPG_TIMEATTACK2_MSG);
                    break;
                default:
                    return;
            }
            string title = Localization.LocalizedString(GameValues.UPG_TITLE_KEY, GameValues.UPG_TITLE_MSG);
            DialogBuyWait dialog = getPopupManager.BuyWaitPopup(message, unlockedItem.unlockItemName);
            // Only the yes delegate leads to a purchase; the cancel delegate does nothing.
            dialog.yesClickDelegate = BuyClicked;
            dialog.cancelClickDelegate = NoClicked;

        }
    }
	
	public void NoClicked() {
		
	}

	public void BuyClicked() {
		
		// BuyClicked assumes a PlayerStats object exists in the scene, because the price is
		// deducted through it.
		PlayerStats dataAndSaveStats = FindObjectOfType(typeof(PlayerStats)) as PlayerStats;
		
		// Check if we have enough money first... If not, exit and present us with the popup to open up the store
        if (GameValues.GetCurrentBuckAmount() < unlockedItem.unlockPriceInBucks)
        {
            getPopupManager.CreateDollarMoneyPopup("UpgradeGameMode_MainMenu", true);
            return;
        }

        StatsTracking.LogUnlock("With Bucks", "Main Menu", unlockedItem.unlockItemName, false);

        unlockedItem.PerformItemUnlockWithBucks();
		
        // The price is deducted as a negative change marked Spent, after the unlock has been
        // saved.
        dataAndSaveStats.ModifyBuckValue(-unlockedItem.unlockPriceInBucks, GameValues.ModifiedBuckType.Spent);

        Yerdy.PurchasedItem(unlockedItem.unlockItemName, "Bucks", unlockedItem.unlockPriceInBucks, false);
		
		ItemIsUnLocked();
		
	}

    public void ItemIsUnLocked()
    {
        // The unlock flag is saved again and flushed with KeychainPrefs.Save before the button and
        // alsoDestroy are destroyed.
        GameValues.SaveItemUnlocked(unlockedItem.unlockItemName, true);
		
		KeychainPrefs.Save();
		
		if (alsoDestroy)
        {
			DestroyObject(alsoDestroy);
        }
        DestroyObject(this.gameObject);
    }
}
