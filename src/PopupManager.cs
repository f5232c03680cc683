/*
 * Creates popups and dialogs from prefabs under Resources and hands back their main component, set
 * up with the given title, body or item. One instance survives scene loads, and later copies
 * destroy themselves in Awake. Alongside creation it keeps a list of active popups that is reset
 * on each scene load, a receiver for a yes answer, the latest dollar money popup and a tutorial
 * flag. ShowLoadingPopup and HideLoadingPopup share a single reused loading dialog. The choose and
 * pause popups check the scene for existing instances before making new ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupManager : MonoBehaviour
{	
	private static PopupManager myInstance = null;
	public static PopupManager GetInstance{get{return myInstance;}}
	
    /// <summary>
    /// SendYesMessage reads the entry second from the end; ClearPopups swaps in a new list rather
    /// than emptying this one.
    /// </summary>
    private List<GameObject> activePopups;
    public List<GameObject> ActivePopups
    {
        get { return activePopups; }
        set { activePopups = value; }
    }
	
	/// <summary>
	/// Static and overwritten by each CreateDollarMoneyPopup call, so it holds the latest one
	/// created.
	/// </summary>
	public static DollarMoneyPopup dollarMoneyPopup;
	public static bool tutorialUp;
	/// <summary>
	/// When set, SendYesMessage sends the answer here once and then clears it, taking priority over
	/// the popup list.
	/// </summary>
	public GameObject messageReceiver;
	
    // Use this for initialization
	void Awake () {
		if ( myInstance != null ) {
			Destroy( gameObject );
			return;
		}

		DontDestroyOnLoad( gameObject );

		myInstance = this;
		// Renames the object to the type name, so the scene shows it as PopupManager.
		name = myInstance.GetType().ToString();
        activePopups = new List<GameObject>();
	}

	// A scene load destroys the scene's popups without Kill, so their entries go with them.
	void OnLevelWasLoaded(int level) {
		ClearPopups();
	}

    public void CreateGameOverPopup()
    {
        GameObject loadedPrefab = Resources.Load("Popups/GameOverPopup") as GameObject;
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
        GameOverPopup newPopup = newPopupContainer.GetComponent<GameOverPopup>();

    }

    public void ClearPopups()
    {
        // A caller still holding the old list through ActivePopups keeps its entries; only this
        // manager sees the empty one.
        activePopups = new List<GameObject>();
    }

    public HUDPopup CreateHudPopup()
    {
        GameObject loadedPrefab = Resources.Load("Popups/HudPopup") as GameObject;
        // Placed at the origin with no rotation, whereas most other popups keep the prefab's own
        // transform.
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab, Vector3.zero, Quaternion.identity);
        HUDPopup newPopup = newPopupContainer.GetComponent<HUDPopup>();
        return newPopup;
        
    }

    public HUDPopup CreateShrunkHudPopup()
    {
        Debug.LogError("CreateShrunkHudPopup");
        GameObject loadedPrefab = Resources.Load("Alternative/HudPopupShrunk") as GameObject;
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab, Vector3.zero, Quaternion.identity);
        HUDPopup newPopup = newPopupContainer.GetComponent<HUDPopup>();
        return newPopup;
        
    }

    public DollarMoneyPopup CreateDollarMoneyPopup(string origin, bool showFreeButtonIfPossible=true)
    {
        GameObject loadedPrefab = Resources.Load("Popups/DollarMoneyPopUp") as GameObject;
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
        DollarMoneyPopup newPopup = newPopupContainer.GetComponent<DollarMoneyPopup>();
		newPopup.origin = origin;
        dollarMoneyPopup = newPopup;
		// Defaults to true, so callers must pass false to skip InitFreeButton.
		if (showFreeButtonIfPossible) {
			newPopup.InitFreeButton();
		}
        return newPopup;
    }

    public ChoosePlumberPopup CreateChoosePlumberPopup()
    {
		Debug.LogError("CreateChoosePlumberPopup");
        // Loads every ChoosePlumberPopup prefab under Popups and instantiates the first, but only
        // when none exists in the scene; it returns null when one exists or no prefab is found.
        object[] loadedPrefabs = Resources.LoadAll("Popups", typeof(ChoosePlumberPopup));

        if (FindObjectsOfType(typeof(ChoosePlumberPopup)).Length == 0)
        {
            foreach (ChoosePlumberPopup o in loadedPrefabs)
            {
                return Instantiate(o) as ChoosePlumberPopup;
            }
        }
        return null;
    }
	
    public ChooseScenePopup CreateChooseScenePopup()
    {
		Debug.LogError("CreateChooseScenePopup");
        // Same rule as CreateChoosePlumberPopup: the first matching prefab, only when none is
        // present, otherwise null.
        object[] loadedPrefabs = Resources.LoadAll("Popups", typeof(ChooseScenePopup));

        if (FindObjectsOfType(typeof(ChooseScenePopup)).Length == 0)
        {
            foreach (ChooseScenePopup o in loadedPrefabs)
            {
                return Instantiate(o) as ChooseScenePopup;
            }
        }
        return null;
    }

    public OptionsPopup CreateOptionsPopup()
    {
        GameObject loadedPrefab = Resources.Load("Popups/OptionsPopup") as GameObject;
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
        OptionsPopup newPopup = newPopupContainer.GetComponent<OptionsPopup>();
        return newPopup;
    }
	
	public FlurryInterstitialPopup CreateFlurryInterstitialPopup()
    {
        GameObject loadedPrefab = Resources.Load("Popups/FlurryInterstitialPopup") as GameObject;
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
       	FlurryInterstitialPopup newPopup = newPopupContainer.GetComponent<FlurryInterstitialPopup>();
        return newPopup;
    }

    public OffersPopup CreateOffersPopup()
    {
        GameObject loadedPrefab = Resources.Load("Popups/OffersPopup") as GameObject;
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
        OffersPopup newPopup = newPopupContainer.GetComponent<OffersPopup>();

        return newPopup;
    }

    public void TogglePauseMenu(GameHandler gH)
    {
        Debug.LogError("TogglePauseMenu");
        // Acts as a toggle: with no pause popup present it creates one, otherwise it calls Close
        // on every one found.
        PauseMenuPopup[] existing = (PauseMenuPopup[])FindObjectsOfType(typeof(PauseMenuPopup));

        if (existing.Length == 0)
        {
            GameObject loadedPrefab = Resources.Load("Popups/PauseMenuPopup") as GameObject;
            GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
        }
        else
        {
            Debug.LogError("Count of pause popups is " + existing.Length);
            foreach (PauseMenuPopup o in existing)
            {
                Debug.LogError(o.name);
                o.Close();
            }
        }
    }

    public void CreateStorePopup()
    {
		Debug.LogError("CreateStorePopup");
		GameObject loadedPrefab = Resources.Load("Popups/SampleStore") as GameObject;
		GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
    }

    public void CreateTrophyPopup()
    {
		Debug.LogError("CreateTrophyPopup");
        GameObject loadedPrefab = Resources.Load("Popups/TrophyPopup") as GameObject;
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
        TrophyPopup newPopup = newPopupContainer.GetComponent<TrophyPopup>();
    }
 
    public void GetSystemDialog(string title, string message, string positive, string negative)
    {
        // Shows a yes/no dialog with the message as body and the given title.
        YesNoPopup(message, title);
    }

    public void SendYesMessage()
    {
        if (messageReceiver != null)
        {
            // Sent upwards so components on the receiver or its parents can handle PromptClicked;
            // missing handlers are ignored.
            messageReceiver.SendMessageUpwards("PromptClicked", "Yes", SendMessageOptions.DontRequireReceiver);
			messageReceiver = null;
        }
        else if (ActivePopups.Count >= 2)
        {
            // The entry under the topmost is chosen: with [A, B, Prompt] the message goes to B;
            // with fewer than two entries nothing is sent.
            GameObject popup = ActivePopups[ActivePopups.Count-2].gameObject;
            popup.SendMessageUpwards("PromptClicked", "Yes", SendMessageOptions.DontRequireReceiver);
        }
    }
	
	public DialogTutorial TutorialPopup(string text) {
		Debug.LogError("DialogTutorial");
        GameObject loadedPrefab = Resources.Load("Popups/DialogTutorial") as GameObject;
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
        DialogTutorial newPopup = newPopupContainer.GetComponent<DialogTutorial>();
		newPopup.SetBody(text);
		// This file sets the flag but never resets it.
		tutorialUp = true;
		return newPopup;
	}
 
    public DialogYesNo YesNoPopup(string text, string title) {
		Debug.LogError("DialogYesNo");
        GameObject loadedPrefab = Resources.Load("Popups/DialogYesNo") as GameObject;
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
        DialogYesNo newPopup = newPopupContainer.GetComponent<DialogYesNo>();
		newPopup.SetTitle(title);
		newPopup.SetBody(text);
		return newPopup;
	}
	
	public DialogBuyWait BuyWaitPopup(string text, string title) {
		Debug.LogError("DialogBuyWait");
        GameObject loadedPrefab = Resources.Load("Popups/DialogBuyWait") as GameObject;
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
        DialogBuyWait newPopup = newPopupContainer.GetComponent<DialogBuyWait>();
		newPopup.SetTitle(title);
		newPopup.SetBody(text);
		return newPopup;
	}

	public DialogOK InfoPopup(string text, string title) {
		Debug.LogError("DialogOK");
        GameObject loadedPrefab = Resources.Load("Popups/DialogOK") as GameObject;
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
        DialogOK newPopup = newPopupContainer.GetComponent<DialogOK>();
		newPopup.SetTitle(title);
		newPopup.SetBody(text);
		// The button label is always set to OK, whatever the prefab holds.
		newPopup.buttonText.Text = "OK";
		return newPopup;
	}
	
	public DialogBuyOrOK BuyOrOKPopup(string text, string title, string productName, MoneyType currencyType, int cost) {
		Debug.LogError("DialogBuyOrOK");
        GameObject loadedPrefab = Resources.Load("Popups/DialogBuyOrOK") as GameObject;
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
        DialogBuyOrOK newPopup = newPopupContainer.GetComponent<DialogBuyOrOK>();
		newPopup.SetTitle(title);
		newPopup.SetBody(text);
		newPopup.purchaseItemName = productName;
		newPopup.currencyType = currencyType;
		newPopup.purchaseItemPrice = cost;
		return newPopup;
	}
	
    public DialogUnlock UnlockPopup(UnlockItem unlockItem) {
		Debug.LogError("DialogUnlock");
        GameObject loadedPrefab = Resources.Load("Popups/DialogUnlock") as GameObject;
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
        DialogUnlock newPopup = newPopupContainer.GetComponent<DialogUnlock>();
		newPopup.unlockItem = unlockItem;
		// The item's small text is shown as soon as the dialog receives it.
		newPopup.unlockItem.ShowSmallText();
		return newPopup;
	}
	
	public DialogUnlockThrowable UnlockThrowablePopup(UnlockItem unlockItem) {
		Debug.LogError("DialogUnlock");
        GameObject loadedPrefab = Resources.Load("Popups/DialogUnlockThrowable") as GameObject;
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
        DialogUnlockThrowable newPopup = newPopupContainer.GetComponent<DialogUnlockThrowable>();
		newPopup.unlockItem = unlockItem;
		return newPopup;
	}
	
	public DialogTrophy WonTrophyPopup(GameObject trophy) {
		Debug.LogError("DialogTrophy");
        GameObject loadedPrefab = Resources.Load("Popups/DialogTrophy") as GameObject;
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
        DialogTrophy newPopup = newPopupContainer.GetComponent<DialogTrophy>();
		newPopup.trophyGO = trophy;
		return newPopup;
	}
	
	private DialogLoading dialogLoading;
	public DialogLoading ShowLoadingPopup(string text) {
		// At most one loading dialog is kept; repeat calls only update its text. A dialog
		// destroyed by a scene load compares equal to null, so a new one is created.
		if (dialogLoading != null) {
			dialogLoading.SetBody(text);
			return dialogLoading;
		}
	
		
		Debug.LogError("DialogLoading");
        GameObject loadedPrefab = Resources.Load("Popups/DialogLoading") as GameObject;
        GameObject newPopupContainer = (GameObject)Instantiate(loadedPrefab);
        dialogLoading = newPopupContainer.GetComponent<DialogLoading>();
		dialogLoading.SetBody(text);
		return dialogLoading;
	}	
	
	public void HideLoadingPopup() {
		if (dialogLoading != null) {
			dialogLoading.Kill();
			// Cleared after Kill so the next ShowLoadingPopup builds a fresh dialog.
			dialogLoading = null;
		}
	}
}
