/*
 * Runs one play session of the throwing game in a Unity scene. Awake registers the handler and
 * picks each mode's limits from its unlock state. Start then calls PostAwake to build the level,
 * character and music, creates the HUD and calls StartGame, which dresses the character and either
 * resumes the save in GameData or starts fresh. During play, other components call ShotMade,
 * ShotMissed, CoinCollected, AdjustArcadeShots and similar methods, which update HUD counters and
 * GameData's save data so an interrupted game can be resumed. A game ends through EndGame,
 * CooldownBeforeGameOver and the game-over popup, and the scene is left through LoadScene and
 * WaitThenLoad, which wait for effects under real-time caps before cleaning up and loading the
 * "Load" scene.
 */
#define DEBUG_WARN
#define DEBUG_ERROR

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GameHandler : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake and read through GetInstance, so it holds the handler that woke most recently
	/// and is null until one has woken.
	/// </summary>
	private static GameHandler myInstance;
	
	/// <summary>
	/// Anchor for placement: the level is put 1.5 units beyond it on z, and the character at its z
	/// plus the character's own zOffset.
	/// </summary>
	public Transform levelCenter;
		
    /// <summary>
    /// shotMade rises only in Arcade, TimeAttack and SharpShooter (see ShotMade), and shotMiss
    /// rises on every miss that no immunity power-up absorbs. ResetPoints zeroes both.
    /// </summary>
    public int shotMade;
    public int shotMiss;
    /// <summary>
    /// bombsUsedThisGame rises on each bomb BlowUpProjectiles actually uses. arcadePowerupsUsed
    /// counts positive AdjustArcadeShots deltas, and its fifth one triggers an achievement.
    /// ResetPoints clears both.
    /// </summary>
    public int bombsUsedThisGame = 0;
    int arcadePowerupsUsed = 0;

	/// <summary>
	/// References to scene objects. The three meter fields are filled lazily by their getter
	/// methods.
	/// </summary>
	Launcher launcher;
	HUDPopup hud;
	PlumberController player;
	GameData gameData;
	PlayerStats playerStats;
	GameMode currentGameMode;
	PopupManager popupManager = null;
    CoinMeter coinMeter = null;
    MysteryMeter mysteryMeter = null;
    BombCounter bombCounter = null;

    /// <summary>
    /// These lists hold Resources paths, not clips; ShotMade loads the chosen path when it plays
    /// it. PostAwake fills them once.
    /// </summary>
    ArrayList fartSounds = new ArrayList();
    ArrayList femaleGiggleSounds = new ArrayList();

    /// <summary>
    /// One easing curve shared by every combo-popup scale animation in this class.
    /// </summary>
    EZAnimation.Interpolator EASING = EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.ElasticInOut);
    /// <summary>
    /// normalScale is the size the READY/SET/GO and game-over text snaps or grows to, and
    /// disappearScale is the zero size it shrinks to.
    /// </summary>
    Vector3 normalScale = new Vector3(1.2f, 1.2f, 0.5f);
    Vector3 disappearScale = new Vector3(0, 0, 0);

    /// <summary>
    /// Default uniform scale for the one-argument GenericText. The five-argument overload declares
    /// a local with the same name that hides this field.
    /// </summary>
    public float inGameHudScale = 0.3f;
	
	ObjectPool objectPool;
	public Camera gameCamera;
	public AudioClip backgroundMusic;
    public int points;
	/// <summary>
	/// Limits the SharpShooter pull-back of the launcher to once per handler, so a later reset or
	/// load does not move it a second time.
	/// </summary>
	bool cameraMovedBack = false;
	
	Radio radio;
	
	AudioClip timerSound;
	AudioClip miniFartSound;
	AudioClip gameOverSound;
	
	int hitCount = 0;
	
	/// <summary>
	/// Running sum of the deltas passed to AdjustProjectileCount with countsForAccuracy set.
	/// ResetGameValues clears it.
	/// </summary>
	public int extraShotsAwarded = 0;
	
	/// <summary>
	/// Assigned in the inspector. Awake checks the one that matches the current mode, and a locked
	/// one lowers that mode's limit to its trial value.
	/// </summary>
	public UnlockItem arcadeUnlock;
	public UnlockItem timeattackUnlock;
	public UnlockItem sharpshooterUnlock;
	/// <summary>
	/// Awake sets this to the locked unlock of Arcade, TimeAttack or SharpShooter, and to null for
	/// Zen and None. BannerHiddenByProMode reads it.
	/// </summary>
	public UnlockItem currentModeUnlock;

    public static GameHandler GetInstance { get { return myInstance; } }
	public Launcher Launcher { get { return launcher;} }
    public HUDPopup Hud { get { return hud; } }
	public PlumberController Player { get { return player; } }
	/// <summary>
	/// Lazy lookup: while gameData is null, a get fetches GameData.GetInstance and caches it. The
	/// setter can replace it.
	/// </summary>
	public GameData GetGameData { get { if (gameData == null) gameData = GameData.GetInstance; return gameData; } set { gameData = value; } }
	public PlayerStats PlayerStats { get { return playerStats; } set { playerStats = value; } }
	public GameMode CurrentGameMode { get { return currentGameMode; } set { currentGameMode = value; } }
	public PopupManager GetPopupManager { get { return popupManager; } set { popupManager = value; } }
	/// <summary>
	/// Each meter getter caches the scene instance once it is non-null. While the instance is
	/// missing, every call looks again and returns null.
	/// </summary>
	public MysteryMeter GetMysteryMeter() { if (mysteryMeter == null) mysteryMeter = MysteryMeter.instance; return mysteryMeter; }
	public CoinMeter GetCoinMeter() { if (coinMeter == null) coinMeter = CoinMeter.instance; return coinMeter; }
    public BombCounter GetBombCounter() { if (bombCounter == null) bombCounter = BombCounter.instance; return bombCounter; }
	public ObjectPool GetObjectPool { get { return objectPool; } }
	public Radio GetRadio { get { return radio; } set { radio = value; } }
	
	/// <summary>
	/// True from StartGame until the first ReadyText runs, which then waits one second instead of
	/// one frame.
	/// </summary>
	bool firstLaunch;

    /// <summary>
    /// PlayerPrefs keys for the counts of mystery boxes and bucks earned while no spawn slot was
    /// free. IncrementMysteryPoints and CoinCollected add to these counts and later release from
    /// them.
    /// </summary>
    private string cachedBoxesKey = "cacheMystBox";
    private string cachedBuckKey = "cacheBuck";

    /// <summary>
    /// Set in Start when the shrunk HUD popup is created instead of the full one.
    /// </summary>
    public bool usingShrunkHud = false;
	
	
	/// <summary>
	/// The numbers are explicit. None also marks save data with no game in progress, which
	/// StartGame and PostAwake check.
	/// </summary>
	public enum GameMode {
        None = 0,
		Zen = 1,
		SharpShooter = 2,
        Arcade = 3,
        TimeAttack = 4
    }
	
	
	void Awake() 
	{
		// Frees assets and memory left from the previous scene before this one builds its level.
		Resources.UnloadUnusedAssets();
		GC.Collect();

		// Set first, so later lookups through GetInstance find this handler.
		myInstance = this;
		
		// Chooses the limit for the selected mode before play. A locked unlock gives the trial
		// value and becomes currentModeUnlock; an open one gives the default. These GameValues
		// statics are read later, for example arcadeLives by ResetGameValues and sharpshooterCount
		// by Start.
		if (GameData.GetInstance.gameMode == GameMode.Arcade)
		{
			if (arcadeUnlock.IsLocked())
			{
				currentModeUnlock = arcadeUnlock;
				GameValues.arcadeLives = GameValues.arcadeTrial;
			}
			else
			{
				GameValues.arcadeLives = GameValues.arcadeDefault;
			}
		}
		else if (GameData.GetInstance.gameMode == GameMode.TimeAttack)
		{
			if (timeattackUnlock.IsLocked())
			{
				currentModeUnlock = timeattackUnlock;
				GameValues.timeAttackTime = GameValues.timeAttackTrial;
			}
			else
			{
				GameValues.timeAttackTime = GameValues.timeAttackDefault;
			}
		}
		else if (GameData.GetInstance.gameMode == GameMode.SharpShooter)
		{
			if (sharpshooterUnlock.IsLocked())
			{
				currentModeUnlock = sharpshooterUnlock;
				GameValues.sharpshooterCount = GameValues.sharpshooterTrial;
			}
			else
			{
				GameValues.sharpshooterCount = GameValues.sharpshooterDefault;
			}
		}
		else
			currentModeUnlock = null;


        SampleStoreManager.PreloadButtons();
    }
	
	/// <summary>
	/// Not a Unity message: Start calls it first. Every failure path logs, calls EndGame and
	/// returns. EndGame sets isGameOverUp, so Start stops too, and because hud and objectPool are
	/// still null at that point, EndGame takes its return-to-menu path.
	/// </summary>
	void PostAwake()
	{
		// Loaded once here. ShotMade plays it for small farts and skips it if this load returned
		// null.
		miniFartSound = Resources.Load("Sounds/smallfart") as AudioClip;
		fartSounds.Add("Sounds/fartKing");
		fartSounds.Add("Sounds/fartQuick");
		fartSounds.Add("Sounds/fartRipper");
		fartSounds.Add("Sounds/fartShortRipper");
		fartSounds.Add("Sounds/fartSquish");
		fartSounds.Add("Sounds/fartSqueak");
		
		femaleGiggleSounds.Add("Sounds/FemaleGiggle_01");
		femaleGiggleSounds.Add("Sounds/FemaleGiggle_02");
		femaleGiggleSounds.Add("Sounds/FemaleGiggle_03");
		femaleGiggleSounds.Add("Sounds/FemaleGiggle_04");
		
		// Missing player stats abort the session, because scoring and the meters depend on them.
		playerStats = global::PlayerStats.GetInstance;
		if(!playerStats)
		{
			Log.E("Couldnt Find " + typeof(global::PlayerStats));
			EndGame();
			return;
		}
		
		gameData = GameData.GetInstance;
		if(gameData)
		{
			//FIGURE OUT THE GAME MODE BASED ON SAVED DATA
			if(gameData.currentGameSaveData.gameMode != GameMode.None)
			{
				// The mode stored in the save data takes priority over the mode chosen in the
				// menu, so a resumed save restores the mode it was made in.
				currentGameMode = gameData.currentGameSaveData.gameMode;
			}
			else
			{
				currentGameMode = gameData.gameMode;
			}
			
			// If both sources say None there is nothing to play, so the session aborts.
			if(currentGameMode == GameMode.None)
			{
				EndGame();
				Log.E("Game Mode Was Set To None. Reloading Main Menu");
				return;
			}
			
			string levelName = gameData.levelNameToLoad;
			// An empty level name aborts the session.
			if(gameData.levelNameToLoad != string.Empty)
			{
				GameObject levelPrefab = (GameObject)Resources.Load("Levels/"+gameData.levelNameToLoad, typeof(GameObject));
				GameObject loadedLevel = Instantiate(levelPrefab) as GameObject;
				loadedLevel.transform.position = new Vector3(levelCenter.position.x, levelCenter.position.y, levelCenter.position.z+1.5f);
				
				ProbablilityProperties probablilityProperties = loadedLevel.GetComponent<ProbablilityProperties>();
				// Copies the level's drop chances, coin multiplier and name into
				// gameData.sceneProperties for the rest of the session.
				gameData.sceneProperties.chanceForDollar = probablilityProperties.chanceForDollar;
		        gameData.sceneProperties.chanceForTrophy = probablilityProperties.chanceForTrophy;
		        gameData.sceneProperties.coinMultiplier = probablilityProperties.coinMultiplier;
		        gameData.sceneProperties.myName = probablilityProperties.myName;
			}
			else
			{
				Log.E("Couldnt Find Level - "+ levelName);
				EndGame();
				return;
			}
			
			// Baseline timing for ambient sounds. The halloween branch below raises the minimum
			// delay.
			GameValues.randomSoundDelayFactor = 8.0f;
			GameValues.minSoundDelayTime = 4.0f;
			
			//hard coded jank to support the new levels, YAY!
			UnityEngine.Object characterPrefab;
			// Seven named levels load the seated character from GameCharacters/Sitting, each with
			// its own music, and any other level loads the standing model. UpdateClothing repeats
			// this level test to choose a sitting or standing accessory, so adding a seated level
			// means changing both places.
			if(gameData.levelNameToLoad.Contains(GameValues.kitchenLevel))
			{
				string sittingStr = "GameCharacters/Sitting/"+gameData.outfitProperties.modelToUse;
				characterPrefab = Resources.Load(sittingStr, typeof(PlumberController));
				backgroundMusic = Resources.Load("Sounds/l_suburbs3") as AudioClip;
			}
			else if(gameData.levelNameToLoad.Contains(GameValues.officeLevel))
			{
				string sittingStr = "GameCharacters/Sitting/"+gameData.outfitProperties.modelToUse;
				characterPrefab = Resources.Load(sittingStr, typeof(PlumberController));
				backgroundMusic = Resources.Load("Sounds/l_office_ambient1") as AudioClip;
			}
			else if(gameData.levelNameToLoad.Contains(GameValues.xmasLevel))
			{
				string sittingStr = "GameCharacters/Sitting/"+gameData.outfitProperties.modelToUse;
				characterPrefab = Resources.Load(sittingStr, typeof(PlumberController));
				backgroundMusic = Resources.Load("Sounds/l_xmas_ambient") as AudioClip;
			}
			else if(gameData.levelNameToLoad.Contains(GameValues.beachLevel))
			{
				string sittingStr = "GameCharacters/Sitting/"+gameData.outfitProperties.modelToUse;
				characterPrefab = Resources.Load(sittingStr, typeof(PlumberController));
				backgroundMusic = Resources.Load("Sounds/l_beach") as AudioClip;
			}
			else if(gameData.levelNameToLoad.Contains(GameValues.gardenLevel))
			{
				string sittingStr = "GameCharacters/Sitting/"+gameData.outfitProperties.modelToUse;
				characterPrefab = Resources.Load(sittingStr, typeof(PlumberController));
				backgroundMusic = Resources.Load("Sounds/l_nature3") as AudioClip;
			}
			else if(gameData.levelNameToLoad.Contains(GameValues.golfLevel))
			{
				string sittingStr = "GameCharacters/Sitting/"+gameData.outfitProperties.modelToUse;
				characterPrefab = Resources.Load(sittingStr, typeof(PlumberController));
				backgroundMusic = Resources.Load("Sounds/l_nature3") as AudioClip;
			}
			else if(gameData.levelNameToLoad.Contains(GameValues.halloweenLevel))
			{
				string sittingStr = "GameCharacters/Sitting/"+gameData.outfitProperties.modelToUse;
				characterPrefab = Resources.Load(sittingStr, typeof(PlumberController));
				backgroundMusic = Resources.Load("Sounds/l_halloween") as AudioClip;
				// Only this level turns down the handler's own AudioSource, which is the source
				// PlayMusic is given below.
				audio.volume = .72f;
                GameValues.minSoundDelayTime = 6.0f;
			}
			else
			{
				string standingStr = "GameCharacters/Standing/"+gameData.outfitProperties.modelToUse;
				characterPrefab = Resources.Load(standingStr, typeof(PlumberController));
				backgroundMusic = Resources.Load("Sounds/l_mechanic1") as AudioClip;
			}
			
			if(characterPrefab)
			{
				// The character is placed at levelCenter plus its own zOffset and turned 180
				// degrees about y.
				player = (PlumberController)Instantiate(characterPrefab);
				player.transform.position = new Vector3(levelCenter.position.x, levelCenter.position.y, levelCenter.position.z+player.zOffset);
				player.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
			}
			else
			{
				Log.E("Couldnt Find " + typeof(PlumberController).ToString() + ". Make sure it is in the right folder and named correctly");
				EndGame();
				return;
			}
		}
		else
		{
			Log.E("Couldnt Find " + typeof(GameData));
			EndGame();
			return;
		}
		
		// A scene without a PopupManager gets a new one, so the HUD and popup calls that follow
		// have a target.
		popupManager = PopupManager.GetInstance;
		if(!popupManager) 
		{
			popupManager = new GameObject("PopupManager").AddComponent<PopupManager>();
		}
		
		cameraMovedBack = false;
		// Music plays looping on this object's AudioSource. MusicToggle restarts it the same way.
		gameData.soundManager.PlayMusic(audio, backgroundMusic, true);

        // On devices flagged by GameValues, the blob shadow projector is switched off if the scene
        // has one.
        if (GameValues.isShittyDevice)
        {
            GameObject blobShadowProjector = GameObject.Find("Blob Shadow Projector");
            if (blobShadowProjector != null)
                blobShadowProjector.active = false;
        }
	}
	
	/// <summary>
	/// Follows the sound manager's music setting: restarts backgroundMusic looping when music is
	/// on, and stops music when it is off.
	/// </summary>
	public void MusicToggle()
	{
        if (gameData.soundManager.GetMusicOn())
            gameData.soundManager.PlayMusic(audio, backgroundMusic, true);
        else
            gameData.soundManager.StopMusic();
	}

    /// <summary>
    /// Returns false when the pro-mode flag is off or in Zen. Otherwise it returns true when the
    /// mode has no unlock or its unlock is open, and false while that unlock is locked. Example:
    /// Arcade with arcadeUnlock locked gives false, and the same game after unlocking gives true.
    /// </summary>
    public bool BannerHiddenByProMode()
    {
        if (GameValues.disableAdsViaProMode == false)
            return false;

        if (currentGameMode == GameMode.Zen)
            return false;

        if (currentModeUnlock == null)
            return true;

        if (currentModeUnlock.IsLocked())
            return false;

        return true;
    }
	
	
	/// <summary>
	/// Unity calls this once after Awake. The order matters: PostAwake builds the level and
	/// character, the HUD is created next, StartGame then uses both, and only after that are the
	/// radio and object pool fetched.
	/// </summary>
	public void Start () 
	{
		PostAwake();
		// PostAwake has ended the game when the scene cannot start.
		if(isGameOverUp)
			return;
		
		// Analytics record the chosen mode, level and cosmetics before the session is opened.
		StatsTracking.logEvent("Game Selected", "Mode", gameData.gameMode.ToString());
		StatsTracking.logEvent("Game Selected", "Level", gameData.levelNameToLoad);
		StatsTracking.logEvent("Game Selected", "Outfit", gameData.outfitProperties.myName);
		StatsTracking.logEvent("Game Selected", "Tattoo", gameData.tattooProperties.myName);
		StatsTracking.logEvent("Game Selected", "Projectile", gameData.projectileProperties.myName);

        // Logged only when that handler exists in the scene.
        if (SessionMHandler.Instance != null)
            SessionMHandler.Instance.LogAction("level_" + gameData.levelNameToLoad);
		
		StatsTracking.StartGameSession(gameData.gameMode.ToString(), gameData.currentModel);
		
		launcher = GetComponent<Launcher>();

        // The full HUD is used when ads were bought, when pro mode hides the banner, on flagged
        // devices, or in cashplay. Otherwise the shrunk HUD is created and usingShrunkHud is set.
        bool goingToShrinkHud = false;
        if (!goingToShrinkHud)
        {
            goingToShrinkHud = BannerHiddenByProMode() || GameValues.isShittyDevice;
        }
        if (gameData.adsPurchased || goingToShrinkHud || GameData.GetInstance.isCashplay)
        {
            hud = popupManager.CreateHudPopup();
        }
        else if (!gameData.adsPurchased)
        {
            hud = popupManager.CreateShrunkHudPopup();
            usingShrunkHud = true;
        }

		// The SharpShooter throw budget comes from the value Awake chose. ResetGameValues later
		// restores SharpShooterShotsLeft from sharpShooterShots.
		hud.sharpShooterShots = GameValues.sharpshooterCount;
        hud.SharpShooterShotsLeft = GameValues.sharpshooterCount;
		if(hud)
			hud.myStart(this);
		if(gameData)
		{
			// Timed under the mode's name; OnDestroy ends an event with the same name.
			StatsTracking.startTimedEvent(currentGameMode.ToString());
				StartGame();
		}
		
		radio = Radio.GetInstance;
		// StartGame fetched the pool for itself because this assignment comes after it. A missing
		// pool still aborts here.
		objectPool = ObjectPool.GetInstance;
		if(!objectPool)
		{
			Log.E("Couldnt Find " + typeof(ObjectPool));
			EndGame();
			return;
		}
		
		// Only Zen runs the first-time tutorials.
		if(gameData.gameMode == GameMode.Zen)
		{
			Tutorial.instance.FirstTimeTutorials();
		}

		// Marks loading as finished on GameData. LoadScene sets the flag again when the scene is
		// left.
		gameData.isLoading = false;

        // Shows how many mystery boxes are waiting in the PlayerPrefs cache from earlier play.
        hud.UpdateMysteryBadge(GameValues.LoadIntPref(cachedBoxesKey));
	}

    /// <summary>
    /// Closes the analytics opened in Start. Only scored modes report a score; Zen and None pass
    /// null.
    /// </summary>
    public void OnDestroy()
    {
		StatsTracking.endTimedEvent(currentGameMode.ToString());
        int? score = null;
        if (this.currentGameMode != GameMode.None && this.currentGameMode != GameMode.Zen) {
            score = this.gameData.currentGameSaveData.score;
        }
		StatsTracking.EndGameSession(score);
	}

    public bool isGameOverUp = false;
    public bool isLoading = false;

    /// <summary>
    /// Handles a cashplay start; its string argument appears only in logs. A start while already
    /// connected counts as a replay when a game-over popup is up, and restarts through that popup.
    /// Every other start resets the pool and the game values directly.
    /// </summary>
    void CashplayGameStarted(string s) {
        Debug.Log("====================================== GameHandler.CashplayGameStarted with " + s);

        bool isReplay = false;

        if (cashplayConnected) {
            Debug.Log("====================================== GameHandler.CashplayGameStarted (already connected, replay?) with " + s);

            if (GameOverPopup.instance != null) {
                isReplay = true;
            } else {
                Debug.Log("====================================== GameHandler.CashplayGameStarted - no game over popup to do restart?");
            }
        } else {
            Debug.Log("====================================== GameHandler.CashplayGameStarted - not already connected, fresh start?");
        }

        // cashplayInProgress turns true one second later, while cashplayConnected is set at once.
        StartCoroutine(SetCashplayInProgressDelayed());
        cashplayConnected = true;

        if (isReplay) {
            GameOverPopup.instance.DoRestart();
        } else {
            GetObjectPool.ResetGame();
            ResetGameValues();
        }

        hud.UpdateForCashplay();

        // Counts cashplay games in PlayerPrefs. The first start opens the progression and stores
        // 1. Each later start adds one and logs a milestone at 2, 3, 5, 10 or 20; for example, a
        // stored 4 becomes 5 and logs the five-game step.
        if (!PlayerPrefs.HasKey("CashplayGames")) {
            Yerdy.StartPlayerProgression("Cashplay", "StartedTournamet");
            PlayerPrefs.SetInt("CashplayGames", 1);
        } else {
            int count = PlayerPrefs.GetInt("CashplayGames") + 1;
            PlayerPrefs.SetInt("CashplayGames", count);
            if (count == 2) {
                Yerdy.LogPlayerProgression("Cashplay", "Started 2 Games");
            }
            if (count == 3) {
                Yerdy.LogPlayerProgression("Cashplay", "Started 3 Games");
            }
            if (count == 5) {
                Yerdy.LogPlayerProgression("Cashplay", "Started 5 Games");
            }
            if (count == 10) {
                Yerdy.LogPlayerProgression("Cashplay", "Started 10 Games");
            }
            if (count == 20) {
                Yerdy.LogPlayerProgression("Cashplay", "Started 20 Games");
            }
        }
    }
    /// <summary>
    /// Nothing in this class sets cashplayConnected back to false. While it is true,
    /// IncrementMysteryPoints caches every full mystery meter instead of spawning a box, and
    /// releases none from the cache.
    /// </summary>
    public bool cashplayConnected = false;
    public bool cashplayInProgress = false;

    /// <summary>
    /// Waits one second of scaled time, then marks cashplay as in progress.
    /// </summary>
    IEnumerator SetCashplayInProgressDelayed() {
        yield return new WaitForSeconds(1.0f);
        cashplayInProgress = true;
    }

    void CashplayGameFinished(string s) {
    }

    void OnApplicationPause(bool pause) {
    }
	
	
	/// <summary>
	/// Prepares a game once the HUD exists: enables pause, dresses the character, then resumes the
	/// save when the save data names a mode, or starts fresh otherwise. Setting firstLaunch makes
	/// the first READY sequence wait a full second.
	/// </summary>
	public void StartGame()
	{
        Debug.Log("GameHandler.StartGame()");
		hud.EnablePauseButton(true);
		
		objectPool = ObjectPool.GetInstance;
		
		UpdateClothing();
		
		firstLaunch = true;
		
		if(gameData.currentGameSaveData.gameMode != GameMode.None)
			LoadGameValues();
		else
			ResetGameValues();
		
		PlumberController.instance.LoadMultiplierValues();
	}
	
	/// <summary>
	/// Applies the saved outfit to the spawned character: pants and tattoo textures, hair, shoes,
	/// hip items, bone accessories and the pants accessory. The old hair object and the old pants
	/// accessory are destroyed before their replacements are made.
	/// </summary>
	public void UpdateClothing()
	{
		//adjust the outfit colors and such
		
		Renderer[] playerRenderers = player.GetComponentsInChildren<Renderer>();
		
		List<Material> spawnedMaterials = new List<Material>();
		
		foreach(Renderer rend in playerRenderers)
		{
			foreach(Material mat in rend.materials)
			{
				spawnedMaterials.Add(mat);
			}
		}
		
		string regex = null;
		// The outfit name stored in PlayerPrefs, if any, is reported to achievements as used.
		if(PlayerPrefs.HasKey(GameValues.nameOutfit))
			regex = PlayerPrefs.GetString(GameValues.nameOutfit);
		
		// Copies the outfit's hide-hair setting into the static flag on GameData.
		if(gameData.playerSavedOutfit.hideHair) GameData.hideHair = true;
		else GameData.hideHair = false;
		
		if(regex != null) Achievements.GetInstance().UpdateUsedOutfits(regex);
		
		// sharedMaterial changes the material instance that every renderer using it shares, not
		// only this character's.
		if(gameData.playerSavedOutfit.outfitTexture)
			player.pantsGeo.sharedMaterial.SetTexture("_MainTex", gameData.playerSavedOutfit.outfitTexture);
		
		// The male model takes tattooTexture. Any other model prefers femaleTattooTexture and
		// falls back to tattooTexture. With no tattoo, the blank texture is applied so that an
		// earlier tattoo does not remain.
		if(gameData.playerSavedOutfit.tattooTexture != null)
		{
			if(gameData.currentModel == Outfit.CharacterModel.MalePlumber)
			{
				player.buttTattooGeo.material.SetTexture("_MainTex", gameData.playerSavedOutfit.tattooTexture);
			}
			else
			{
				if(gameData.playerSavedOutfit.femaleTattooTexture != null)
					player.buttTattooGeo.material.SetTexture("_MainTex", gameData.playerSavedOutfit.femaleTattooTexture);
				else
					player.buttTattooGeo.material.SetTexture("_MainTex", gameData.playerSavedOutfit.tattooTexture);
			}
		}
		else
		{
			player.buttTattooGeo.material.SetTexture("_MainTex", gameData.blankTattoo);
		}
		

		
		// Hair is rebuilt on every call: the old object is destroyed first, and a new one is made
		// only when both a hair prefab and a hair bone exist.
		if(player.hairObject)
			Destroy(player.hairObject.gameObject);
		
		PlumberBones pBones = player.gameObject.GetComponent<PlumberBones>();
		
		if(gameData.playerSavedOutfit.hairPrefab && pBones.hairBone)
		{
			// Given the character's rotation and position before being parented, so it keeps that
			// world pose under the bone.
			player.hairObject = Instantiate(gameData.playerSavedOutfit.hairPrefab) as GameObject;
			player.hairObject.transform.localRotation = player.transform.localRotation;
			player.hairObject.transform.position = player.transform.position;
			player.hairObject.transform.parent = pBones.hairBone;
			
			Renderer[] renderers = player.hairObject.GetComponentsInChildren<Renderer>();
			foreach(Renderer rend in renderers)
			{
				foreach(Material mat in rend.materials)
				{
					// Materials are matched by lowercased name. Any name containing "hair" gets
					// the hair texture, and any containing "hat" gets the hat texture, but only
					// when a hat texture is set.
					if(mat.name.ToLower().Contains("hair"))
					{
						mat.mainTexture = gameData.playerSavedOutfit.hairTexture;
					}
					if(mat.name.ToLower().Contains("hat"))
					{
						if(gameData.playerSavedOutfit.hatTexture)
							mat.mainTexture = gameData.playerSavedOutfit.hatTexture;						
					}
				}
			}
		}
		
		//color shoes on left foot
		if(gameData.playerSavedOutfit.shoeLPrefab && pBones.leftShoeBone)
		{
			// Shoes go through UpdateObjectTexture with no offset, and the texture goes on
			// materials whose names contain "shoe".
			player.shoeLObject = UpdateObjectTexture(pBones.leftShoeBone, gameData.playerSavedOutfit.shoeLPrefab,
				gameData.playerSavedOutfit.shoeTextureL, "shoe", 0f, 0f, 0f);
		}
		
		//color shoes on right foot
		if(gameData.playerSavedOutfit.shoeRPrefab && pBones.rightShoeBone)
		{
			player.shoeRObject = UpdateObjectTexture(pBones.rightShoeBone, gameData.playerSavedOutfit.shoeRPrefab,
				gameData.playerSavedOutfit.shoeTextureR, "shoe", 0f, 0f, 0f);
		}
		
		//spawn the left thing, if we have one
		if(gameData.playerSavedOutfit.hipLAccessoryPrefab && pBones.leftHipBone)
		{
			//baton
			HipAccessoryInfo leftHipAccessoryInfo = gameData.playerSavedOutfit.hipLAccessoryPrefab.GetComponent<HipAccessoryInfo>();
			// The item's own HipAccessoryInfo supplies the x offset and the final rotation. The
			// left item textures materials named with "baton"; the right one uses "gun" and is
			// shifted a further -2 on y.
			GameObject leftHipAccessoryObject = UpdateObjectTexture(pBones.leftHipBone, gameData.playerSavedOutfit.hipLAccessoryPrefab,
				gameData.playerSavedOutfit.hipLAccessoryTexture, "baton", leftHipAccessoryInfo.xOffset, 0f, 0f);
			
			Vector3 rotation = leftHipAccessoryObject.transform.localRotation.eulerAngles;
			rotation.x = leftHipAccessoryInfo.xRotate;
			rotation.y = leftHipAccessoryInfo.yRotate;
			rotation.z = leftHipAccessoryInfo.zRotate;
			// All three angles are overwritten, so only the HipAccessoryInfo values decide the
			// world rotation.
			leftHipAccessoryObject.transform.eulerAngles = rotation;
		}
		
		//spawn the right thing, if we have one
		if(gameData.playerSavedOutfit.hipRAccessoryPrefab && pBones.rightHipBone)
		{
			//gun
			HipAccessoryInfo rightHipAccessoryInfo = gameData.playerSavedOutfit.hipRAccessoryPrefab.GetComponent<HipAccessoryInfo>();
			GameObject rightHipAccessoryObject = UpdateObjectTexture(pBones.rightHipBone, gameData.playerSavedOutfit.hipRAccessoryPrefab,
				gameData.playerSavedOutfit.hipRAccessoryTexture, "gun", rightHipAccessoryInfo.xOffset, -2f, 0f);
			
			Vector3 rotation = rightHipAccessoryObject.transform.localRotation.eulerAngles;
			rotation.x = rightHipAccessoryInfo.xRotate;
			rotation.y = rightHipAccessoryInfo.yRotate;
			rotation.z = rightHipAccessoryInfo.zRotate;
			rightHipAccessoryObject.transform.eulerAngles = rotation;
		}
		
		if(gameData.playerSavedOutfit.nonAnimAccessories != null)
		{
			foreach(AccessoryInfo info in gameData.playerSavedOutfit.nonAnimAccessories)
			{
				// An accessory whose bone the skeleton does not provide is skipped, except PANT,
				// which falls back to the controller's own bone.
				Transform boneToAttachTo = pBones.GetBoneFor(info.boneToAttachTo);
				
				if(boneToAttachTo == null)
				{
					if(info.boneToAttachTo == PlumberBones.PlumberBone.PANT)
					{
						boneToAttachTo = player.bone;
					}
				}
				
				if(boneToAttachTo)
				{
					GameObject accessory = Instantiate(info.gameObject) as GameObject;
					accessory.transform.localRotation = Quaternion.identity;
					accessory.transform.parent = boneToAttachTo;
					// The accessory is snapped to the bone's origin, then shifted by the info
					// offsets in world space.
					accessory.transform.localPosition = Vector3.zero;
					accessory.transform.position = accessory.transform.position +
						new Vector3(info.xOffset, info.yOffset, info.zOffset);
					
					AccessoryInfo accessoryInfo = accessory.GetComponent<AccessoryInfo>();
					// The texture comes from the spawned copy's AccessoryInfo, not from the prefab
					// entry in the list.
					accessoryInfo.objectRenderer.material.mainTexture = accessoryInfo.accessoryTexture; 
				}
			}
		}
		
		// Any earlier pants accessory is removed before the outfit's one is built.
		if(player.Accessory)
			Destroy(player.Accessory.gameObject);
		
		if(gameData.playerSavedOutfit.plumberAccessory)
		{
			GameObject accessoryObject = null;
			// Uses the same level list as PostAwake, so seated levels get the sitting accessory
			// that fits the seated model.
			if(gameData.levelNameToLoad.Contains(GameValues.kitchenLevel) || gameData.levelNameToLoad.Contains(GameValues.officeLevel) || 
				gameData.levelNameToLoad.Contains(GameValues.beachLevel) || gameData.levelNameToLoad.Contains(GameValues.xmasLevel) || 
				gameData.levelNameToLoad.Contains(GameValues.gardenLevel) || gameData.levelNameToLoad.Contains(GameValues.golfLevel) ||
				gameData.levelNameToLoad.Contains(GameValues.halloweenLevel)
				)
			{
				accessoryObject = Instantiate(gameData.playerSavedOutfit.plumberAccessory.sittingAccessory) as GameObject;
			}
			else
			{
				accessoryObject = Instantiate(gameData.playerSavedOutfit.plumberAccessory.standingAccessory) as GameObject;
			}
			
			
			
			Accessory accessory = accessoryObject.GetComponent<Accessory>();
			
			if(accessory)
			{
				// Puts the outfit texture on the accessory's shared material, as is done for the
				// pants.
				accessory.accessoryMesh.renderer.sharedMaterial.mainTexture = gameData.playerSavedOutfit.outfitTexture;
				
				// Parented at the character's origin with no rotation. accessoryFix is then pushed
				// along z by pantsBoneZOffset plus 0.25.
				accessory.transform.parent = player.transform;
				accessory.transform.localPosition = Vector3.zero;
				accessory.transform.localRotation = Quaternion.Euler(Vector3.zero);
				
				if(accessory.accessoryFix)
				{
					accessory.accessoryFix.localPosition = new Vector3(
						accessory.accessoryFix.localPosition.x,
						accessory.accessoryFix.localPosition.y,
						accessory.accessoryFix.localPosition.z + player.pantsBoneZOffset + .25f);
				}
				else
				{
					// Without accessoryFix the method returns here. The accessory stays parented,
					// but it is not stored in player.Accessory and the animations are not rewound.
					Log.W("THERE IS NO ACCESSORY FIX SET IN ACCESSORY SCRIPT OF " + accessory.name);
					return;
				}
				
				// Storing it in player.Accessory lets the next UpdateClothing destroy it.
				// SetPositions then places the parts, and both animations are rewound and stopped
				// at their first frame.
				player.Accessory = accessory;
				player.SetPositions();
				player.animation.Rewind();
				player.animation.Stop();
				
				accessoryObject.animation.Rewind();
				accessoryObject.animation.Stop();
			}
			else
			{
				Log.W("THERE IS NO ACCESSORY COMPONENT ATTACHED TO " + accessoryObject.name);
			}
		}
	}
	
	/// <summary>
	/// Spawns prefab at parentBone's world position plus the offsets, in the character's rotation,
	/// then parents it to the bone; parenting after positioning keeps that world pose. Each
	/// material whose lowercased name contains targetMatName gets texture, so targetMatName must be
	/// lowercase to match anything. Returns null when parentBone is null.
	/// </summary>
	GameObject UpdateObjectTexture(Transform parentBone, GameObject prefab, Texture2D texture, string targetMatName, 
		float xOffset, float yOffset, float zOffset)
	{
		if(parentBone != null)
		{
			GameObject newObject = Instantiate(prefab) as GameObject;
			newObject.transform.localRotation = player.transform.localRotation;
			newObject.transform.position = parentBone.position;
			newObject.transform.position = new Vector3(
				newObject.transform.position.x + xOffset,
				newObject.transform.position.y + yOffset,
				newObject.transform.position.z + zOffset);
			newObject.transform.parent = parentBone;
			
			Renderer[] renderers = newObject.GetComponentsInChildren<Renderer>();
			foreach(Renderer rend in renderers)
			{
				foreach(Material mat in rend.materials)
				{
					if(mat.name.ToLower().Contains(targetMatName))
					{
						mat.mainTexture = texture;
						Debug.Log("GameHandler.UpdateObjectTexture(): Found " + mat + " material and set texture: " + texture);
					}
					else
					{
						Debug.Log("Rejecting " + mat.name.ToLower());
					}
				}
			}
			
			return newObject;
		}
		
		return null;
	}
	
	/// <summary>
	/// Resumes a saved game. gameModeValue means shots made in Zen, strikes used in Arcade, seconds
	/// left in TimeAttack, and throws left in SharpShooter. loadingGame tells StartTimeAttack to
	/// rebuild the start time from the saved seconds.
	/// </summary>
	public void LoadGameValues()
	{
		loadingGame = true;
		
		InitGameStartStuff();
		
		
		switch(currentGameMode)
		{
		case GameMode.None:
		EndGame();
			break;
		case GameMode.Zen:
			hud.ZenShotsMade = gameData.currentGameSaveData.gameModeValue;
			break;
		case GameMode.Arcade:
			// Example: with arcadeLives 3 and 1 strike saved, 2 strikes remain. A result of 0 or
			// less, or one above arcadeLives, ends the game.
			hud.ArcadeStrikesLeft = GameValues.arcadeLives - gameData.currentGameSaveData.gameModeValue;
			hud.ArcadeStrikes();
            if (hud.ArcadeStrikesLeft <= 0 || hud.ArcadeStrikesLeft > GameValues.arcadeLives)
                EndGame();
			break;
		case GameMode.TimeAttack:
			
			// A saved value of 0 leaves nothing to resume, so it clears loadingGame and starts
			// fresh instead. SharpShooter below follows the same rule.
			if(gameData.currentGameSaveData.gameModeValue == 0)
			{
				loadingGame = false;
				ResetGameValues();
				return;
			}
			
			// Throwing stays off until EnableThrowing, which the READY-SET-GO chain started by
			// ReadyText reaches.
			launcher.canLaunch = false;
			hud.TimeAttackTimeLeft = gameData.currentGameSaveData.gameModeValue;
			
			hud.ShowCurrProjectileForTimeAttack();
			
			// Resuming with less than 9.5 seconds left suppresses the ten-second warning the
			// countdown would otherwise show.
			if(hud.TimeAttackTimeLeft < 9.5)
				timeWarningShown = true;
			
			hud.GetTimeAttackBubble.Show(true);
			hud.GetTimeAttackBubble.SetVal(hud.TimeAttackTimeLeft);
			StartCoroutine(ReadyText());
			break;
		case GameMode.SharpShooter:

                if(gameData.currentGameSaveData.gameModeValue == 0)
                {
                    loadingGame = false;
                    ResetGameValues();
                    return;
                }

                hud.SharpShooterShotsLeft = gameData.currentGameSaveData.gameModeValue;

                hud.ShowCurrProjectileForSharpShooter();

                hud.GetSharpShooterBubble.Show(true);
                hud.GetSharpShooterBubble.SetVal(hud.SharpShooterShotsLeft);
			
			// SharpShooter pulls the launcher 10 units back along its forward direction and tilts
			// it slightly. cameraMovedBack keeps this to once per handler.
			if(!cameraMovedBack)
			{
				launcher.transform.position = launcher.transform.position + launcher.transform.forward * -10.0f;
				launcher.transform.rotation = launcher.transform.rotation * Quaternion.Euler(1.5f, 1.0f, 0.0f);
				cameraMovedBack = true;
			}
			break;
		}
		
		// Rebuilds each projectile saved by SaveActiveProjectiles with its state and pose. Flying
		// ones are relaunched with their saved velocity, and floor and melting ones get floor
		// colliders. Each is then scheduled to Kill after its killTimeout.
		foreach (var projectile in gameData.currentGameSaveData.projectiles)
		{
			Projectile newProjectile = objectPool.GetNewProjectile();
			if (newProjectile)
			{
				newProjectile.hitPlumber = true;
	            newProjectile.gameObject.SetActiveRecursively(true);

				newProjectile.myState = projectile.state;
				newProjectile.MyTransform.position = projectile.position;
				newProjectile.MyTransform.rotation = Quaternion.Euler(projectile.rotation);
				newProjectile.MyRigidbody.useGravity = true;

				switch (newProjectile.myState)
				{
					case Projectile.ProjectileState.Flying:
						newProjectile.Launch();
						newProjectile.MyRigidbody.velocity = projectile.velocity;
						break;

					case Projectile.ProjectileState.HitFloor:
						newProjectile.SetCollidersForFloor();
						break;
					
					case Projectile.ProjectileState.Melting:
						newProjectile.SetCollidersForFloor();
						break;
				}

				Extensions.CheckInvokeAndInvoke(newProjectile, "Kill", newProjectile.killTimeout);
			}
		}
		
		// The pants count saved by SaveMysteryBox.
		player.projectilesInPants = gameData.lastNumberInPants;
		
		if(gameData.lastTrophyDropped != null)
		{
            objectPool.PushMysteryBox(gameData.lastTrophyDropped, gameData.lastTrophySpawnPoint);
		}
		

		
		// The saved score is added to the HUD total, not assigned to it.
		hud.IncrementCurrentScore(gameData.currentGameSaveData.score);
		
		
		// TimeAttack leaves gameStarted false until EnableThrowing sets it after GO.
		if(currentGameMode != GameMode.TimeAttack)
		{
			launcher.gameStarted = true;
		}
		launcher.IsGameOver = false;
		
        launcher.SpawnProjectile();
		launcher.CurrentCameraState = Launcher.CameraState.Playing;
		
		// A power-up that was active at save time is rebuilt last, once the launcher is ready.
		GameData.PowerUpData currentPowerUp = gameData.GetCurrentPowerUp();
        if (currentPowerUp != null)
            RestorePowerup(currentPowerUp);
	}

    /// <summary>
    /// Rebuilds a saved power-up from the pool's prefab of the same name. Outside TimeAttack both
    /// start steps run at once. In TimeAttack, step 2 waits in restoredPowerUpData until
    /// EnableThrowing runs after GO. An unknown name clears GameData's current power-up.
    /// </summary>
    public void RestorePowerup(GameData.PowerUpData pwrUpData) {
        Trophy.inGameScene = true;
        Trophy trophyPrefab = objectPool.randomDropScript.GetPowerupNamed(pwrUpData.name);
        if (trophyPrefab != null) {
            Trophy newTrophy = (Trophy)Instantiate(trophyPrefab);
            restoredPowerup = newTrophy.RestorePowerup(pwrUpData);
            restoredPowerup.StartPowerUp(pwrUpData);
            if (currentGameMode != GameMode.TimeAttack) {
                restoredPowerup.StartPowerUpStep2(pwrUpData);
            } else {
                restoredPowerUpData = pwrUpData;
            }
        } else {
            Debug.Log("!!!!! Error loading old powerup named " + pwrUpData.name);
            gameData.currentPowerUp = null;
        }
    }

    /// <summary>
    /// Hold a TimeAttack power-up between RestorePowerup and EnableThrowing. EnableThrowing runs
    /// step 2 and then clears restoredPowerup.
    /// </summary>
    PowerUp restoredPowerup = null;
    GameData.PowerUpData restoredPowerUpData = null;

    /// <summary>
    /// After half a second, reactivates the mystery box remembered in GameData at its current
    /// position with physics on, then drops the reference.
    /// </summary>
    public IEnumerator DelayedMysteryBox()
    {
        yield return new WaitForSeconds(0.5f);
        Trophy.inGameScene = true;
        gameData.lastMysteryBox.Init();
        gameData.lastMysteryBox.rigidbody.isKinematic = false;
        gameData.lastMysteryBox.Activate(gameData.lastMysteryBox.myTransform.position);
        gameData.lastMysteryBox = null;
    }

    /// <summary>
    /// Default GenericText: 2 units below the HUD trophy destination, at inGameHudScale, with
    /// maximum width 10, held for 1.7 seconds.
    /// </summary>
    public void GenericText(string msg) {
        GenericText(msg, -2f, inGameHudScale, 10, 1.7f);
    }

    /// <summary>
    /// Shows msg in upper case on one reused popup. It grows from zero to scale over 0.5 seconds,
    /// then shrinks back to zero over 1 second after a delay of duration. The coin text is cleared
    /// and the coin sprite sized to zero so only the message shows. Exceptions from the popup are
    /// swallowed.
    /// </summary>
    public void GenericText(string msg, float yOffset, float scale, int maxWidth, float duration) {
        // The anchor lookup and the popup are created on first use and cached in fields.
        if (hudTrophyDest == null) {
            hudTrophyDest = GameObject.Find("HUDTrophyDestination");
        }
        Vector3 destinationTxt = new Vector3(hudTrophyDest.transform.position.x, hudTrophyDest.transform.position.y + yOffset, hudTrophyDest.transform.position.z);

        Vector3 inGameHudScale = new Vector3(scale, scale, scale);

        if (hudComboPopup == null) {
            hudComboPopup = (ComboPopup)Instantiate(comboPopupPrefab, destinationTxt, Quaternion.identity);
        }
        if (hudComboPopup != null) {
            try {
                hudComboPopup.comboText.gameObject.layer = LayerMask.NameToLayer("HudPopup");
                hudComboPopup.comboText.maxWidth = maxWidth;
                hudComboPopup.comboCoinText.Text = string.Empty;
                SimpleSprite coinImage = hudComboPopup.gameObject.GetComponentInChildren<SimpleSprite>();
                if (coinImage != null) {
                    coinImage.SetSize(0, 0);
                }

                hudComboPopup.comboText.Text = msg.ToUpper();

                hudComboPopup.transform.localScale = disappearScale;
                AnimateScale.Do(hudComboPopup.gameObject, EZAnimation.ANIM_MODE.To, inGameHudScale, EASING, 0.5f);
                AnimateScale.Do(hudComboPopup.gameObject, EZAnimation.ANIM_MODE.To, disappearScale, EASING, 1.0f, duration);
            } catch {
            }
        }
    }

	/// <summary>
	/// Starts the READY, SET, GO sequence used by TimeAttack. The first call of a game waits one
	/// second; later calls wait one frame. Each word's shrink animation calls the next step when it
	/// finishes: SetText, then GoText, then StartTimeAttack.
	/// </summary>
	public IEnumerator ReadyText()
	{
        if(firstLaunch)
        {
            firstLaunch = false;
	        yield return new WaitForSeconds(1.0f);
        }
        else
        {
            yield return new WaitForEndOfFrame();
        }

        // IsGameOver is held true during the sequence, and EnableThrowing clears it.
        launcher.IsGameOver = true;
		
		if(textDest == null)
			textDest = GameObject.Find("ComboDestination");
		// The first use builds the popup and blanks its coin parts. Later uses reuse it.
		if(comboPopup == null)
		{
			comboPopup = (ComboPopup)Instantiate(comboPopupPrefab, textDest.transform.position, Quaternion.identity);
			if(comboPopup != null)
			{
				{
					comboPopup.comboText.Text = "READY...";
					comboPopup.comboCoinText.Text = string.Empty;
					SimpleSprite coinImage = comboPopup.gameObject.GetComponentInChildren<SimpleSprite>();
					if(coinImage != null)
					{
						coinImage.SetSize(0, 0);
					}
		        }
			}
		}
		
		if(comboPopup != null)
		{
			try
			{
				comboPopup.comboText.Text = "READY...";
				
				comboPopup.transform.localScale = normalScale;
				// READY is shown at normalScale and shrinks to zero over 0.9 seconds after a 0.6
				// second delay, then SetText is called.
				AnimateScale.Do(comboPopup.gameObject, EZAnimation.ANIM_MODE.To, disappearScale, EASING, 0.9f, 0.6f, null, SetText);
			}
			catch (Exception e)
				{
				Debug.Log("caught sprite text null ptr " + e);
			}
		}
		else
		{
			// Without a popup, the countdown starts at once, skipping GO, EnableThrowing and the
			// start time that StartTimeAttack would set.
			StartCoroutine("StartTimeAttackCountDown");
		}
			
	}
	
	/// <summary>
	/// Second step: shows SET, shrinks it over 0.9 seconds with no delay, then calls GoText.
	/// </summary>
	public void SetText(EZAnimation anim)
	{
		try
		{
			comboPopup.comboText.Text = "SET...";
			
			comboPopup.transform.localScale = normalScale;
			AnimateScale.Do(comboPopup.gameObject, EZAnimation.ANIM_MODE.To, disappearScale, EASING, 0.9f, 0f, null, GoText);
		}
		catch (Exception e)
			{
			Debug.Log("caught sprite text null ptr " + e);
		}
	}
	
	/// <summary>
	/// Third step: shows GO!!, starts EnableThrowing (which acts 0.3 seconds later) while the word
	/// shrinks, and runs StartTimeAttack when the shrink ends.
	/// </summary>
	public void GoText(EZAnimation anim)
	{
		try
		{
			comboPopup.comboText.Text = "GO!!";
			
			comboPopup.transform.localScale = normalScale;
			StartCoroutine("EnableThrowing");
			AnimateScale.Do(comboPopup.gameObject, EZAnimation.ANIM_MODE.To, disappearScale, EASING, 0.9f, 0f, null, StartTimeAttack);
		}
		catch (Exception e)
			{
			Debug.Log("caught sprite text null ptr " + e);
		}
	}
	
	/// <summary>
	/// Runs step 2 of a power-up deferred by RestorePowerup, then lets the launcher fire and clears
	/// its game-over state.
	/// </summary>
	public IEnumerator EnableThrowing()
	{
		yield return new WaitForSeconds(0.3f);

        if (restoredPowerup != null && restoredPowerUpData != null)
        {
            restoredPowerup.StartPowerUpStep2(restoredPowerUpData);
            restoredPowerup = null;
        }
		launcher.canLaunch = true;
		launcher.gameStarted = true;
		launcher.IsGameOver = false;
	}
	
	/// <summary>
	/// True while a saved game is being resumed. LoadGameValues sets it, and ResetGameValues or the
	/// zero-value branches clear it.
	/// </summary>
	bool loadingGame = false;
	
	/// <summary>
	/// Sets the start time the countdown measures against; when resuming, it is moved back by the
	/// time already used. Example: limit 60, 25 saved seconds left and Time.time 100 give a start
	/// of 65, so the countdown computes 65 - 100 + 60 = 25.
	/// </summary>
	public void StartTimeAttack(EZAnimation anim)
	{
		//update the time of start...
		if(loadingGame)
		{
			hud.TimeAttackStartTime = Time.time - (hud.timeAttackTimeLimit - gameData.currentGameSaveData.gameModeValue);
		}
		else
		{
			hud.TimeAttackStartTime = Time.time;
		}
		
		try
		{
			// Started by name so that ResetGameValues can stop it by name.
			StartCoroutine("StartTimeAttackCountDown");
		}
		catch (Exception e)
			{
			Debug.Log("Phew, almost crashed " + e);
		}
	}

    /// <summary>
    /// Brings the coin meter, mystery meter and bomb counter in line with the stored totals,
    /// passing false to each update, and loads the saved power-up through GameValues. Any meter
    /// missing from the scene is skipped.
    /// </summary>
    private void InitGameStartStuff(bool skipCashplayFindGame = false) {
        Debug.LogError("InitGameStartStuff!! ");
        if (GameData.GetInstance.isCashplay && cashplayConnected) {
        }

        if (GetCoinMeter()) {
            GetCoinMeter().UpdateCoinsInMeter(playerStats.Coins, false);
        }

        if (GetMysteryMeter()) {
            GetMysteryMeter().UpdatePointsInMeter(playerStats.MysteryPoints, false);
        }

        if (GetBombCounter()) {
            GetBombCounter().UpdateBombCount(GameValues.GetCurrentBombCount(), false);
        }

        GameValues.LoadPowerUp();
    }
	
	/// <summary>
	/// Starts a fresh game in the current mode. It clears per-game counters, resets the launcher
	/// and character, syncs the meters, and restarts GameData's save data for each mode. It also
	/// writes the mode into the save data so a later load knows which mode was running. Arcade,
	/// TimeAttack and SharpShooter reset points; Zen does not.
	/// </summary>
	public void ResetGameValues(bool skipCashplayFindGame = false)
	{
        hud.EnablePauseButton(true);
		extraShotsAwarded = 0;
        localCountOfArcadeMisses = 0;
		player.StopAnimation();
        wasAlreadyReset = true;
		loadingGame = false;
		launcher.Reset();
		launcher.gameStarted = false;
		// The whistle plays once per handler, on the first reset.
		if(!playedWhistle)
		{
			gameData.PlayWhistle();
			playedWhistle = true;
		}
	    InitGameStartStuff(skipCashplayFindGame);
		player.ClearCrackStufferMultiplier();
		hud.GetTimeAttackBubble.SetColor(Color.white);
        hud.achieveNewHighscore = false;
		gameData.currentGameSaveData.gameMode = currentGameMode;
		
		switch (currentGameMode)
		{
		case GameMode.None:
			EndGame();
			break;
		case GameMode.Zen:
			hud.ZenShotsMissed = 0;
			hud.ZenShotsMade = 0;
			gameData.RestartGameSaveData();
			break;
		case GameMode.Arcade:
			hud.ArcadeShotsMade = 0;
			hud.ArcadeStrikesLeft = GameValues.arcadeLives;
            hud.ArcadeStrikes();
            gameData.RestartGameSaveData();
            ResetPoints();
            break;
		case GameMode.TimeAttack:

			launcher.canLaunch = false;
            // Stops a countdown left from the previous round. A coroutine started by name can only
            // be stopped by name.
            StopCoroutine("StartTimeAttackCountDown");
			hud.TimeAttackTimeLeft = hud.timeAttackTimeLimit;
            // TimeAttack restarts through READY-SET-GO, which enables throwing again and starts
            // the new countdown.
            StartCoroutine(ReadyText());
			ThrobbingIcon throbbable = hud.GetTimeAttackBubble.GetThrobbable();
			if(throbbable != null)
			{
				throbbable.StopThrob();
			}
			
			hud.TimeAttackShotsMade = 0;
			hud.TimeAttackShotsMissed = 0;
			// Clears the warning and throb flags so the next countdown can trigger them again.
			timeThrobStarted = false;
			finalTimeThrobStarted = false;
			timeWarningShown = false;
            ResetPoints();
			
			hud.ShowCurrProjectileForTimeAttack();
			
			hud.GetTimeAttackBubble.Show(true);
			hud.GetTimeAttackBubble.SetVal(hud.TimeAttackTimeLeft);

			gameData.RestartGameSaveData();
			break;
		case GameMode.SharpShooter:

			// sharpShooterShots holds the budget that Start copied from GameValues.
			hud.SharpShooterShotsLeft = hud.sharpShooterShots;
            hud.SharpShooterShotsHit = 0;
			hud.GetSharpShooterBubble.Show(true);
			hud.GetSharpShooterBubble.SetVal(hud.SharpShooterShotsLeft);
			hud.ShowCurrProjectileForSharpShooter();
			gameData.RestartGameSaveData();
			ResetPoints();
			if(!cameraMovedBack)
			{
				launcher.transform.position = launcher.transform.position + launcher.transform.forward * -10.0f;
				launcher.transform.rotation = launcher.transform.rotation * Quaternion.Euler(1.5f, 1.0f, 0.0f);
				cameraMovedBack = true;
			}
			break;
		}
		// Other modes can throw at once; TimeAttack waits for EnableThrowing.
		if(currentGameMode != GameMode.TimeAttack)
		{
			launcher.gameStarted = true;
		}
		launcher.IsGameOver = false;
		launcher.CurrentCameraState = global::Launcher.CameraState.Playing;
        // A fresh game does not carry over the previous power-up.
        gameData.currentPowerUp = null;
	}
	
	//called when the game fails
	public void EndGame()
	{
        // Marks the game over, stops sounds, copies the HUD results into GameData for the mode,
        // shows the game-over text, and starts CooldownBeforeGameOver, which later opens the
        // game-over popup. Zen shows no text. isGameOverUp is also the flag Start checks after
        // PostAwake.
        Debug.LogError("EndGame()");
        isGameOverUp = true;
        SoundManager.GetInstance.StopSounds();
        wasAlreadyReset = false;

        // A start that failed in PostAwake has no HUD or pool to clean up: back to the main menu.
        if (!hud || !objectPool) {
            if (GameData.GetInstance)
                GameData.GetInstance.nextSceneToLoad = GameValues.mainMenuScene;
            Application.LoadLevel("Load");
            return;
        }

        hud.EnablePauseButton(false);
  		
  		// Money still on screen is collected before the result is recorded.
  		objectPool.CollectMoney();

		launcher.gameStarted = false;
		launcher.StopDrip();

		// Loaded on first use and cached.
		if(gameOverSound == null)
			gameOverSound = Resources.Load("Sounds/failTrombone") as AudioClip;
		if(gameOverSound != null)
			gameData.soundManager.PlaySound(null, gameOverSound);
		
		string gameOverTxt = null;
		
		if(gameData && hud)
		{
			switch(currentGameMode)
			{
			case GameMode.Zen:
				gameData.zenShotsMade = hud.ZenShotsMade;
				gameData.zenShotsMissed = hud.ZenShotsMissed;
				
				break;
			case GameMode.Arcade:
				gameData.arcadeShotsMade = hud.ArcadeShotsMade;
				gameData.arcadeStrikesLeft = hud.ArcadeStrikesLeft;
				
				gameOverTxt = "Game Over";
				break;
			case GameMode.TimeAttack:
				gameData.timeAttackShotsMade = hud.TimeAttackShotsMade;
				gameData.timeAttackShotsMissed = hud.TimeAttackShotsMissed;

				gameOverTxt = "Time's Up!";
				break;
			case GameMode.SharpShooter:
				gameData.sharpShooterShotsHit = hud.SharpShooterShotsHit;
				gameData.sharpShooterShotsLeft = hud.SharpShooterShotsLeft;
				
                gameOverTxt = "Game Over";
				break;
			}
		}
				
		// Without a PopupManager there is nothing to show, so the game goes straight back to the
		// main menu.
		if(popupManager)
		{
            if (gameOverTxt != null) {
                ShowGameOverComboPopup(gameOverTxt);
            }

            Debug.Log("wait for cooldown = " + popupManager);
            StartCoroutine(CooldownBeforeGameOver(2.0f));
		}
		else
		{// if there's nothing to show... load the next menu (THIS IS A FAILSAFE)
			gameData.nextSceneToLoad = GameValues.mainMenuScene;
            LoadScene();
		}
		
	}

    /// <summary>
    /// Completion callback of the game-over text's grow animation: after a 0.8 second hold, it
    /// shrinks the text to zero over 0.7 seconds.
    /// </summary>
    public void GameOverComboPopupAnimationDone(EZAnimation anim)
    {
        if (comboPopup != null) {
            try {
                AnimateScale.Do(comboPopup.gameObject, EZAnimation.ANIM_MODE.To, disappearScale, EASING, 0.7f, 0.8f, null, null);
            }
            catch (Exception e) {
                Debug.Log("caught sprite text null ptr " + e);
            }
        }
    }

    /// <summary>
    /// Grows the game-over text from zero to normalScale after a 0.1 second delay. A newly built
    /// popup is turned -10 degrees about y and has its coin parts blanked.
    /// </summary>
    void ShowGameOverComboPopup(string text) {
        if (textDest == null)
            textDest = GameObject.Find("ComboDestination");
        if (comboPopup == null) {
            comboPopup = (ComboPopup)Instantiate(comboPopupPrefab, textDest.transform.position, Quaternion.identity);
            if (comboPopup != null) {
                comboPopup.comboText.Text = text.ToUpper();
                comboPopup.comboCoinText.Text = string.Empty;
                comboPopup.transform.rotation = Quaternion.Euler(0, -10, 0);
                SimpleSprite coinImage = comboPopup.gameObject.GetComponentInChildren<SimpleSprite>();
                if (coinImage != null) {
                    coinImage.SetSize(0, 0);
                }
            }
        }

        if (comboPopup != null) {
            try {
                comboPopup.comboText.Text = text.ToUpper();
                comboPopup.transform.localScale = disappearScale;
                AnimateScale.Do(comboPopup.gameObject, EZAnimation.ANIM_MODE.To, normalScale, EASING, 0.5f, 0.1f, null, GameOverComboPopupAnimationDone);
            }
            catch (Exception e) {
                Debug.Log("caught sprite text null ptr " + e);
            }
        }
    }

	
	/// <summary>
	/// Leaves the game scene once, since isLoading blocks repeat calls. It saves or clears the
	/// current power-up for the next session, stops power-ups, collects money and destroys the
	/// character. WaitThenLoad then waits for effects to finish before loading.
	/// </summary>
	public void LoadScene()
	{
        if (!isLoading) {
            if (PauseMenuPopup.instance)
                PauseMenuPopup.instance.Kill();

            gameData.isLoading = true;
            isLoading = true;
            // The active power-up is saved so InitGameStartStuff can load it next session. With
            // none active, any previously saved one is cleared.
            if (gameData.GetCurrentPowerUp() != null)
            {
                GameValues.SavePowerUp(gameData.GetCurrentPowerUp());
            }
            else
            {
                GameValues.ClearSavedPowerUp();
            }

            StopAllPowerups();
            HudTutorial.HideExistingTutorial();
            Tutorial.instance.ShowNonTutorialMessage(GameValues.TIP_CLEANING_UP, false);

            objectPool.CollectMoneyFast();
			Destroy(player.gameObject);

			Resources.UnloadUnusedAssets();
			GC.Collect();

			StartCoroutine(WaitThenLoad());

            // HUD buttons and the pause button are turned off while WaitThenLoad runs.
            hud.DisableButtons();

            GameObject pauseButtonHud = GameObject.Find("PauseButton");
            if(pauseButtonHud != null)
                pauseButtonHud.active = false;

            StartCoroutine(KillActiveProjectilesDone());
        }
    }

    /// <summary>
    /// Waits for on-screen effects before cleanup. Each wait has a real-time cap so a stuck effect
    /// cannot hold the exit: 2 seconds for coins, 2 for arcade coins, then 3 for shaking, throbbing
    /// and trophies together.
    /// </summary>
    IEnumerator WaitThenLoad()
	{
		shakingDone = false;
		throbbingDone = false;
		StartCoroutine(WaitForShaking());
		StartCoroutine(WaitForThrobbing());
		
		// WaitForSeconds runs on scaled time, so a paused game with timeScale 0 would stall the
		// coin loop. The loop caps use realtimeSinceStartup, which keeps running either way.
		Time.timeScale = 1;
		
		// don't stop coin functons until these coins are done floating back.
		float start = Time.realtimeSinceStartup;
		while (objectPool.CoinStillActive() && Time.realtimeSinceStartup < start + 2.0f) {
			yield return new WaitForSeconds(0.25f);
			objectPool.CollectMoneyFast();
		}

		// don't stop arcade coins functons until these coins are done floating back.
		start = Time.realtimeSinceStartup;
		while (objectPool.ArcadeStillActive() && Time.realtimeSinceStartup < start + 2.0f) {
			yield return null;
		}

		// WaitForTrophies sets trophiesDone to false before its first yield, so the wait below
		// cannot pass on a leftover true.
		StartCoroutine(WaitForTrophies());

        Debug.Log("On cleanup,  before while, trophies done =  " + trophiesDone);
		// don't quit until the shaking and glitter and throbbing is done
		start = Time.realtimeSinceStartup;
		while((!shakingDone || !throbbingDone || !trophiesDone) && (Time.realtimeSinceStartup < (start+3.0f))) {
			yield return null;
		}
        Debug.Log("On cleanup, trophies done =  " + trophiesDone);

        Time.timeScale = 0; //IMPORTANT, this is how we propogate it down into the load screen, otherwise animations run fast... WEIRD bug
		
			EZAnimator.TestStop();
		
			// make sure this gets done...
            Debug.Log("On cleanup, do delayed increments of player prefs in Launcher and PlayerStats");
			// The launcher and player stats finish their delayed saves before the pool is torn
			// down.
			launcher.FinalCleanup();
			playerStats.FinalCleanup();

			Debug.Log("On cleanup, stop coroutines ");
            // The pool's coroutines are stopped before its pools and coins are destroyed.
            objectPool.StopAllCoroutines();

            Debug.Log("On cleanup, destroy pools ");
            objectPool.DestroyPools();

            Debug.Log("On cleanup, destroy coins ");
            objectPool.DestroyCoins();
			

	        Debug.Log("On cleanup, unload and garbage collect ");
	        Resources.UnloadUnusedAssets();
	        GC.Collect();

	        Debug.Log("On cleanup, load scene!! ");
	        // Always goes to the "Load" scene. The destination is taken from
	        // gameData.nextSceneToLoad there.
	        Application.LoadLevel("Load");
	}

    /// <summary>
    /// Calls StopPowerUp on every PowerUp object in the scene.
    /// </summary>
    public void StopAllPowerups() {
        UnityEngine.Object[] powers = GameObject.FindObjectsOfType(typeof(PowerUp));

        foreach (UnityEngine.Object ob in powers) {
            PowerUp power = (PowerUp)ob;
            power.StopPowerUp();
        }
    }

    /// <summary>
    /// Sets trophiesDone true once no Trophy found at the start is still active, or after 4 seconds
    /// of real time, polling every 0.5 seconds of scaled time.
    /// </summary>
    IEnumerator WaitForTrophies() {
        trophiesDone = false;
        UnityEngine.Object[] trophies = GameObject.FindObjectsOfType(typeof(Trophy));

        float start = Time.realtimeSinceStartup;
        while (TrophiesStillActive(trophies) && Time.realtimeSinceStartup < start + 4.0f) {
            yield return new WaitForSeconds(0.5f);
        }

        trophiesDone = true;
    }

    /// <summary>
    /// Returns true as soon as one Trophy in the array reports isTrophyActive.
    /// </summary>
    bool TrophiesStillActive(UnityEngine.Object[] trophies) {
        foreach (UnityEngine.Object ob in trophies) {
            Trophy trophy = (Trophy)ob;
            if (trophy.isTrophyActive) {
                Debug.Log("On cleanup, found Trophy is active: " + trophy.name);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true as soon as one UnlockItem in the array reports isUnlockActive.
    /// </summary>
    bool UnlocksStillActive(UnityEngine.Object[] unlocks) {
        foreach (UnityEngine.Object ob in unlocks) {
            UnlockItem unlock = (UnlockItem)ob;
            if (unlock.isUnlockActive) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Polls every frame for up to 4 real seconds. Each AnyShakingRunning call stops the first
    /// shaking icon it finds, then sets shakingDone.
    /// </summary>
    IEnumerator WaitForShaking() {
        UnityEngine.Object[] shakers = GameObject.FindObjectsOfType(typeof(ShakingIcon));

        float start = Time.realtimeSinceStartup;
        while (AnyShakingRunning(shakers) && Time.realtimeSinceStartup < start + 4.0f) {
            yield return null;
        }

        shakingDone = true;
    }

    /// <summary>
    /// Same pattern for throbbing icons: each frame stops the first one still throbbing, for up to
    /// 4 real seconds.
    /// </summary>
    IEnumerator WaitForThrobbing() {
        UnityEngine.Object[] throbbers = GameObject.FindObjectsOfType(typeof(ThrobbingIcon));

        float start = Time.realtimeSinceStartup;
        while (AnyThrobRunning(throbbers) && Time.realtimeSinceStartup < start + 4.0f) {
            yield return null;
        }

        throbbingDone = true;
    }

    bool AnyThrobRunning(UnityEngine.Object[] throbs)
    {
        foreach (UnityEngine.Object ob in throbs)
        {
            ThrobbingIcon throb = (ThrobbingIcon)ob;
            if (throb.isThrobbing)
            {
                throb.StopThrob();
                return true;
            }
        }
        return false;
    }

    bool AnyShakingRunning(UnityEngine.Object[] shakers) {
        foreach (UnityEngine.Object ob in shakers) {
            ShakingIcon shaker = (ShakingIcon)ob;
            if (shaker.IsShaking) {
                shaker.StopAnimation();
                shaker.SetShakeSettings(0f, 0f);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Completion flags of the wait coroutines, read by WaitThenLoad and, for trophies, by
    /// EndGameAfterAllProjectilesDone.
    /// </summary>
    private bool shakingDone = false;
    private bool throbbingDone = false;
    private bool trophiesDone = false;
	/// <summary>
	/// CooldownBeforeGameOver holds the game-over popup while this is true, for up to 2 seconds.
	/// </summary>
	public bool trophyIsShowing;
	
	/// <summary>
	/// Returns this object's AudioSource, the one background music plays on.
	/// </summary>
	public AudioSource BorrowAudio()
	{
		return audio;
	}

	/// <summary>
	/// Runs after EndGame. It clears flying projectiles in TimeAttack and Arcade, awards TimeAttack
	/// achievements, waits, then holds the popup while combos, coins or a mystery box are on
	/// screen. Each hold is capped at 2 real seconds, and after more than 3 polls the pool is told
	/// to clear whatever is holding it.
	/// </summary>
	public IEnumerator CooldownBeforeGameOver(float wait)
	{
        if (gameData.gameMode == GameMode.TimeAttack || gameData.gameMode == GameMode.Arcade) {
            BlowUpProjectilesGameOver();
        }

        if (currentGameMode == GameMode.TimeAttack) {
            // Thresholds: at least 300 throws made and missed together, and at least 100 made with
            // no misses.
            if (hud.TimeAttackShotsMade + hud.TimeAttackShotsMissed >= 300) {
                Achievements.GetInstance().IncrementAchievementCount(Achievements.triggerFinger, -1);
            }

            if (hud.TimeAttackShotsMade >= 100 && hud.TimeAttackShotsMissed <= 0) {
                Achievements.GetInstance().IncrementAchievementCount(Achievements.quickdraw, -1);
            }
        }
        
        yield return new WaitForSeconds(wait);

		// don't show the popup until the coins aren't on the screen
		int iterations = 0;
		float start = Time.realtimeSinceStartup;
		while ((objectPool.ComboStillActive()
        || objectPool.CoinStillActive())
        && Time.realtimeSinceStartup < start+2.0f) {
			yield return new WaitForSeconds(0.5f);
			iterations++;
			if (iterations > 3) {
				objectPool.DeactivateCombosCoinsMystery();
			}
		}

		// don't show the popup until the mystery box offscreen/destroyed
		start = Time.realtimeSinceStartup;
		iterations = 0;
		while ((objectPool.tmpMysteryBox != null || trophyIsShowing)
        && Time.realtimeSinceStartup < start+2.0f) {
			yield return new WaitForSeconds(0.5f);
			iterations++;
			// After about two seconds of a pending mystery box, it is stopped so the game-over
			// popup is not held back.
			if (iterations > 3) {
				objectPool.StopMysteryBox();
			}
		}

        // If LoadScene started during the wait, no popup opens. Otherwise the trophy and store
        // buttons hidden at the last SharpShooter throw are restored first.
        if (!isLoading) {
            if (!hud.trophyButton.gameObject.active) {
                hud.trophyButton.gameObject.SetActiveRecursively(true);
            }

            if (!hud.storeButton.gameObject.active) {
                hud.storeButton.gameObject.SetActiveRecursively(true);
            }
            popupManager.CreateGameOverPopup();
        }

		Debug.LogError("======================================  GameHandler.EndGame - Sharpshooter score: " + hud.SharpShooterShotsHit);
		Debug.LogError("======================================  GameHandler.EndGame - Cooldown complete");
	}

    /// <summary>
    /// Changes Arcade strikes left by delta, clamped to 0 through arcadeLives, and saves the
    /// strikes used. It does nothing once strikes are 0. A positive delta counts as a power-up use
    /// and also lowers the local miss count so StartArcadeShotMissed stays in step. Example: lives
    /// 3, 1 left, delta +5 clamps to 3 and saves 0 used.
    /// </summary>
    public void AdjustArcadeShots(int delta)
    {
        if (hud.ArcadeStrikesLeft <= 0)
            return;

        if (delta > 0) {
            arcadePowerupsUsed++;
            if (arcadePowerupsUsed == 5) {
                Achievements.GetInstance().IncrementAchievementCount(Achievements.mulligan, -1);
            }
            localCountOfArcadeMisses -= delta;
        }

        hud.ArcadeStrikesLeft += delta;
        if (hud.ArcadeStrikesLeft > GameValues.arcadeLives)
            hud.ArcadeStrikesLeft = GameValues.arcadeLives;
        else if (hud.ArcadeStrikesLeft < 0)
            hud.ArcadeStrikesLeft = 0;
        hud.ArcadeStrikes();

        gameData.currentGameSaveData.gameModeValue = GameValues.arcadeLives - hud.ArcadeStrikesLeft;

        // Reaching zero kills the remaining projectiles and ends the game.
        if (hud.ArcadeStrikesLeft == 0) {
            StartCoroutine(KillActiveProjectilesDone());
            EndGame();
            return;
        }
    }

    /// <summary>
    /// Completes a miss by taking one strike.
    /// </summary>
    public void FinishArcadeShotMissed()
    {
        AdjustArcadeShots(-1);
    }

    /// <summary>
    /// Counts misses as they begin, ahead of FinishArcadeShotMissed. ResetGameValues clears it, and
    /// positive strike adjustments lower it.
    /// </summary>
    public int localCountOfArcadeMisses = 0;

    /// <summary>
    /// When the started misses reach arcadeLives, launching stops and flying projectiles are blown
    /// up while the final strike is still pending.
    /// </summary>
    public void StartArcadeShotMissed()
    {
        localCountOfArcadeMisses++;
        if (localCountOfArcadeMisses == GameValues.arcadeLives)
        {
            launcher.gameStarted = false;
            BlowUpProjectilesGameOver();
            StartCoroutine(KillActiveProjectilesDone());
        }
    }

    bool wasAlreadyReset = false;

    /// <summary>
    /// Records a miss for stats and the saved counts, and breaks the streak. An Immunity or
    /// RapidFireImmunity power-up absorbs the miss: the method returns early, and in SharpShooter
    /// the throw is given back. Otherwise the character reacts and the mode's counter changes: Zen
    /// and TimeAttack count the miss, and Arcade shows an X popup while misses stay below
    /// arcadeLives.
    /// </summary>
    public void ShotMissed(Vector3 pos)
	{
		StatsTracking.ShotMissed();
		GameValues.SaveHitMissCounts(0, 1);
		player.StreakBroken();
        wasAlreadyReset = false;

        GameData.PowerUpData current = gameData.GetCurrentPowerUp();
        if(current != null)
        {
            if (current.type == PowerUp.PowerUpType.Immunity ||
                current.type == PowerUp.PowerUpType.RapidFireImmunity)
            {
                if (currentGameMode == GameMode.SharpShooter &&
                    hud.SharpShooterShotsLeft > 0)
                {
                    hud.SharpShooterShotsLeft++;
                    hud.GetSharpShooterBubble.SetVal(hud.SharpShooterShotsLeft);
                    gameData.currentGameSaveData.gameModeValue = hud.SharpShooterShotsLeft;
                }
                return;
            }
        }
		
		player.ShotMissed();
		player.ResetCrackStufferCombo();
		
		switch(currentGameMode)
		{
		case GameMode.Zen:
			hud.ZenShotsMissed++;
			break;
		case GameMode.Arcade:
			if (localCountOfArcadeMisses < GameValues.arcadeLives) {
				objectPool.CreateArcadeXPopup(pos);
			}
			break;
		case GameMode.TimeAttack:
			hud.TimeAttackShotsMissed++;
			break;
		case GameMode.SharpShooter:
			break;
		}
        shotMiss++;
	}

    /// <summary>
    /// Adds bonus points to the HUD score, saves the new total, and counts as one mystery-meter
    /// event.
    /// </summary>
    public void BonusPointsEarned(int score) {
        hud.IncrementCurrentScore(score);
        gameData.currentGameSaveData.score = hud.ScoreThisGame;
        IncrementMysteryPoints(score);
    }

    /// <summary>
    /// Scoring events and coin collections since the last box or buck spawned. A cached box or buck
    /// is released only after more than one such event.
    /// </summary>
    int pointsSinceLastBox = 0;
    int pointsSinceLastBuck = 0;

    /// <summary>
    /// Adds the same amount to the mystery meter on every call, whatever the score: 1 plus the
    /// trophy chances of outfit, tattoo and projectile, times the TimeAttack factor and any
    /// MysteryMeterTimes boost. Example: chances of 0.1, 0.05 and 0 give 1.15, and a boost of 2
    /// makes it 2.3. Everything after the add runs only when a MysteryMeter exists.
    /// </summary>
    private void IncrementMysteryPoints(int score)
    {
        float factor = 1.0f;
        if (currentGameMode == GameMode.TimeAttack)
        {
            factor *= GameValues.timeZoneMysteryMeterFactor;
        }

        float pointTotal = 0.0f;
        
        float productSceneTrophy = 1 + gameData.outfitProperties.chanceForTrophy + gameData.tattooProperties.chanceForTrophy
                                + gameData.projectileProperties.chanceForTrophy;

        GameData.PowerUpData currentPowerUp = gameData.GetCurrentPowerUp();
        if(currentPowerUp != null && currentPowerUp.type == PowerUp.PowerUpType.MysteryMeterTimes)
        {
            pointTotal = playerStats.AddMysteryPoints(factor * currentPowerUp.boost * productSceneTrophy);
        }
        else
        {
            pointTotal = playerStats.AddMysteryPoints(factor * productSceneTrophy);
        }
        
        MysteryMeter meter = GetMysteryMeter();
        if(meter)
        {
            meter.UpdatePointsInMeter(pointTotal);
            ++pointsSinceLastBox;

        // A meter above mysteryPointsToBox empties and yields one box. The box is cached in
        // PlayerPrefs during cashplay, or when a box is pending or two trophies are out; otherwise
        // it spawns at once.
        if (pointTotal > GameValues.mysteryPointsToBox)
        {
            playerStats.SetMysteryPoints(0.0f);

            if (cashplayConnected) {
                int cachedCrackStuffers = GameValues.LoadIntPref(cachedBoxesKey) + 1;
                GameValues.SaveIntPref(cachedBoxesKey, cachedCrackStuffers);
                hud.UpdateMysteryBadge(cachedCrackStuffers);
            } else {
                if (objectPool.tmpMysteryBox != null || objectPool.currentTrophyCount >= 2) {
                    int cachedCrackStuffers = GameValues.LoadIntPref(cachedBoxesKey) + 1;
                    GameValues.SaveIntPref(cachedBoxesKey, cachedCrackStuffers);
                    hud.UpdateMysteryBadge(cachedCrackStuffers);
                } else {
                    objectPool.SpewLegObjects(-1);
                    pointsSinceLastBox = 0;
                }
            }
        } else {
            // Below the threshold and outside cashplay, one cached box is released when no box is
            // pending, fewer than two trophies are out, and more than one event has passed since
            // the last box.
            if (!cashplayConnected) {
                int cachedCrackStuffers = GameValues.LoadIntPref(cachedBoxesKey);
                if (cachedCrackStuffers > 0) {
                    if (objectPool.tmpMysteryBox == null && pointsSinceLastBox > 1 && objectPool.currentTrophyCount < 2) {
                        objectPool.SpewLegObjects(-1);
                        pointsSinceLastBox = 0;
                        GameValues.SaveIntPref(cachedBoxesKey, cachedCrackStuffers - 1);
                        hud.UpdateMysteryBadge(cachedCrackStuffers - 1);
                    }
                }
            }
        }
        }
    }

	
	/// <summary>
	/// Plays a big fart (a giggle for the female model) when enough time has passed since the last
	/// one; otherwise the male model gets a small fart. It then counts the shot and awards points.
	/// A CanOfBeans boost divides the wait: a boost of 2 halves timeBetweenFarts.
	/// </summary>
	public void ShotMade(int score)
	{
		StatsTracking.ShotMade();
		GameValues.SaveHitMissCounts(1, 0);
		
		GameData.PowerUpData currentPowerUp = gameData.GetCurrentPowerUp();
		float factor = 1.0f;
		if(currentPowerUp != null && currentPowerUp.type == PowerUp.PowerUpType.CanOfBeans && currentPowerUp.boost > 0.0f)
			factor = 1.0f / currentPowerUp.boost;
		
		//if hit count is 10 or enough time has passed since the last fart, then do the big fart...
		if(hitCount == 10 || Time.time - lastFartTime > GameValues.timeBetweenFarts*factor)
		{
			ArrayList fartObject = fartSounds;
			if(gameData.currentModel == Outfit.CharacterModel.FemalePlumber)
			{
				fartObject = femaleGiggleSounds;
			}
			
			// Rolled again once if it matches the last sound, so a repeat is still possible on the
			// second roll.
			int rand = UnityEngine.Random.Range(0, fartObject.Count);
			if (rand == lastFartIdx)
				rand = UnityEngine.Random.Range(0, fartObject.Count);
			
			// make slow-mo farts a little louder... just because...
			float vol = (factor != 1.0f) ? 2.5f : 1.0f;

			if(fartObject[rand] != null)
			{
				gameData.soundManager.PlaySound(null, Resources.Load(fartObject[rand] as string) as AudioClip, vol);
			
				lastFartTime = Time.time;
				lastFartIdx = rand;
			}
			
			if(gameData.currentModel == Outfit.CharacterModel.MalePlumber)
				PlumberController.instance.PlayBigFartParticleEffect();
		}
		else
		{
			if(miniFartSound != null && gameData.currentModel == Outfit.CharacterModel.MalePlumber)
				gameData.soundManager.PlaySound(null, miniFartSound);
		}
		
		// Zen does not count shotMade.
		if(currentGameMode == GameHandler.GameMode.Arcade || currentGameMode == GameHandler.GameMode.TimeAttack || currentGameMode == GameHandler.GameMode.SharpShooter
            ) {
			shotMade++;
		}
        AwardPoints(score, true);
	}

    /// <summary>
    /// Adds score to the mode's made counter and, outside Zen, to the HUD score. Zen saves its made
    /// count as the mode value instead. The saved score is refreshed last, and passing false for
    /// affectsMysteryPoints skips the mystery meter.
    /// </summary>
    public void AwardPoints(int score, bool affectsMysteryPoints)
	{
        if (affectsMysteryPoints) {
            IncrementMysteryPoints(score);
        }

		switch(currentGameMode)
		{
		case GameMode.Zen:
			hud.ZenShotsMade += score;
				gameData.currentGameSaveData.gameModeValue = hud.ZenShotsMade;
			break;
        case GameMode.Arcade:
			hud.ArcadeShotsMade += score;
            hud.IncrementCurrentScore(score);
			break;
        case GameMode.TimeAttack:
            hud.TimeAttackShotsMade += score;
			hud.IncrementCurrentScore(score);
			break;
        case GameMode.SharpShooter:
			hud.SharpShooterShotsHit += score;
			hud.IncrementCurrentScore(score);
            break;
		}
        gameData.currentGameSaveData.score = hud.ScoreThisGame;
	}
	
	/// <summary>
	/// In SharpShooter, while any throws remain, changes throws left by delta and saves the result.
	/// countsForAccuracy also adds delta to extraShotsAwarded, in any mode.
	/// </summary>
	public void AdjustProjectileCount(int delta, bool countsForAccuracy)
	{
		if(countsForAccuracy)
			extraShotsAwarded += delta;
		
		if(currentGameMode == GameMode.SharpShooter && hud.SharpShooterShotsLeft > 0)
		{
			hud.SharpShooterShotsLeft += delta;
			hud.GetSharpShooterBubble.SetVal(hud.SharpShooterShotsLeft);
			gameData.currentGameSaveData.gameModeValue = hud.SharpShooterShotsLeft;
		}
	}
	
	/// <summary>
	/// Spends one SharpShooter throw; other modes ignore the call. At 10 left a warning shows. At 0
	/// or below, the store and trophy buttons are hidden and the game ends once trophies and
	/// projectiles have settled.
	/// </summary>
	public void DecreaseProjectileCount()
	{
		if(currentGameMode == GameMode.SharpShooter)
		{
			hud.SharpShooterShotsLeft--;
			hud.GetSharpShooterBubble.SetVal(hud.SharpShooterShotsLeft);
			gameData.currentGameSaveData.gameModeValue = hud.SharpShooterShotsLeft;
            if (hud.SharpShooterShotsLeft == 10)
                GenericText("10 Throws Left!");
			
			if(hud.SharpShooterShotsLeft <= 0)
			{
				hud.storeButton.gameObject.SetActiveRecursively(false);
                hud.trophyButton.gameObject.SetActiveRecursively(false);
                hud.GetSharpShooterBubble.SetVal(hud.SharpShooterShotsLeft);
				StartCoroutine(EndGameAfterAllProjectilesDone());
			}
		}

		
	}
	

	
	/// <summary>
	/// Each frame computes the time left from TimeAttackStartTime, but updates the HUD and the save
	/// only when that time has fallen more than a second below the shown value, rounding to whole
	/// seconds. Example: limit 60 with 60 shown; after 1.2 seconds the raw value 58.8 is below 59,
	/// so 59 is shown.
	/// </summary>
	public IEnumerator StartTimeAttackCountDown()
	{
		while(hud.TimeAttackTimeLeft > 0 && currentGameMode == GameMode.TimeAttack)
		{
			//don't bother doing anything if we didn't change any frames
			float tempTime = hud.TimeAttackStartTime - Time.time + hud.timeAttackTimeLimit;
			if(tempTime < hud.TimeAttackTimeLeft - 1)
			{
				hud.TimeAttackTimeLeft = Mathf.RoundToInt(hud.TimeAttackStartTime - Time.time + hud.timeAttackTimeLimit);
				hud.GetTimeAttackBubble.SetVal(hud.TimeAttackTimeLeft);
				gameData.currentGameSaveData.gameModeValue = hud.TimeAttackTimeLeft;
				
				// Fires once, when the shown time drops below 10.6; timeWarningShown stops it from
				// repeating.
				if(hud.TimeAttackTimeLeft < 10.6 && !timeWarningShown)
				{
					timeWarningShown = true;
					GenericText("10 Seconds Left!");
				}
				
				if(hud.TimeAttackTimeLeft < 10)
				{
					if(timerSound == null)
						timerSound = Resources.Load("Sounds/timer_v01") as AudioClip;
					
					//only play the sound at the beginning to avoid garbling
					if(hud.TimeAttackTimeLeft != lastSecond)
					{
						// lastSecond limits the tick to one per shown second.
						gameData.soundManager.PlaySound(null, timerSound);
						lastSecond = hud.TimeAttackTimeLeft;
					}
					
					// Under ten seconds the bubble turns red and starts throbbing once; under 0.4
					// a faster throb replaces it.
					if(!timeThrobStarted)
					{
						hud.GetTimeAttackBubble.SetColor(Color.red);
						timeThrobStarted = true;
						ThrobbingIcon throbbable = hud.GetTimeAttackBubble.GetThrobbable();
						if(throbbable != null)
						{
							throbbable.Throb(8.7f, 2.1f, 1.3f);
						}
					}
					
					if(hud.TimeAttackTimeLeft < 0.4f && !finalTimeThrobStarted)
					{
						finalTimeThrobStarted = true;
						ThrobbingIcon throbbable = hud.GetTimeAttackBubble.GetThrobbable();
						if(throbbable != null)
						{
							throbbable.StopThrob();
							throbbable.Throb(1.5f, 2.6f, 2f);
						}
					}
				}
				else
				{
					// If time climbs back to ten or more, the bubble returns to white and the
					// throb flags reset so they can fire again.
					hud.GetTimeAttackBubble.SetColor(Color.white);
					ThrobbingIcon throbbable = hud.GetTimeAttackBubble.GetThrobbable();
					timeThrobStarted = false;
					finalTimeThrobStarted = false;
					if(throbbable != null)
					{
						throbbable.StopThrob();
					}
				}
			}
			
			yield return null;
		}
		// The loop ends when time reaches zero or the mode changes. The flags reset for the next
		// round, then projectiles are killed and the game ends.
		timeThrobStarted = false;
		finalTimeThrobStarted = false;
		timeWarningShown = false;
		hud.TimeAttackTimeLeft = 0;
		
		StartCoroutine(KillActiveProjectilesDone());
		EndGame();
	}
	
	/// <summary>
	/// Ends SharpShooter only after trophies settle (WaitForTrophies, at most 4 seconds) and the
	/// launcher has no active or current projectile. That last wait has no time cap.
	/// </summary>
	IEnumerator EndGameAfterAllProjectilesDone()
	{
        launcher.IsGameOver = true;
		StartCoroutine(WaitForTrophies());
		while (!trophiesDone) {
			yield return null;
		}
        while (launcher.ActiveProjectiles.Count != 0 || launcher.CurrentProjectile != null)
		{
			yield return null;
		}
		
		EndGame();
	}

    /// <summary>
    /// Marks the launcher as over, kills its current projectile, and waits until its active list is
    /// empty. It does not end the game itself.
    /// </summary>
    IEnumerator KillActiveProjectilesDone() {
        
        launcher.IsGameOver = true;

        if (launcher != null && launcher.CurrentProjectile != null) {
            launcher.CurrentProjectile.Kill();
        }
        
        while (launcher != null && launcher.ActiveProjectiles.Count != 0) {
            yield return null;
        }
    }
	
	/// <summary>
	/// Destroys flying projectiles one every 0.1 seconds until the pool reports none, with an
	/// explosion at each and sound for the first five only. In SharpShooter each destroyed
	/// projectile gives back a throw without counting for accuracy.
	/// </summary>
	IEnumerator BlowUpProjectilesLoop(Projectile initial)
	{
		Projectile proj = initial;
		int soundsPlayed = 0;
		do
		{
			if(currentGameMode == GameMode.SharpShooter && hud.SharpShooterShotsLeft > 0)
			{
				AdjustProjectileCount(1, false);
			}
			
			Vector3 projPos = proj.transform.position;
			
			objectPool.explosionEmitter.gameObject.transform.position = projPos;
			objectPool.explosionEmitter.Emit(UnityEngine.Random.Range(2,3));
			if(soundsPlayed < 5)
			{
				++soundsPlayed;
				SoundManager.GetInstance.PlaySound(null, objectPool.explosionSound, 1.5f);
			}
			proj.Kill();
			
			proj = objectPool.GetFlyingProjectile();
			yield return new WaitForSeconds(0.1f);	
		} while (proj != null);
	}

	/// <summary>
	/// Uses a bomb only when the stock is above zero and something is flying, and returns true when
	/// it does. The bomb is counted and the counter updated at once, while the explosions continue
	/// in the coroutine.
	/// </summary>
	public bool BlowUpProjectiles()
	{	
        if (GameValues.GetCurrentBombCount() <= 0)
            return false;
			
		Projectile projTmp = objectPool.GetFlyingProjectile();
		if(projTmp != null)
		{
			StatsTracking.BombUsed();
			bombsUsedThisGame++;
            player.BombUsed();
            StartCoroutine(BlowUpProjectilesLoop(projTmp));
			
			bombCounter.UpdateBombCount(gameData.IncrementBombs(-1));
			return true;
		}

        return false;
	}

    /// <summary>
    /// Game-over variant: destroys every flying projectile in the same frame with a single sound
    /// and gives no throws back.
    /// </summary>
    public void BlowUpProjectilesGameOver() {
        Projectile projTmp = objectPool.GetFlyingProjectile();

        if (projTmp != null) {
            SoundManager.GetInstance.PlaySound(null, objectPool.explosionSound, 1.5f);
        }

        while (projTmp != null) {
            objectPool.explosionEmitter.gameObject.transform.position = projTmp.transform.position;
            objectPool.explosionEmitter.Emit(UnityEngine.Random.Range(2, 3));
            projTmp.Kill();
            projTmp = objectPool.GetFlyingProjectile();
        }
    }

    /// <summary>
    /// Acts only while the bomb tutorial is running.
    /// </summary>
    public void BlowUpProjectilesTutorial() {
        if (Tutorial.instance.IsBombTutorialRunning()) {
            StartCoroutine(BlowUpActiveProjectiles());
        }
    }

    /// <summary>
    /// True from the start of a tutorial detonation until 0.3 seconds after its last explosion.
    /// </summary>
    public bool isDetonatingBombs;

    /// <summary>
    /// Goes through the pool's active projectiles, skipping Idle ones, and explodes one every 0.1
    /// seconds, with sound for the first five.
    /// </summary>
    private System.Collections.IEnumerator BlowUpActiveProjectiles() {
        isDetonatingBombs = true;
        int soundsPlayed = 0;
        foreach(Projectile proj in objectPool.ActiveProjectiles)
        {
            if(proj.myState == Projectile.ProjectileState.Idle) continue;
            Vector3 projPos = proj.transform.position;
            objectPool.explosionEmitter.gameObject.transform.position = projPos;
            objectPool.explosionEmitter.Emit(UnityEngine.Random.Range(2,3));
            if(soundsPlayed < 5)
            {
                ++soundsPlayed;
                SoundManager.GetInstance.PlaySound(null, objectPool.explosionSound, 1.5f);
            }
            proj.Kill();

            yield return new WaitForSeconds(0.1f);	
        }
        yield return new WaitForSeconds(0.3f);
        isDetonatingBombs = false;
    }
	
	
	
	
	/// <summary>
	/// Adds val coins, multiplied by the TimeAttack factor in that mode, through the coin meter.
	/// When the meter returns a positive drop, the stored coins are set to that value and a buck
	/// spawns, or is cached when two trophies are out, or one trophy plus a pending mystery box.
	/// Otherwise the coins are added, and one cached buck is released when there is room and more
	/// than one coin has been collected since the last buck.
	/// </summary>
	public void CoinCollected(int val)
	{
        float moneyToAdd = val;
        if (currentGameMode == GameMode.TimeAttack)
        {
            moneyToAdd = val * GameValues.timeZoneCoinMeterFactor;
        }
		StatsTracking.CoinsEarned(moneyToAdd);
        ++pointsSinceLastBuck;
		
		if(GetCoinMeter())
		{
			int dropDollar = GetCoinMeter().UpdateCoinsInMeter(playerStats.Coins + moneyToAdd);
			
			if(dropDollar > 0)
			{
				playerStats.SetCoinValue(dropDollar); // "SetCoinValues" save, doesn't just set... do not use DropDollar!!
                Debug.Log("New Dollar Dropping? Current trophies = " + objectPool.currentTrophyCount);
                
                if (objectPool.currentTrophyCount >= 2 || 
                    (objectPool.currentTrophyCount == 1 && objectPool.tmpMysteryBox != null))
                {
                    // cache dollar thingie
                    int cachedBucks = GameValues.LoadIntPref(cachedBuckKey) + 1;
					GameValues.SaveIntPref(cachedBuckKey, cachedBucks);
                    hud.UpdateBuckBadge(cachedBucks);
                }
				else 
				{
                    StatsTracking.BuckEarned();
					objectPool.SpawnBuckFromCoinMeter();
                    pointsSinceLastBuck = 0;
				}
			}
			else
			{
				playerStats.ModifyCoinValue(moneyToAdd);
                // store leftover dollars
                int cachedBucks = GameValues.LoadIntPref(cachedBuckKey);
                if (cachedBucks > 0 && pointsSinceLastBuck > 1) {
                    if (objectPool.currentTrophyCount == 0 || 
                        (objectPool.currentTrophyCount == 1 && objectPool.tmpMysteryBox == null)) {
                        objectPool.SpawnBuckFromCoinMeter();
                        pointsSinceLastBuck = 0;
                        GameValues.SaveIntPref(cachedBuckKey, cachedBucks - 1);
                        hud.UpdateBuckBadge(cachedBucks - 1);
                    }
                }
			}
		}
		else
		{
			playerStats.ModifyCoinValue(moneyToAdd);
		}
		hud.UpdateMoneyValues();
	}
	
	/// <summary>
	/// Adds collected bucks to the HUD tally and records them as earned in player stats.
	/// </summary>
	public void DollarsCollected(int val)
	{
		hud.DollarsCollected += val;
		playerStats.ModifyBuckValue(val, GameValues.ModifiedBuckType.Earned);		
		hud.UpdateMoneyValues();
	}
	
	
	
	/// <summary>
	/// Zeroes the score and per-game counters for Arcade, TimeAttack and SharpShooter resets, and
	/// sets the best-score label back to white.
	/// </summary>
	void ResetPoints()
	{
		points = 0;

        hud.ScoreThisGame = 0;
		hud.bestScore.Color = Color.white;
		hud.yourScore.Text = string.Empty + points;

		shotMade = 0;
		shotMiss = 0;
        bombsUsedThisGame = 0;
        arcadePowerupsUsed = 0;
	}

    /// <summary>
    /// Scene anchors and popups found or created on first use and then cached. comboPopup shows the
    /// READY-SET-GO and game-over text; hudComboPopup shows GenericText.
    /// </summary>
    GameObject textDest;
    GameObject hudTrophyDest;
    public ComboPopup comboPopupPrefab;
    ComboPopup comboPopup;
    ComboPopup hudComboPopup;

    bool playedWhistle = false;
	
	/// <summary>
	/// The last second the timer tick played for; -1 before any tick.
	/// </summary>
	int lastSecond = -1;
	
	/// <summary>
	/// Countdown effect flags, set by StartTimeAttackCountDown and cleared on reset or when time
	/// runs out.
	/// </summary>
	bool timeThrobStarted = false;
	bool finalTimeThrobStarted = false;
	bool timeWarningShown = false;
	
	/// <summary>
	/// Index and time of the last big fart, which ShotMade uses to avoid an immediate repeat and to
	/// space them out.
	/// </summary>
	int lastFartIdx = -1;
	
	float lastFartTime;
	
	//when the game ends, we save any active projectiles to load them in later
	public void SaveActiveProjectiles()
    {
		// Replaces the saved list with every projectile that is neither in the pool nor idle,
		// storing position, euler rotation, velocity and state for LoadGameValues to rebuild.
		gameData.currentGameSaveData.projectiles.Clear();
		foreach(var activeProj in objectPool.ActiveProjectiles)
		{
			if(activeProj.myState != Projectile.ProjectileState.InPool && 
                activeProj.myState != Projectile.ProjectileState.Idle)
			{
				GameData.SavedProjectileInfo tempInfo = new GameData.SavedProjectileInfo();
				
				tempInfo.position = activeProj.MyTransform.position;
				tempInfo.rotation = activeProj.MyTransform.rotation.eulerAngles;
				tempInfo.velocity = activeProj.MyRigidbody.velocity;
				tempInfo.state = activeProj.myState;
				
				gameData.currentGameSaveData.projectiles.Add(tempInfo);
			}
		}
	}
	
	//called when the game ends, we save the number of projectiles in the pants for loading later
	public void SaveMysteryBox()
	{
		// LoadGameValues reads this back into the character.
		gameData.lastNumberInPants = player.projectilesInPants;
	}
}
