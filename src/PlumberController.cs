/*
 * Drives a character's idle and hit animations and tracks the coin-multiplier combo built from
 * consecutive hits. Update runs a small state machine: it returns each timed state to Idle once
 * its clip stops, and in Idle it schedules random idle variations. CrackHit is the per-hit path.
 * It advances the hit and streak counters and mirrors them into save data. It raises the
 * multiplier tier, refreshes the HUD popup and meter, awards streak and combo popups, and picks a
 * reaction: a delayed hit clip, or a leg shake that spews the stored projectiles. Awake sets the
 * static instance. Start wires SetState, filters the hit clips and creates the emitter.
 * LoadMultiplierValues restores the combo from save data. LateUpdate offsets the pants bone after
 * animation has posed it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PlumberController : MonoBehaviour {

	public Accessory accessory;
	public GameObject hairObject;
	public GameObject shoeLObject;
	public GameObject shoeRObject;
	public Renderer pantsGeo;
	public Renderer buttTattooGeo; 
	public Transform starsSpawnPoint;
	
	/// <summary>
	/// Assigned in Awake, so when several of these exist the last one to wake is the one
	/// referenced.
	/// </summary>
	public static PlumberController instance;
	
	public Transform bone;
	public Transform pantsFixedJoint;
	public float pantsBoneZOffset;
	/// <summary>
	/// Captured once in SetPositions.
	/// </summary>
	private Vector3 pantsBonePos;
	/// <summary>
	/// The z of this captured position is re-applied to the accessory fix in every LateUpdate.
	/// </summary>
	private Vector3 accessoryBonePos;

	public GameObject fartSpawn;
	/// <summary>
	/// Created from the prefab in Start; it stays null until then, which
	/// PlayBigFartParticleEffectInternal checks for.
	/// </summary>
	private ParticleEmitter fartEmitter;
	public ParticleEmitter fartEmitterPrefab;

	public SetState setState;

	public enum PlumberState
	{
		None,
		Idle,
		LegShake,
		SideStepping,
		Hit,
		Shiver
	}
	
	public bool isMale = true;
	
	private string largeidle = "largeidle";
	private string smallidle = "smallidle";
	private string sidestep = "sidestep";
	private string shiver = "shiver";
	private string lastHitAnim;
	/// <summary>
	/// Candidate hit clips. Start keeps only those present on this model and drops "stars" on the
	/// listed levels. The result goes in hitAnims, which CreateQueue shuffles in place.
	/// </summary>
	private string[] hitAnimsMayExist = new [] {"bumscratch", "pulluppants", "stars", "shiver"};
	private string[] hitAnims;
	private string hitReact = "hitreact";
    /// <summary>
    /// Cleared while a hit reaction or the large idle plays. ResetCanPlayHitReact restores it two
    /// seconds later unless blockHitReact is set.
    /// </summary>
    private bool canPlayHitReact = true;
	/// <summary>
	/// Makes the Shiver state play the shiver clip one extra time before Update returns to Idle.
	/// </summary>
	private bool playShiverAgain = false;
	
    /// <summary>
    /// Upcoming hit clip names. It is refilled by CreateQueue when empty, so each kept clip plays
    /// once per round in shuffled order.
    /// </summary>
    Queue<string> queue = new Queue<string>();

	string legshake = "shiver";

	/// <summary>
	/// Passed to the int overload of Random.Range, whose upper bound is exclusive, so 15 and 25
	/// give a delay of 15 to 24 seconds.
	/// </summary>
	public int minAnimationSwitch = 15;
	public int maxAnimationSwitch = 25;
	public float timeBeforeHitAnimation = 1.2f;
	/// <summary>
	/// Starting far in the past means the first hit always passes the 14 second gap check in
	/// CrackHit.
	/// </summary>
	private float timeOfLastHitAnimation = -1000;
	private float timeBetweenHitAnimations = 14;

	public float zOffset;
	
	public Transform legObjectSpawnPoint;
	Vector3 originalLegObjectSpawnPoint;

	/// <summary>
	/// Incremented by every CrackHit and reset to 0 only when SpewObject hands the count to the
	/// pool.
	/// </summary>
	public int projectilesInPants = 0;
	private ObjectPool objectPool;
	private GameData gameData;
	private GameHandler gameHandler;
	private HUDPopup hudPopup;

    /// <summary>
    /// Compared by LoadMultiplierValues against the current outfit name; a match turns the hit
    /// reaction off.
    /// </summary>
    private string[] outfitsToBlockHit = { "Easter Bunny" };
    private bool blockHitReact = false;

	public Accessory Accessory {
		get { return accessory; }
		set { accessory = value; }
	}

	public PlumberState CurrentPlumberState {
		get { return plumberState; }
	}

	private int shakeCount;
	/// <summary>
	/// When this reaches exactly 5, CrackHit logs the projectile name, so the log happens once per
	/// component.
	/// </summary>
	private int totalCrackHits;
	
	/// <summary>
	/// The multiplier last applied. CrackHit compares it with the value derived from
	/// consecutiveHits to detect a tier rise.
	/// </summary>
	private int currentMultiplier = 1; // x
    private int lastMultiplier = 1; // what was multiplier before?

	/// <summary>
	/// Derived only from consecutiveHits, checking thresholds from the top tier down so the highest
	/// reached tier wins. For example, a count at or above combo3CubeCount but below
	/// combo4CubeCount returns combo3CoinMultiplier, and a count below combo1CubeCount returns 1.
	/// </summary>
	public int CrackStufferMultiplier
	{
		get
		{
		    if (consecutiveHits >= GameValues.combo5CubeCount)
		    {
		        return GameValues.combo5CoinMultiplier;
		    }
		    if (consecutiveHits >= GameValues.combo4CubeCount)
		    {
		        return GameValues.combo4CoinMultiplier;
		    }
		    if (consecutiveHits >= GameValues.combo3CubeCount)
		    {
		        return GameValues.combo3CoinMultiplier;
		    }
		    if (consecutiveHits >= GameValues.combo2CubeCount)
		    {
		        return GameValues.combo2CoinMultiplier;
		    }
		    if (consecutiveHits >= GameValues.combo1CubeCount)
		    {
		        return GameValues.combo1CoinMultiplier;
		    }
			return 1;
		}
	}
	
    /// <summary>
    /// Hit count the meter shows as the next goal; -1 marks that the top tier has no further goal.
    /// </summary>
    private int nextMultiplierCubeCount = GameValues.combo1CubeCount;

    /// <summary>
    /// Waits 0.4 s, then emits 5 to 7 particles, because the int Random.Range excludes 8. It does
    /// nothing if Start has not created the emitter yet.
    /// </summary>
    public IEnumerator PlayBigFartParticleEffectInternal()
    {
        if (fartEmitter != null)
        {
            yield return new WaitForSeconds(0.4f);
            fartEmitter.Emit(Random.Range(5, 8));
        }
    }

    public void PlayBigFartParticleEffect()
    {
        StartCoroutine(PlayBigFartParticleEffectInternal());
	}
	
	/// <summary>
	/// Looks up the HUD and meter singletons lazily, then pushes the multiplier and the cube
	/// thresholds to them. The meter step is skipped when no meter instance exists.
	/// </summary>
	private void RefreshCrackStufferUI(bool animated)
	{
		if(hudPopup == null)
            hudPopup = HUDPopup.GetInstance;
		hudPopup.UpdateCoinBoost(currentMultiplier, animated);
		if(coinMultiplierMeter == null)
		    coinMultiplierMeter = CoinMultiplierMeter.instance;
        if (coinMultiplierMeter != null)
		    coinMultiplierMeter.UpdateCubeCount(consecutiveHits, nextMultiplierCubeCount, lastMultiplierCubeCount);
	}

	/// <summary>
	/// Resets the combo to tier 0. It writes the zeroed counters to save data when present, so a
	/// later LoadMultiplierValues restores zero, and refreshes the UI without animation.
	/// </summary>
	public void ClearCrackStufferMultiplier()
	{
		consecutiveHits = GameValues.combo0CubeCount;
		consecutiveStreakHits = 0;
		currentMultiplier = GameValues.combo0CoinMultiplier;
		nextMultiplierCubeCount = GameValues.combo1CubeCount;
		lastMultiplierCubeCount = 0;
        if (gameData != null && gameData.currentGameSaveData != null)
        {
            gameData.currentGameSaveData.consecutiveHits = consecutiveHits;
            gameData.currentGameSaveData.consecutiveStreakHits = consecutiveStreakHits;
        }
		RefreshCrackStufferUI(false);
	}

	/// <summary>
	/// Moves up by amount tiers. The current tier index is found by matching the derived multiplier
	/// in comboCoinMultiplierOrder, defaulting to 0 if there is no match. For example, from index 1
	/// an amount of 2 gives index 3, and an amount past the end clamps to the last index.
	/// </summary>
	public void BoostCrackStufferMultiplier(int amount)
	{
	    if (amount <= 0)
	    {
	        return;
	    }
	    // At the top tier the method returns early, so no sound or UI update happens.
	    if(currentMultiplier == GameValues.combo5CoinMultiplier)
	    {
	        return;
	    }
	    int currentIndex = 0;
        for (int i = 0; i < GameValues.comboCoinMultiplierOrder.Length; i++)
        {
            if (CrackStufferMultiplier == GameValues.comboCoinMultiplierOrder[i])
            {
                currentIndex = i;
                break;
            }
        }
        int nextIndex = currentIndex + amount;
        if(nextIndex < 0)
        {
            nextIndex = 0;
        }
        if(nextIndex >= GameValues.comboCoinMultiplierOrder.Length)
        {
            nextIndex = GameValues.comboCoinMultiplierOrder.Length - 1;
        }
	    // Setting consecutiveHits to the target tier's threshold keeps CrackStufferMultiplier in
	    // agreement with currentMultiplier.
	    consecutiveHits = GameValues.comboCubeCountOrder[nextIndex];
	    lastMultiplier = currentMultiplier;
	    currentMultiplier = GameValues.comboCoinMultiplierOrder[nextIndex];
        if(nextIndex == GameValues.comboCubeCountOrder.Length - 1)
        {
            nextMultiplierCubeCount = -1;
            lastMultiplierCubeCount = GameValues.combo5CubeCount;
        }
        else if(nextIndex == 0)
        {
            nextMultiplierCubeCount = GameValues.combo0CubeCount;
            lastMultiplierCubeCount = 0;
        }
        else
        {
            nextMultiplierCubeCount = GameValues.comboCubeCountOrder[nextIndex + 1];
            lastMultiplierCubeCount = GameValues.comboCubeCountOrder[nextIndex];
        }
	    RefreshCrackStufferUI(true);
        PlayerMultiplierBoostSound(currentMultiplier, lastMultiplier);
	}

	/// <summary>
	/// Installed as the tutorial close delegate by ResetCrackStufferCombo. It counts one bomb use,
	/// checks the bomb achievements and blows up projectiles, then clears the delegate so it runs
	/// only once.
	/// </summary>
	public void TutorialBombButtonClicked()
	{
		GameValues.SaveBombsUsedCount (1);
		Achievements.GetInstance ().CheckBombsUsed ();
		gameHandler.BlowUpProjectilesTutorial ();
		Tutorial.instance.closeDelegate = null;
	}

	/// <summary>
	/// Steps down exactly one tier by setting consecutiveHits to the lower tier's threshold; from
	/// tier 1 or below it lands on tier 0. Save data is updated here, but the UI is refreshed by
	/// the caller, ResetCrackStufferCombo.
	/// </summary>
	public void DropCrackStufferMultiplier()
	{
		if (CrackStufferMultiplier == GameValues.combo5CoinMultiplier) {
			consecutiveHits = GameValues.combo4CubeCount;
			currentMultiplier = GameValues.combo4CoinMultiplier;
			nextMultiplierCubeCount = GameValues.combo5CubeCount;
			lastMultiplierCubeCount = GameValues.combo4CubeCount;
		} else if (CrackStufferMultiplier == GameValues.combo4CoinMultiplier) {		
			consecutiveHits = GameValues.combo3CubeCount;
			currentMultiplier = GameValues.combo3CoinMultiplier;
			nextMultiplierCubeCount = GameValues.combo4CubeCount;
			lastMultiplierCubeCount = GameValues.combo3CubeCount;
		} else if (CrackStufferMultiplier == GameValues.combo3CoinMultiplier) {		
			consecutiveHits = GameValues.combo2CubeCount;
			currentMultiplier = GameValues.combo2CoinMultiplier;
			nextMultiplierCubeCount = GameValues.combo3CubeCount;
			lastMultiplierCubeCount = GameValues.combo2CubeCount;
		} else if (CrackStufferMultiplier == GameValues.combo2CoinMultiplier) {		
			consecutiveHits = GameValues.combo1CubeCount;
			currentMultiplier = GameValues.combo1CoinMultiplier;
			nextMultiplierCubeCount = GameValues.combo2CubeCount;
			lastMultiplierCubeCount = GameValues.combo1CubeCount;
		} else {		
			consecutiveHits = GameValues.combo0CubeCount;
			currentMultiplier = GameValues.combo0CoinMultiplier;
			nextMultiplierCubeCount = GameValues.combo1CubeCount;
			lastMultiplierCubeCount = 0;
		}
        if (gameData != null && gameData.currentGameSaveData != null)
        {
            gameData.currentGameSaveData.consecutiveHits = consecutiveHits;
            gameData.currentGameSaveData.consecutiveStreakHits = consecutiveStreakHits;
        }
	}
	
	/// <summary>
	/// Leaves consecutiveHits unchanged. It only recomputes the meter's next and last thresholds
	/// from the current derived tier and reports the tier index, 0 to 4, to StatsTracking. Tier 0
	/// reports nothing.
	/// </summary>
	public void IncreaseCrackStufferMultiplier()
	{
	    if (CrackStufferMultiplier == GameValues.combo5CoinMultiplier)
        {
            nextMultiplierCubeCount = -1;
            lastMultiplierCubeCount = GameValues.combo5CubeCount;
			StatsTracking.CoinMultiplierBoost(4);
		}
		else if (CrackStufferMultiplier == GameValues.combo4CoinMultiplier)
		{
			nextMultiplierCubeCount = GameValues.combo5CubeCount;
			lastMultiplierCubeCount = GameValues.combo4CubeCount;
			StatsTracking.CoinMultiplierBoost(3);
		}
		else if (CrackStufferMultiplier == GameValues.combo3CoinMultiplier)
		{
			nextMultiplierCubeCount = GameValues.combo4CubeCount;
			lastMultiplierCubeCount = GameValues.combo3CubeCount;
			StatsTracking.CoinMultiplierBoost(2);
		}
		else if (CrackStufferMultiplier == GameValues.combo2CoinMultiplier)
		{
			nextMultiplierCubeCount = GameValues.combo3CubeCount;
			lastMultiplierCubeCount = GameValues.combo2CubeCount;
			StatsTracking.CoinMultiplierBoost(1);
		}
		else if (CrackStufferMultiplier == GameValues.combo1CoinMultiplier)
		{
			nextMultiplierCubeCount = GameValues.combo2CubeCount;
            lastMultiplierCubeCount = GameValues.combo1CubeCount;
			StatsTracking.CoinMultiplierBoost(0);
		}
        else
        {
            nextMultiplierCubeCount = GameValues.combo1CubeCount;
            lastMultiplierCubeCount = 0;
        }
	}

	void Awake()
	{
		// Set in Awake rather than Start so other components can reach the instance during their
		// own Start.
		instance = this;
		plumberState = PlumberState.Idle;
		canPlayHitReact = true;
		consecutiveHits = 0;
		consecutiveStreakHits = 0;

	}

	/// <summary>
	/// Hits since the last launch or miss; dumpComboCheck evaluates and clears it.
	/// </summary>
	private int dumpCubeCount;
	
	private int consecutiveHits;
	private int consecutiveStreakHits;
	private int lastMultiplierCubeCount;
	private CoinMultiplierMeter coinMultiplierMeter;
	
	private PlumberState plumberState;
	private PlumberBones bones;
	
	private AudioClip lostMultiplierSound;
    private AudioClip multiplierMaxSound;
    private AudioClip multiplierUpSound;

	/// <summary>
	/// GameData must be found here, because the hit-clip filter reads its level name without a null
	/// check.
	/// </summary>
	void Start()
	{
		if (setState == null) {
			setState = this.gameObject.GetComponent<SetState>();
		}
		GameObject main = GameObject.Find ("Main Camera");
		if (main != null) {
			Debug.Log ("Found Main Camera");
			Launcher launcher = main.GetComponent<Launcher>();
			if( launcher != null)
			{
				Debug.Log ("Found The Component");
				// Hands this object's SetState to the Launcher on the main camera, so both work on
				// the same instance.
				launcher.setState = setState;
			}
		}

		if(gameData == null)
		{
            gameData = FindObjectOfType(typeof(GameData)) as GameData;
		}

		var hitAnimsList = new System.Collections.Generic.List<string>();
        foreach (var hitAnim in hitAnimsMayExist)
        {
            if (hitAnim == "stars" && (gameData.levelNameToLoad == GameValues.xmasLevel || gameData.levelNameToLoad == GameValues.golfLevel || gameData.levelNameToLoad == GameValues.gardenLevel || gameData.levelNameToLoad == GameValues.halloweenLevel || gameData.levelNameToLoad == GameValues.beachLevel)) {
                continue;
            }
            // The Animation indexer gives a state that tests false when the clip is absent, so
            // only clips this model has are kept.
            if (animation[hitAnim]) { 
                hitAnimsList.Add(hitAnim);
            }
        }
        hitAnims = hitAnimsList.ToArray();
	    SetPositions();

        // Parented with a zero local offset so the particles come from the fartSpawn point.
        fartEmitter = (ParticleEmitter)(Instantiate(fartEmitterPrefab));
        fartEmitter.transform.parent = fartSpawn.transform;
        fartEmitter.transform.localPosition = Vector3.zero;

        objectPool = FindObjectOfType(typeof(ObjectPool)) as ObjectPool;
		hudPopup = HUDPopup.GetInstance;
		gameHandler = GameHandler.GetInstance;
		
		bones = GetComponent<PlumberBones> ();
	}
	
	/// <summary>
	/// Finds GameData itself, so it works whether or not Start has run. The multiplier is
	/// re-derived from the restored hit count and its index sets the meter thresholds. A multiplier
	/// missing from the order table resets the combo to tier 0.
	/// </summary>
	public void LoadMultiplierValues()
	{
		if(gameData == null)
		{
			gameData = FindObjectOfType(typeof(GameData)) as GameData;
		}
		if(gameData != null && gameData.currentGameSaveData != null)
		{
			consecutiveHits = gameData.currentGameSaveData.consecutiveHits;
			consecutiveStreakHits = gameData.currentGameSaveData.consecutiveStreakHits;
			currentMultiplier = CrackStufferMultiplier;
            int multiplierIndex = -1;
            for(int i = 0; i < GameValues.comboCoinMultiplierOrder.Length; i++)
            {
                if(GameValues.comboCoinMultiplierOrder[i] == currentMultiplier)
                {
                    multiplierIndex = i;
                    break;
                }
            }
            if(multiplierIndex == -1)
            {
                currentMultiplier = GameValues.combo0CoinMultiplier;
                consecutiveHits = 0;
                nextMultiplierCubeCount = GameValues.combo1CubeCount;
                lastMultiplierCubeCount = GameValues.combo0CubeCount;
            }
            else if(multiplierIndex == GameValues.comboCoinMultiplierOrder.Length - 1)
            {
                nextMultiplierCubeCount = -1;
                lastMultiplierCubeCount = GameValues.combo5CubeCount;
            }
            else
            {
                nextMultiplierCubeCount = GameValues.comboCubeCountOrder[multiplierIndex + 1];
                lastMultiplierCubeCount = GameValues.comboCubeCountOrder[multiplierIndex];
            }
			RefreshCrackStufferUI(false);
		}

        // blockHitReact is recomputed on each call. canPlayHitReact is only cleared here, never
        // set back.
        blockHitReact = false;
        if (gameData != null)
        {
            string currentOutfitName = gameData.outfitProperties.myName;
            foreach(string outfitName in outfitsToBlockHit)
            {
                if (outfitName == currentOutfitName)
                {
                    blockHitReact = true;
                    canPlayHitReact = false;
                }
            }
        }
	}

	/// <summary>
	/// Records the leg spawn point's current local position. With an accessory, it shifts that
	/// point by the accessory's legObjectPointOffset; without one, it restores the value just
	/// recorded.
	/// </summary>
	public void SetPositions() 
	{
		if (legObjectSpawnPoint) {
			originalLegObjectSpawnPoint = legObjectSpawnPoint.localPosition;
		}
		if (bone) {
			//initialize the pants and accesory bone positions
			pantsBonePos = bone.position;
            Debug.Log("initializing pants bone position = " + pantsBonePos + ", local: " + bone.localPosition);
		}
		
		if (accessory) {
			//get the accessory's original bone position from the pants object
			if (accessory.accessoryFix) {
				accessoryBonePos = accessory.accessoryFix.localPosition;
			}
			if (legObjectSpawnPoint) {
				legObjectSpawnPoint.localPosition += accessory.legObjectPointOffset;
			}
		} else {
			if (legObjectSpawnPoint) {
				legObjectSpawnPoint.localPosition = originalLegObjectSpawnPoint;
			}
		}
	}

	/// <summary>
	/// Rewinds both animations and waits for the end of the frame so the rewound pose is applied.
	/// It then stops both and disables the Animation components.
	/// </summary>
	IEnumerator RestartAnimation()
	{
		animation.Rewind();
		if (accessory) {
			accessory.animation.Rewind();
		}
		yield return new WaitForEndOfFrame();
		animation.Stop();
		if (accessory) {
			accessory.animation.Stop();
		}
		animation.enabled = false;
		if (accessory) {
			accessory.animation.enabled = false;
		}
	}

	public void StopAnimation()
	{
		// Cancels the pending idle switch so it cannot start a clip after the stop.
		this.CheckInvokeAndCancel("SwitchIdleClip");
		animation.Stop();
		if (accessory) {
			accessory.animation.Stop();
		}
	}
	
	/// <summary>
	/// In Idle with no clip playing, the small idle starts. While a clip plays, SwitchIdleClip is
	/// scheduled after a random delay. Hit, LegShake and SideStepping wait for their clip to end,
	/// then return to Idle. None stays put until PlayHitAnimationTime sets a new state.
	/// </summary>
	void Update()
	{
		switch (plumberState) {
		case PlumberState.None:
			
			break;
		case PlumberState.Idle:
			if (!animation.isPlaying) {
				if (animation[smallidle]) {
					animation.CrossFade(smallidle);
					if (accessory) {
						accessory.animation.CrossFade(smallidle);
					}
				} else {
					Debug.Log ("Small idle animation not found: " + smallidle);
				}
			} else {
				this.CheckInvokeAndInvoke ("SwitchIdleClip", Random.Range (minAnimationSwitch, maxAnimationSwitch));
			}
			
			break;
		case PlumberState.LegShake:
			
			if (!animation.isPlaying) {
				plumberState = PlumberState.Idle;
			}
			
			break;
		case PlumberState.SideStepping:
			if (!animation.isPlaying) {
				plumberState = PlumberState.Idle;
			}
			break;
			
		case PlumberState.Hit:
			
			if (!animation.isPlaying) {
				plumberState = PlumberState.Idle;
			}
			
			break;
			
		case PlumberState.Shiver:
			if(!animation.isPlaying) {
				// The first time the shiver clip ends, it is played once more and the flag is
				// cleared. The next time it ends, the state returns to Idle.
				if (playShiverAgain && animation[shiver]) {
					playShiverAgain = false;
					animation.CrossFade("shiver");
					if (accessory) {
						accessory.animation.CrossFade("shiver");
					}
				} else {
					plumberState = PlumberState.Idle;		
				}
			}
			break;
		}
	}

    /// <summary>
    /// Holds the bone's local y from before the offset was added. Comparing values rounded to
    /// thousandths tells when animation has rewritten the bone. For example, with an offset of 0.05
    /// and an animated y of 0.2, the y becomes 0.25. On the next frame 250 equals
    /// round((0.2+0.05)*1000), so nothing is added again. If the animation writes 0.2 again, the
    /// offset is re-applied.
    /// </summary>
    float lastBonePosPreAdj;
    float lastBoneZPos;

	void LateUpdate()
	{
		if (bone) {
			if (isMale) {
				//move the male butt up and forward (so that the same butt plugs will work on both models)
				if (Mathf.Round (bone.localPosition.y*1000) != Mathf.Round((lastBonePosPreAdj+pantsBoneZOffset)*1000)) {
                    lastBonePosPreAdj = bone.localPosition.y;
					bone.localPosition = new Vector3 (bone.localPosition.x, bone.localPosition.y + pantsBoneZOffset, bone.localPosition.z);
                    lastBoneZPos = bone.localPosition.z;
					// The pants joint is snapped to the adjusted bone's world position and
					// rotation so both stay aligned.
					pantsFixedJoint.position = bone.position;
					pantsFixedJoint.eulerAngles = bone.eulerAngles;
				}
			}
			
		
			if (!isMale) {
				//move the female pants forward so they don't fall through the plumber mesh
				if (bone.localPosition.z != lastBoneZPos) {
					bone.localPosition = new Vector3 (bone.localPosition.x, bone.localPosition.y, bone.localPosition.z + pantsBoneZOffset);
                    lastBoneZPos = bone.localPosition.z;
					pantsFixedJoint.position = bone.position;
					pantsFixedJoint.eulerAngles = bone.eulerAngles;
				}
			}
		}

		// Runs after animation each frame, pinning the fix's z to the value captured in
		// SetPositions.
		if (accessory && accessory.accessoryFix) {
			//note: this only handles z position cause the pants bone stuck out two far when pulled down
			accessory.accessoryFix.localPosition = new Vector3(accessory.accessoryFix.localPosition.x, accessory.accessoryFix.localPosition.y, accessoryBonePos.z);
		}
		
		//if the hair namesake is active, and the plumber is male, scale to zero on hair bone (on the plumber body gameObject)
		if (bones.hairJoint != null && isMale) {
			if (GameData.hideHair) {
				bones.hairJoint.localScale = Vector3.zero;
			} else {
				bones.hairJoint.localScale = Vector3.one;
			}
		}
	}

	/// <summary>
	/// Draws 0 to 9. Values 0 to 3, a 40% chance, play the large idle, which keeps the Idle state
	/// but clears canPlayHitReact. The other 60% play the sidestep and enter SideStepping, which
	/// Update returns to Idle when the clip ends.
	/// </summary>
	void SwitchIdleClip()
	{
		if (objectPool) {
			objectPool.PlayPlumberIdleSound();
		}
		int random = Random.Range (0, 10);
		if (random < 4) {
			//play large idle
			if (animation[largeidle]) {
				animation.CrossFade(largeidle);
				if (accessory) {
					accessory.animation.CrossFade(largeidle);
				}
                canPlayHitReact = false;
			}
		} else {
			//play sidestep clip
			if (animation[sidestep]) {
				animation.CrossFade(sidestep);
				if (accessory) {
					accessory.animation.CrossFade(sidestep);
				}
				plumberState = PlumberState.SideStepping;
			}
		}
	}

	public void ResetCrackStufferCombo()
	{
		// At any tier above 0, the bomb tutorial is tried first. If it shows, the method returns
		// and the combo is left untouched until the tutorial's close delegate runs.
		if(CrackStufferMultiplier != GameValues.combo0CoinMultiplier)
		{
			Tutorial.instance.closeDelegate = TutorialBombButtonClicked;
			if(Tutorial.instance.ShowMessage(GameValues.TUT_BOMB))
			{
				Debug.Log ("showed bomb tutorial, return ");
				return;
			}
		}

		// The decrement only chooses the sound and whether the HUD changes.
		// DropCrackStufferMultiplier then sets currentMultiplier to the lower tier's value. For
		// example, from 1 it stays 1, so no sound plays and the HUD is not updated.
		int lastMultiplier = currentMultiplier;
		
		currentMultiplier --;
		if(currentMultiplier < 1)
		{
			currentMultiplier = 1;
		}
        PlayerMultiplierBoostSound(currentMultiplier,lastMultiplier);
		DropCrackStufferMultiplier();
		if(hudPopup == null)
		{
			hudPopup = HUDPopup.GetInstance;
		}
        if (lastMultiplier > currentMultiplier)
        {
            hudPopup.UpdateCoinBoost(currentMultiplier);
        }
		
		if(coinMultiplierMeter == null)
		{
		    coinMultiplierMeter = CoinMultiplierMeter.instance;
		}
		if (coinMultiplierMeter != null)
        {
		    coinMultiplierMeter.UpdateCubeCount(consecutiveHits, nextMultiplierCubeCount, lastMultiplierCubeCount);
		}
	}
	
	/// <summary>
	/// Ends the hit streak and marks the top-tier streak as having used a bomb, which blocks the
	/// harder achievement.
	/// </summary>
	public void BombUsed()
	{
		StreakBroken();
		bigmoneyBombUsed();
	}

	public void StreakBroken()
	{
		consecutiveStreakHits = 0;
	}

	/// <summary>
	/// Clips are loaded from Resources on first use. A drop plays the fizzle only when the new
	/// multiplier is above 1, so falling to 1 is silent. On a rise, pitch is the derived multiplier
	/// divided by that tier's constant; for example, it is 1 when the two match. Multipliers 4, 5
	/// and 10 also play the cheer, and values without a case play nothing.
	/// </summary>
	void PlayerMultiplierBoostSound(int comboMultiplier, int lastComboMultiplier)
	{
		//load sound is not already loaded
		if(multiplierUpSound == null)
		{
			multiplierUpSound = (AudioClip)Resources.Load ("Sounds/BeskBell");
		}

        if (multiplierMaxSound == null)
        {
            multiplierMaxSound = (AudioClip)Resources.Load("Sounds/cheer");
        }
		
		float cubePitch = 1f;
		bool positive = (comboMultiplier > lastComboMultiplier) ? true : false;
		if(!positive)
		{
            if (comboMultiplier > 1)
            {
                if (lostMultiplierSound == null)
                {
                    lostMultiplierSound = (AudioClip)Resources.Load("Sounds/Fizzel");
                }
                if (gameData != null && lostMultiplierSound != null && gameHandler != null && gameHandler.BorrowAudio() != null)
                {
                    gameData.soundManager.PlaySound(gameHandler.BorrowAudio(), lostMultiplierSound, cubePitch);
                }
            }
			return;
		}
		
		switch(comboMultiplier)
		{
		case 1:
			cubePitch = (float)CrackStufferMultiplier/(float)GameValues.combo1CoinMultiplier;
			gameData.soundManager.PlaySound(gameHandler.BorrowAudio(), multiplierUpSound, cubePitch);
            break;
		case 2:
			cubePitch = (float)CrackStufferMultiplier/(float)GameValues.combo2CoinMultiplier;
			gameData.soundManager.PlaySound(gameHandler.BorrowAudio(), multiplierUpSound, cubePitch);
            break;
		case 3:
			cubePitch = (float)CrackStufferMultiplier/(float)GameValues.combo3CoinMultiplier;
            gameData.soundManager.PlaySound(gameHandler.BorrowAudio(), multiplierUpSound, cubePitch);

            break;
		case 4:
			cubePitch = (float)CrackStufferMultiplier/(float)GameValues.combo4CoinMultiplier;

            gameData.soundManager.PlaySound(gameHandler.BorrowAudio(), multiplierUpSound, cubePitch);
            gameData.soundManager.PlaySound(gameHandler.BorrowAudio(), multiplierMaxSound, cubePitch);
            break;
        case 5:
            cubePitch = (float)CrackStufferMultiplier / (float)GameValues.combo5CoinMultiplier;
            gameData.soundManager.PlaySound(gameHandler.BorrowAudio(), multiplierUpSound, cubePitch);
            gameData.soundManager.PlaySound(gameHandler.BorrowAudio(), multiplierMaxSound, cubePitch);
            break;
        case 10:
            cubePitch = (float)CrackStufferMultiplier / (float)GameValues.combo5CoinMultiplier;
            gameData.soundManager.PlaySound(gameHandler.BorrowAudio(), multiplierUpSound, cubePitch);
            gameData.soundManager.PlaySound(gameHandler.BorrowAudio(), multiplierMaxSound, cubePitch);
            break;
		}
	}

	/// <summary>
	/// Launching a projectile restarts the count for the dump combo.
	/// </summary>
	public void ProjectileLaunched()
	{
		dumpComboProjectileLaunch();
	}
	
	/// <summary>
	/// A miss also restarts the count for the dump combo.
	/// </summary>
	public void ShotMissed()
	{
		dumpComboMiss();
	}

	/// <summary>
	/// Each crack hit lowers the SetState object count by 2 and rechecks it, then runs the combo
	/// and streak bookkeeping and chooses the character's reaction.
	/// </summary>
	public void CrackHit()
	{
		if (setState != null) {
			setState.objectCount -= 2; 
			setState.checkState();
		}
		totalCrackHits ++;
		if (totalCrackHits == 5 && SessionMHandler.Instance != null) {
			SessionMHandler.Instance.LogAction("projectile_" + gameData.projectileProperties.myName);
		}
		
		dumpComboCrackHit();
		
		// Runs before consecutiveHits is incremented, so it checks the tier reached by the earlier
		// hits.
		bigmoneyCrackHit();
		consecutiveHits ++;
		consecutiveStreakHits++;
		gameData.currentGameSaveData.consecutiveHits = consecutiveHits;
		gameData.currentGameSaveData.consecutiveStreakHits = consecutiveStreakHits;
		
		// The tier rose on this hit. The new multiplier is stored, the sound is played, and the
		// meter thresholds are recomputed before the HUD is updated.
		if(CrackStufferMultiplier > currentMultiplier)
		{
			Tutorial.instance.ShowMessage(GameValues.TUT_MULTIPLIER);
            lastMultiplier = currentMultiplier;
			currentMultiplier = CrackStufferMultiplier;
			PlayerMultiplierBoostSound(currentMultiplier, lastMultiplier);
			IncreaseCrackStufferMultiplier();
			
			hudPopup.UpdateCoinBoost(CrackStufferMultiplier);
		}
		
		if(coinMultiplierMeter == null)
		{
		    coinMultiplierMeter = CoinMultiplierMeter.instance;
		}
        if (coinMultiplierMeter != null)
		{
		    coinMultiplierMeter.UpdateCubeCount(consecutiveHits, nextMultiplierCubeCount, lastMultiplierCubeCount);
		}
		
		// Runs on every 10th streak hit. Achievements fire only at 10, 30 and 100, but a popup
		// appears for every multiple of ten.
		if(consecutiveStreakHits > 0 && consecutiveStreakHits % 10 == 0)
		{
			if(consecutiveStreakHits == 10)
			{
				Achievements.GetInstance().IncrementAchievementCount(Achievements.inARow10, -1);
			}
			else if(consecutiveStreakHits == 30)
			{
				Achievements.GetInstance().IncrementAchievementCount(Achievements.inARow30, -1);
			}
			else if(consecutiveStreakHits == 100)
			{
				Achievements.GetInstance().IncrementAchievementCount(Achievements.inARow100, -1);
			}
			if (consecutiveStreakHits == 10 && SessionMHandler.Instance != null) {
				SessionMHandler.Instance.LogAction("streakOfTen");
			}
			// For example, 30 streak hits give 3 completed levels and 10 + 5*3 = 25 coins, with
			// 30/5 = 6 passed as the next argument.
			int streakLevelsCompleted = consecutiveStreakHits/10;
			int streakCoins = 10+(5*streakLevelsCompleted);
			GameValues.SpecialShot specialShot = new GameValues.SpecialShot(consecutiveStreakHits + " Shot Streak!", streakCoins, consecutiveStreakHits/5, false);
			objectPool.CreatePopupText(specialShot);
		}
		
		projectilesInPants ++;
		// The character reacts only from Idle or SideStepping. Pending idle switches, hit clips
		// and spews are cancelled first, while projectilesInPants keeps its count.
		if (plumberState == PlumberState.Idle || plumberState == PlumberState.SideStepping) {
			this.CheckInvokeAndCancel("SwitchIdleClip");
			this.CheckInvokeAndCancel("PlayHitAnimationTime");
			this.CheckInvokeAndCancel("SpewObject");
			
			if (projectilesInPants >= GameValues.maxProjectilesBeforeSpewStart) {
				
				DoLegShake();
				// Raising the shared threshold after each leg shake means the next shake from this
				// branch needs one more stored projectile.
				GameValues.maxProjectilesBeforeSpewStart ++;
			} else if (projectilesInPants < GameValues.maxProjectilesBeforeSpew) {
				// A hit clip is scheduled only if more than 14 seconds have passed since the last
				// one. For example, a hit at 20 s after one at 10 s gets no reaction. Setting the
				// state to None blocks other reactions until the clip is chosen.
				if (Time.time - timeOfLastHitAnimation > timeBetweenHitAnimations) {
					this.CheckInvokeAndInvoke("PlayHitAnimationTime",timeBeforeHitAnimation);			
					plumberState = PlumberState.None;
				}
			} else {
				DoLegShake();
			}
		}
	}
	
	/// <summary>
	/// The spew is timed at the clip length divided by 1.4; for example, a 2.8 s clip spews at 2.0
	/// s. Update returns LegShake to Idle when the clip ends.
	/// </summary>
	void DoLegShake()
	{
		if (animation[legshake]) {
			animation.CrossFade(legshake);
			if (accessory) {
				accessory.animation.CrossFade(legshake);
			}
			// About midway through the shaking animations is the appropriate time to throw the projectiles.
			this.CheckInvokeAndInvoke("SpewObject", animation.GetClip(legshake).length/1.4f);
			
		} else {
			// If we don't have that animation, then there's no need to have a wind-up. Just do it.
			this.CheckInvokeAndInvoke ("SpewObject", 0.4f);
		}
		
		plumberState = PlumberState.LegShake;
		shakeCount ++;
	}

	public void Hit()
	{
		// Only from Idle, and only when allowed and the clip exists. Play is used instead of
		// CrossFade, and further reactions are blocked for two seconds.
		if (plumberState == PlumberState.Idle && canPlayHitReact && animation[hitReact]) {
			animation.Play (hitReact);
			if (accessory) {
				accessory.animation.Play(hitReact);
			}
			canPlayHitReact = false;

			Invoke ("ResetCanPlayHitReact", 2.0f);
		}
	}

    void HitReactComplete()
    {
        // Returns to the small idle; PlayDefaultIdle also cancels any pending idle switch.
        PlayDefaultIdle();
    }

    void ResetCanPlayHitReact()
    {
        if (!blockHitReact)
        {
            canPlayHitReact = true;
        }
    }
	
	void SpewObject()
	{
		// The pool receives the full stored count, which then starts again from zero.
		objectPool.SpewLegObjects (projectilesInPants);
		projectilesInPants = 0;
	}

	/// <summary>
	/// Records the time for the gap check in CrackHit and refills the queue when empty. It takes
	/// the next clip, applies its state and sound, stops both animations and crossfades into the
	/// clip.
	/// </summary>
	void PlayHitAnimationTime()
	{
		timeOfLastHitAnimation = Time.time;
		if (queue == null || queue.Count == 0)
		{
		    CreateQueue();
		}
		
		lastHitAnim = queue.Dequeue();

		HitAnimations(lastHitAnim);

		animation.Stop();
		if (accessory) {
			accessory.animation.Stop();
		}
		
        // If the clip is missing, nothing plays after the stop, so Update moves Hit back to Idle
        // on the next frame.
        if (animation[lastHitAnim])
        {
            animation.CrossFade(lastHitAnim);
            if (accessory) {
                accessory.animation.CrossFade(lastHitAnim);
            }
        }
	}
	
	/// <summary>
	/// Maps a clip name to its state and side effect. "stars" spawns the stars effect without the
	/// angry sound, and "shiver" arms the repeat.
	/// </summary>
	void HitAnimations (string anim)
	{
		switch (anim) {
		case "bumscratch":
			plumberState = PlumberState.Hit;
			objectPool.PlayPlumberAngrySound();
			break;
		case "pulluppants":
			plumberState = PlumberState.Hit;
			objectPool.PlayPlumberAngrySound();
			break;
		case "stars":
			objectPool.CreateStarsAnimation(starsSpawnPoint.position);
			plumberState = PlumberState.Hit;
			break;			
		case "shiver":
			playShiverAgain = true;
			plumberState = PlumberState.Shiver;
			objectPool.PlayPlumberAngrySound();
			break;
		}		
	}
	
	/// <summary>
	/// Shuffles three times. If the first entry equals the clip just played, it is swapped with the
	/// last entry so a clip does not repeat across a refill; for example, with "stars" last played,
	/// a shuffled ["stars","shiver","bumscratch"] becomes ["bumscratch","shiver","stars"]. With a
	/// single clip the swap changes nothing.
	/// </summary>
	void CreateQueue ()
	{
		Shuffle (hitAnims);
		Shuffle (hitAnims);
		Shuffle (hitAnims);
		if (hitAnims [0] == lastHitAnim) {
			var swap = hitAnims.Length - 1;
			var temp = hitAnims [0];
				hitAnims [0] = hitAnims [swap];
				hitAnims [swap] = temp;
		}
		queue = new Queue<string>(hitAnims);
	}

	/// <summary>
	/// Swaps each index with a random index from anywhere in the array, in place.
	/// </summary>
	void Shuffle(string[] animations)
	{
		for (int i = 0; i < animations.Length; i++) {
			var r = Random.Range (0, animations.Length);
			var temp = animations [i];
			animations [i] = animations [r];
			animations [r] = temp;
		}
	}

	public void PlayDefaultIdle() 
	{
		this.CheckInvokeAndCancel ("SwitchIdleClip");
		animation.CrossFade (smallidle);
		if (accessory) {
			accessory.animation.CrossFade(smallidle);
		}
	}

	private void dumpComboProjectileLaunch()
	{
		dumpCubeCount = 0;
	}

	/// <summary>
	/// Checks only when at most one projectile is in flight, and the check always clears the count.
	/// </summary>
	private void dumpComboCrackHit()
	{
		dumpCubeCount ++;
		
		//to limit number countdowns to the first  few projectiles in a level
        if (objectPool && objectPool.GetFlyingProjectileCount() <= 1)
        {
            dumpComboCheck();
        }
	}
	
	private void dumpComboMiss()
	{
		dumpCubeCount = 0;
	}
	
	/// <summary>
	/// The loop does not break, so the last threshold met gives the level. For example, if the
	/// thresholds were 3, 5 and 8, a count of 6 selects index 1. That index picks the popup name,
	/// the coins and the achievement key.
	/// </summary>
	private void dumpComboCheck()
	{
		if(dumpCubeCount > 0)
		{
			int levelCompleted = -1;
			for(int i = 0; i < GameValues.dumpComboLevels.Length; i ++)
			{
				if(dumpCubeCount >= GameValues.dumpComboLevels[i])
				{
					levelCompleted = i;
				}
			}
			if(levelCompleted > -1)
			{
				string countDownName = GameValues.dumpComboLevelNames[levelCompleted];
				int countDownCoins = GameValues.dumpComboCoins[levelCompleted];
				GameValues.SpecialShot specialShot = new GameValues.SpecialShot(countDownName, countDownCoins, countDownCoins, true);
				objectPool.CreatePopupText(specialShot);
				
				string achievementKey = GameValues.dumpComboAchievements[levelCompleted];
				Achievements.AchievementDetails achievement = Achievements.KEY_TO_ACHIEVEMENT[achievementKey];
				Achievements.GetInstance().IncrementAchievementCount(achievement, -1);
			}
		}
		dumpCubeCount = 0;
	}
	
	private void bigmoneyBombUsed()
	{
		usedBombThisStreak = true;
	}
	
	/// <summary>
	/// Counts hits made at the top tier. Any hit below the top tier resets the streak and the bomb
	/// flag. From the 101st top-tier hit on, each hit increments the easy achievement, and also the
	/// hard one if no bomb was used during the streak.
	/// </summary>
	private void bigmoneyCrackHit()
	{
		if(CrackStufferMultiplier != GameValues.combo5CoinMultiplier)
		{
			usedBombThisStreak = false;
			bigmoneyStreak = 0;
			return;
		}

		bigmoneyStreak ++;
		if(bigmoneyStreak > 100)
		{
			Achievements.GetInstance().IncrementAchievementCount(Achievements.bigmoneyEasy, -1);
			if(!usedBombThisStreak)
			{
				Achievements.GetInstance().IncrementAchievementCount(Achievements.bigmoneyHard, -1);
			}
		}
	}
	
	private int bigmoneyStreak;
	private bool usedBombThisStreak;
}
