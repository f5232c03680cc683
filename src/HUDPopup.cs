/*
 * Runs the in-game heads-up display. It builds a small preview of the chosen projectile, keeps the
 * score, best score, buck total, coin multiplier and arcade strike marks current, and turns HUD
 * button taps into popups, a bomb detonation or a scene change. The game handler must hand itself
 * in through myStart before this component's Start runs, because Start reads saved high scores
 * through it; Awake only registers the static instance. Best scores and the highest coin
 * multiplier are kept in KeychainPrefs. Trophy, store and bomb-purchase navigation all pass
 * through LoadScene, which stops HUD animations and the mystery box before the game handler loads
 * the target scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Awake stores each instance in myInstance, so GetInstance returns whichever HUDPopup woke last.
/// </summary>
public class HUDPopup : MonoBehaviour
{
	/// <summary>
	/// Parent for the projectile preview built in Start; when it is null the preview is skipped and
	/// a warning is logged.
	/// </summary>
	public Transform projectilePreview;
	
	/// <summary>
	/// Shows the formatted buck total; a tap opens the dollar popup unless a cashplay session is
	/// connected.
	/// </summary>
	public UIButton buckButton;
	public UIButton trophyButton;
	public UIButton storeButton;
	/// <summary>
	/// Shares StoreButtonDelegate with storeButton; Start shows its renderer only when FetchPrices
	/// reports a sale.
	/// </summary>
	public UIButton storeSaleIcon;
	public UIButton cerealBoxButton;
	public SharedSheetSprite storeIcon;
	public SharedSheetSprite trophyIcon;
	public SharedSheetSprite bucksIcon;
	public SimpleSprite bucksBackground;
	/// <summary>
	/// Anchor and parent for the mystery badge, which sits exactly on it.
	/// </summary>
	public Transform questionMarks;
	/// <summary>
	/// Anchor and parent for the buck badge, which sits exactly on it.
	/// </summary>
	public Transform buckSpawn;
	
	/// <summary>
	/// Resting scales of the multiplier coin: 1 for every multiplier except 10, which uses 1.7.
	/// </summary>
	private const float coinMultiplierCoinNormalScale = 1f;
	private const float coinMultiplierCoinMaxValueScale = 1.7f;
	
	/// <summary>
	/// Its tap delegate is BombButtonDelegate, assigned in myStart; SetControls moves it between
	/// the bottom corners.
	/// </summary>
	public BombCounter bombCounter;
	public GameObject bombTutorialArrow;
	public UIButton pauseButton;
	public GameObject score;
	public GameObject hiscore;
	/// <summary>
	/// myStart uses the XXX component on xx when GameValues.arcadeLives is 2 and the one on xxx
	/// otherwise; either object is shown only in arcade mode.
	/// </summary>
	public GameObject xxx;
	public GameObject xx;
	
	public SpriteText yourScore;
	public SpriteText bestScore;
	public SpriteText coinBoost;
	public GameObject coinMultiplierCoin;
	/// <summary>
	/// Toggle whose state index 0 to 5 stands for multipliers 1, 2, 3, 4, 5 and 10 in
	/// UpdateCoinBoost.
	/// </summary>
	public UIStateToggleBtn coinMultiplier;

    public UIButton scoreBubble;
	public UIButton highScoreBubble;
	public UIButton zenBubble;
	
	public PowerupMeter coinPowerupMeter;
	public PowerupMeter mysteryPowerupMeter;
	public PowerupMeter genericPowerupMeter;

    public BadgeScript badgePrefab;
	/// <summary>
	/// Each badge is created from badgePrefab on first need and reused after that.
	/// </summary>
	private BadgeScript trophyBadge;
	private BadgeScript storeBadge;
	private BadgeScript mysteryBadge;
	private BadgeScript buckBadge;
	
	/// <summary>
	/// Set only by myStart; Start and most handlers dereference it.
	/// </summary>
	private GameHandler gameHandler;
	/// <summary>
	/// Taken from ObjectPool.GetInstance in myStart; the HUD projectile methods and LoadScene
	/// depend on it.
	/// </summary>
	private ObjectPool objectPool;

	/// <summary>
	/// Set by IncrementCurrentScore once this game's score reaches the stored best for the current
	/// mode; nothing here clears it.
	/// </summary>
	public bool achieveNewHighscore;
	
	public Transform tutorialDesitnation;
	
	public GameObject earnBucksButton;
	
	/// <summary>
	/// Chosen in myStart; its strikes array holds two or three entries, and both myStart and
	/// ArcadeStrikes check the length before touching a third.
	/// </summary>
	private XXX strikeDisplay;
	private Launcher launcher;
    private SharpShooterBubble sharpShooterBubble;
	private TimeAttackBubble timeAttackBubble;
	
	private static HUDPopup myInstance;
	/// <summary>
	/// Created by the first PopupOffers call and reactivated on later ones.
	/// </summary>
	private OffersPopup offersPopup;

	/// <summary>
	/// Set by PauseMenuOpened and cleared by PauseMenuClosed; while true, bomb taps do nothing.
	/// </summary>
	private bool isPaused;

	/// <summary>
	/// Time.time of the last successful detonation, starting at 0; BombButtonDelegate uses it to
	/// space out the bad-bomb hint.
	/// </summary>
	private float lastBombUse;
	
	/// <summary>
	/// KeychainPrefs key for the highest coin multiplier reached; UpdateCoinBoost only ever raises
	/// the stored value.
	/// </summary>
	private static string maxComboEverParam = "MaXCmbo";

	public XXX GetStrikeDisplay { get { return strikeDisplay; } }
	public Launcher getLauncher { get { return launcher; } }

	public SharpShooterBubble GetSharpShooterBubble { get { return sharpShooterBubble; } }

	public TimeAttackBubble GetTimeAttackBubble { get { return timeAttackBubble; } }
	
	//For the Sharp Shooter
	public int sharpShooterShots = GameValues.sharpshooterCount;
	
	//For Time Attack Mode
    public int timeAttackTimeLimit = GameValues.timeAttackTime;
    

	public static HUDPopup GetInstance { get { return myInstance; } }

	/// <summary>
	/// Loads the clip from Resources on every read instead of keeping it.
	/// </summary>
	public AudioClip storeButtonSound { get { return (AudioClip)Resources.Load("Sounds/s_store2"); } }
	
	/// <summary>
	/// Runs before any Start, so the static instance exists early; the shot and time limits are
	/// reloaded from GameValues, replacing any value serialized on the component.
	/// </summary>
	private void Awake()
	{
		myInstance = this;
		timeAttackTimeLimit = GameValues.timeAttackTime;
		sharpShooterShots = GameValues.sharpshooterCount;
	}
	
	/// <summary>
	/// Depends on myStart having set gameHandler already, since GetSavedInfo dereferences it first.
	/// </summary>
	private void Start()
	{
		GetSavedInfo();
		
		// Zen mode gets no projectile preview.
		if(gameHandler.GetGameData.gameMode != GameHandler.GameMode.Zen)
		{
			
			// The prefab path is Projectiles/ followed by the projectile type in game data; a
			// missing asset or one without a Projectile component gives null and falls through to
			// the warning.
			Projectile currProjectile = Resources.Load("Projectiles/" + gameHandler.GetGameData.projectileTypeToSpawn, typeof(Projectile)) as Projectile;
			if(currProjectile != null && projectilePreview != null)
			{
	            // The copy is parented under projectilePreview at zero local position, then each
	            // listed type gets its own local offset and rotation and is shrunk by 4, 4.5 or 5;
	            // any other type takes the final branch.
	            Projectile newProjectile = Instantiate(currProjectile, Vector3.zero, projectilePreview.rotation) as Projectile;
	            ProjectileType projType = newProjectile.projectileType;
	            newProjectile.transform.parent = projectilePreview.transform;
				newProjectile.transform.localPosition = Vector3.zero;
	            if ( projType == ProjectileType.Goldfish )
	            {
					 
					// Unlike the other branches, this one adds its offset to the world position
					// rather than setting the local position.
					newProjectile.transform.position += new Vector3(-0.07178736f ,0.04443741f ,0.01020813f);
					newProjectile.transform.localRotation = Quaternion.Euler(new Vector3(0, 295.139f, 0));
					newProjectile.transform.localScale = newProjectile.transform.localScale / 4.0f;
				}
				else if ( projType == ProjectileType.BottleCap || projType == ProjectileType.Nut || projType == ProjectileType.Loonie ) 
				{
					newProjectile.transform.localRotation = Quaternion.Euler(new Vector3(270, newProjectile.transform.localRotation.y, newProjectile.transform.localRotation.z));
					newProjectile.transform.localPosition = new Vector3(0.0f, 0.07503995f, 0.0f);
					newProjectile.transform.localScale = newProjectile.transform.localScale / 5.0f;
				}
				else if ( projType == ProjectileType.SeaShell )
				{
					newProjectile.transform.localRotation = Quaternion.Euler(new Vector3(270, newProjectile.transform.localRotation.y, newProjectile.transform.localRotation.z));
					newProjectile.transform.localPosition = new Vector3(0.0f, 0.09f, 0.0f);
					newProjectile.transform.localScale = newProjectile.transform.localScale / 5.0f;	
				}
				else if(projType == ProjectileType.Creamer)
				{
					newProjectile.transform.localPosition = new Vector3(-0.06836939f,  0.04351425f, 0.05474663f);
					newProjectile.transform.localRotation = Quaternion.Euler(new Vector3(299.1536f, 0, 21.27172f));
					newProjectile.transform.localScale = newProjectile.transform.localScale / 4.0f;	
				}
				else if(projType == ProjectileType.Sushi)
				{
					newProjectile.transform.localPosition = new Vector3(-0.04352808f, 0.06838608f, -0.05997467f);
					newProjectile.transform.localRotation = Quaternion.Euler(new Vector3(39.10815f, 39.73347f, 52.80575f));
					newProjectile.transform.localScale = newProjectile.transform.localScale / 5.0f;	
				}
				else if(projType == ProjectileType.Armyman)
				{
					newProjectile.transform.localPosition = new Vector3(-0.04523706f, 0.07627487f, 0);
					newProjectile.transform.localScale = newProjectile.transform.localScale / 4.0f;	
				}
				else if(projType == ProjectileType.Quarter)
				{
					newProjectile.transform.localPosition = new Vector3(-0.04883814f, 0.06578445f, 0.004837036f);
					newProjectile.transform.localRotation = Quaternion.Euler(new Vector3(285.6147f, 0, 345.008f));
					newProjectile.transform.localScale = newProjectile.transform.localScale / 5.0f;								
				}
				else if(projType == ProjectileType.MiniDonut)
				{
					newProjectile.transform.localPosition = new Vector3(0, 0.07221603f, 0);
					newProjectile.transform.localRotation = Quaternion.Euler(new Vector3(296.1382f, 0, 0));
					newProjectile.transform.localScale = newProjectile.transform.localScale / 4.5f;								
				}
				else 
				{
					newProjectile.transform.localPosition = new Vector3(0.0f, 0.07503995f, 0.0f);
					newProjectile.transform.localScale = newProjectile.transform.localScale / 5.0f;
				}
				
				// Every transform in the copy, itself included, is moved onto this HUD object's
				// layer so it shares the layer of the HUD camera.
				foreach(Transform child in newProjectile.GetComponentsInChildren<Transform>())
				{
					child.gameObject.layer = gameObject.layer;
				}
			}
			else
			{
				Debug.LogWarning("FAILED TO LOAD PROJECILE PREVIEW FROM RESOURCE FOLDER " + gameObject.name);	
			}
		}
		
		// Badges are refreshed from stored counts; the store count is not recalculated here.
		UpdateTrophyBadge();
		UpdateStoreBadge(false);
		
		if(FetchPrices.AnySales)
		{
			storeSaleIcon.renderer.enabled = true;
		}
		else
		{
			storeSaleIcon.renderer.enabled = false;
		}
		
		
		// Outside cashplay, a coroutine sets the earn-bucks button's state from connectivity and
		// from whether offers and videos should be shown.
		if(!GameData.GetInstance.isCashplay) 
		{
			StartCoroutine(InternetStatus.SetButtonStateIfConnected(
				earnBucksButton.gameObject, 
				OffersAndVideoAvailability.ShouldShowOffersAndVideosButton, 
				null)
			);
		}
	}
	
	/// <summary>
	/// Must be called by the game handler before this component's Start. It stores the handler,
	/// wires the button delegates, picks the strike display, starts the mode bubbles, registers the
	/// HUD camera and lays out the controls.
	/// </summary>
	public void myStart(GameHandler gH)
	{
		gameHandler = gH;
		trophyButton.AddInputDelegate(TrophyButtonDelegate);
		storeButton.AddInputDelegate(StoreButtonDelegate);
		storeSaleIcon.AddInputDelegate(StoreButtonDelegate);
		pauseButton.AddInputDelegate(PauseButtonDelegate);
		cerealBoxButton.AddInputDelegate(FreeBucksDelegate);
		buckButton.AddInputDelegate(BuckButtonDelegate);
		highScoreBubble.AddInputDelegate(HighScoreButtonDelegate);
		
		// In arcade the bomb counter is hidden unless GameValues allows bombs there; its tap
		// delegate is still assigned either way.
		if(!GameValues.allowBombsInArcade && gameHandler.CurrentGameMode == GameHandler.GameMode.Arcade)
		{
			bombCounter.gameObject.SetActiveRecursively(false);
		}
		// BombButtonDelegate returns whether a bomb actually went off.
		bombCounter.tapDelegate = BombButtonDelegate;
		
		// The two-strike and three-strike displays are chosen by the arcade life count;
		// ArcadeStrikes reads strikeDisplay, so it must be set before any strike update.
		if(GameValues.arcadeLives == 2)
		{
			strikeDisplay = xx.GetComponent<XXX>();	
		}
		else
		{
			strikeDisplay = xxx.GetComponent<XXX>();
		}
		
		// Both bubbles are looked up among this object's children and started right away, so a
		// missing one fails here.
		sharpShooterBubble = gameObject.GetComponentInChildren<SharpShooterBubble>();
		timeAttackBubble = gameObject.GetComponentInChildren<TimeAttackBubble>();

		launcher = gameObject.GetComponent<Launcher>();

		sharpShooterBubble.myStart();
		timeAttackBubble.myStart();

		
		UpdateMoneyValues();

		// Clears every strike mark; only a three-entry display has a third one.
		strikeDisplay.strikes[0].active = false;
		strikeDisplay.strikes[1].active = false;
		if(strikeDisplay.strikes.Length > 2)
		{
			strikeDisplay.strikes[2].active = false;
		}
		
		// zenBubble is hidden in every mode; Zen also hides the score and best-score objects.
		if(gameHandler.CurrentGameMode == GameHandler.GameMode.Zen)
		{
			bestScore.gameObject.SetActiveRecursively(false);
			yourScore.gameObject.SetActiveRecursively(false);
			score.SetActiveRecursively(false);
			hiscore.SetActiveRecursively(false);
			zenBubble.gameObject.SetActiveRecursively(false);
		}
		else
		{
			zenBubble.gameObject.SetActiveRecursively(false);
		}
		
		if(gameHandler.CurrentGameMode == GameHandler.GameMode.Arcade)
		{
			if(GameValues.arcadeLives == 2)
			{
				xxx.gameObject.SetActiveRecursively(false);
				xx.gameObject.SetActiveRecursively(true);
			}
			else
			{
				xxx.gameObject.SetActiveRecursively(true);
				xx.gameObject.SetActiveRecursively(false);
			}
		}
		else
		{
			xxx.gameObject.SetActiveRecursively(false);
			xx.gameObject.SetActiveRecursively(false);	
		}
		
		// Registers this object's camera as the last entry of the UI manager's camera list with
		// its own culling mask and unlimited ray depth, so these HUD buttons can receive input.
		UIManager uiManager = FindObjectOfType(typeof(UIManager)) as UIManager;
		uiManager.AddCamera(camera, camera.cullingMask, float.PositiveInfinity, uiManager.uiCameras.Length);
		
		objectPool = ObjectPool.GetInstance;

		// Built only after the buttons it references are assigned.
		InitTutorialDict();
		
		// Control Style Stuff
		int flip = GameValues.LoadIntPref(GameValues.CONTROL_FLIP_PARAM);
		// The layout is applied now and applied again one frame later by postStartUpdateControls.
		SetControls();
		StartCoroutine(postStartUpdateControls());
	}
	
	// Disables the ui for cashplay
	public void UpdateForCashplay()
	{
		EnablePauseButton(false);
		storeButton.gameObject.SetActive(false);
		storeSaleIcon.gameObject.SetActive(false);
		trophyButton.gameObject.SetActive(false);
		earnBucksButton.SetActive(false);
		bombCounter.gameObject.SetActive(false);
	}

    /// <summary>
    /// While a cashplay session is connected the pause button stays hidden, whatever en is.
    /// </summary>
    public void EnablePauseButton(bool en)
    {
        if (GameHandler.GetInstance.cashplayConnected)
        {
            pauseButton.gameObject.SetActive(false);
        }
        else
        {
            pauseButton.gameObject.SetActive(en);
        }
    }
	
	/// <summary>
	/// Reapplies SetControls one frame after myStart started it.
	/// </summary>
	private IEnumerator postStartUpdateControls()
	{
		yield return null;
		SetControls();
	}
	
	/// <summary>
	/// Puts the number of new trophies on a badge next to the trophy button, creating the badge on
	/// first use.
	/// </summary>
	public void UpdateTrophyBadge()
	{
		int newTrophyCount = TrophyPopup.GetNewTrophyCount();
		
        if (newTrophyCount > 0)
        {
			if(trophyBadge == null)
			{
				trophyBadge = Instantiate(badgePrefab, Vector3.zero, Quaternion.identity) as BadgeScript;					
			}
			// The offset from the button's world position is 0.22 in x, minus 0.24 in y and minus
			// 0.5 in z; parenting the badge to the button afterwards makes it follow the button.
			Vector3 badgePos = new Vector3(trophyButton.transform.position.x + 0.22f,trophyButton.transform.position.y -0.24f , trophyButton.transform.position.z -0.5f);
        	trophyBadge.Initialize(badgePos, "HudPopup", newTrophyCount, new Vector3(.65f,.65f,.65f));	
			trophyBadge.transform.parent = trophyButton.transform;
        }
		
	}
	
	/// <summary>
	/// Returns the buyable item count. With recalc true the count comes from
	/// CalculateHowManyBuyable in place of the stored GetHowManyBuyable value, though the stored
	/// call still runs first.
	/// </summary>
	public int UpdateStoreBadge(bool recalc)
	{
		int newStoreItems = SampleStoreManager.GetHowManyBuyable();
		if(recalc)
		{
			newStoreItems = SampleStoreManager.CalculateHowManyBuyable();
		}
		
		if(newStoreItems > 0)
		{
			if(storeBadge == null)
			{
				storeBadge = Instantiate(badgePrefab, Vector3.zero, Quaternion.identity) as BadgeScript;					
			}
			Vector3 badgePos = new Vector3(storeButton.transform.position.x + 0.22f,storeButton.transform.position.y -0.24f , storeButton.transform.position.z -0.5f);
        	storeBadge.Initialize(badgePos, "HudPopup", newStoreItems, new Vector3(.65f,.65f,.65f));	
			storeBadge.transform.parent = storeButton.transform;
        }
		return newStoreItems;
	}
	
	/// <summary>
	/// Unlike the trophy and store badges, this badge is deactivated when count drops to 0 and
	/// reactivated when it rises again.
	/// </summary>
	public void UpdateMysteryBadge(int count)
	{
		if(count > 0)
        {
			if(mysteryBadge == null)
			{
				mysteryBadge = Instantiate(badgePrefab, Vector3.zero, Quaternion.identity) as BadgeScript;					
			}
			else
			{
				mysteryBadge.gameObject.SetActiveRecursively(true);
			}
			Vector3 badgePos = new Vector3(questionMarks.position.x,questionMarks.position.y ,questionMarks.position.z);
        	mysteryBadge.Initialize(badgePos, "HudPopup", count, new Vector3(.65f,.65f,.65f));	
			mysteryBadge.transform.parent = questionMarks.transform;
        }
		else if (mysteryBadge != null)
		{
			mysteryBadge.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Same pattern as UpdateMysteryBadge, anchored at buckSpawn.
	/// </summary>
	public void UpdateBuckBadge(int count)
	{
		if(count > 0)
        {
			if(buckBadge == null)
			{
				buckBadge = Instantiate(badgePrefab, Vector3.zero, Quaternion.identity) as BadgeScript;					
			}
			else
			{
				buckBadge.gameObject.SetActiveRecursively(true);
			}
			Vector3 badgePos = new Vector3(buckSpawn.position.x, buckSpawn.position.y, buckSpawn.position.z);
        	buckBadge.Initialize(badgePos, "HudPopup", count, new Vector3(.65f,.65f,.65f));	
			buckBadge.transform.parent = buckSpawn.transform;
        }
		else if(buckBadge != null)
		{
			buckBadge.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Animates by default.
	/// </summary>
	public void UpdateCoinBoost(int multiplier)
	{
		UpdateCoinBoost(multiplier, true);
    }
	
	public void UpdateCoinBoost(int multiplier, bool animated)
	{
		// Only 1 to 5 and 10 change the toggle; any other multiplier leaves the shown state as it
		// is, yet still updates the stored record and the coin's scale below.
		if(multiplier == 1)
		{
			coinMultiplier.SetToggleState(0);	
		}
		else if(multiplier == 2)
		{
			coinMultiplier.SetToggleState(1);	
		}
		else if(multiplier == 3)
		{
			coinMultiplier.SetToggleState(2);	
		}
		else if(multiplier == 4)
		{
			coinMultiplier.SetToggleState(3);	
		}
		else if(multiplier == 5)
		{
			coinMultiplier.SetToggleState(4);	
		}
		else if(multiplier == 10)
		{
			coinMultiplier.SetToggleState(5);	
		}
		
		// The stored record starts at 0, so a first multiplier of 1 starts the analytics
		// progression and each later new maximum, for example 2 then 3, is logged as a step.
		// Repeats and lower values log nothing.
		int maxComboEver = KeychainPrefs.GetInt(maxComboEverParam, 0);
		if (multiplier > maxComboEver)
		{
			Debug.Log("Yerdy - Yerdy.LogPlayerProgression, coin multiplier " + multiplier);
			if (multiplier == 1)
			{
				Yerdy.StartPlayerProgression("CoinMultiplier", multiplier.ToString());
			}
			else
			{
				Yerdy.LogPlayerProgression("CoinMultiplier", multiplier.ToString());
			}
			KeychainPrefs.SetInt(maxComboEverParam, multiplier);
		}
	
		// Animate Coin
		
		ThrobbingIcon coinThrober = coinMultiplierCoin.GetComponent<ThrobbingIcon>();
		coinThrober.StopThrob();
		
		// With multiplier 10 the resting scale is 1.7. The throb peak is 1.8 plus the amount above
		// normal, so it is 1.8 for most multipliers and 2.5 for 10.
		float scale = multiplier != 10 ? coinMultiplierCoinNormalScale : coinMultiplierCoinMaxValueScale;

		if(animated && coinThrober) 
		{
			// startScale is 1 while Throb is started and is set to the resting scale afterwards.
			coinThrober.startScale = new Vector3(coinMultiplierCoinNormalScale, coinMultiplierCoinNormalScale, coinMultiplierCoinNormalScale);
			coinThrober.Throb(2.5f, 3.0f, (1.8f + scale - coinMultiplierCoinNormalScale));
			coinThrober.startScale = new Vector3(scale, scale, scale);
		}
		else
		{
			// Without animation the coin goes straight to its resting scale.
			coinMultiplierCoin.transform.localScale = new Vector3(scale, scale, scale);
			
		}
	}
	
	/// <summary>
	/// Takes the next projectile from the pool, marks it as shown in the HUD, moves it to the HUD
	/// layer at scale 0.15, and half a second later places it at the object named
	/// SharpShooterItemDest. A null from the pool does nothing.
	/// </summary>
	public void ShowCurrProjectileForSharpShooter()
	{
		Projectile currProjectile;
		currProjectile = objectPool.GetNewProjectile();
		if(currProjectile != null)
		{
			currProjectile.myState = Projectile.ProjectileState.InHud;
	        currProjectile.gameObject.layer = gameObject.layer;
	        currProjectile.transform.localScale = new Vector3(0.15f, 0.15f, 0.15f);
			StartCoroutine(WaitAndShowProj(currProjectile, "SharpShooterItemDest"));
		}
	}
	
	/// <summary>
	/// Same as ShowCurrProjectileForSharpShooter but aimed at the object named TimeItemDest.
	/// </summary>
	public void ShowCurrProjectileForTimeAttack()
	{
		Projectile currProjectile;
		currProjectile = objectPool.GetNewProjectile();
		if(currProjectile != null)
		{
			currProjectile.myState = Projectile.ProjectileState.InHud;
	        currProjectile.gameObject.layer = gameObject.layer;
	        currProjectile.transform.localScale = new Vector3(0.15f, 0.15f, 0.15f);
			StartCoroutine(WaitAndShowProj(currProjectile, "TimeItemDest"));
		}
	}
	
	/// <summary>
	/// When no object has the destination name, the projectile keeps its current position and
	/// physics.
	/// </summary>
	public IEnumerator WaitAndShowProj(Projectile currProjectile, string destination)
	{
		yield return new WaitForSeconds(0.5f);
		GameObject dest = GameObject.Find(destination);
		if(dest)
		{
			currProjectile.transform.position = dest.transform.position;
			// Zeroing velocity and making the body kinematic keeps the shown projectile from
			// moving under physics.
			currProjectile.rigidbody.velocity = Vector3.zero;		
			currProjectile.rigidbody.isKinematic = true;

			GameValues.HUDObjectPosition projectilePositionInfo = null;
			// The first entry in sharpshooterHudObjectPositions whose type matches supplies the
			// offset, scale and rotation. The same table serves the time-attack destination, and a
			// type with no entry keeps scale 0.15.
			foreach(GameValues.HUDObjectPosition info in GameValues.sharpshooterHudObjectPositions)
			{
				if(info.type == currProjectile.projectileType)
				{
					projectilePositionInfo = info;
					break;
				}
			}

			if(projectilePositionInfo != null)
			{
				currProjectile.transform.position += projectilePositionInfo.offset;
				currProjectile.transform.localScale = projectilePositionInfo.scale;
				currProjectile.transform.localRotation = projectilePositionInfo.rotation;
			}			
		}
		
	}
	
	
	public void HideGameplayElements()
	{
	}
	
	public void UnHideGameplayElements()
	{
	}

	void ChangePauseMenuItemsLayer(int newLayer)
	{

	}

	/// <summary>
	/// Gates PopupOffers and EarnBucksClicked; it is false while paused and for 0.2 s after the
	/// pause menu closes.
	/// </summary>
	bool cerealBoxEnabled = true;
	/// <summary>
	/// The layer argument is passed only to ChangePauseMenuItemsLayer.
	/// </summary>
	public void PauseMenuOpened(int newLayer)
	{
		cerealBoxEnabled = false;
		ChangePauseMenuItemsLayer(newLayer);

		if (bombCounter != null)
		{
			bombCounter.EnableButton(false);
		}

		isPaused = true;
	}

	/// <summary>
	/// The bomb button and isPaused are restored at once. The cereal box waits 0.2 s through
	/// ReenableCerealBoxAfterPause, so a tap that lands just after closing does not open offers.
	/// </summary>
	public void PauseMenuClosed()
	{
		ChangePauseMenuItemsLayer(LayerMask.NameToLayer("HudPopup"));


		if (bombCounter != null)
		{
			bombCounter.EnableButton(true);
		}

		isPaused = false;

		StartCoroutine(ReenableCerealBoxAfterPause());
	}

	IEnumerator ReenableCerealBoxAfterPause()
	{
		yield return new WaitForSeconds(0.2f);

		cerealBoxEnabled = true;
	}
	
	/// <summary>
	/// Shows the current buck total in the short form from stringForCashValue.
	/// </summary>
	public void UpdateMoneyValues()
	{
        buckButton.Text = stringForCashValue(GameValues.GetCurrentBuckAmount());
	}

	/// <summary>
	/// With Decimals fixed at 0, power is 1 and every division is integer division. From 100000 up
	/// the result is whole millions plus whole thousands, so 1234567 gives 1M234K and 1000000 gives
	/// 1M0K. Below that the number is written with group separators, so 12345 gives 12,345 in an
	/// English culture.
	/// </summary>
	public static string stringForCashValue(int intValue)
   {
		int Decimals = 0;
		float power = Mathf.Pow(10, Decimals);
		float neatValue;
		int divider = 1;
		string suffix = string.Empty;
		if (intValue >= 100000)
		{
		    divider = 1000000;
		    suffix = "M";
		    int value = (intValue  * (int)power) / divider;
		    neatValue = value / power;
		    string cashString = string.Empty;
		    // From 100000 to 999999 the millions part is 0 and is left out, so 150000 gives 150K.
		    if (neatValue > 0)
		    {
		        cashString = neatValue + suffix;
		    }
		
		    int remainder = intValue % 1000000;
		    divider = 1000;
		    value = (remainder * (int)power) / divider;
		    neatValue = value / power;
		    cashString = cashString + neatValue + "K";
		    return cashString;
		}
		intValue = (intValue * (int)power) / divider;
		neatValue = intValue / power;
		// The "#,#" format gives an empty string for 0, and the check below turns that into "0".
		string s = string.Format("{0:#,#}", neatValue);
		if (s == string.Empty)
		{
		    s = "0";
		}
		return s + suffix;
   }
	
	/// <summary>
	/// Waits 2 s, as the existing note says, then projects the 3D cereal box to screen with the
	/// main camera. It converts that point back to world space with this object's camera at its
	/// near clip plane and keeps the button's original z.
	/// </summary>
	public IEnumerator FixCerealButtonAligment(GameObject cerealBox3d)
	{
		yield return new WaitForSeconds(2.0f); // We need to wair for the ui camera to be in place before we calculate the position right...
		Vector3 screenPos = Camera.main.WorldToScreenPoint(cerealBox3d.transform.position);
		Debug.Log("3d Cereal box is located here on screen: " + screenPos);
		
		Vector3 origPos = cerealBoxButton.gameObject.transform.position;
		Vector3 buttonScreenPos =GetComponent<Camera>().WorldToScreenPoint(cerealBoxButton.gameObject.transform.position); 
		Debug.Log("Cereal box button is located here on screen: " + buttonScreenPos +  ", button position vector: " + cerealBoxButton.gameObject.transform.position + ", local pos = "+ cerealBoxButton.gameObject.transform.localPosition);
		
		Vector3 newPositionOfButton = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(screenPos.x,screenPos.y,camera.nearClipPlane));
		newPositionOfButton.z = origPos.z;
			
		cerealBoxButton.gameObject.transform.position = newPositionOfButton;
		Debug.Log("Cereal box button new position: " + newPositionOfButton + ", localPos = " + cerealBoxButton.gameObject.transform.localPosition);
	}
		
	/// <summary>
	/// Does nothing while cerealBoxEnabled is false. Otherwise the one kept offers popup is created
	/// if needed and activated on the HudPopup layer.
	/// </summary>
	public void PopupOffers()
	{
		if (cerealBoxEnabled)
		{
			if (!offersPopup)
			{
				offersPopup = PopupManager.GetInstance.CreateOffersPopup();
				offersPopup.Activate(gameObject, LayerMask.NameToLayer("HudPopup"), 0.95f);
			}
			else
			{
				offersPopup.Activate(gameObject, LayerMask.NameToLayer("HudPopup"), 0.95f);
			}
		}
	}
	
	/// <summary>
	/// A cereal box tap opens offers without the event logging that EarnBucksClicked does.
	/// </summary>
	private void FreeBucksDelegate(ref POINTER_INFO pointer)
	{
		if(pointer.evt == GameValues.buttonPressedType)
		{	
			PopupOffers();
		}
	}
	
	void EarnBucksClicked()
	{
		if (cerealBoxEnabled)
		{
			StatsTracking.logEvent("newEarnBucksClicked");
			PopupOffers();
		}
	}
	
	/// <summary>
	/// Hides the earn-bucks button and brings it back after 60 s of scaled time.
	/// </summary>
	public void HideEarnBucksOnView()
	{
		earnBucksButton.SetActive(false);
		StartCoroutine(HideEarnBucks());
	}
	
	private IEnumerator HideEarnBucks()
	{
		yield return new WaitForSeconds(60.0f);
		earnBucksButton.SetActive(true);
	}
	
	/// <summary>
	/// Ignored while a cashplay session is connected; otherwise opens the dollar popup with a
	/// source tag built from the mode, for example Game_Arcade.
	/// </summary>
	private void BuckButtonDelegate(ref POINTER_INFO pointer)
	{
		if(pointer.evt == GameValues.buttonPressedType)
		{
			if (GameHandler.GetInstance.cashplayConnected)
			{
				return;
			}
			
			DollarMoneyPopup popup = gameHandler.GetPopupManager.CreateDollarMoneyPopup("Game_" + gameHandler.CurrentGameMode.ToString(), true);
			// Cancelling the popup may reload the game scene through CheckIfNoAdsPurchased.
			popup.cancelClickDelegate = CheckIfNoAdsPurchased;
		}
	}
	
	/// <summary>
	/// Reloads the game scene only when the handler still exists, the HUD uses its shrunk layout
	/// and ads have been bought.
	/// </summary>
	private void CheckIfNoAdsPurchased()
	{
		if(gameHandler && gameHandler.usingShrunkHud && GameData.GetInstance.adsPurchased)
		{
			gameHandler.GetGameData.nextSceneToLoad = GameValues.gameScene;
			gameHandler.GetGameData.sceneComingFrom = GameValues.gameScene;
			gameHandler.LoadScene();
		}
	}
	
    /// <summary>
    /// Does nothing during the first-run tutorial. Otherwise it destroys the Launcher component,
    /// saves active projectiles and the mystery box, logs the navigation and loads the trophy
    /// scene.
    /// </summary>
    private void TrophyButtonDelegate(ref POINTER_INFO pointer)
    {
		if (pointer.evt == GameValues.buttonPressedType)
		{
			if(Tutorial.instance.IsDoingFirstRun)
			{
				return;
			}

			if(launcher != null)
			{
				Destroy(launcher);
			}
			gameHandler.SaveActiveProjectiles();
    		gameHandler.SaveMysteryBox();            
			
			StatsTracking.logEvent("Navigation", "Navigation", "Game to Trophy Wall");
			LoadScene(GameValues.trophyScene);
		}
    }
	
	/// <summary>
	/// Blocked during the first-run tutorial; coin sounds are force-stopped before the pause menu
	/// toggles.
	/// </summary>
	private void PauseButtonDelegate(ref POINTER_INFO pointer)
    {
		if (pointer.evt == GameValues.buttonPressedType)
		{
            if(Tutorial.instance.IsDoingFirstRun)
            {
                return;
            }

			if(CoinSoundControl.instance != null)
			{
				CoinSoundControl.instance.ForceStop();
			}
			gameHandler.GetPopupManager.TogglePauseMenu(gameHandler);
		}
	}

	/// <summary>
	/// Tap handler for the bomb counter; it returns true only when a bomb went off. The guards run
	/// in order: a running bomb tutorial is closed in place of detonating, an ongoing detonation,
	/// pause or the first-run tutorial blocks the tap, and an empty bomb supply brings up a
	/// purchase dialog.
	/// </summary>
	private bool BombButtonDelegate()
	{
		 if (Tutorial.instance.IsBombTutorialRunning())
        {
            Tutorial.instance.CloseTutorial();
            return false;
        }

        if (gameHandler.isDetonatingBombs)    // Guard against rapid clicking.
        {
            return false;
        }
		
        if (isPaused || Tutorial.instance.IsDoingFirstRun)
        {
            return false;
        }
        
        if (GameValues.GetCurrentBombCount() <= 0)
        {
            DialogYesNo myDialog = gameHandler.GetPopupManager.YesNoPopup("Would you like to buy more bombs?", "No Bombs");
			myDialog.yesClickDelegate = BuyBombsYesPressed;
			myDialog.cancelClickDelegate = BuyBombsDismissed;
            return false;
        }

		// The hint appears when the detonation found nothing to blow up, the last successful bomb
		// was more than 5 s ago and not every tutorial has been seen. With lastBombUse starting at
		// 0, the time condition holds once 5 s of game time have passed.
		bool retVal = DetonateBomb();
        // to make sure it is new user and they missed the click. show the big speech bubble with tutorial dismissable.
        if(!retVal && Mathf.Abs(Time.time - lastBombUse) > 5 && !GameValues.HasSeenAllTutorials())
        {
            Tutorial.instance.ShowMessage(GameValues.TUT_BOMB_BAD);
        }
		
		return retVal;
	}

	/// <summary>
	/// When BlowUpProjectiles reports success, it records one bomb use, checks the bombs-used
	/// achievement, stamps lastBombUse and logs the action if a session handler exists. The result
	/// passes straight through.
	/// </summary>
	public  bool DetonateBomb()
	{
		bool detonated = gameHandler.BlowUpProjectiles();
		
		if(detonated)
		{
			GameValues.SaveBombsUsedCount(1);
			Achievements.GetInstance().CheckBombsUsed();
			
			lastBombUse = Time.time;
			
			if(SessionMHandler.Instance != null)
				SessionMHandler.Instance.LogAction("bomb");
		}
		return detonated;
	}
	
	void BuyBombsDismissed()
	{
		StatsTracking.logEvent("Upsell Dialog", "In Game Bombs", "no pressed");	
	}
	
	/// <summary>
	/// Opens the store on the powerups page after destroying the Launcher and saving projectiles
	/// and the mystery box.
	/// </summary>
	void BuyBombsYesPressed()
	{
		if(launcher != null)
		{
			Destroy(launcher);
		}
		GameData.GetInstance.preselectStorePage = StoreCustomizationButton.ItemType.Powerups;
		gameHandler.SaveActiveProjectiles();
		gameHandler.SaveMysteryBox();
		StatsTracking.logEvent("Upsell Dialog", "In Game Bombs", "yes pressed");
		StatsTracking.LogStoreEnter("OutOfBombs");
		LoadScene(GameValues.storeScene);	
	}
	
    /// <summary>
    /// Blocked while cashplay is connected and during the first-run tutorial. The click sound plays
    /// only while storeSoundPlaying is false, and playing it sets that flag.
    /// </summary>
    private void StoreButtonDelegate(ref POINTER_INFO pointer)
    {
		if (pointer.evt == GameValues.buttonPressedType)
		{
			if (GameHandler.GetInstance.cashplayConnected)
			{
				return;
			}
			
            if (Tutorial.instance.IsDoingFirstRun)
            {
                return;
            }

            if (launcher != null)
			{
				Destroy(launcher);
			}

			if(storeButtonSound && !storeSoundPlaying)
			{
				SoundManager.GetInstance.PlaySound(storeButton.audio, storeButtonSound);
				storeSoundPlaying = true;
			}
			
            // The store opens on the female outfits page for the female plumber model and on the
            // outfits page for any other model.
            if (gameHandler.GetGameData.currentModel == Outfit.CharacterModel.FemalePlumber)
            {
                gameHandler.GetGameData.preselectStorePage = StoreCustomizationButton.ItemType.OutfitsFemale;
            }
            else
            {
				gameHandler.GetGameData.preselectStorePage = StoreCustomizationButton.ItemType.Outfits;
            }

            gameHandler.SaveActiveProjectiles();
    		gameHandler.SaveMysteryBox();
			
			StatsTracking.logEvent("Navigation", "Navigation", "Game to Store");
			StatsTracking.LogStoreEnter("Game"+gameHandler.CurrentGameMode);

			// WaitForSeconds runs on scaled time, so with timeScale 0 the delayed load would never
			// happen; in that case the scene loads at once. The coroutine is started by name, so
			// the string must match StoreWithDelay.
			if (Time.timeScale != 0)
			{
				StartCoroutine("StoreWithDelay");
			}
			else
			{
				LoadScene(GameValues.storeScene);
			}
		}
    }
	
	bool storeSoundPlaying = false;
	
	private IEnumerator StoreWithDelay()
	{
		yield return new WaitForSeconds(0.5f);
		LoadScene(GameValues.storeScene);
	}
	
    /// <summary>
    /// Ignored while cashplay is connected. Otherwise it asks whether to reset the high score, with
    /// this object set as the popup's messageReceiver.
    /// </summary>
    private void HighScoreButtonDelegate(ref POINTER_INFO pointer)
    {
		if (pointer.evt == GameValues.buttonPressedType)
		{
			if (GameHandler.GetInstance.cashplayConnected)
			{
				return;
			}
			
            PopupManager popup = PopupManager.GetInstance;
            popup.messageReceiver = gameObject;
            popup.YesNoPopup("Reset high score?", "Clear Highscore");  
        }
    }

    /// <summary>
    /// Only the answer "Yes" resets the stored high score of the current mode.
    /// </summary>
    public void PromptClicked(string buttonClicked)
    {
        if (buttonClicked == "Yes")
        {
            Debug.Log("resetting high score");
            ResetCurrentHighScore();
        }
    }
    
    /// <summary>
    /// Deactivates the trophy and store buttons, each only after its own audio source has stopped,
    /// so a click sound that is already playing is not cut off.
    /// </summary>
    public void DisableButtons()
    {
        StartCoroutine(DisableButtonsAfterSound());
    }

    public IEnumerator DisableButtonsAfterSound()
    {
        while (trophyButton.audio.isPlaying)
        {
            yield return null;
        }
        trophyButton.gameObject.active = false;

        while(storeButton.audio.isPlaying)
        {
            yield return null;
        }
        storeButton.gameObject.active = false;
    }

    /// <summary>
    /// Stops the time-attack and trophy throbs and the mystery box, records the target scene with
    /// the game scene as origin, then lets the game handler do the load.
    /// </summary>
    private void LoadScene(string sceneToLoad)
    {
        if (timeAttackBubble != null)
        {
            ThrobbingIcon icon = timeAttackBubble.GetThrobbable();
            if (icon != null)
            {
                icon.StopThrob();
            }
        }

        ThrobbingIcon trophyThrob = trophyButton.GetComponent<ThrobbingIcon>();
        if (trophyThrob != null)
        {
            trophyThrob.StopThrob();
        }
        EZAnimator.instance.Stop(trophyThrob);

        objectPool.StopMysteryBox();
        gameHandler.GetGameData.nextSceneToLoad = sceneToLoad;
        gameHandler.GetGameData.sceneComingFrom = GameValues.gameScene;
        gameHandler.LoadScene();
    }

    /// <summary>
    /// Loads the level named Load after 2 s of scaled time.
    /// </summary>
    private IEnumerator WaitThenLoad()
    {
        yield return new WaitForSeconds(2.0f);

        Application.LoadLevel("Load");
    }

	/// <summary>
	/// Per-mode counters with plain accessors. Within this class only scoreThisGame changes,
	/// through IncrementCurrentScore and ResetAllScores, and ArcadeStrikes reads ArcadeStrikesLeft.
	/// </summary>
	public int ZenShotsMissed { get { return zenShotsMissed; } set { zenShotsMissed = value; } }

	public int ZenShotsMade { get { return zenShotsMade; } set { zenShotsMade = value; } }
	
	int zenShotsMissed;
	
	int zenShotsMade;
	
	public int ArcadeShotsMade { get { return arcadeShotsMade; } set { arcadeShotsMade = value; } }
	
	public int arcadeStrikes;
	int arcadeShotsMade;
	
	public int ArcadeStrikesLeft { get { return arcadeStrikesLeft; } set { arcadeStrikesLeft = value; } }
	
	int arcadeStrikesLeft;
	
	public int SharpShooterShotsLeft { get { return sharpShooterShotsLeft; } set { sharpShooterShotsLeft = value; } }
	
	int sharpShooterShotsLeft;
	
	public int SharpShooterShotsHit { get { return sharpShooterShotsHit; } set { sharpShooterShotsHit = value; } }
	
	int sharpShooterShotsHit;
	
	public int TimeAttackShotsMade{ get { return timeAttackShotsMade; } set { timeAttackShotsMade = value; } }
	
	int timeAttackShotsMade = 0;
	
	public int TimeAttackShotsMissed{ get { return timeAttackShotsMissed; } set { timeAttackShotsMissed = value; } }
	int timeAttackShotsMissed = 0;
	
	public float TimeAttackStartTime { get { return timeAttackStartTime; } set { timeAttackStartTime = value; } }
	
	float timeAttackStartTime;
	
	public int TimeAttackTimeLeft { get { return timeAttackTimeLeft; } set { timeAttackTimeLeft = value; } }
	
	int timeAttackTimeLeft;
	
	public int CoinsCollected { get { return coinsCollected; } set { coinsCollected = value; } }
	
	int coinsCollected = 0;
	
	public int DollarsCollected { get { return dollarsCollected; } set { dollarsCollected = value; } }
	
	int dollarsCollected;
	
	public int ScoreThisGame { get { return scoreThisGame; } set { scoreThisGame = value; } }
	
	int scoreThisGame;
	
	/// <summary>
	/// Lifetime best scores for the current level and projectile; GetSavedInfo loads them and
	/// IncrementCurrentScore raises them.
	/// </summary>
	int lifetimeHighScoreSS;
	public int LifetimeHighScoreSS { get { return lifetimeHighScoreSS; } }
	
	int arcadeLifetimeHighScore;
	public int ArcadeLifetimeHighScore { get { return arcadeLifetimeHighScore; } }
	
	int lifetimeHighScoreTA;
	public int LifetimeHighScoreTA { get { return lifetimeHighScoreTA; } }
	
	/// <summary>
	/// Limits the "New High Score!" text to once while it stays true; nothing here resets it.
	/// </summary>
	public bool firstHighscore;
	
	/// <summary>
	/// SetControls moves these so they sit beside the bomb button on whichever side it is placed.
	/// </summary>
	public GameObject bombButtonChildren;
	public GameObject bombButtonChildren2;
	
	/// <summary>
	/// Tutorial targets reached through TUTORIAL_OBJECTS.
	/// </summary>
	public GameObject tutorialMultiplier;
	public GameObject tutorialCoinMeter;
	public GameObject tutorialMysteryMeter;
	public GameObject tutorialMultiAndBomb;
	
	/// <summary>
	/// Filled by InitTutorialDict inside myStart and null until then.
	/// </summary>
	public Dictionary<string, GameObject> TUTORIAL_OBJECTS;
	
	/// <summary>
	/// Loads the stored best for the current mode into its field and into the best-score text; Zen
	/// loads nothing. The key is the level name, a dash, the projectile type, a dash, then
	/// ArcadeHighscore, SharpShooterHighscore or TimeAttackHighscore.
	/// </summary>
	private void GetSavedInfo()
    {
		if(gameHandler.CurrentGameMode == GameHandler.GameMode.Arcade)
		{
	        arcadeLifetimeHighScore = KeychainPrefs.GetInt(gameHandler.GetGameData.levelNameToLoad + "-" + gameHandler.GetGameData.projectileTypeToSpawn + "-ArcadeHighscore");
			bestScore.Text = arcadeLifetimeHighScore.ToString();
		}
		else if(gameHandler.CurrentGameMode == GameHandler.GameMode.SharpShooter)
		{
	        lifetimeHighScoreSS = KeychainPrefs.GetInt(gameHandler.GetGameData.levelNameToLoad + "-" + gameHandler.GetGameData.projectileTypeToSpawn + "-SharpShooterHighscore");
			bestScore.Text = lifetimeHighScoreSS.ToString();
		}
		else if(gameHandler.CurrentGameMode == GameHandler.GameMode.TimeAttack)
		{
	        lifetimeHighScoreTA = KeychainPrefs.GetInt(gameHandler.GetGameData.levelNameToLoad + "-" + gameHandler.GetGameData.projectileTypeToSpawn + "-TimeAttackHighscore");
			bestScore.Text = lifetimeHighScoreTA.ToString();
		}
    }
	
	/// <summary>
	/// Adds score to this game's total. For the current mode, once the total reaches or ties the
	/// stored best, it becomes the new best: the best text turns green, achieveNewHighscore is set
	/// and the value is saved. All three stored bests are read on every call, whichever mode is
	/// running.
	/// </summary>
	public void IncrementCurrentScore(int score)
	{
		scoreThisGame += score;
        yourScore.Text = scoreThisGame.ToString();
		int highestScoreForLevel = KeychainPrefs.GetInt(gameHandler.GetGameData.levelNameToLoad + "-" + gameHandler.GetGameData.projectileTypeToSpawn + "-ArcadeHighscore");
		int highestScoreForLevelss = KeychainPrefs.GetInt(gameHandler.GetGameData.levelNameToLoad + "-" + gameHandler.GetGameData.projectileTypeToSpawn + "-SharpShooterHighscore");
		int highestScoreForLeveta = KeychainPrefs.GetInt(gameHandler.GetGameData.levelNameToLoad + "-" + gameHandler.GetGameData.projectileTypeToSpawn + "-TimeAttackHighscore");
		
		//CHECK HIGHSCORE FOR ARCADE MODE
		if(gameHandler.CurrentGameMode == GameHandler.GameMode.Arcade)
		{
			// A tie counts too: with a stored best of 40, reaching 40 already rewrites the key and
			// turns the text green.
			if(scoreThisGame >= highestScoreForLevel)
			{
				arcadeLifetimeHighScore = scoreThisGame;
				if(arcadeLifetimeHighScore <= scoreThisGame)
				{
					bestScore.Color = Color.green;
					achieveNewHighscore = true;
					// The "New High Score!" text shows at most once per game, through
					// firstHighscore, and never for a score of 0; a first ever score announces
					// itself.
					if(!firstHighscore && arcadeLifetimeHighScore != 0)
					{
						firstHighscore = true;
						gameHandler.GenericText("New High Score!");

					}
				}  
				else if(arcadeLifetimeHighScore >= scoreThisGame)
				{
					bestScore.Color = Color.white;
				}
				bestScore.Text = arcadeLifetimeHighScore.ToString();
		        KeychainPrefs.SetInt(gameHandler.GetGameData.levelNameToLoad + "-" + gameHandler.GetGameData.projectileTypeToSpawn + "-ArcadeHighscore", arcadeLifetimeHighScore);
			}
		}
		else if(gameHandler.CurrentGameMode == GameHandler.GameMode.SharpShooter)
		{
			if(scoreThisGame >= highestScoreForLevelss)
			{
				lifetimeHighScoreSS = scoreThisGame;
				if(lifetimeHighScoreSS <= scoreThisGame)
				{
					bestScore.Color = Color.green;
					achieveNewHighscore = true;
					if(!firstHighscore && lifetimeHighScoreSS != 0)
					{
						firstHighscore = true;
						gameHandler.GenericText("New High Score!");

					}
				}  
				else if(lifetimeHighScoreSS >= scoreThisGame)
				{
					bestScore.Color = Color.white;
				}
				bestScore.Text = lifetimeHighScoreSS.ToString();
		        KeychainPrefs.SetInt(gameHandler.GetGameData.levelNameToLoad + "-" + gameHandler.GetGameData.projectileTypeToSpawn + "-SharpShooterHighscore", lifetimeHighScoreSS);
			}
		}
		else if(gameHandler.CurrentGameMode == GameHandler.GameMode.TimeAttack)
		{
			if(scoreThisGame >= highestScoreForLeveta)
			{
				lifetimeHighScoreTA = scoreThisGame;
				if(lifetimeHighScoreTA <= scoreThisGame)
				{
					bestScore.Color = Color.green;
					achieveNewHighscore = true;
					if(!firstHighscore && lifetimeHighScoreTA != 0)
					{
						firstHighscore = true;
						gameHandler.GenericText("New High Score!");

					}
				}  
				else if(lifetimeHighScoreTA >= scoreThisGame)
				{
					bestScore.Color = Color.white;
				}
				bestScore.Text = lifetimeHighScoreTA.ToString();
		        KeychainPrefs.SetInt(gameHandler.GetGameData.levelNameToLoad + "-" + gameHandler.GetGameData.projectileTypeToSpawn + "-TimeAttackHighscore", lifetimeHighScoreTA);
			}
		}
		
		if(gameHandler.CurrentGameMode != GameHandler.GameMode.Zen)
		{
			// Score grows in steps, so each achievement is checked on the increment that crosses
			// its threshold and not on an exact value, however large the increment.
			if(scoreThisGame >= 100 && scoreThisGame - score < 100)
			{
				// Example: at 90 an increment of 20 gives 110; 110 is at least 100 while 90 is
				// below it, so score100 is checked once, and later increments start above 100 and
				// skip it.
				Achievements.GetInstance().CheckAchievement(Achievements.score100, 1, false);	
			}
			if(scoreThisGame >= 250 && scoreThisGame - score < 250)
			{
				Achievements.GetInstance().CheckAchievement(Achievements.score250, 1, false);	
			}
			if(scoreThisGame >= 1000 && scoreThisGame - score < 1000)
			{
				Achievements.GetInstance().CheckAchievement(Achievements.score1k, 1, false);	
			}
			if(scoreThisGame >= 10000 && scoreThisGame - score < 10000)
			{
				Achievements.GetInstance().CheckAchievement(Achievements.score10k, 1, false);	
			}
		}
	}
	
	/// <summary>
	/// Zeroes the in-memory scores and both score texts and stores 0 under the currentScore key;
	/// the per-level best keys are left as they are.
	/// </summary>
	public void ResetAllScores()
	{
		scoreThisGame = 0;
		lifetimeHighScoreSS = 0;
		arcadeLifetimeHighScore = 0;
		lifetimeHighScoreTA = 0;
		yourScore.Text = scoreThisGame.ToString();
		bestScore.Text = lifetimeHighScoreSS.ToString();
		KeychainPrefs.SetInt("currentScore", lifetimeHighScoreSS);
	}
	
	/// <summary>
	/// Writes 0 to the stored best of the current mode and shows 0. The lifetime field keeps its
	/// value, but the next IncrementCurrentScore compares against the stored 0 and overwrites the
	/// field with this game's total.
	/// </summary>
	public void ResetCurrentHighScore()
	{
		if(gameHandler.CurrentGameMode == GameHandler.GameMode.Arcade)
		{
			KeychainPrefs.SetInt(gameHandler.GetGameData.levelNameToLoad + "-" + gameHandler.GetGameData.projectileTypeToSpawn + "-ArcadeHighscore", 0);
		}
		else if (gameHandler.CurrentGameMode == GameHandler.GameMode.SharpShooter)
		{
			KeychainPrefs.SetInt(gameHandler.GetGameData.levelNameToLoad + "-" + gameHandler.GetGameData.projectileTypeToSpawn + "-SharpShooterHighscore", 0);
		}
		else if(gameHandler.CurrentGameMode == GameHandler.GameMode.TimeAttack)
		{
			KeychainPrefs.SetInt(gameHandler.GetGameData.levelNameToLoad + "-" + gameHandler.GetGameData.projectileTypeToSpawn + "-TimeAttackHighscore", 0);
		}
		
		bestScore.Text = "0";
	}
	
	/// <summary>
	/// Lights the used strikes from ArcadeStrikesLeft. On a three-slot display 3 left shows none
	/// and each lost life lights one more, up to all three at 0. On a two-slot display 2 left shows
	/// none, 1 the first and 0 both, while 3 changes nothing. Other values leave the marks
	/// untouched, and any exception is logged, not thrown.
	/// </summary>
	public void ArcadeStrikes()
	{
		try
		{
			if(ArcadeStrikesLeft == 3)
			{
				if(strikeDisplay.strikes.Length > 2)
				{
					strikeDisplay.strikes[0].active = false;
					strikeDisplay.strikes[1].active = false;
					strikeDisplay.strikes[2].active = false;
				}
			}
			else if(ArcadeStrikesLeft == 2)
			{
				if(strikeDisplay.strikes.Length > 2)
				{
					strikeDisplay.strikes[0].active = true;
					strikeDisplay.strikes[1].active = false;
					strikeDisplay.strikes[2].active = false;
				}
				else
				{
					strikeDisplay.strikes[0].active = false;
					strikeDisplay.strikes[1].active = false;
				}
			}
			else if(ArcadeStrikesLeft == 1)
			{
				if(strikeDisplay.strikes.Length > 2)
				{
					strikeDisplay.strikes[0].active = true;
					strikeDisplay.strikes[1].active = true;
					strikeDisplay.strikes[2].active = false;
				}
				else
				{
					strikeDisplay.strikes[0].active = true;
					strikeDisplay.strikes[1].active = false;
				}
			}
			else if(ArcadeStrikesLeft == 0)
			{
				if(strikeDisplay.strikes.Length > 2)
				{
					strikeDisplay.strikes[0].active = true;
					strikeDisplay.strikes[1].active = true;
					strikeDisplay.strikes[2].active = true;
				}
				else
				{
					strikeDisplay.strikes[0].active = true;
					strikeDisplay.strikes[1].active = true;
					
				}
			}
		}
		catch(System.Exception e)
		{
			Debug.LogError("ERROR " + e);
		}
	}

	/// <summary>
	/// Flips the saved preference between 1 and 0, so any stored value other than 1 becomes 1, and
	/// then lays out the controls again.
	/// </summary>
	public void SwitchControls()
	{
		int flip = GameValues.LoadIntPref(GameValues.CONTROL_FLIP_PARAM);
		if (flip == 1)
		{
			GameValues.SaveIntPref(GameValues.CONTROL_FLIP_PARAM, 0);
		}
		else
		{
			GameValues.SaveIntPref(GameValues.CONTROL_FLIP_PARAM, 1);
		}
		SetControls();
	}
	
	/// <summary>
	/// A saved flip of 1 puts the bomb button bottom-right and pause bottom-left; any other value
	/// does the reverse. Each button gets its anchor, screen alignment and screen offset, the
	/// bomb's companion objects, the tutorial arrow and HUDMulliganDestination are moved to match,
	/// and both placements are then reapplied.
	/// </summary>
	private void SetControls()
	{
		int flip = GameValues.LoadIntPref(GameValues.CONTROL_FLIP_PARAM);

		// Position Buttons
		EZScreenPlacement bombPlacement = bombCounter.GetComponent<EZScreenPlacement>();
		EZScreenPlacement.RelativeTo bombRelative = new EZScreenPlacement.RelativeTo(bombPlacement, bombPlacement.relativeTo);
		EZScreenPlacement pausePlacement = pauseButton.GetComponent<EZScreenPlacement>();
		EZScreenPlacement.RelativeTo pauseRelative = new EZScreenPlacement.RelativeTo(pausePlacement, pausePlacement.relativeTo);
		
		// Read before any change so the companion objects keep their y and z; only x is recomputed
		// below.
		Vector3 bombPos = bombButtonChildren.transform.position;
		Vector3 bombFlipPos = bombButtonChildren2.transform.localPosition;

		if(flip == 1)
		{			
			// set to left handed
			bombCounter.bombButton.Anchor = SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT;
			pauseButton.Anchor = SpriteRoot.ANCHOR_METHOD.BOTTOM_LEFT;
			
			// bomb btn
			bombRelative.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT;
			bombRelative.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM;
			bombPlacement.relativeTo = bombRelative;
			bombPlacement.screenPos.x = -5;
			bombPlacement.screenPos.y = 0;
			
			// pause btn
			pauseRelative.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT;
			pauseRelative.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM;
			pausePlacement.relativeTo = pauseRelative;
			pausePlacement.screenPos.x = 5;
			pausePlacement.screenPos.y = 5;
			
			Vector3 btnBomb = bombCounter.bombButton.transform.position;
			// The bomb button's position is read before the placements are reapplied at the end.
			// Here the children sit 0.95 to its left, while the default layout puts them 0.47 to
			// its right.
			bombButtonChildren.transform.position = new Vector3(btnBomb.x - (0.95f),bombPos.y,bombPos.z);
			bombButtonChildren2.transform.localPosition = new Vector3(3.40326f,bombFlipPos.y,bombFlipPos.z);
			bombTutorialArrow.transform.localPosition = new Vector3(-1.392128f, -7.561407f, -0.7999878f);
			bombTutorialArrow.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -44.16021f);

			GameObject ballDest = GameObject.Find("HUDMulliganDestination");
			if(ballDest != null)
			{
				// Mirrors the default layout's x and keeps z; skipped when no object has this
				// name.
				ballDest.transform.localPosition = new Vector3(-0.8f, 0.6f, ballDest.transform.localPosition.z);
			}
		}
		else
		{
			bombCounter.bombButton.Anchor = SpriteRoot.ANCHOR_METHOD.BOTTOM_LEFT;
			pauseButton.Anchor = SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT;

			// bomb btn
			bombRelative.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT;
			bombRelative.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM;
			bombPlacement.relativeTo = bombRelative;
			bombPlacement.screenPos.x = 5;
			bombPlacement.screenPos.y = 0;
			
			// pause btn
			pauseRelative.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT;
			pauseRelative.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM;
			pausePlacement.relativeTo = pauseRelative;
			pausePlacement.screenPos.x = -5;
			pausePlacement.screenPos.y = 5;
			
			Vector3 btnBomb = bombCounter.bombButton.transform.position;
			bombButtonChildren.transform.position = new Vector3(btnBomb.x + (0.47f),bombPos.y,bombPos.z);
			bombButtonChildren2.transform.localPosition = new Vector3(4.793301f,bombFlipPos.y,bombFlipPos.z);
			bombTutorialArrow.transform.localPosition = new Vector3(-4.523338f, -7.639511f, -0.7999878f);
			bombTutorialArrow.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 216.5209f);

			GameObject ballDest = GameObject.Find("HUDMulliganDestination");
			if(ballDest != null)
			{
				ballDest.transform.localPosition = new Vector3(0.8f, 0.6f, ballDest.transform.localPosition.z);
			}
		}

		// reposition on screen
		bombPlacement.PositionOnScreenRecursively();
		pausePlacement.PositionOnScreenRecursively();
	}
	
    /// <summary>
    /// Maps each tutorial key to the HUD object it points at, with four keys sharing the store
    /// button. The keys must be distinct, because the initializer calls Add, which throws on a
    /// repeated key.
    /// </summary>
    void InitTutorialDict()
    {
        TUTORIAL_OBJECTS = new Dictionary<string, GameObject>()
        {
            { GameValues.TUT_MULTIPLIER, tutorialMultiplier },
            { GameValues.TUT_COIN, tutorialCoinMeter },
            { GameValues.TUT_MYSTERY, tutorialMysteryMeter },
            { GameValues.TUT_BOMB, tutorialMultiAndBomb },
            { GameValues.TUT_GOT_TROPHY, trophyButton.gameObject },
            { GameValues.TUT_CRACK_BUCK, storeButton.gameObject },
            { GameValues.TUT_STORE_SREEN, storeButton.gameObject },
            { GameValues.TUT_ENOUGH_BUCKS, storeButton.gameObject },
            { GameValues.TUT_UNLOCK, storeButton.gameObject }
        };
    }
}
