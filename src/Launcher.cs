/*
 * Turns a single-finger upward swipe into a throw of the pooled projectile held at the spawn
 * point, then respawns a new one after a delay. Update runs PlayCode only in the Playing camera
 * state. PlayCode records where and when a touch starts, passes taps to HandleClicks, and on
 * release checks the swipe's start zone, direction and duration before calling AdjustedLaunch.
 * AdjustedLaunch may pull angle and power toward fixed assisted values before Launch applies
 * impulses, clears currentProjectile and schedules SpawnProjectile. SpawnProjectile takes the next
 * projectile from ObjectPool and adds it to the active list that shaking uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Prime31;

#region Launcher Class
/// <summary>
/// This class controles the necessary aspects of launching the iceCube.
/// </summary>
public class Launcher : MonoBehaviour {
	
	#region State Enums
	public enum CameraState
		{
			InMenu,
			Playing,
			ZoomingIn,
			ZoomingOut
		};
		
		
	#endregion
	
	#region Public fields
	public Transform  projectileSpawn;
	public float      cameraMoveSpeed = 3;
	/// <summary>
	/// A multiplier to make sure the swipe angle is not off
	/// the shooting angle by too much.
	/// </summary>
	public int        angleMultiplier = 325;
	/// <summary>
	/// A multiplier to dampen the drastic upward swings a ice cube 
	/// can have when swiping upwards.
	/// </summary>
	float     swipePowerScale = 0.5f;
    
    /// <summary>
    /// Swipe duration is clamped to between minSwipeTime and maxSwipeTime before power is computed,
    /// and a release at or after maxSwipeTime counts as a slow swipe instead of a throw.
    /// </summary>
    public float minSwipeTime = 0.13f;
    public float maxSwipeTime = 0.8f;
    
    /// <summary>
    /// Cap on the upward impulse. Launch clamps throwVelocity.y times swipe power times 0.5 to the
    /// range from 0 to this value.
    /// </summary>
    public int maxVerticalLaunchForce = 35000;
    /// <summary>
    /// x scales the forward impulse along the spawn point's forward axis, and y scales swipe power
    /// into the vertical impulse. With y at 21 and power at 1480, the vertical part is 1480 * 21 *
    /// 0.5 = 15540, which is under the cap.
    /// </summary>
    public Vector2 throwVelocity = new Vector2 (45000, 21);
	
	#endregion
	public GameObject coinCluster;
	public int trophyScoredOne;
	public int trophyScoredTwo;
	public GameObject hitBox;
	public Arrow arrow;
	#region Private fields
	
	private GameHandler gameHandler;
	private GameData gameData;
    public bool shouldPlayDrip = true;
	private ParticleEmitter iceCubeDrip;
	
	/// <summary>
	/// When false, Launch returns at once, so swipes do nothing even though projectiles still
	/// spawn.
	/// </summary>
	public bool canLaunch = true;
    [HideInInspector]
    public bool hasThrown = false;
	
	private float zoomPathPercentage, screenHeight;
	
	private Projectile currentProjectile;
	public Projectile CurrentProjectile {
			get { return currentProjectile; }
			set { currentProjectile = value; }
	}
	
	/// <summary>
	/// Holds projectiles that were spawned and not yet removed through DeleteProjecile.
	/// ShakeProjectiles pushes every entry.
	/// </summary>
	private List<Projectile> activeProjectileList;
    private Vector2 touchStartPosition;
    private float startTouchTime;

    private float maxStartY;
    private float minSwipeDistance, maxSwipeDistance;

    private float minPossibleSpeed;
    private float maxPossibleSpeed ;

    public SetState setState;

    /// <summary>
    /// Minimum number of seconds between handled taps. HandleClicks drops any touch that begins
    /// sooner.
    /// </summary>
    private float clickPadding = 0.50f;


    public AudioClip slowThrowSound, mediumThrowSound, fastThrowSound;

	/// <summary>
	/// tooSlowSwipes counts rejected swipes, and every fourth one shows the slow swipe hint.
	/// </summary>
	int tooSlowSwipes = 0, tooShortSwipes = 0;
		
	public List<Projectile> ActiveProjectiles {
		get { return activeProjectileList; }
	}
	
	private CameraState currentCameraState;
	public CameraState CurrentCameraState {  
			get { return currentCameraState; }
			set { currentCameraState = value; }
	}
	
    private float throwPower = 0;
	public bool gameStarted = false;
	private bool canUseAccelerometer;
	
	private bool isGameOver = false;
	public bool IsGameOver {
		get { return isGameOver; }
		// Setting this to true cancels any pending SpawnProjectile invoke. SpawnProjectile also
		// does nothing while the flag is true.
		set { 
			isGameOver = value; 
			if(isGameOver){
				this.CheckInvokeAndCancel("SpawnProjectile");
			}
		}
	}

	public bool keepLaunching;
	
	/// <summary>
	/// The singleton. A static container to access the instance of this class
	/// from other scripts.</summary>
	private static Launcher myInstance = null;
	
	/// <summary>
	/// Accessor to get a hold of the instance, from other scripts.
	/// </summary>
	/// <value>
	/// The instance of Launcher.
	/// </value>
	public static Launcher GetInstance {
		get { return myInstance; }
	}
	#endregion
	
	#region MonoDevelop Methods
	/// <summary>
	/// Initializes the singleton.
	/// </summary>
	void Awake() {
		// Set in Awake, so other scripts can reach the instance through GetInstance in their own
		// Start.
		myInstance = this;
		currentCameraState = CameraState.Playing;
        if (GameValues.isShittyDevice)
            shouldPlayDrip = false;
        
	}
	
	Ray ray;
	RaycastHit[] hits;
	ObjectPool objectPool;
	float timeOfLastClick;

    /// <summary>
    /// Screen height divided by 960, so swipe distances are measured in 960-pixel-tall units. On a
    /// 1920-pixel-tall screen, a 600-pixel swipe counts as 300.
    /// </summary>
    float swipeScaleFactor;
    float swipeMinX = 6f, swipeMaxX = 12f;
    public float swipeWidthAsPercent = 0.3f;
    float timeBetweenThrows = 0.5f;
	
	/// <summary>
	/// Initializes and shows the tutorial message for the current game mode.
	/// </summary>
	void Start() {
		gameHandler = GameHandler.GetInstance;
		gameData = GameData.GetInstance;
		objectPool = ObjectPool.GetInstance;
		screenHeight = Screen.height;

        // A swipe must start inside a centered band that is swipeWidthAsPercent of the screen
        // wide. With a width of 640 and a value of 0.3, that band is x from 224 to 416.
        swipeMinX = (Screen.width / 2) - (Screen.width * swipeWidthAsPercent / 2);
        swipeMaxX = (Screen.width / 2) + (Screen.width * swipeWidthAsPercent / 2);
        
        swipeScaleFactor = Screen.height / 960f;

		isGameOver = false;

        // A swipe must start in the bottom quarter of the screen and travel at least a sixth of
        // its height. At a height of 960 these limits are 240 and 160 pixels.
        maxStartY = (screenHeight / 4);
        minSwipeDistance = (screenHeight / 6);

        maxSwipeDistance = (screenHeight / 1.3f);
        minPossibleSpeed = minSwipeTime / maxSwipeTime;
        // Ceiling for swipe power: the longest allowed distance, scaled, divided by the shortest
        // allowed time. At a height of 960 this is (960 / 1.3) / 1 / 0.13, about 5680.
        maxPossibleSpeed = (maxSwipeDistance / swipeScaleFactor) / minSwipeTime;


        activeProjectileList = new List<Projectile>();

		arrow.ShowArrow(false);
		// The drip emitter is found under the spawn point and stays off until SpawnProjectile
		// places an ice cube there.
		iceCubeDrip = projectileSpawn.GetComponentInChildren<ParticleEmitter>();
		iceCubeDrip.emit = false;

        // Zen mode shows no tutorial message here. Arcade, TimeAttack and SharpShooter each show
        // their own message.
        if (gameHandler.CurrentGameMode == GameHandler.GameMode.Zen && GameData.GetInstance != null && GameData.GetInstance.sceneComingFrom.Contains("MainMenu")) {
        } else if (gameHandler.CurrentGameMode == GameHandler.GameMode.Arcade) {
            Tutorial.instance.ShowMessage(GameValues.TUT_ARCADE);
        } else if (gameHandler.CurrentGameMode == GameHandler.GameMode.TimeAttack) {
            Tutorial.instance.ShowMessage(GameValues.TUT_TIME);
        } else if (gameHandler.CurrentGameMode == GameHandler.GameMode.SharpShooter) {
            Tutorial.instance.ShowMessage(GameValues.TUT_SHARP);
		}
		
		// TimeIdle restarts itself every 10 seconds. Launch stops it and starts it again, so it
		// counts from the last throw.
		StartCoroutine("TimeIdle");

        // The key is written on the first run, so only the first game ever tracks the throw-count
        // milestones in Launch.
        if (!KeychainPrefs.HasKey("FrstGameThroWs"))
        {
		trackFirstGameThrows = true;
		KeychainPrefs.SetInt("FrstGameThroWs", 1);
        }
	}


	/// <summary>
	/// Sets variables to go back to the main menu.
	/// </summary>
	public void QuitScene() {
		gameHandler.GetGameData.nextSceneToLoad = GameValues.mainMenuScene;
		gameHandler.GetGameData.sceneComingFrom = GameValues.gameScene;
		gameHandler.LoadScene();
	}
	
	/// <summary>
	/// Controls the Camera state and calls the appropriate methods based on
	/// the current state.
	/// </summary>
	void Update() {
		// Only the Playing state does any work. InMenu and the zoom states leave input and
		// spawning idle.
		switch(currentCameraState) {
				case CameraState.InMenu:
					break;
				case CameraState.Playing:
					// Spawns at once only when no projectile is held, the game has started and no
					// delayed spawn is pending, so a spawn already scheduled by Launch is not
					// doubled.
					if(!currentProjectile && gameStarted && !IsInvoking("SpawnProjectile")){
						SpawnProjectile();
					}
					PlayCode();
					break;
				default:
					break;
				}
	}

    System.Collections.IEnumerator AutoFire() {
        // The guard stops a second copy of this coroutine from running. Otherwise it throws every
        // half second with fixed values until autoFire is cleared.
        if (autoFire)
            yield break;

        autoFire = true;

        while (autoFire){
            Launch(UnityEngine.Random.Range(-6, -6), 1480, throwVelocity);

            yield return new WaitForSeconds(0.5f);
        }
    }

    bool autoFire = false;
	#endregion
	
	#region Misc Methods
	int thrownCounter = 0;
	bool trackFirstGameThrows;
	int totalThrownCounter;
	

	/// <summary>
	/// Handles the swipe to launch the ice cube, and controles when it is 
	/// spawned again.
	/// </summary>
	float lastThrowTime;
	float lastThrowAngle;
	float lastOverallSwipe;
	Vector2 lastThrowVelocity;
	

	/// <summary>
	/// Reads only the first touch. Began records the start position and time and handles taps, and
	/// Ended judges the finished swipe.
	/// </summary>
	void PlayCode() {
		if (Input.touchCount > 0) {
			Touch touch = Input.GetTouch(0);
			
			
			switch (touch.phase) {
            case TouchPhase.Began:

				touchStartPosition = touch.position;
				startTouchTime = Time.time;
	            
				ray = Camera.main.ScreenPointToRay(touch.position);
				HandleClicks(ray);
				break;
            case TouchPhase.Ended:

                Vector2 endPosition = touch.position;
                float dragTime = Time.time - startTouchTime;
				float swipePower;
				float sTouchTime = Mathf.Clamp(dragTime, minSwipeTime, maxSwipeTime);

                
                // A throw needs a start inside the center band and the bottom quarter, an end
                // higher than the start, and a duration under maxSwipeTime. A swipe that fails
                // only on position or direction is dropped silently.
                if (touchStartPosition.x > swipeMinX && touchStartPosition.x < swipeMaxX && 
                    touchStartPosition.y < maxStartY && touchStartPosition.y < endPosition.y &&
                    dragTime < maxSwipeTime ) {
					
					float swipeAngle = ThrowAngle(touchStartPosition, endPosition);
					float distance = Vector2.Distance(touchStartPosition, endPosition);
					
					// Power is scaled distance per clamped second. On a 960-tall screen, a
					// 300-pixel swipe over 0.2 s gives 1500. The same swipe over 0.05 s is
					// computed with 0.13 s and gives about 2308.
					swipePower = (distance / swipeScaleFactor) / sTouchTime;
					if (swipePower > maxPossibleSpeed) {
						swipePower = maxPossibleSpeed;
					}
					
					// Swipes shorter than minSwipeDistance add to the slow swipe count instead of
					// throwing.
					if (distance >= minSwipeDistance) {
                        AdjustedLaunch(swipeAngle, swipePower, throwVelocity);
                        lastThrowAngle = swipeAngle;
                        lastOverallSwipe = swipePower;
                        lastThrowVelocity = throwVelocity;
						keepLaunching = true;
						
					} else {
						
                        tooSlowSwipes++;

                        if ((tooSlowSwipes % 4) == 0) {
                            Tutorial.instance.ShowMessage(GameValues.TUT_SLOW_SWIPE);
                        }

					}

                } else if (dragTime >= maxSwipeTime) {
                    
                    tooSlowSwipes++;
                    if ((tooSlowSwipes % 4) == 0) {
                        Tutorial.instance.ShowMessage(GameValues.TUT_SLOW_SWIPE);
                    }

                } else {
                }
				break;  // phase
			}
			
			// Checked only while a finger is down. After a throw, one strong shake with an
			// acceleration magnitude over 1.3 pushes all active projectiles, and ShakeProjectiles
			// then disarms the shake until the next throw.
			if (canUseAccelerometer){
				if (Input.acceleration.magnitude > 1.3){
					ShakeProjectiles();
				}
			}
            
		} // touchCont > 0
	
	} // PlayCode




    /// <summary>
    /// Pulls the swipe toward an assisted angle of -6 and a power of 1480 (2000 in SharpShooter)
    /// while the player has few hits, then hands the result to Launch.
    /// </summary>
    private void AdjustedLaunch(float angle, float swipePower, Vector2 swipeVelocity) {

        int fakeSpeed = 1480;
        
        int fakeAngle = -6;



        if (gameHandler.CurrentGameMode == GameHandler.GameMode.SharpShooter) {

            fakeSpeed = 2000;
        }

        // After enough consecutive misses the hit count is reset, so assistance starts again.
        if (GameValues.consecutiveMisses >= GameValues.consecutiveMissesToStartHelping) {
            GameValues.ResetHitsToDate();
        }

        if (GameValues.hitsToDate < GameValues.firstHitsToHelpWith) {


            float angleDiff = fakeAngle - angle;
            float speedDiff = fakeSpeed - swipePower;

            // Help weight falls as hits grow. With firstHitsToHelpWith 10 and 2 hits it is (8 - 2)
            // / 10 = 0.6, so the throw moves 60% of the way to the assisted values. Past 80% of the
            // hits it stays at 0, so the throw is no longer helped but never pushed away.
            float distance = Mathf.Max(0f, (float)(GameValues.firstHitsToHelpWith * 0.8 - GameValues.hitsToDate) / GameValues.firstHitsToHelpWith);

			angle += angleDiff * distance;
			swipePower += speedDiff * distance;

		} else {
            
        }

        Launch(angle, swipePower, swipeVelocity);
    }

    void HandleRadioTap() {
    }
	
	int cnt = 10;

    /// <summary>
    /// Raycasts through everything under the tap and acts on each hit by its component or name.
    /// Mystery boxes open, trophies and unlock items are killed, a HitBox collects coins and may
    /// open the pool's visible mystery box, and a Radio hit goes to the Radio component two parents
    /// up.
    /// </summary>
    void HandleClicks(Ray ray) {
        // Taps that come within clickPadding seconds of the last handled tap are ignored,
        // including their timestamp.
        if (Time.time - timeOfLastClick < clickPadding) {
            return;
        }
		
        timeOfLastClick = Time.time;

        hits = Physics.RaycastAll(ray);

        for (int i = 0; i < hits.Length; i++) {

            bool hitSomething = false;
			
			if (!hitSomething && (hits[i].collider.gameObject.GetComponent<MysteryBox>())) {
				MysteryBox hitObject = hits[i].collider.gameObject.GetComponent<MysteryBox>();
                MysteryBoxClicked(hitObject);
				hitSomething = true;
			
			} else if ((hits[i].collider.gameObject.GetComponent<Trophy>())) {
				Trophy hitObject = hits[i].collider.gameObject.GetComponent<Trophy>();
				TrophyClicked(hitObject);
			} else if (hits[i].collider.gameObject.GetComponent<UnlockItem>()) {
				UnlockItem hitObject = hits[i].collider.gameObject.GetComponent<UnlockItem>();
				UnlockItemClicked(hitObject);
			} else if (hits[i].collider.gameObject.name.Contains("HitBox") ) {
				// Touching the hit box clears keepLaunching. When CollectMoney returns more than
				// zero, both cleaner achievements are updated with -1.
				keepLaunching = false;
                if (objectPool.CollectMoney() > 0) {
                    Achievements.GetInstance().IncrementAchievementCount(Achievements.cleaner100, -1);
                    Achievements.GetInstance().IncrementAchievementCount(Achievements.cleaner1000, -1);
                }

                if (!hitSomething && objectPool.tmpMysteryBox != null && objectPool.tmpMysteryBox.IsVisible) {
                    MysteryBoxClicked(objectPool.tmpMysteryBox);
                    hitSomething = true;
                }
			} else if(hits[i].collider.gameObject.name.Contains("Radio")){
                hits[i].collider.gameObject.transform.parent.parent.GetComponent<Radio>().RadioTapped();
			}
        }
	}

    void QuickPop(string s, float yOff) {
        gameHandler.GenericText(s);

    }
	
	

	#region Projectile Methods
	/// <summary>
	/// Spawns the ice cube at the projectile spawn point.
	/// </summary>
	public void SpawnProjectile(){
		// Does nothing after game over. Reuses a held projectile or takes one from the pool, and
		// if none is available it tries again in 0.1 s. The drip shows only for ice cubes and only
		// when shouldPlayDrip is set.
		if(!isGameOver){
			if(!currentProjectile && objectPool != null){
				currentProjectile = objectPool.GetNewProjectile();
			}
			if(currentProjectile){
				// Every placed projectile joins the active list, and DeleteProjecile later removes
				// it by instance ID.
				activeProjectileList.Add(currentProjectile);
                if (currentProjectile.projectileType == ProjectileType.IceCube && shouldPlayDrip)
                    iceCubeDrip.emit = true;
                else
                    iceCubeDrip.emit = false;
						
				currentProjectile.Activate(projectileSpawn);
				arrow.ShowArrow(false);
			} else {
				this.CheckInvokeAndInvoke("SpawnProjectile", 0.1f);
			}

            // The setState reference is passed on at each spawn, whether the projectile came from
            // the pool or was already held.
            if (currentProjectile != null && setState != null) {
                currentProjectile.setState = setState;
            }
		}
	}

    public void StopDrip() {
        if (iceCubeDrip != null)
            iceCubeDrip.emit = false;
    }
	
	/// <summary>
	/// Public overload that uses the configured throwVelocity as the impulse scales.
	/// </summary>
	public void Launch(float angle, float swipePower) {
        Launch(angle, swipePower, throwVelocity);
    }

    private void Launch(float angle, float swipePower, Vector2 swipeVelocity) {
		if (!canLaunch) {
            return;
        }
		
		// Acts only on a held projectile in the Idle state, so repeated swipes before a respawn do
		// nothing.
		if(currentProjectile && currentProjectile.myState == Projectile.ProjectileState.Idle){
			

            StopCoroutine("TimeIdle");
			
			gameHandler.DecreaseProjectileCount();
			
			projectileSpawn.GetComponentInChildren<ParticleEmitter>().emit = false;
			arrow.ShowArrow(true, -angle);
			// The swipe angle in degrees becomes a sideways world-x impulse. The arrow above
			// receives its negation before this scaling.
			angle = angle * angleMultiplier;
			
			float verticalLaunchForce = Mathf.Clamp (swipeVelocity.y * swipePower * swipePowerScale, 0, maxVerticalLaunchForce);


            
			currentProjectile.Launch();
            // The forward impulse is the spawn point's forward x and z scaled by swipeVelocity.x.
            // The vertical part adds the clamped swipe force to forward.y instead of scaling it.
            currentProjectile.rigidbody.AddForce (projectileSpawn.forward.x * swipeVelocity.x, 
			                                      projectileSpawn.forward.y + verticalLaunchForce,
			                                      projectileSpawn.forward.z * swipeVelocity.x, ForceMode.Impulse);
			
			currentProjectile.rigidbody.AddForce (new Vector3(angle, 0, 0), ForceMode.Impulse);
			
			// Clearing the reference makes Update and SpawnProjectile treat the launcher as empty
			// until the scheduled spawn refills it.
			currentProjectile = null;
			
			canUseAccelerometer = true;
			
			// Picks the sound by power: below 1150 is slow, above 2000 is fast, and anything else
			// is medium, so an assisted throw at 1480 plays medium.
			if (swipePower < 1150) {
				gameHandler.GetGameData.soundManager.PlaySound(null, slowThrowSound, 0.5f);
			} else if (swipePower > 2000) {
				gameHandler.GetGameData.soundManager.PlaySound(null, fastThrowSound, 0.5f);
			} else {
				gameHandler.GetGameData.soundManager.PlaySound(null, mediumThrowSound, 0.5f);
			}
			
			this.CheckInvokeAndInvoke("SpawnProjectile", getLaunchDelay());

            StartCoroutine("TimeIdle");
			
			
			// Throws are reported to the throw achievements in batches of 20, and each flag stops
			// its reports once a call returns true. FinalCleanup sends any remainder below 20.
			if (++thrownCounter % 20 == 0 && thrownCounter != 0) {
				
				if (!threw1000)
					threw1000 = Achievements.GetInstance().IncrementAchievementCount(Achievements.throw1000, thrownCounter);
				
				if (!threw10000)
					threw10000 = Achievements.GetInstance().IncrementAchievementCount(Achievements.throw10000, thrownCounter);
				
				if (!threw100000)
					threw100000 = Achievements.GetInstance().IncrementAchievementCount(Achievements.throw100000, thrownCounter);
				
				thrownCounter = 0;
			}


            if (SessionMHandler.Instance != null) {
                SessionMHandler.Instance.LogAction(SessionMHandler.ACTION_THROW);
            }
			
			if (trackFirstGameThrows) {
				totalThrownCounter++;
				if (totalThrownCounter == 1) {
					StatsTracking.logEvent("FirstGameThrew1");
				} else if (totalThrownCounter == 5) {
					StatsTracking.logEvent("FirstGameThrew5");
				} else if (totalThrownCounter == 20) {
					StatsTracking.logEvent("FirstGameThrew20");
				} else if (totalThrownCounter == 50) {
					StatsTracking.logEvent("FirstGameThrew50");
				} else if (totalThrownCounter == 100) {
					StatsTracking.logEvent("FirstGameThrew100");
				} else if (totalThrownCounter == 500) {
					StatsTracking.logEvent("FirstGameThrew500");
				} else if (totalThrownCounter == 1000) {
					StatsTracking.logEvent("FirstGameThrew1000");
				}
			}

            hasThrown = true;
		}
	}
	#endregion
	
	/// <summary>
	/// These flags are static, so once set they stay set for every later Launcher instance.
	/// </summary>
	private static bool threw1000, threw10000, threw100000;
    public void FinalCleanup() {
		
		if (!threw1000)
			threw1000 = Achievements.GetInstance().IncrementAchievementCount(Achievements.throw1000, thrownCounter);
		
		if (!threw10000)
			threw10000 = Achievements.GetInstance().IncrementAchievementCount(Achievements.throw10000, thrownCounter);
		
		if (!threw100000)
			threw100000 = Achievements.GetInstance().IncrementAchievementCount(Achievements.throw100000, thrownCounter);
		
		thrownCounter = 0;
	}
	
	/// <summary>
	/// Returns the seconds until the next spawn: the mode's standard delay, or 0.01 while a
	/// RapidFire or RapidFireImmunity power-up is active.
	/// </summary>
	float getLaunchDelay(){
		float spawnDelay = GameValues.projectileSpawnDelay;
		if(gameHandler.CurrentGameMode == GameHandler.GameMode.TimeAttack){
			spawnDelay = GameValues.projectileSpawnDelayTimeAttack;
		}
		
		GameData.PowerUpData data = gameData.GetCurrentPowerUp();
		if(data != null){
			if(data.type == PowerUp.PowerUpType.RapidFire || data.type == PowerUp.PowerUpType.RapidFireImmunity){
				spawnDelay = 0.01f;
			}
		}
		
		return spawnDelay;
	}
	
	IEnumerator TimeIdle(){
		// Reports 10 idle seconds each time a full 10 seconds pass without Launch stopping the
		// coroutine.
		yield return new WaitForSeconds(10.0f);
		StatsTracking.SecondsIdle(10.0f);
		StartCoroutine("TimeIdle");
	}
	
	
	/// <summary>
	/// Closes out and tidies the current projectile and sets it to null.
	/// </summary>
	public void Reset() {
		// Drops the held projectile reference without returning it to the pool. Update then spawns
		// a new one if the game has started.
		StopDrip();
		currentProjectile = null;
	}
	
	public void ShakeProjectiles() {
		foreach (Projectile proj in ActiveProjectiles) {
			proj.rigidbody.AddForce(UnityEngine.Random.Range(-5000, 5000), UnityEngine.Random.Range(0, 5000), 0, ForceMode.Impulse);
		}
		
		canUseAccelerometer = false;
	}
	
	
	public void DeleteProjecile(int projectileID) {
		
		for (int i = 0; i < activeProjectileList.Count; i++) {
			// Matches entries on their Unity instance ID. After the loop, TrimExcess releases the
			// list's spare capacity.
			if (projectileID == activeProjectileList[i].GetInstanceID()) {
				activeProjectileList.Remove(activeProjectileList[i]);
			}
		}
		activeProjectileList.TrimExcess();
	}
	
	
	#endregion
	
	#region Math Methods
	/// <summary>
	/// Takes two Vector2s and calculates the angle between them.
	/// </summary>
	/// <returns>
	/// The angle between the two parameters
	/// </returns>
	/// <param name='Point1'>
	/// The first vector2 to compare
	/// </param>
	/// <param name='Point2'>
	/// The second vector2 to compare
	/// </param>
	private float ThrowAngle(Vector2 Point1, Vector2 Point2) {
		
		// Returns the swipe's angle from vertical in degrees, positive to the right and clamped to
		// plus or minus 90. A swipe from (100,0) to (200,100) gives atan(1), which is 45, and the
		// mirrored leftward swipe gives -45.
		float maxAngle = 90.0f;
	    float minAngle = -maxAngle;
		float dx; 
		if (Point1.x < Point2.x) {
			dx = Mathf.Abs(Point1.x - Point2.x);
		} else {
			dx = Mathf.Abs(Point2.x - Point1.x);
		}
		
		float dy = Mathf.Abs(Point1.y - Point2.y);
		// A purely horizontal swipe makes dy zero, and Atan of infinity gives 90 degrees. Callers
		// only pass upward swipes, though.
		float angle = Mathf.Atan(dx / dy);
		// 57.29578 converts radians to degrees.
		angle *= 57.29578f;
        if (Point1.x > Point2.x) {
            angle *= -1;
        }
		
		if (angle < minAngle) {
			angle = minAngle;
		} else if (angle > maxAngle) {
			angle = maxAngle;
		}
		
	    return angle;
	}
	#endregion
	
	#region Mystery Box Methods
	
	private void TrophyClicked(Trophy hitObject) {
		hitObject.Kill();
	}
	
	private void MysteryBoxClicked(MysteryBox hitObject) {
        hitObject.HandleMysteryBoxClick();
	}
	
	private void UnlockItemClicked(UnlockItem hitObject) {
		hitObject.Kill();
	}
	#endregion
}
#endregion 
