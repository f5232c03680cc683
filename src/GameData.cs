/*
 * Keeps one object alive across scene loads that holds session state shared between screens: the
 * chosen character model, store selections, per-item probability values read from resource assets,
 * score counters, the active power-up and in-progress game save data. GetInstance returns null
 * until Awake has run, and Awake rebuilds all of this from saved prefs. Bomb regeneration has two
 * parts: an offline catch-up worked out from the last-played timestamp on resume, and a
 * once-per-second coroutine while the app runs. Pausing stores the timestamp and countdown and
 * schedules Android local notifications. Each sound helper plays a resource clip through the
 * shared SoundManager on the AudioSource added at startup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameData : MonoBehaviour {
    
    /// <summary>
    /// Countdown to the next in-game bomb. -1 means it has never been set, so the first
    /// BombRegenInGame run loads it from prefs (or uses bombRegenTimePlaying). UpdateBombRegen
    /// writes it back to prefs on pause.
    /// </summary>
    float secondsTillNextBomb = -1;

    public bool isCashplay = false;
    public string sceneComingFrom;
    public string nextSceneToLoad;
    public GameHandler.GameMode gameMode;
    public AudioSource myAudio;
    public Outfit.CharacterModel currentModel;
    public Outfit.CharacterModel currentStoreModel;
    public CurrentProbablilityProperties outfitProperties;
    public CurrentProbablilityProperties tattooProperties;
    public CurrentProbablilityProperties gameModeProperties;
    public CurrentProbablilityProperties projectileProperties;
    public CurrentProbablilityProperties sceneProperties;
    public bool isLoading;
    public SelectedStoreButtons selectedStoreButtons;
    public StoreCustomizationButton.ItemType preselectStorePage;
    public ProjectileType projectileTypeToSpawn;
    public string levelNameToLoad;
    public int coinsEarned;
    public int experienceEarned;
    public int arcadeShotsMade;
    public int arcadeStrikesLeft;
    public int sharpShooterShotsHit;
    public int sharpShooterShotsLeft;
    public int timeAttackShotsMade;
    public int timeAttackShotsMissed;
    public int zenShotsMade;
    public int zenShotsMissed;
    public float trophyCount;
    private static GameData myInstance = null;
    /// <summary>
    /// Single shared instance, set in Awake. Later copies destroy themselves, so this always refers
    /// to the first GameData created.
    /// </summary>
    public static GameData GetInstance { get { return myInstance; } }
    /// <summary>
    /// Each clip property calls Resources.Load by path on every read, so each play loads the clip
    /// again; a missing asset gives a null clip.
    /// </summary>
    public AudioClip buttonSound { get { return (AudioClip)Resources.Load("Sounds/s_button4"); } }
    public AudioClip trophySound { get { return (AudioClip)Resources.Load("Sounds/pageturn"); } }
    public AudioClip storeSound { get { return (AudioClip)Resources.Load("Sounds/s_store2"); } }
    public AudioClip maleWhistleSound { get { return (AudioClip)Resources.Load("Sounds/male_whistle"); } }
    public AudioClip femaleWhistleSound { get { return (AudioClip)Resources.Load("Sounds/female_whistle"); } }
    public AudioClip dialogOKSound { get { return (AudioClip)Resources.Load("Sounds/s_tutorialPopup"); } }
    /// <summary>
    /// dialogYesNoSound and dialogBuySound load the same resource path, so both play the same clip.
    /// </summary>
    public AudioClip dialogYesNoSound { get { return (AudioClip)Resources.Load("Sounds/s_gift_spawn2"); } }
    public AudioClip dialogBuySound { get { return (AudioClip)Resources.Load("Sounds/s_gift_spawn2"); } }

    public SoundManager soundManager;

    public Outfit playerSavedOutfit;
    public Texture2D playerSavedTattoo;
    public Texture2D blankTattoo;

    /// <summary>
    /// Gate for OnApplicationPause: until something sets this true, pause and resume events leave
    /// bomb regen and notifications untouched.
    /// </summary>
    public bool hasCheckedBombRegenThisStartup = false;

    //android stuff
    public string androidUDID;
    public string androidCountry;
    public string androidLanguage;
    public string androidTimezone;

    /// <summary>
    /// May still hold a power-up whose cubes or time have run out; read it through
    /// GetCurrentPowerUp to get null in that case.
    /// </summary>
    public PowerUpData currentPowerUp = null;

    public bool adsPurchased = false;

    public CurrentGameSaveData currentGameSaveData;

	public static bool hideHair = false;
	public MysteryBox lastMysteryBox;
	public int lastNumberInPants;
	public Trophy lastTrophyDropped;
	public Vector3 lastTrophySpawnPoint;

    /// <summary>
    /// Returns the power-up only while the budget it is measured by remains: cubesRemaining when
    /// useCubes is true, otherwise timeRemaining. For example, useCubes true with cubesRemaining 0
    /// returns null even if timeRemaining is 30. The field itself is never cleared here.
    /// </summary>
    public PowerUpData GetCurrentPowerUp()
    {
        if(currentPowerUp != null)
        {
            if(currentPowerUp.useCubes == true && currentPowerUp.cubesRemaining > 0)
            {
                return currentPowerUp;
            }
            else if(currentPowerUp.useCubes == false && currentPowerUp.timeRemaining > 0)
            {
                return currentPowerUp;
            }
        }
        return null;
    }

	void Awake () 
	{
        // Any later instance destroys its own object and returns before touching shared state,
        // leaving the first instance and its running coroutine in place.
        if (myInstance != null)
        {
			Destroy(gameObject);
			return;
        }

        adsPurchased = BoolPrefs.KeychainPrefsGetBool(GameValues.noAdsPrefParam);

		myInstance = this;

		// Adds the AudioSource that every Play method passes to SoundManager.
		SetButtonSound();

		name = GetType().ToString();
		
		// Keeps this object across scene loads, which the singleton depends on.
		DontDestroyOnLoad(gameObject);

		selectedStoreButtons = new SelectedStoreButtons();

		// Must run after selectedStoreButtons is allocated on the line above, since it writes into
		// that object.
		LoadSelectedButtons();

		nextSceneToLoad = GameValues.mainMenuScene;
		
		Time.timeScale = 1;

		levelNameToLoad = GameValues.kitchenLevel;

		// These objects must exist before the Load*Properties calls below, which fill them in
		// place rather than replacing them.
		outfitProperties = new CurrentProbablilityProperties();
		tattooProperties = new CurrentProbablilityProperties();
		gameModeProperties = new CurrentProbablilityProperties();
        sceneProperties = new CurrentProbablilityProperties();
        projectileProperties = new CurrentProbablilityProperties();

        // The stored model decides which outfit keys and resource folder are read. Any model other
        // than MalePlumber takes the female branch.
        currentModel = PlayerCustomization.ModelForString(KeychainPrefs.GetString(GameValues.nameModel));

        if (currentModel == Outfit.CharacterModel.MalePlumber)
        {
            LoadOutfitProperties();            
        }
        else
        {
            LoadFemaleOutfitProperties();
        }       

		LoadTattooProperties();

        LoadProjectileProperties();

        // Runs after currentModel is set because the model is passed in.
        playerSavedOutfit = Outfit.LoadSavedOutfit(this, currentModel);

        currentGameSaveData = new CurrentGameSaveData();
	}

	void Start () {
	}

	/// <summary>
	/// pause true means going to the background: UpdateBombRegen(false) stores the timestamp and
	/// countdown, and notifications are scheduled. pause false means resuming: offline bombs are
	/// granted, the coroutine restarts, and notifications are purged with nothing new added.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
        if (hasCheckedBombRegenThisStartup)
        {
            UpdateBombRegen(!pause);
            UpdateLocalNotifications(pause);
        }

		// Prefs are flushed only when pausing; a failure is logged rather than thrown, so the
		// pause still completes.
		if(pause)
		{
			try
			{
				KeychainPrefs.Save();
			}
			catch(Exception e)
			{
				Log.E("Couldn't save player prefs " + e);
			}
		}
	}

    /// <summary>
    /// Always purges first. If the notify-off pref is nonzero it returns before
    /// CommitNotifications. With closing false nothing is added, so only the purge and commit
    /// happen.
    /// </summary>
    public void UpdateLocalNotifications(bool closing)
    {
        AndroidNotificationBinding.PurgeNotifications();

        int local_push_off = GameValues.LoadIntPref(MainMenu.NOTIFY_OFF_PARAM);

        bool doNotifications = local_push_off == 0;

        if(!doNotifications)
        {
            return;
        }

        if (closing)
        {
            if(GameValues.GetCurrentBombCount() < GameValues.bombRegenMaxBombs)
            {
                int numBombs = 0;

                // Counts the missing bombs, which equals bombRegenMaxBombs minus the current
                // count. For example, with 2 bombs and a max of 5, numBombs is 3 and the delay is
                // 3 × bombRegenTimeOffline seconds.
                for (int i = GameValues.GetCurrentBombCount(); i < GameValues.bombRegenMaxBombs; i++)
                {
                    numBombs++;
                }

                float numSeconds = GameValues.bombRegenTimeOffline * numBombs;

                // Push modes 0 and 1 both schedule the full-bombs notification.
                if (GameValues.localPushMode == 1 || GameValues.localPushMode == 0) //or full bomb regen
                {
                    AndroidNotification newNotification = new AndroidNotification();
                    DateTime notifyDate = DateTime.UtcNow;
                    notifyDate = notifyDate.AddSeconds(numSeconds);
                    // notifyTime is in milliseconds since the Unix epoch. The cast truncates
                    // TotalSeconds to whole seconds before multiplying by 1000.
                    newNotification.notifyTime = (long)(notifyDate - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds * 1000;
                    // Fixed ids separate the three notification kinds: 1 for full bombs, 2 and 3
                    // for the comeback windows.
                    newNotification.notificationId = 1;
                    newNotification.title = "Plumber Crack";
                    newNotification.alertBody = "You have "+ GameValues.bombRegenMaxBombs + " bombs! Take another crack at it!";
                    newNotification.tickerText = newNotification.alertBody;
                    AndroidNotificationBinding.AddNotification(newNotification);
                }
            }

            //Do notificaions for comeback windows
            TimeSpan span = System.DateTime.Today.Subtract(new System.DateTime(1970, 1, 1));
            double timeAtMidnight = span.TotalSeconds; //A little iffy, but we need the number of seconds from today at midnight UTC
            //Notifications start at 9pm (9pm -timeAtMidnight should be 63000).
            float frameUpper = 63000;
            // If the current Unix time is already past today's base plus 63000, the base moves one
            // day later. For example, at base B plus 70000 the base becomes B + 86400, so window 1
            // with daysTillComebackBombs1 = 2 fires at B + 86400 + 63000 + 172800.
            if(timeAtMidnight + frameUpper < GameValues.CurrentUnixTime())
            {
                timeAtMidnight += 86400; //Add one more day if we are currrently past 9 pm UTC
            }

            float secondsInOneDay = 86400;

            string text = "Plumber Crack misses you. Come back now for " + GameValues.bombsForComingBack + " free bombs!";
            //Comeback Window 1
            if (GameValues.daysTillComebackBombs1 > 0)
            {
                double time1 = timeAtMidnight + frameUpper + secondsInOneDay * GameValues.daysTillComebackBombs1;
                // time1 is cast to whole seconds and then multiplied by 1000 to get milliseconds.
                AndroidNotificationBinding.AddNotification(new AndroidNotification()
                {
                    notifyTime = (long)time1 * 1000,
                    notificationId = 2,
                    title = "Plumber Crack",
                    alertBody = text,
                    tickerText = text
                });
            }

            //Comeback window 2
            if (GameValues.daysTillComebackBombs2 > 0)
            {
                double time2 = timeAtMidnight + frameUpper + secondsInOneDay * GameValues.daysTillComebackBombs2;
                AndroidNotificationBinding.AddNotification(new AndroidNotification()
                {
                    notifyTime = (long)time2 * 1000,
                    notificationId = 3,
                    title = "Plumber Crack",
                    alertBody = text,
                    tickerText = text
                });
            }
        }

        // Applies the purge and any additions; reached only when notifications are enabled.
        AndroidNotificationBinding.CommitNotifications();
    }

    /// <summary>
    /// launch true grants offline bombs capped at the max, adds any comeback bonuses, shows a
    /// popup, resets the countdown when full, refreshes the on-screen counter and restarts the
    /// regen coroutine. Both paths then store the current time as last played; the pause path also
    /// stores the countdown.
    /// </summary>
    public void UpdateBombRegen(bool launch)
    {        
        int numNewBombs = 0;

        if (launch) //Launching from closed or paused state
        {
            float lastPlayed = KeychainPrefs.GetFloat(GameValues.bombRegenLastTimePlayed);
            float currTime = GameValues.CurrentUnixTime();
            // Offline regen needs room below the max, a stored last-played time, and time that has
            // actually moved forward.
            if (GameValues.GetCurrentBombCount() < GameValues.bombRegenMaxBombs && KeychainPrefs.HasKey(GameValues.bombRegenLastTimePlayed) && currTime > lastPlayed)
            {
                // Elapsed seconds divided by the offline interval, rounded down.
                int offlineBombs = (int)((currTime - lastPlayed) / GameValues.bombRegenTimeOffline);                
                // Clamps to the room left below the max. For example, with 3 bombs, a max of 5 and
                // 4 bombs earned offline, 3 + 4 exceeds 5, so only 2 are granted.
                offlineBombs = ((GameValues.GetCurrentBombCount() + offlineBombs) > GameValues.bombRegenMaxBombs ? (GameValues.bombRegenMaxBombs - GameValues.GetCurrentBombCount()) : offlineBombs);                

                IncrementBombs(offlineBombs);

                numNewBombs += offlineBombs;
            }

            // Comeback bonuses need a nonzero stored time. They are not limited by the max-count
            // check used above.
            if (lastPlayed != 0)
            {
                float oneDay = 86400;

                //Comeback Window 1
                if (GameValues.daysTillComebackBombs1 > 0 && currTime > lastPlayed + oneDay * GameValues.daysTillComebackBombs1)//Context for the second inequality is that if last played was 27 hours ago, it will be in the comeback window
                {
                    numNewBombs += GameValues.bombsForComingBack;
                    IncrementBombs(GameValues.bombsForComingBack);
                }

                //Comeback window 2
                if (GameValues.daysTillComebackBombs2 > 0 && currTime > lastPlayed + oneDay * GameValues.daysTillComebackBombs2)
                {
                    numNewBombs += GameValues.bombsForComingBack;
                    IncrementBombs(GameValues.bombsForComingBack);
                }
            }

            string message = null;

            // Chooses the plural or singular message; zero new bombs leaves message null, so no
            // popup appears.
            if (numNewBombs > 1)
            {
                message = GameValues.BOMB_EARNED_MESSAGE_1 + numNewBombs + GameValues.BOMB_EARNED_MESSAGE_2_MULTIPLE;
            }
            else if (numNewBombs == 1)
            {
                message = GameValues.BOMB_EARNED_MESSAGE_1 + numNewBombs + GameValues.BOMB_EARNED_MESSAGE_2_SINGLE;
            }

            if (message != null)
            {
                PopupManager.GetInstance.InfoPopup(message, "Bombs!");
            }

            // When full, the countdown resets to a full interval and is saved, so regen after
            // spending a bomb starts from the beginning.
            if(GameValues.GetCurrentBombCount() >= GameValues.bombRegenMaxBombs)
            {
                secondsTillNextBomb = GameValues.bombRegenTimePlaying;
                KeychainPrefs.SetFloat(GameValues.bombRegenSecondsTillNext, secondsTillNextBomb);
            }

            BombCounter bombCounter = BombCounter.instance;

            if (bombCounter != null)
            {
                bombCounter.UpdateBombCount(GameValues.GetCurrentBombCount());
            }

			// Stopping by name first keeps a single regen loop running. The string overloads are
			// needed because StopCoroutine with a name only stops coroutines started by that name.
			StopCoroutine("BombRegenInGame");
			StartCoroutine("BombRegenInGame");
        }

        // Written on both launch and pause; the next launch measures offline time from this value.
        KeychainPrefs.SetFloat(GameValues.bombRegenLastTimePlayed, GameValues.CurrentUnixTime());
        if (!launch)
        {
            KeychainPrefs.SetFloat(GameValues.bombRegenSecondsTillNext, secondsTillNextBomb);
        }
    }

    //Returns the number of bombs the player has after incrementing
    public int IncrementBombs(int count)
    {
        GameValues.IncrementBombs(count);
        return GameValues.GetCurrentBombCount();
    }

    /// <summary>
    /// Loops forever at one tick per second. The countdown drops only while bombs are below the
    /// max, a BombCounter exists and the mode is not Arcade. At zero or below it resets to
    /// bombRegenTimePlaying and awards one bomb if there is room. With an interval of 60, a bomb
    /// arrives after about 60 counted seconds.
    /// </summary>
    IEnumerator BombRegenInGame()
    {
        if (secondsTillNextBomb < 0) //Only load from prefs if the member variable is less than 0. Indication of whether or not we have ever set the member variable before.
        {
            if (KeychainPrefs.HasKey(GameValues.bombRegenSecondsTillNext))
            {
                secondsTillNextBomb = KeychainPrefs.GetFloat(GameValues.bombRegenSecondsTillNext);
            }
            else
            {
                secondsTillNextBomb = GameValues.bombRegenTimePlaying;
            }
        }

        while (true) //infinite loop 
        {
            // When already full, reaching zero just restarts the countdown without a bomb.
            if (secondsTillNextBomb <= 0) //if we should be rewarding a bomb
            {
                secondsTillNextBomb = GameValues.bombRegenTimePlaying;
                
                if (GameValues.GetCurrentBombCount() < GameValues.bombRegenMaxBombs)
                {
                    IncrementBombs(1);

                    if (BombCounter.instance)
                    {
                        BombCounter.instance.UpdateBombCount(GameValues.GetCurrentBombCount());
                    }
                }
            }

            //Update the counters on the screen
            if (BombCounter.instance)
            {
                // In Arcade the counter is told not to show a countdown, matching the tick below,
                // which does not run in Arcade.
                if (gameMode != GameHandler.GameMode.Arcade)
                {
                    BombCounter.instance.UpdateSecondsTillNextBomb(GameValues.GetCurrentBombCount() < GameValues.bombRegenMaxBombs, secondsTillNextBomb);
                }
                else
                {
                    BombCounter.instance.UpdateSecondsTillNextBomb(false, secondsTillNextBomb);
                }
            }

			// WaitForSeconds uses scaled time, so the countdown stalls while Time.timeScale is 0.
			yield return new WaitForSeconds(1);

			if(GameValues.GetCurrentBombCount() < GameValues.bombRegenMaxBombs && BombCounter.instance && gameMode != GameHandler.GameMode.Arcade)
			{
				secondsTillNextBomb -= 1;
			}
        }
    }

    public void SetButtonSound()
    {
        // Uses the string overload of AddComponent with an as-cast. Each call adds another
        // AudioSource, and only Awake calls it here.
        this.myAudio = this.gameObject.AddComponent("AudioSource") as AudioSource;
        myAudio.minDistance = 495.0f;
        myAudio.volume = 0.133f;
    }

    public void PlayButtonSound()
    {
        // All Play methods do nothing until soundManager is assigned.
        if (soundManager)
        {
            soundManager.PlaySound(myAudio, buttonSound);
        }
    }

    public void PlayTrophySound()
    {
        if (soundManager)
        {
            soundManager.PlaySound(myAudio, trophySound);
        }
    }

    public void PlayStoreSound()
    {
        if (soundManager)
        {
            soundManager.PlaySound(myAudio, storeSound, 0.6f);
        }
    }

    public void PlayWhistle()
    {
        if (soundManager)
        {
            // The whistle follows currentModel: MalePlumber gets the male clip, any other model
            // the female one.
            if (currentModel == Outfit.CharacterModel.MalePlumber)
            {
                soundManager.PlaySound(myAudio, maleWhistleSound, 0.2f);
            }
            else
            {
                soundManager.PlaySound(myAudio, femaleWhistleSound, 0.15f);
            }
        }
    }

    public void PlayDialogYesNo()
    {
        if (soundManager)
        {
            soundManager.PlaySound(myAudio, dialogYesNoSound);
        }
    }

    public void PlayDialogOK()
    {
        if (soundManager)
        {
            soundManager.PlaySound(myAudio, dialogOKSound);
        }
    }

    public void PlayDialogBuy()
    {
        if (soundManager)
        {
            soundManager.PlaySound(myAudio, dialogBuySound);
        }
    }

    /// <summary>
    /// Copy of the equipped item's dollar chance, trophy chance and coin multiplier, plus its model
    /// and name, filled in place by LoadProbabilityProperties.
    /// </summary>
    [System.Serializable]
    public class CurrentProbablilityProperties
    {
        public Outfit.CharacterModel modelToUse;
        public string myName;

        public float chanceForDollar;
        public float chanceForTrophy;
        public float coinMultiplier;
    }

    /// <summary>
    /// Reads store selections from PlayerPrefs, falling back to fixed defaults when a key is
    /// missing.
    /// </summary>
    void LoadSelectedButtons()
    {
        if (PlayerPrefs.HasKey(GameValues.lastSelectedOutfitButton))
        {
            selectedStoreButtons.outfitButton = PlayerPrefs.GetString(GameValues.lastSelectedOutfitButton);
        }
        else
        {
            selectedStoreButtons.outfitButton = "Original";
        }

        if (PlayerPrefs.HasKey(GameValues.lastSelectedTattooButton))
        {
            selectedStoreButtons.tattooButton = PlayerPrefs.GetString(GameValues.lastSelectedTattooButton);
        }
        else
        {
            selectedStoreButtons.tattooButton = "None";
        }

        if (PlayerPrefs.HasKey(GameValues.lastSelectedProjectileButton))
        {
            selectedStoreButtons.projectileButton = PlayerPrefs.GetString(GameValues.lastSelectedProjectileButton);
            
            // Enum.IsDefined with a string is case-sensitive. A stored name that does not match is
            // replaced by the default projectile name, and projectileTypeToSpawn is left as it was
            // in that branch and when the key is missing.
            if(!System.Enum.IsDefined(typeof(ProjectileType), selectedStoreButtons.projectileButton))
            {
                selectedStoreButtons.projectileButton = GameValues.defaultProjectile.ToString();
            }
            else
            {
                projectileTypeToSpawn = (ProjectileType)System.Enum.Parse(typeof(ProjectileType), selectedStoreButtons.projectileButton);
            }
        }
        else
        {
            selectedStoreButtons.projectileButton = GameValues.defaultProjectile.ToString();
        }
    }

    /// <summary>
    /// Reloading after saving re-checks the projectile name and updates projectileTypeToSpawn from
    /// it.
    /// </summary>
    public void SaveLastSelectedButtons()
    {
        PlayerPrefs.SetString(GameValues.lastSelectedOutfitButton, selectedStoreButtons.outfitButton);
        PlayerPrefs.SetString(GameValues.lastSelectedTattooButton, selectedStoreButtons.tattooButton);
        PlayerPrefs.SetString(GameValues.lastSelectedProjectileButton, selectedStoreButtons.projectileButton);
        LoadSelectedButtons();
    }

    [System.Serializable]
    public class SelectedStoreButtons
    {
        public string outfitButton;
        public string tattooButton;
        public string projectileButton;
    }

    public void LoadOutfitProperties()
    {
        LoadProbabilityProperties(GameValues.nameOutfit, GameValues.defaultOutfit, "StoreItems/Outfits/", outfitProperties);
    }

    public void LoadFemaleOutfitProperties()
    {
        LoadProbabilityProperties(GameValues.nameOutfitFemale, GameValues.defaultOutfitFemale, "StoreItems/OutfitsFemale/", outfitProperties);
    }

    public void LoadTattooProperties()
    {
        LoadProbabilityProperties(GameValues.nameTattoo, GameValues.defaultTattoo, "StoreItems/Tattoos/", tattooProperties);
    }

    public void LoadProjectileProperties()
    {
        LoadProbabilityProperties(GameValues.nameProjectile, GameValues.defaultProjectile.ToString(), "StoreItems/Projectiles/", projectileProperties);
    }

    /// <summary>
    /// Takes the item name from KeychainPrefs, or the default when the key is missing. It loads
    /// that asset from rscFolder and falls back to the default asset if the load fails. Non-outfit
    /// items get MalePlumber as their model. myName records the requested name even when the
    /// default asset was loaded instead.
    /// </summary>
    void LoadProbabilityProperties(string keyName, string defaultName, string rscFolder, CurrentProbablilityProperties currProbabilities)
    {
        string currentItemName = defaultName;
        if (KeychainPrefs.HasKey(keyName))
        {
            currentItemName = KeychainPrefs.GetString(keyName);
        }
        
        // A null name leaves the target properties unchanged.
        if (currentItemName != null)
        {
            EquipableItem currentItem = Resources.Load(rscFolder + currentItemName, typeof(EquipableItem)) as EquipableItem;

            if (currentItem == null)
            {
                currentItem = Resources.Load(rscFolder + defaultName, typeof(EquipableItem)) as EquipableItem;
            }

            if(currentItem is OutfitItem)
            {
                OutfitItem oi = (OutfitItem)currentItem;
                currProbabilities.modelToUse = oi.modelToUse;
            }
			else
			{
				currProbabilities.modelToUse = Outfit.CharacterModel.MalePlumber; //Mostly for tattoo, where i dont need models right now, but this can also be from other weird cases.
			}

            currProbabilities.myName = currentItemName;
            currProbabilities.chanceForDollar = currentItem.chanceForDollar;
            currProbabilities.chanceForTrophy = currentItem.chanceForTrophy;
            currProbabilities.coinMultiplier = currentItem.coinMultiplier;
        }
    }

    /// <summary>
    /// Switches to the male model, stores the model and outfit name, then refreshes
    /// outfitProperties from the chosen asset.
    /// </summary>
    public void SaveOutfit(string outfitName)
    {
        currentModel = Outfit.CharacterModel.MalePlumber;
        PlayerPrefs.SetString(GameValues.nameModel, Outfit.CharacterModel.MalePlumber.ToString());
        PlayerPrefs.SetString(GameValues.nameOutfit, outfitName);
        LoadOutfitProperties();
    }
    /// <summary>
    /// Mirrors SaveOutfit for the female model; both write into the same outfitProperties object.
    /// </summary>
    public void SaveFemaleOutfit(string outfitName)
    {
        currentModel = Outfit.CharacterModel.FemalePlumber;
        PlayerPrefs.SetString(GameValues.nameModel, Outfit.CharacterModel.FemalePlumber.ToString());
        PlayerPrefs.SetString(GameValues.nameOutfitFemale, outfitName);
        LoadFemaleOutfitProperties();
    }

    public void SaveTattooProperties(string tattooName)
    {
        PlayerPrefs.SetString(GameValues.nameTattoo, tattooName);
        LoadTattooProperties();
    }

    public void SaveProjectile(string projectileName)
    {
        PlayerPrefs.SetString(GameValues.nameProjectile, projectileName);        
        LoadProjectileProperties();
    }

    /// <summary>
    /// Reads the stored count, passing the current value as the fallback; without the key it uses
    /// defaultInventoryCount and logs.
    /// </summary>
    public void LoadTrophyCount(int trophyNumber)
    {
        if (KeychainPrefs.HasKey(GameValues.trophyInventoryCount))
        {
            trophyCount = KeychainPrefs.GetFloat(GameValues.trophyInventoryCount, trophyCount);
        }
        else
        {
            trophyCount = GameValues.defaultInventoryCount;
            Log.L("The Trophy Values Didnt Get saved.... FIND OUT WHY");
        }
    }

    /// <summary>
    /// Starts a new round in place: the mode, mode value and score reset, while streak counters and
    /// saved projectiles are kept.
    /// </summary>
    public void RestartGameSaveData()
    {
        currentGameSaveData.gameMode = gameMode;
        currentGameSaveData.gameModeValue = 0;
        currentGameSaveData.score = 0;
    }

    //Use this for cashplay when the entire thing is over.
    public void ResetGameSaveData()
    {
        // Replaces the whole save object, so streaks and the projectile list are cleared as well.
        currentGameSaveData = new CurrentGameSaveData();
    }

    /// <summary>
    /// A power-up is measured either in cubes or in seconds, chosen by useCubes; GetCurrentPowerUp
    /// checks only the matching counter.
    /// </summary>
    [System.Serializable]
    public class PowerUpData
    {
        public PowerUp.PowerUpType type;
        public string name;
        public float boost;
        public bool useCubes;
        public float timeRemaining;
        public int cubesRemaining;

        public PowerUpData(float b, bool byCubes, float secsRemain, int cubesRemain, PowerUp.PowerUpType typ, string powerupName)
        {
            boost = b;
            useCubes = byCubes;
            timeRemaining = secsRemain;
            cubesRemaining = cubesRemain;
            type = typ;
            name = powerupName;
        }
    }

    [System.Serializable]
    public class SavedProjectileInfo
    {
        public Vector3 position;
        public Vector3 rotation;
        public Vector3 velocity;
        public Projectile.ProjectileState state;
    }

    [System.Serializable]
    public class CurrentGameSaveData
    {
        public GameHandler.GameMode gameMode;
        public int gameModeValue;
        public int score;
        public int consecutiveHits;
        public int consecutiveStreakHits;

        /// <summary>
        /// Initialised inline, so a new save object always has an empty, non-null projectile list.
        /// </summary>
        public List<SavedProjectileInfo> projectiles = new List<SavedProjectileInfo>();
    }
}
