/*
 * Represents an unlockable item with a bucks price and label texts. Activate saves the item as
 * unlocked and as purchased, plays a sound, logs it and opens an unlock popup. That popup's close
 * delegate calls Kill. Kill runs once per activation: it credits unlockPriceInBucks as collected
 * and earned bucks, returns any flare to its pool and destroys the object. IsLocked reads the
 * saved purchase flag first and then the saved unlock flag.
 */
using System;
using UnityEngine;

public class UnlockItem : MonoBehaviour
{   
    public string unlockItemName;
    private Flare unlockFlare;
    public CollectionData belongsToCollection;
    public SpriteText textOverlay;
    public SpriteText smallText;
    public Trophy belongsToTrophy;
    public bool isUnlockActive;
    public bool isNeverLocked;
    public string priceListName;
    public float timeOut = 5f;

    // Added for the new flow when unlocking
    public int unlockPriceInBucks = 10;
    AudioClip unlockSound;

    private ObjectPool objectPool;
    private SoundManager soundMgr;

    private GameHandler gameHandler;

    /// <summary>
    /// Guards Kill so a second call, from the popup delegate or the fade callback, cannot credit
    /// bucks twice.
    /// </summary>
    private bool alreadyKilled = false;

    /// <summary>
    /// Activate applies the in-game scale, and StartFade shrinks the object toward the zero scale.
    /// </summary>
    Vector3 inGameScale = new Vector3(1.7f, 1.7f, 2);
    Vector3 disappearScale = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// The same elastic easing is used for both the flare and the item scale-outs.
    /// </summary>
    EZAnimation.Interpolator EASING = EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.ElasticInOut);

    // Use this for initialization
    public void Start ()
    {
	    objectPool = ObjectPool.GetInstance;
        soundMgr = SoundManager.GetInstance;
        gameHandler = GameHandler.GetInstance;

        if (textOverlay)
        {
            // With the default price of 10, both labels read "X 10".
            textOverlay.Text = "X " + unlockPriceInBucks.ToString().ToUpper();
        }
        if (smallText)
        {
            smallText.Text = "X " + unlockPriceInBucks.ToString().ToUpper();
        }
	}
    public void ShowSmallText()
    {
        // Both labels must be assigned, because this and ShowTrophyRoom toggle them without null
        // checks; ShowTrophyRoom reverses this swap and restores unit scale.
        textOverlay.gameObject.SetActive(false);
        smallText.gameObject.SetActive(true);
        transform.localScale = Vector3.one * (1.5f);
    }
    public void ShowTrophyRoom()
    {
        textOverlay.gameObject.SetActive(true);
        smallText.gameObject.SetActive(false);
        transform.localScale = Vector3.one;
    }
    // Not used anymore
    public void ScaleForInGame()
    {

    }

    // Called when we are actually activating the unlock, such as when we hit a target
    public void Activate(Vector3 pos)
    {
        isUnlockActive = true;
        // Both flags are reset so an activated item can be killed, and can credit bucks, again.
        alreadyKilled = false;

        // The singletons are fetched here as well, since Activate may run before Start has cached
        // them.
        if (objectPool == null) objectPool = ObjectPool.GetInstance;
        if(soundMgr == null) soundMgr = SoundManager.GetInstance;

        // The clip is loaded once and cached; if it cannot be loaded, no sound plays.
        if (unlockSound == null) unlockSound = (AudioClip) Resources.Load("Sounds/TaDa");
        if (unlockSound != null) soundMgr.PlaySound(objectPool.audio, unlockSound);

        // Track the ingame unlock, doesn't track non throwables but that is ok.

        StatsTracking.LogUnlock("Trophy Drop", "In Game", unlockItemName, true);

        // Perform the unlock here
        PerformItemUnlock();

        gameObject.transform.localScale = inGameScale;

        // If this belongs to a trophy, it is in a trophy dropping game mode
        if (belongsToTrophy != null) 
        {
            DialogUnlockThrowable newPUnlockThrowable = PopupManager.GetInstance.UnlockThrowablePopup(this);
            if(newPUnlockThrowable != null)
            {
                newPUnlockThrowable.myPostKillDelegate = new PopupBase.PostKillDelegate(this.AfterClose);
            }
        }
        else 
        {
            DialogUnlock newPUnlock = PopupManager.GetInstance.UnlockPopup(this);
            if(newPUnlock != null)
            {
                newPUnlock.myPostKillDelegate = new PopupBase.PostKillDelegate(this.AfterClose);
            }
        }
        // The item and its label move to the popup layer so they are shown with the popup.
        gameObject.layer = LayerMask.NameToLayer("TrophyPopup");
        textOverlay.gameObject.layer = LayerMask.NameToLayer("TrophyPopup");
    }

    public void AfterClose() {
        Kill();
    }

   
    /// <summary>
    /// Matches the EZAnimation callback signature. It opens the plain unlock popup, moves the item
    /// to the popup layer and passes StartFade with a 3-second delay to CheckInvokeAndInvoke.
    /// </summary>
    void StartFadeOut(EZAnimation anim)
    {
        DialogUnlock newPUnlock = PopupManager.GetInstance.UnlockPopup(this);  
        gameObject.layer = LayerMask.NameToLayer("TrophyPopup");
        textOverlay.gameObject.layer = LayerMask.NameToLayer("TrophyPopup");
        this.CheckInvokeAndInvoke("StartFade", 3f);
    }
    void StartFade()
    {
        if (unlockFlare != null)
        {
            // The flare is given a shorter time (0.8) than the item (0.9), and only the item's
            // animation is handed Kill, so removal follows the item's own shrink.
            AnimateScale.Do(unlockFlare.gameObject, EZAnimation.ANIM_MODE.To, disappearScale, EASING, 0.8f, 0f, null, null);
        }
        AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, disappearScale, EASING, 0.9f, 0f, null, Kill);
    }


    /// <summary>
    /// Lets Kill be passed as an EZAnimation completion callback.
    /// </summary>
    public void Kill(EZAnimation anim) {
        Kill();
    }

    public void GoToStore() {

        if (gameHandler == null) gameHandler = GameHandler.GetInstance;

        StatsTracking.LogStoreEnter("UnlockItem");
        // The store scene is set as the next scene and the game scene as the origin before
        // loading.
        gameHandler.GetGameData.nextSceneToLoad = GameValues.storeScene;
        gameHandler.GetGameData.sceneComingFrom = GameValues.gameScene;
        gameHandler.LoadScene();
    }

    // We need to make sure to update bucks if we die and are still active
    public void Kill()
    {
        // The credit is skipped when the price is zero or negative.
        if(alreadyKilled) return;

        alreadyKilled = true;

        if (unlockPriceInBucks > 0)
        {
            gameHandler.DollarsCollected(unlockPriceInBucks);
            PlayerStats.GetInstance.ModifiyEarnedBuckValue(unlockPriceInBucks);

            // Play our amazing sound
            objectPool.PlayDollarWin();

            if(HUDPopup.GetInstance) {
                HUDPopup.GetInstance.UpdateStoreBadge(true);
            }
        }

        if (unlockFlare != null)
        {
            unlockFlare.SendBackToPool();
        }

        // Coroutines are stopped before the object is destroyed.
        StopAllCoroutines();
        isUnlockActive = false;
        Destroy(gameObject);
    }

    public bool IsLocked()
    {
        // This is if you purchased an entire set outright, but never actually selected any of the items, so they are still locked
        if (GameValues.LoadIsItemPurchased(buyableName()))
        {
            return false;
        }

        return !GameValues.LoadItemUnlocked(unlockItemName);
    }

    /// <summary>
    /// Uses the BuyableProperties unique name when that component is present, otherwise this
    /// GameObject's name.
    /// </summary>
    private string buyableName() {
        BuyableProperties buyableProps = gameObject.GetComponent<BuyableProperties>();
        if (buyableProps != null)
        {
            return buyableProps.uniqueName;
        }
        else
        {
            return gameObject.name;
        }
    }

    public void PerformItemUnlock()
    {
        PerformItemUnlockWithBucks();
    }

// This version ignores the cost string
    public void PerformItemUnlockWithBucks()
    {
        // Writing both flags makes IsLocked return false whichever check it reaches.
        GameValues.SaveItemUnlocked(unlockItemName, true);
        GameValues.SaveIsItemPurchased(buyableName(), true);
    }
}
