using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Controls the trophy object.  Activates a trophy that sits in the middle
/// for a short period of time, showing off the trophy, then flies to its 
/// position in the the HUD trophy icon, and increments the trophy count.
/// </summary>
public class Trophy : MonoBehaviour {
	//Set to false when the game is not running so that no trophies get activated.
	public static bool inGameScene = true;

	/// <summary>
	/// How long the trophy is shown before it gets killed automatically.
	/// </summary>
	public float timeOut = 3;

	/// <summary>
	/// The destinations of the trophy, looked up when the trophy is activated
	/// </summary>
	static Transform dollarDestination;
	static Transform coinDestination;
	static Transform trophyDestination;
	static Transform trophyButtonDestination;
	static Transform coinMeterDestination;
	static Transform mysteryMeterDestination;
	
	static Transform dollarSpawn;
	static Transform mulliganDestination;
	static Transform genericPowerupDestination;

	Vector3 useDestination;
	
	/// <summary>
	/// Target scales for the pop in and disappear animations
	/// </summary>
	private Vector3 trophyBgTargetScale = new Vector3(0.8f, 0.8f, 0.8f);
	private Vector3 buckBgTargetScale   = new Vector3(0.8f, 0.8f, 0.6f);
	private Vector3 trophyTargetScale   = new Vector3(0.8f, 0.8f, 0.8f);
	private Vector3 buckTargetScale   = new Vector3(1, 1, 1);
	private Vector3 disappearScale = new Vector3(0, 0, 0);

	/** Probability that powerup will appear when dropped from freddy*/
	public float dropProbability = 0.1f;
	
	/**
	 * How much currency the player earns when the trophy is killed.
	 */
	public int dollarValue;
	
	/** Coin value of the trophy.
	 */ 	
	public int coinValue;

	/**
	 * The number of coin bubbles the trophy holds and the number of coins
	 * that get spawned for them when the trophy is killed.
	 */
	public int coinPouchBubbles = 0;
	/// <summary>
	/// -1 until set. SpawnCoins divides by this value and loops on it.
	/// </summary>
	public int coinPouchDisplayedCoinCount = -1;

	/// <summary>
	/// The sound that gets played whenever the trophy is activated.  It's 
	/// turned off by default as the important 'audio' for trophies objects
	/// are their spinning visual looks and flying in from a far, so this is 
	/// only true if you want to stack players with audio when they get many
	/// trophies quickly.
	/// </summary>
	public AudioClip activationSound;
	private AudioClip trophyWinSound;

	private Transform myTransform;	//Caches the transform of the gameObject this is attached to
	public string trophyName;
	
	public string trophyPath;

	HUDPopup hudPopup;
	
	Vector3 bgSpritePos;

	/**
	 * Set while the trophy is being shown.
	 */
	public bool isTrophyActive = false;

	/**
	 * Belongs to collection is set by the spawning class TrophyMachine.cs
	 */
	public CollectionData belongsToCollection;

	/**
	 * Unlock Item is set by the spawning class TrophyMachine.cs
	 */
	public UnlockItem thisTrophyUnlocks;
	
    /**
     * Is this trophy a mystery trophy - i.e. was generated randomly through the
     * mystery interval. 
     */
	public bool isMystery = false;
    
	private GameHandler gameHandler;
	private Vector3 afterPopupPos;
	/// <summary>
	/// Static, so it is shared by every trophy to alternate their pop-in height.
	/// </summary>
	static bool lastTrophyOnTop = false;

	/**
	 * If this trophy represents a powerup, this will be set.  If this is not null,
	 * the trophy, once collected, moves to the position of its power up meter
	 * and starts the power up there.
	 */
	private PowerUp powerUp;
	private bool useTrophyBg = false;
	
	private bool unlockInstantiated = false;
	
	/**
	 * Killed is set to true in Kill(), then if Kill() is 
	 * called twice it doesn't do everything twice.
	 */
	private bool killed;
	private bool powerUpCanceled = false;
	
	private float startTime = 0;
	private float minDisplayTime = 2;
	private float minDisplayTimePwrUp = 0.25f;
	
	private GameObject lockedItemButton = null;
	
	ObjectPool objectPool;
	
	/// <summary>
	/// The background associated with a trophy that is part of a background
	/// that is shown behind most trophies.
	/// </summary>
	public PooledObject backgroundToUse;
	
	PopupManager popupManager;
	
	/// Currency tweening type that is called for each tween
	private EZAnimation.Interpolator EASING = EZAnimation.GetInterpolator (EZAnimation.EASING_TYPE.Linear); 
	
	/// <summary>
	/// KeychainPrefs key for the overall trophy count used for progression reports.
	/// </summary>
	private string allTrophyCountParam = "AllTrophyCnt"; 
	private int[] trophiesToReport = new int[  ] { 15, 20, 25, 30, 35, 40, 45, 50 }; 
	private List<int> trophiesToRpt = new List<int>(); 

	void Awake() {
		myTransform = transform;

		/// Reset the rotation of the trophy.
		myTransform.rotation = Quaternion.Euler (Vector3.zero);
	}
	// Use this for initialization
	void Start() {
		hudPopup = HUDPopup.GetInstance; 
		gameHandler = GameHandler.GetInstance;
		
		objectPool = ObjectPool.GetInstance;
		
		trophiesToRpt.AddRange( trophiesToReport ); 
    }
    
    /**
     * Increments the overall trophy count and the count of this trophy,
     * reports the progression and registers a newly found trophy.
     */
	public void IncrementTrophy () {
		
		var allTrCnt = KeychainPrefs.GetInt( allTrophyCountParam, 0 );
		
		allTrCnt++; 
		
		KeychainPrefs.SetInt( allTrophyCountParam, allTrCnt ); 
		
		// Reports each of the first 10 trophies, then only the milestones in trophiesToRpt. For
		// example 11 to 14 are not sent, but 15 is. The list is filled in Start, so before Start
		// only the first 10 can be reported.
		if ( allTrCnt <= 10 || trophiesToRpt.Contains( allTrCnt ) ) {
			// The very first trophy starts the progression. Every later report logs a step in it.
			if ( allTrCnt == 1 )
				Yerdy.StartPlayerProgression( "Trophies", allTrCnt.ToString() ); 
			else
				Yerdy.LogPlayerProgression( "Trophies", allTrCnt.ToString() ); 
		}
	
		// This count is read before the increment, so 0 means this name has never been collected
		// before.
		int count = GameValues.LoadTrophyCount (trophyName);
		GameValues.SaveTrophyCount (trophyName, count + 1);
		if (count == 0)
			TrophyPopup.AddNewTrophy (trophyName);
	}

	public int GetTrophyCount() {
		return GameValues.LoadTrophyCount (trophyName);
	}
	
	/// <summary>
	/// Each lookup runs only while its cached static is null. Unity also reports destroyed objects
	/// as null, so the lookups are redone after the scene reloads.
	/// </summary>
	private void InitPositions() {
		if( coinDestination == null )
        	coinDestination = GetDestination("ComboCoinSpawnPoint");
			
		if(dollarDestination == null)
			dollarDestination = GetDestination("HUDDollarDestination");
		
		if(trophyDestination == null)
			trophyDestination = GetDestination("HUDTrophyDestination");

		if(trophyButtonDestination == null)
			trophyButtonDestination = GetDestination("HUDTrophyButtonDestination");

		if(coinMeterDestination == null)
			coinMeterDestination = GetDestination("CoinMeterPowerupDest");
		
		if(mysteryMeterDestination == null)
			mysteryMeterDestination = GetDestination("MysteryMeterPowerupDest");
		
		if(dollarSpawn == null)
			dollarSpawn = GetDestination("HUDDollarSpawn");
		
		if(mulliganDestination == null)
			mulliganDestination = GetDestination("HUDMulliganDestination");
		
		if(genericPowerupDestination == null)
			genericPowerupDestination = GetDestination("GenericPowerupDestination");
		
	}
	
	/// <summary>
	/// GameObject.Find only sees active objects. A missing destination yields null, and later
	/// .position reads on it will throw.
	/// </summary>
	private Transform GetDestination(string destName) {
		GameObject destObject = GameObject.Find(destName);
		
		if(destObject)
			return destObject.transform;
		return null;
	}
	
	private ObjectPool GetObjectPool() {
		if(objectPool == null)
			objectPool = ObjectPool.GetInstance;
		return objectPool;
	}
	
	private void CheckReferences() {
		// Check for references
		if(objectPool == null) 
			objectPool = ObjectPool.GetInstance;
		if(gameHandler == null) 
			gameHandler = GameHandler.GetInstance;
		if(hudPopup == null) 
			hudPopup = HUDPopup.GetInstance;
	}
	
	/**
	 * Called (generally by the FreddyMachine) when we want to
	 * show off the trophy.  The trophy spins (by default) in 
	 * the middle of the screen, for until the bumperzone start
	 * moving, when the trophybg start moving.  Then, starts the
	 * animation from the middle, and continue until it reaches
	 * its destination which will depend on if its a dollar or 
	 * not.
	 */
	public void Activate(Vector3 pos, bool useTrophyBackground) {
		// Return if we are on scene swtich and have some trophies activatiing
		if(!inGameScene) {
			// No counter or state has changed yet, so an early return leaves the pool count
			// untouched.
			return;
		}
		
		GetObjectPool().currentTrophyCount++;
		startTime = Time.time;
		
		powerUpCanceled = false;
		isTrophyActive = true; 
		
		InitPositions();
		
		CheckReferences();
		
		useTrophyBg = useTrophyBackground;
		
		if (activationSound != null) SoundManager.GetInstance.PlaySound(null, activationSound, 1.0f);

		///Make us visible to the trophy camera layer.
		gameObject.layer = LayerMask.NameToLayer("HudPopup");

		///Start small.
		myTransform.localScale = disappearScale;

		// This is the default destination. The dollar and powerup branches below override it.
		useDestination = trophyButtonDestination.position;

		powerUp = GetComponent<PowerUp>();

		backgroundToUse = GetObjectPool().GetBackgroundFor(this);
		//Set the tap delegate for the trophy background also.
		backgroundToUse.tappableCollider.myOnTapDelegate = KillFromTap;
		float startAnimationDelay = 0;
		
		float totalScaleTime = 0.2f;
		Vector3 scaleToUse = trophyBgTargetScale;
		
		float yOffsetFromHudDest = 0.2f;
		// A static flag shared by all trophies, so consecutive pop-ins alternate between 0.2 above
		// and 2 below the HUD trophy destination.
		if(lastTrophyOnTop) {
			yOffsetFromHudDest = -2;
			lastTrophyOnTop = false;
		} else {
			lastTrophyOnTop = true;
		}
		Vector3 popInCenter = new Vector3(trophyDestination.position.x, trophyDestination.position.y + yOffsetFromHudDest, trophyDestination.position.z);
		Vector3 popInCenterShifted = new Vector3(popInCenter.x+0.3f, popInCenter.y, popInCenter.z-0.2f);
		
		/// If it's worth a dollar, appear directly out of the freddy
		// smack in the middle of the screen.
		if(dollarValue > 0) {
			myTransform.position = dollarSpawn.position;

			useDestination = dollarDestination.position;
			
			// Matches the 0.5 s flare delay, so the buck background and the flare appear together.
			startAnimationDelay = 0.5f;
			totalScaleTime = 0.4f;
			scaleToUse = buckBgTargetScale;
			StartCoroutine(ShowFlare(0.5f, popInCenterShifted));
		/// Else if it's a powerup, appear in the middle of the screen,
		/// then go to where the HUD will receive the object.
		} else if(powerUp != null) {
		
			myTransform.position = popInCenter;

			if(powerUp.type == PowerUp.PowerUpType.CoinMeterTimes) {
				useDestination = coinMeterDestination.position;
									
			} else if (powerUp.type == PowerUp.PowerUpType.MysteryMeterTimes)
			{
				useDestination = mysteryMeterDestination.position;
				
			} else if(powerUp.type == PowerUp.PowerUpType.Mulligan) {
				useDestination = mulliganDestination.position;
			} else if(powerUp.type == PowerUp.PowerUpType.MultiplierSet) {
				
				// Without a multiplier coin, the destination stays at the trophy button.
				if( hudPopup != null && hudPopup.coinMultiplierCoin != null)
				{
					useDestination = hudPopup.coinMultiplierCoin.transform.position;
					
				}
				
				
			} else {
				// CAN OF BEANS IMMUNITY etc
				useDestination = genericPowerupDestination.position;
				if( powerUp.type == PowerUp.PowerUpType.SharpshooterPowerup
					|| powerUp.type == PowerUp.PowerUpType.ArcadePowerup 
					||	powerUp.type == PowerUp.PowerUpType.TimeAttackPowerup) {
					
					// These three types fly 0.8 above the generic powerup destination.
					useDestination.y += 0.8f;
					
				}
			}
				
		}
		///Else (it's something else), just popup and then go where 
		///it will go.
		else {
			myTransform.position = popInCenter;
			
			if(belongsToCollection != null || thisTrophyUnlocks != null) {
				StartCoroutine(ShowFlare(0.2f, popInCenterShifted));
			}
		}
		this.collider.isTrigger = true;
		
		backgroundToUse.gameObject.layer = LayerMask.NameToLayer("HudPopup");
		bgSpritePos = new Vector3(popInCenter.x, popInCenter.y + 0.1f, popInCenter.z + 0.5f);
        backgroundToUse.transform.position = bgSpritePos;
		backgroundToUse.transform.localScale = disappearScale;
		AnimateScale.Do( backgroundToUse.gameObject, EZAnimation.ANIM_MODE.To, scaleToUse, EASING, totalScaleTime, startAnimationDelay );

		// Ideally, we would get some kind of callback when the trophy pops in, but until that comes along...
		if(dollarValue > 0) {
			StartCoroutine(ShowTutorial(GameValues.TUT_CRACK_BUCK, 0.9f));
			AnimateScale.Do( gameObject, EZAnimation.ANIM_MODE.To, buckTargetScale, EASING, 0.4f, 0 );
			
			if(SessionMHandler.Instance!= null)
				SessionMHandler.Instance.LogAction("buck");
		}/// Else if this is a plain trophy show them a tutorial popup.  
		else {
			// Only plain trophies count toward the trophy achievements and tutorial. Coin pouches
			// and powerups are excluded.
			if( coinPouchBubbles == 0 && powerUp == null ) { 
				StartCoroutine(ShowTutorial(GameValues.TUT_GOT_TROPHY, 0.7f));				
				
				Achievements.GetInstance().IncrementAchievementCount(Achievements.trophies25, -1);
				Achievements.GetInstance().IncrementAchievementCount(Achievements.trophies50, -1);
				Achievements.GetInstance().IncrementAchievementCount(Achievements.trophies100, -1);
				Achievements.GetInstance().IncrementAchievementCount(Achievements.trophies1000, -1);
				
				if(SessionMHandler.Instance!= null)
					SessionMHandler.Instance.LogAction("trophy");
			}
            AnimateScale.Do( gameObject, EZAnimation.ANIM_MODE.To, trophyTargetScale, EASING, 0.4f, 0 );
		}
		// If a tap has already killed the trophy, this later Kill only returns the flares, because
		// of the killed guard.
		StartCoroutine (Misplace (timeOut));
		AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.To, popInCenter, EASING, 0.5f, 0 ); 
	}

	/// Called if the player 'taps' on a trophy.  This checks to see if the trophy has been on the
	/// screen an adequate amount of time yet or not.  If it has then it kills the 
	/// trophy.
	public void KillFromTap()
	{
		// A plain trophy has to stay at least 2 s before a tap can dismiss it, and a powerup 0.25
		// s. The timeOut in Misplace still kills it regardless.
		if( powerUp == null && Time.time - startTime < minDisplayTime ) return;
		
		if( powerUp != null && Time.time - startTime < minDisplayTimePwrUp ) return;
			
		Kill();
				
	}
	
	/// <summary>
	/// Shows a tutorial message after a delay.
	/// </summary>
	/// <param name="tut"></param>
	/// <param name="delay"></param>
	/// <returns></returns>
	IEnumerator ShowTutorial( string tut, float delay ) {
		yield return new WaitForSeconds(delay);
		Tutorial.instance.ShowMessage(tut);
	}
	
	IEnumerator ShowFlare(float wait, Vector3 pos) {
		yield return new WaitForSeconds(wait);
			
		if (dollarValue > 0 && GetObjectPool().dollarFlare != null) {
			GetObjectPool().dollarFlare.SetLayer("HudPopup");
			GetObjectPool().CreateDollarFlareAnimation(pos);
		} else if (GetObjectPool().flare != null) {
			GetObjectPool().flare.SetLayer("HudPopup");
			GetObjectPool().CreateFlareAnimation(pos);
		}
	}
	
	/// <summary>
	/// Returns null for the other types, for example Mulligan and MultiplierSet, which have no
	/// meter here.
	/// </summary>
	private PowerupMeter powerUpMeterForType ( PowerUp.PowerUpType powerupType ) {

		if ( powerupType == PowerUp.PowerUpType.CoinMeterTimes ) {
			return hudPopup.coinPowerupMeter;		
		} else if ( powerupType == PowerUp.PowerUpType.MysteryMeterTimes){
			return hudPopup.mysteryPowerupMeter;
		} else if( powerupType == PowerUp.PowerUpType.CanOfBeans || powerupType == PowerUp.PowerUpType.Immunity 
			|| powerupType == PowerUp.PowerUpType.RapidFire || powerupType == PowerUp.PowerUpType.RapidFireImmunity ) {
			return hudPopup.genericPowerupMeter;
		}
		return null;
	}

	/// <summary>
	/// Places a saved powerup straight onto its meter with no pop-in. It returns null, and changes
	/// nothing, when this object has no PowerUp.
	/// </summary>
	public PowerUp RestorePowerup(GameData.PowerUpData pwrUpData) {
		PowerUp pwr = GetComponent<PowerUp>();
		// Return if not power up
		if(pwr == null) return null;
		InitPositions();
		CheckReferences();

		this.gameObject.layer = LayerMask.NameToLayer("HudPopup");

		myTransform.localScale = new Vector3(1, 1, 1);
		
		if(pwr.type == PowerUp.PowerUpType.CoinMeterTimes) {
			useDestination = coinMeterDestination.position;
		} else if (pwr.type == PowerUp.PowerUpType.MysteryMeterTimes) {
			useDestination = mysteryMeterDestination.position;
		} else if(pwr.type == PowerUp.PowerUpType.Mulligan) {
			useDestination = mulliganDestination.position;
		} else if(pwr.type == PowerUp.PowerUpType.MultiplierSet) {
			
			if( hudPopup != null && hudPopup.coinMultiplierCoin != null)
			{
				useDestination = hudPopup.coinMultiplierCoin.transform.position;
					
			}
		} else {
			useDestination = genericPowerupDestination.position;
		}
		// Marking the trophy killed keeps a later Kill from moving it or decrementing the pool
		// count.
		killed = true;
		if(pwr.type == PowerUp.PowerUpType.Mulligan || pwr.type == PowerUp.PowerUpType.MultiplierSet) {
			// These types end at zero scale, the same as the shrink they get in Kill.
			myTransform.localScale = disappearScale;
		} else {
			myTransform.localScale = new Vector3(0.5f, 0.5f, 1);
		}
		
		
		myTransform.localPosition = useDestination;
		
		pwr.currentMeter = powerUpMeterForType(pwr.type);
		return pwr;
	}
	
	public IEnumerator Misplace(float time) {
		yield return new WaitForSeconds (time);
		Kill();
	}
	
	public void Kill() {
		//If we're the last trophy on the top, we're
		//now the last trophy. Next one has to spawn
		//on top.
		if(GetObjectPool().currentTrophyCount == 0) {
			lastTrophyOnTop = false;
		}
		
		if(GetObjectPool().flare)
			GetObjectPool().flare.SendBackToPool();
		if(GetObjectPool().dollarFlare != null)
			GetObjectPool().dollarFlare.SendBackToPool();
		// Everything above this guard runs on every call, so repeated Kill calls still return the
		// flares to the pool. Everything below runs once per activation. RestorePowerup sets
		// killed beforehand, so a restored powerup never reaches this part.
		if(killed) return;
		// Pairs with the increment in Activate. The guard above keeps it to one decrement per
		// activation.
		GetObjectPool().currentTrophyCount--;
       	///Kill this gameObject, but first stop any animations that
        ///its own parent has, then play the specific kind of parent
        ///send back to the pool it specifically has (it might be 
        ///a transparent background that is scaling and floating to the
        ///current trophy background view in HUD, or it might just be this object
        /// scaling itself to nothing.)
        killed = true;
		
		// This is a local copy, so the dollar and coin overrides below affect only this trophy's
		// own flight. The background still flies to the original useDestination.
		Vector3 _useDestination = useDestination;
		
		if(useTrophyBg) {
			AnimatePosition.Do( backgroundToUse.gameObject, EZAnimation.ANIM_MODE.To, _useDestination, EASING, 0.6f, 0 ); 
			// At 0.61 s this finishes just after the 0.6 s move, so the background is handed back
			// to the pool only once it has arrived.
			AnimateScale.Do( backgroundToUse.gameObject, EZAnimation.ANIM_MODE.To, disappearScale, EASING, 0.61f, 0, ReleaseBackground ); 
		}
		
		if(dollarValue > 0) {
			_useDestination = dollarDestination.position;
			PlayerStats.GetInstance.ModifiyEarnedBuckValue( dollarValue );
			gameHandler.DollarsCollected(dollarValue);
		}
		// It's not a power up or dollar and it has coins in it
		// So animate the coins flying out.
		if(coinPouchBubbles > 0 && thisTrophyUnlocks == null && belongsToCollection == null) {
			_useDestination = coinDestination.position;
		}
		// A canceled powerup skips the flight, its achievements, the button throb and any unlock.
		// FinalCleanup is then never scheduled from here.
		if(powerUpCanceled) return;
		if(powerUp != null) {
			// The cleanup is tied to the 0.61 s move, which outlasts the 0.6/0.55 s scale below,
			// so the powerup starts only after both finish.
			AnimatePosition.Do( gameObject, EZAnimation.ANIM_MODE.To, _useDestination, EASING, 0.61f, 0, FinalCleanup ); 
            if(powerUp.type == PowerUp.PowerUpType.Mulligan || powerUp.type == PowerUp.PowerUpType.MultiplierSet
				|| powerUp.type == PowerUp.PowerUpType.SharpshooterPowerup || powerUp.type == PowerUp.PowerUpType.TimeAttackPowerup || powerUp.type == PowerUp.PowerUpType.ArcadePowerup) {
                AnimateScale.Do( gameObject, EZAnimation.ANIM_MODE.To, disappearScale, EASING, 0.6f, 0 ); 
			} else if(powerUp.type == PowerUp.PowerUpType.CanOfBeans || powerUp.type == PowerUp.PowerUpType.Immunity 
				|| powerUp.type == PowerUp.PowerUpType.RapidFire || powerUp.type == PowerUp.PowerUpType.RapidFireImmunity) {
                AnimateScale.Do( gameObject, EZAnimation.ANIM_MODE.To, new Vector3(0.7f,  0.7f), EASING, 0.55f, 0 ); 
            }else {
                AnimateScale.Do( gameObject, EZAnimation.ANIM_MODE.To, new Vector3(0.5f,  0.5f), EASING, 0.55f, 0 ); 
            }
			if(powerUp.type == PowerUp.PowerUpType.CanOfBeans) {
				Achievements.GetInstance().IncrementAchievementCount(Achievements.gas10, -1);
				Achievements.GetInstance().IncrementAchievementCount(Achievements.gas25, -1);
			} else if (powerUp.type == PowerUp.PowerUpType.RapidFireImmunity) {
				Achievements.GetInstance().IncrementAchievementCount(Achievements.speedy25, -1);
			} else if(powerUp.type == PowerUp.PowerUpType.MysteryMeterTimes && powerUp.boost == 4){
				Achievements.GetInstance().IncrementAchievementCount(Achievements.boxoplenty25, -1);
			} else if(powerUp.type == PowerUp.PowerUpType.CoinMeterTimes && powerUp.boost == 4) {
				Achievements.GetInstance().IncrementAchievementCount(Achievements.luckybuck25, -1);
			} else if(powerUp.type == PowerUp.PowerUpType.MultiplierSet) {
				if(powerUp.coinMultiplierBoost == 7) {
				Achievements.GetInstance().IncrementAchievementCount(Achievements.bigcoin25, -1);
				}
			}
		} else {
			// Animate else return power up animation
			if(coinPouchBubbles > 0) {
				StartCoroutine(SpawnCoins());
			} else {
				AnimatePosition.Do( gameObject, EZAnimation.ANIM_MODE.To, _useDestination, EASING, 0.6f, 0 ); 
			}
           // The 0.61 s scale outlasts the 0.6 s move, so cleanup fires after both animations end.
           AnimateScale.Do( gameObject, EZAnimation.ANIM_MODE.To, disappearScale, EASING, 0.61f, 0, FinalCleanup ); 
		}
		///Throb the HUD trophy button for the first trophy of its kind.
		int trophyValue = GameValues.LoadTrophyCount (trophyName);
		if (trophyValue == 1) {
			ThrobbingIcon throbbingIcon = hudPopup.trophyButton.GetComponent<ThrobbingIcon>();
			throbbingIcon.Throb(4.0f, 2.5f, 1.35f);
		}
		
		UnlockItem unlock = null;
		// unlockInstantiated limits this to one collection unlock per activation of this instance.
		if( belongsToCollection != null && !unlockInstantiated) {
			unlockInstantiated = true;
			unlock = belongsToCollection.GetItemUnlocked(trophyValue);
		}
		if(belongsToCollection != null) {
			if (belongsToCollection.CheckCollectionCompletion()) {
				//Has to be the last completed one to complete top collection acievement
				Achievements.GetInstance().UpdateCollectAchievements();
			}
		}
		// Unity's bool conversion treats both null and destroyed objects as false.
		if(unlock){
			unlock.GetComponent<UnlockItem>().Activate(transform.position);
		}
	}
	
	private void FinalCleanup(EZAnimation anim) {
		isTrophyActive = false;
		gameHandler.trophyIsShowing = false;
		
		// This is checked again because CancelPowerup can be called after Kill has already
		// scheduled this callback.
		if(powerUpCanceled) return;
		if(powerUp != null) {
			powerUp.currentMeter = powerUpMeterForType(powerUp.type);
			powerUp.StartPowerUp ();
		} else {
			// Coin pouches are destroyed at the end of SpawnCoins, not here. This condition must
			// stay in step with the coin destination choice in Kill.
			if(coinPouchBubbles > 0 && thisTrophyUnlocks == null && belongsToCollection == null) {
				// the coins are animated by SpawnCoins
				return;
			}
			if(dollarValue > 0) {
					if( hudPopup.UpdateStoreBadge(true) > 0 ) {
						Tutorial.instance.ShowMessage( GameValues.TUT_ENOUGH_BUCKS );
					}
					Destroy(gameObject);
			} else {
				if(useTrophyBg)
					backgroundToUse.transform.position = new Vector3(100, 100, 100);
				// Stops the pending timer, tutorial and flare coroutines so none of them runs
				// during the frame before destruction.
				StopAllCoroutines();
				unlockInstantiated = false;
				Destroy (gameObject);
				hudPopup.UpdateTrophyBadge();
			}
		} 
	}
	
	private void ReleaseBackground(EZAnimation ani) {
		backgroundToUse.isInPool = true;
	}
	
	public void CancelPowerup() {
		powerUpCanceled = true;
	}
	
	/// <summary>
	/// Sets the unlock item state.
	/// </summary>
	/// <param name='unlocked'>
	///See if item is unlocked
	/// </param>
	public void ChangeUnlockItemState(bool unlocked, Shader shader) {
		//If the item is locked, change it so that it is darkened and grayed, otherwise untouched
		renderer.material.shader = shader;
		if(!unlocked) {
			renderer.material.shader = shader;
			
			// Color is a struct, so the edited copy has to be assigned back below.
			var col = renderer.material.color; 
			
			col.r = 0.01f;
			col.g = 0.01f;
			col.b = 0.01f;
			col.a = 0.4f;
			
			renderer.material.color = col; 
			
			// The lock button is only added while the item this trophy unlocks is still locked.
			if(thisTrophyUnlocks != null && !GameValues.LoadItemUnlocked(thisTrophyUnlocks.unlockItemName)) {
				//Add the ability to unlock this trophy
				//Open up a unlock popup
				Object lockedButtonPrefab = Resources.Load("LockedIcon/LockedIconButton", typeof(GameObject)); 
				
				lockedItemButton = (GameObject)Instantiate(lockedButtonPrefab, gameObject.transform.position, Quaternion.identity); 
				lockedItemButton.layer = gameObject.layer;
				// Parenting keeps the button moving with the trophy. The offset below is applied
				// in world space.
				lockedItemButton.transform.parent = gameObject.transform;				
				
				lockedItemButton.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f); 
				lockedItemButton.transform.position = new Vector3(lockedItemButton.transform.position.x+0.5f,lockedItemButton.transform.position.y+0.5f, lockedItemButton.transform.position.z); 
				
				UIButton uiButton = lockedItemButton.gameObject.GetComponent<UIButton>();
				uiButton.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER);
				uiButton.AddInputDelegate(UnlockItemButtonDelegate);
			
			}
		}
	}
	
	private void UnlockItemButtonDelegate(ref POINTER_INFO pointer) {
		// Created lazily on the first tap, one per trophy.
		if(popupManager == null) {
			popupManager = new GameObject(typeof(PopupManager).ToString()).AddComponent<PopupManager>();
		}
		// Only the press event opens the dialog. Other pointer events are ignored.
		if (pointer.evt == GameValues.buttonPressedType) {
			DialogBuyWait buyAndWait = popupManager.BuyWaitPopup("To unlock, collect the " + thisTrophyUnlocks.unlockItemName + " Trophy or unlock now for " + thisTrophyUnlocks.unlockPriceInBucks + " " + GameValues.bucksString+".", thisTrophyUnlocks.unlockItemName);																									
			buyAndWait.yesClickDelegate = new DialogBuyWait.OnYesClicked(ItemIsUnLocked);
			
		}
		
	}

	private void ItemIsUnLocked() {
		Log.L("ItemIsUnLocked, destroy: "+lockedItemButton);
		PlayerStats playerStats = FindObjectOfType(typeof(PlayerStats)) as PlayerStats;	
					
		// Funds are checked before anything changes. If the player is short, only the currency
		// popup is shown.
		if(GameValues.GetCurrentBuckAmount() < thisTrophyUnlocks.unlockPriceInBucks) {
			popupManager.CreateDollarMoneyPopup("Trophy",true); 
			return;
		}
		
		// The order here is: log the unlock, unlock the item, deduct the price, report the
		// purchase.
		StatsTracking.LogUnlock( "With Bucks", "Trophy Wall", thisTrophyUnlocks.unlockItemName, false );
		thisTrophyUnlocks.PerformItemUnlockWithBucks();
		
		// FindObjectOfType returns null when no PlayerStats exists in the scene.
		playerStats.ModifyBuckValue(-thisTrophyUnlocks.unlockPriceInBucks, GameValues.ModifiedBuckType.Spent); 

		Yerdy.PurchasedItem(thisTrophyUnlocks.unlockItemName, "Bucks", thisTrophyUnlocks.unlockPriceInBucks, false);

		DestroyObject(lockedItemButton);
		Shader shader = Shader.Find("Mobile/Transparent/Vertex Color");
		ChangeUnlockItemState(false, shader);
	}
	
	/// <summary>
	/// Spawn a number of coins evenly seperated by time around us, moving in a specific direction, collidable, so that they can 
	/// then get movedtotheHUD and increase score.
	/// </summary>	
	IEnumerator SpawnCoins() {
		CheckReferences();
		
		var pos = new Vector3(0,0,0);
		
		pos = coinDestination.position;	
		
		var coinsToSpawn = coinPouchDisplayedCoinCount;
		var totalValue = GameValues.coinsPerMeterBubble * coinPouchBubbles;
		// Integer division, so any remainder is dropped: for example a total of 10 over 3 coins
		// pays 3 per coin, 9 in all. A displayed count of 0 throws DivideByZeroException here.
		// With the default of -1 the loop below never runs.
		var perCoinValue = totalValue / coinsToSpawn;
		var count = 0;
		while( coinsToSpawn > 0) {
			float scale = 1.10f; 
			LegObjectTimeout currentcoin = GetObjectPool().GetActivatedCoin(pos, perCoinValue, GameValues.combo4CoinMultiplier, new Vector3(scale, scale, scale), true );

			if(currentcoin != null) {		
				currentcoin.collider.isTrigger = true; 
				currentcoin.rigidbody.isKinematic = false; 
				currentcoin.MarkForCollection(0.3f);
				currentcoin.rigidbody.velocity = new Vector3(UnityEngine.Random.Range(-5f, 5f), 5, 0);
				
			}
			
			coinsToSpawn--;
			count++;
			// The coin sound is triggered once, after the second coin. With fewer than two coins
			// no sound plays.
			if(count == 2) {
				if(coinPouchDisplayedCoinCount >= 15) {
					GetObjectPool().CheckInvokeAndInvoke("PlayMoreThan15Coins", 1.5f);
				}
				else {
					GetObjectPool().CheckInvokeAndInvoke("PlayLessThan15Coins", 1.5f);
				}
			}
			
			// Coins are staggered 0.1 s apart, so 15 coins take about 1.5 s, plus 0.2 s before the
			// trophy is destroyed.
			yield return new WaitForSeconds(0.1f);
		}
		yield return new WaitForSeconds(0.2f);		
		// Stops the Misplace timer and the other pending coroutines before the object goes away.
		StopAllCoroutines();
		unlockInstantiated = false;
		Destroy (gameObject);		
	}
}

/// This is how the tutorial system finds positions for warning arrows.
/// It just adds the tutorialarrow to a registry of positions, attached
/// as a component to a gameobject its near.
public class TutorialArrow : MonoBehaviour {
	
	/// The name of the tutorial referred to.  You should type in the
	/// actual tutorial reference, present in the TUT_ values of 
	/// gamevalues, so go like TUTORIAL_ARROWS.Add( "TUT_OPEN_BUMPERS", this )
	public string tutorial;
	
	/// Register the arrow and turn the gameobject off.
	void Awake () {
		// Registration happens in Awake, before the object is switched off, so an inactive arrow
		// can still be found by its tutorial key.
		GameValues.TUTORIAL_ARROWS.Add(tutorial, this);
		gameObject.active = false;
	}
	
	/// Unregister the arrow.
	void OnDestroy() {
		// Removes the entry so the registry does not keep a destroyed arrow.
		GameValues.TUTORIAL_ARROWS.Remove(tutorial);
	}
}
