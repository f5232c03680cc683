/*
 * Keeps scene-wide pools of prebuilt objects (projectiles, six coin values plus super coins, music
 * notes, puddles, combo and arcade popups, flares, stars and trophy backgrounds), parked at a
 * hidden spot and handed out by scanning for one whose in-pool flag is set. Awake builds most
 * pools and stores the instance for static access. Start builds the projectiles and the dollar and
 * starts the ambient-sound loop, so projectile calls need Start to have run. Coins come out one at
 * a time: SpewLegObjects picks a drop, PushCoinsOutOfPants spawns a coin, and PushObjectForward
 * moves it and then calls SpawnCoins for the next until the count is used up. Clips are loaded
 * from Resources on each read and played through the game data's sound manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
		/// <summary>
		/// Set in Awake, so if more than one pool awakes, the last one is what GetInstance returns.
		/// </summary>
		private static ObjectPool myInstance;
		private Transform thisTransform;

		private Transform projectileParent;
		/// <summary>
		/// Has maxProjectiles slots and stays null until Start. Slots are reused by checking
		/// Projectile.myState, and LoadProjectiles overwrites them all when the projectile type
		/// changes.
		/// </summary>
		private Projectile[] activeProjectiles;
		/// <summary>
		/// Also sizes the puddle pool in Awake, which reads it before Start builds the projectiles.
		/// </summary>
		public int maxProjectiles = 7;
		/// <summary>
		/// Holds 999 on every axis as a not-yet-set marker between LoadProjectiles and the first
		/// new instance, which copies its own local scale here.
		/// </summary>
		public Vector3 currentProjectileScale;

		public Puddle puddlePrefab;
		/// <summary>
		/// Allocated in Awake but filled only by InitPuddles. When GameValues.isShittyDevice is
		/// set, every slot stays null, which is why callers test each puddle for null.
		/// </summary>
		private Puddle[] puddles;

		public LegObjectTimeout coinPrefab;
		public LegObjectTimeout coinPrefab1;
		public LegObjectTimeout coinPrefab2;
		public LegObjectTimeout coinPrefab3;
		public LegObjectTimeout coinPrefab4;
		public LegObjectTimeout coinPrefab5;
		public LegObjectTimeout superCoinPrefab;
		/// <summary>
		/// Each coin array is filled in Awake by InitCoins with maxCoinsPerType instances of the
		/// matching prefab.
		/// </summary>
		public LegObjectTimeout[] regularCoins;
		public LegObjectTimeout[] regularCoins1;
		public LegObjectTimeout[] regularCoins2;
		public LegObjectTimeout[] regularCoins3;
		public LegObjectTimeout[] regularCoins4;
		public LegObjectTimeout[] regularCoins5;
		public LegObjectTimeout[] superCoins;
		/// <summary>
		/// Index n holds the pool for displayed value n+1. GetActivatedCoin maps values 1 to 5 onto
		/// indices 0 to 4 and anything above 5 onto index 5. Super coins are kept out of this list.
		/// </summary>
		public List<LegObjectTimeout[]> coinPrefabsArray;
		public MysteryBox mysteryBoxPrefab;
		/// <summary>
		/// The last mystery box spawned. Each PushBoxOutOfPants call overwrites it, and
		/// StopMysteryBox destroys the box it points at.
		/// </summary>
		public MysteryBox tmpMysteryBox;
		/// <summary>
		/// Starts as a prefab reference and is replaced in Start by this pool's own instance.
		/// </summary>
		public LegObjectTimeout dollar;

		/// <summary>
		/// Applies to each of the seven coin pools, so 15 gives 105 coins in all.
		/// </summary>
		public int maxCoinsPerType = 15;

		public MusicNote musicNotePrefab;
		private MusicNote[] musicNotes;

		public int maxMusicNotes = 5;

		/// <summary>
		/// Set to a prefab in the Inspector. Awake replaces it with the instantiated copy, as it
		/// also does for the flares and the bonus popup.
		/// </summary>
		public Stars stars;
		/// <summary>
		/// Each list holds file names under Resources/Sounds. PlayRandomSound moves each pick into
		/// usedSounds, which all three lists share, and moves the names back once a list runs
		/// empty.
		/// </summary>
		public List<string>  officeSounds = new List<string>();
		public List<string>  beachSounds = new List<string>();
		public List<string> halloweenSounds = new List<string>();
		public List<string>  usedSounds = new List<string>();

		public static ObjectPool GetInstance {
				get {
						return myInstance;
				}
		}

		public Projectile[] ActiveProjectiles {
				get {
						return activeProjectiles;
				}
				set {
						activeProjectiles = value;
				}
		}

		/// <summary>
		/// Every clip property below calls Resources.Load on each read, so repeated reads repeat
		/// the lookup. A missing asset, or one that is not an AudioClip, gives null.
		/// </summary>
		public AudioClip trophyWin {
				get {
						return Resources.Load ("Sounds/TaDa") as AudioClip;
				}
		}

		public AudioClip coinsDrop {
				get {
						return Resources.Load ("Sounds/coins-to-table-2") as AudioClip;
				}
		}

		public AudioClip multipleLessThen15 {
				get {
						return Resources.Load ("Sounds/CoinDrop03") as AudioClip;
				}
		}

		public AudioClip multipleMoreThen15 {
				get {
						return Resources.Load ("Sounds/CoinDrop01") as AudioClip;
				}
		}

		public AudioClip dollarWin {
				get {
						return Resources.Load ("Sounds/s_golden") as AudioClip;
				}
		}

		public AudioClip starsSound {
				get {
						return Resources.Load ("Sounds/l_stun1") as AudioClip;
		}
}

public AudioClip hitHeadSound {
		get {
				return Resources.Load ("Sounds/s_stun1") as AudioClip;
		}
}

public AudioClip boxDrop {
		get {
				return Resources.Load ("Sounds/s_gift_spawn3") as AudioClip;
		}
}

public AudioClip combo1 {
		get {
				return Resources.Load ("Sounds/s_combo6") as AudioClip;
		}
}

public AudioClip combo2 {
		get {
				return Resources.Load ("Sounds/s_combo7") as AudioClip;
		}
}

public AudioClip combo3 {
		get {
				return Resources.Load ("Sounds/s_combo10") as AudioClip;
		}
}

public AudioClip comboMax {
		get {
				return Resources.Load ("Sounds/s_gift_spawn4") as AudioClip;
		}
}

public AudioClip comboOther {
		get {
				return Resources.Load ("Sounds/s_combo8") as AudioClip;
		}
}

public AudioClip angry1 {
		get {
				return Resources.Load ("Sounds/s_plumber10") as AudioClip;
		}
}

public AudioClip angry2 {
		get {
				return Resources.Load ("Sounds/s_plumber12") as AudioClip;
		}
}

public AudioClip angry3 {
		get {
				return Resources.Load ("Sounds/s_plumber13") as AudioClip;
		}
}

public AudioClip angry4 {
		get {
				return Resources.Load ("Sounds/s_plumber15") as AudioClip;
		}
}

public AudioClip angry5 {
				get {
						return Resources.Load ("Sounds/s_plumber7") as AudioClip;
				}
		}

		public AudioClip collectionComplete {
				get {
						return Resources.Load ("Sounds/TaDa") as AudioClip;
				}
		}

		public AudioClip sniper {
				get {
						return Resources.Load ("Sounds/sniper") as AudioClip;
				}
		}

		public AudioClip yeehaw {
				get {
						return Resources.Load ("Sounds/Yee Haw") as AudioClip;
				}
		}

		public AudioClip booyah {
				get {
						return Resources.Load ("Sounds/booyah") as AudioClip;
				}
		}

		public AudioClip rimshot {
				get {
						return Resources.Load ("Sounds/spinning_coin_2e") as AudioClip;
				}
		}

		public AudioClip idle1 {
				get {
						return Resources.Load ("Sounds/s_plumber3") as AudioClip;
				}
		}

		public AudioClip idle2 {
				get {
						return Resources.Load ("Sounds/s_plumber4") as AudioClip;
				}
		}

		public AudioClip idle3 {
				get {
						return Resources.Load ("Sounds/s_plumber5") as AudioClip;
				}
		}

		public AudioClip idle4 {
				get {
						return Resources.Load ("Sounds/s_plumber7") as AudioClip;
				}
		}

		public AudioClip idle5 {
				get {
						return Resources.Load ("Sounds/s_wrench1") as AudioClip;
				}
		}

		public AudioClip femaleidle1 {
				get {
						return Resources.Load ("Sounds/s_female_idle1") as AudioClip;
				}
		}

		public AudioClip femaleidle2 {
				get {
						return Resources.Load ("Sounds/s_female_idle2") as AudioClip;
				}
		}

		public AudioClip femaleidle3 {
				get {
						return Resources.Load ("Sounds/s_female_idle3") as AudioClip;
				}
		}

		/// <summary>
		/// Coins and mystery boxes start at this scale and ScaleUpObject grows them to the target
		/// scale.
		/// </summary>
		private Vector3 startCoinScale = new Vector3 (0.8f, 0.8f, 0.8f);
		public Vector3 endCoinScale = new Vector3 (0.8f, 0.8f, 0.8f);

		/// <summary>
		/// Idle pooled objects are parked 100 units below the origin.
		/// </summary>
		private Vector3 poolLocation = new Vector3 (0f, -100f, 0f);

		public int currentTrophyCount = 0;

		/// <summary>
		/// Found in Start. While it is null, every PlaySound call plays nothing, and SpewLegObjects
		/// and PushBoxOutOfPants need it set.
		/// </summary>
		[HideInInspector] public GameHandler
				gameHandler;
		/// <summary>
		/// Assigned in the Inspector but replaced in Awake by a freshly built RandomDropScript.
		/// </summary>
		public RandomDropScript randomDropScript;
		public PooledObject trophyBackgroundPrefab;
		public PooledObject buckBackgroundPrefab;

		/// <summary>
		/// Computed from the first push's start position while its x is still 0, then reused for
		/// every later coin and box.
		/// </summary>
		private Vector3 moveObjectTo;
		public GameObject coinPathDest;
		public PooledObject trophyBackground1;
		public PooledObject trophyBackground2;
		public PooledObject buckBackground1;
		public PooledObject buckBackground2;

		public Flare unlockFlare;
		public Flare flare;
		public Flare dollarFlare;
		public Flare wonTrophyStars;

		public AudioClip softHitSound;

		public ParticleEmitter mysteryBoxBurst;

		/// <summary>
		/// Looked up by name the first time a buck is spawned, then cached.
		/// </summary>
		private Transform coinDestination;

		/// <summary>
		/// Filled only through GetPlumberController.
		/// </summary>
		private PlumberController plumberController;
		private Vector3 ankleSpawn;

		public TapDetector tapDetector;


		public ComboPopup comboPopupPrefab;
		private ComboPopup[] comboPopups;

		public BonusPointPopup bonusPointPopup;

		public ArcadeXPopup arcadeXPopup;
		private ArcadeXPopup[] arcadeXes;

		public List<GameValues.SpecialShot> queueComboPopups;

		public ParticleEmitter explosionEmitter;
		public AudioClip explosionSound;
		public GameObject lights;

		public GameObject cloud1;
		public GameObject cloud2;

		public GameObject snow;

		public Material projectileMaterial;

		/// <summary>
		/// Cleared in OnDestroy so the ambient-sound loop stops at its next check.
		/// </summary>
		private bool stillRunning = true;

		private void Awake ()
		{
				// Assigned first, so objects made later in Awake can already reach the pool
				// through GetInstance.
				myInstance = this;
				queueComboPopups = new List<GameValues.SpecialShot> ();
				this.thisTransform = gameObject.transform;
				// RandomDropScript is created here as a plain object rather than found in the
				// scene. OnDestroy releases it through its Destroy method.
				this.randomDropScript = new RandomDropScript ();
				this.randomDropScript.Init ();

				// The arrays are sized before the device check, so on low-end devices they exist
				// but hold only nulls.
				this.musicNotes = new MusicNote[this.maxMusicNotes];
				this.puddles = new Puddle[this.maxProjectiles];

				// Found by name and may be null, so it is tested before each Destroy.
				GameObject birds = GameObject.Find ("BackgroundBirds");

				// On low-end devices, the birds, both clouds and the snow are removed, and the
				// music notes and puddles are never built.
				if (GameValues.isShittyDevice) {
					if (birds != null) {
						Object.Destroy (birds);
					}
					Object.Destroy (cloud1);
					Object.Destroy (cloud2);
					if (snow) {
						Object.Destroy (snow);
					}
				} else {
						this.InitMusicNotes ();
						this.InitPuddles ();
				}		
			
				// Snow is kept only on levels whose name contains GameValues.xmasLevel. On those
				// levels the clouds and birds are removed instead.
				if (!GameData.GetInstance.levelNameToLoad.Contains (GameValues.xmasLevel)) {
					if (snow) {
						Object.Destroy (snow);
					}
				} else if (cloud1) {
					Object.Destroy (cloud1);
					Object.Destroy (cloud2);

					if (birds != null) {
						Object.Destroy (birds);
					}
				}

				// Two copies of each background allow two trophies of a kind to show at once.
				// GetBackgroundFor hands them out.
				this.trophyBackground1 = Instantiate (this.trophyBackgroundPrefab, this.poolLocation, Quaternion.identity) as PooledObject;
				this.trophyBackground2 = Instantiate (this.trophyBackgroundPrefab, this.poolLocation, Quaternion.identity) as PooledObject;
				this.buckBackground1 = Instantiate (this.buckBackgroundPrefab, this.poolLocation, Quaternion.identity) as PooledObject;
				this.buckBackground2 = Instantiate (this.buckBackgroundPrefab, this.poolLocation, Quaternion.identity) as PooledObject;

				// Each single pooled effect is instantiated from its prefab reference, renamed,
				// given this transform as its pool home, and parented here.
				this.stars = Instantiate (this.stars, this.poolLocation, Quaternion.identity) as Stars;
				this.stars.name = "STARS";
				this.stars.SetPoolTransform = this.thisTransform;
				this.stars.transform.parent = this.thisTransform;

				this.unlockFlare = Instantiate (this.unlockFlare, this.poolLocation, Quaternion.identity) as Flare;
				this.unlockFlare.name = "UNLOCKFLARE";
				this.unlockFlare.SetPoolTransform = this.thisTransform;
				this.unlockFlare.transform.parent = this.thisTransform;

				this.dollarFlare = Instantiate (this.dollarFlare, this.poolLocation, Quaternion.identity) as Flare;
				this.dollarFlare.name = "DOLLARFLARE";
				this.dollarFlare.SetPoolTransform = this.thisTransform;
				this.dollarFlare.transform.parent = this.thisTransform;

				this.flare = Instantiate (this.flare, this.poolLocation, Quaternion.identity) as Flare;
				this.flare.name = "FLARE";
				this.flare.SetPoolTransform = this.thisTransform;
				this.flare.transform.parent = this.thisTransform;

				// Six combo popups are built, so at most six can show at once. CreatePopupText
				// shows nothing when all six are busy.
				this.comboPopups = new ComboPopup[6];

				for (int i = 0; i < 6; ++i) {
						this.comboPopups [i] = Instantiate (this.comboPopupPrefab, this.poolLocation, Quaternion.identity) as ComboPopup;
						this.comboPopups [i].name = "COMBOPOPUP";
						this.comboPopups [i].SetPoolTransform = this.thisTransform;
						this.comboPopups [i].transform.parent = this.thisTransform;
		}

		this.arcadeXes = new ArcadeXPopup[3];


		// Three arcade popups are built. CreateArcadeXPopup skips the request when all three are
		// out.
		for (int i = 0; i < 3; ++i) {
				this.arcadeXes [i] = Instantiate (this.arcadeXPopup, this.poolLocation, Quaternion.identity) as ArcadeXPopup;
				this.arcadeXes [i].name = "ARCADEXPOPUP";
				this.arcadeXes [i].SetPoolTransform = this.thisTransform;
				this.arcadeXes [i].transform.parent = this.thisTransform;

		}

		// The bonus popup is given a back-reference to this pool as well as the usual pool
		// transform.
		this.bonusPointPopup = Instantiate (this.bonusPointPopup, this.poolLocation, Quaternion.identity) as BonusPointPopup;
		this.bonusPointPopup.objectPool = this;
		this.bonusPointPopup.name = "BONUSPOPUP";
		this.bonusPointPopup.SetPoolTransform = this.thisTransform;
		this.bonusPointPopup.transform.parent = this.thisTransform;

				// Each name labels the new parent object and prefixes every coin created under it.
				this.superCoins = InitCoins (this.maxCoinsPerType, "SuperCoin", this.superCoinPrefab);
				this.regularCoins = InitCoins (this.maxCoinsPerType, "1 Cent", this.coinPrefab);
				this.regularCoins1 = InitCoins (this.maxCoinsPerType, "2 Cent", this.coinPrefab1);
				this.regularCoins2 = InitCoins (this.maxCoinsPerType, "3 Cent", this.coinPrefab2);
				this.regularCoins3 = InitCoins (this.maxCoinsPerType, "4 Cent", this.coinPrefab3);
				this.regularCoins4 = InitCoins (this.maxCoinsPerType, "5 Cent", this.coinPrefab4);
				this.regularCoins5 = InitCoins (this.maxCoinsPerType, "6 Cent", this.coinPrefab5);

				// The order of these pools is what ties displayed values 1 to 6 to indices 0 to 5
				// in GetActivatedCoin.
				this.coinPrefabsArray = new List<LegObjectTimeout[]> ();
				this.coinPrefabsArray.Add ( this.regularCoins );
				this.coinPrefabsArray.Add ( this.regularCoins1 );
				this.coinPrefabsArray.Add ( this.regularCoins2 );
				this.coinPrefabsArray.Add ( this.regularCoins3 );
				this.coinPrefabsArray.Add ( this.regularCoins4 );
				this.coinPrefabsArray.Add ( this.regularCoins5 );

				// When GameValues.lightingEnabled is false, the lights object is destroyed.
				if (!GameValues.lightingEnabled) {
						Destroy (this.lights);
				}
		}

		/// <summary>
		/// A trophy with a positive dollarValue gets a buck background, and any other trophy gets a
		/// trophy background. The first copy is returned if its isInPool is set. Otherwise the
		/// second copy is marked busy and returned without checking its own flag.
		/// </summary>
		public PooledObject GetBackgroundFor ( Trophy trophy )
		{
				if (trophy.dollarValue > 0) {
						if (this.buckBackground1.isInPool) {
								this.buckBackground1.isInPool = false;
								return this.buckBackground1;
						} else {
								this.buckBackground2.isInPool = false;
						return this.buckBackground2;
						}
				} else {
						if (this.trophyBackground1.isInPool) {
						this.trophyBackground1.isInPool = false;
						return this.trophyBackground1;
						} else {
						this.trophyBackground2.isInPool = false;
						return this.trophyBackground2;
						}
				}
		}

		/// <summary>
		/// Builds numCoins copies of prefab under a new parent object called parentName, parked at
		/// poolLocation and deactivated. With the default 15 and "2 Cent", the coins are named "2
		/// Cent 0" to "2 Cent 14". Their pool transform is this object, not the per-type parent.
		/// </summary>
		private LegObjectTimeout[] InitCoins (int numCoins, string parentName, LegObjectTimeout prefab)
		{
				LegObjectTimeout[] coins = new LegObjectTimeout[numCoins];
				GameObject PoolParent = new GameObject (parentName);
				PoolParent.transform.parent = this.transform;
				PoolParent.transform.position = this.poolLocation;
				int count = 0;
				for (int i = 0; i < coins.Length; i++) {
						coins [i] = Instantiate (prefab, this.poolLocation, Quaternion.identity) as LegObjectTimeout;
						coins [i].name = parentName + " " + count;
						count++;
						coins [i].transform.parent = PoolParent.transform;
						coins [i].SetPoolTransform = thisTransform;
						coins [i].gameObject.SetActiveRecursively (false);
				}
				return coins;
		}


		/// <summary>
		/// Builds the music-note pool under a MUSICNOTES parent. Unlike coins, the notes are left
		/// active.
		/// </summary>
		private void InitMusicNotes ()
		{
				GameObject PoolParent = new GameObject ("MUSICNOTES");
				PoolParent.transform.parent = this.transform;
				PoolParent.transform.position = this.poolLocation;
				var count = 0;

				for (var i = 0; i < this.musicNotes.Length; ++i) {
						this.musicNotes [i] = Instantiate (this.musicNotePrefab, this.poolLocation, Quaternion.identity) as MusicNote;
						this.musicNotes [i].name = "MUSICNOTE " + count;
						count++;
						this.musicNotes [i].transform.parent = PoolParent.transform;
						this.musicNotes [i].SetPoolTransform = this.thisTransform;
				}
		}


		/// <summary>
		/// Builds one puddle per projectile slot under a PUDDLES parent, each rotated 90 degrees
		/// about x.
		/// </summary>
		private void InitPuddles ()
		{
				GameObject PoolParent = new GameObject ("PUDDLES");
				PoolParent.transform.parent = this.transform;
				PoolParent.transform.position = this.poolLocation;
				var count = 0;

				for (var i = 0; i < this.puddles.Length; i++) {
						this.puddles [i] = Instantiate (this.puddlePrefab, this.poolLocation, Quaternion.Euler (90f, 0f, 0f)) as Puddle;
						this.puddles [i].name = "PUDDLES " + count;
						count++;
						this.puddles [i].transform.parent = PoolParent.transform;
						this.puddles [i].SetPoolTransform = this.thisTransform;
				}
		}

		/// <summary>
		/// Stopping the flag ends the ambient loop. The drop script is released together with the
		/// pool.
		/// </summary>
		public void OnDestroy ()
		{
				this.stillRunning = false;
				randomDropScript.Destroy ();
		}

		/// <summary>
		/// The projectile pool is built here rather than in Awake, so GetNewProjectile,
		/// KillProjectiles and similar calls made before Start find a null array.
		/// </summary>
		public void Start ()
		{
				tapDetector.gameObject.active = false;
				gameHandler = FindObjectOfType (typeof(GameHandler)) as GameHandler;

				activeProjectiles = new Projectile[maxProjectiles];

				projectileParent = new GameObject ("ACTIVEPROJECTILES").transform;
				projectileParent.parent = transform;
				projectileParent.position = poolLocation;
				LoadProjectiles ();

				// The dollar prefab reference is swapped for a scene instance parented to the
				// pool.
				dollar = Instantiate (dollar, poolLocation, Quaternion.identity) as LegObjectTimeout;
				dollar.name = "DOLLAR";
				dollar.transform.parent = transform;

				PlayRandomEnvironmentSounds ();
		}

		/// <summary>
		/// Switches the projectile pool to the type named in GameData.projectileTypeToSpawn. Old
		/// projectiles that are idle or in the pool are destroyed at once. Any in another state are
		/// flagged DestroyWhenDone and left to finish, and their slots are then overwritten by new
		/// instances.
		/// </summary>
		public void LoadProjectiles ()
		{
				// The 999 marker and the null material make InstantiateProjectiles take its scale
				// and material from the new type.
				currentProjectileScale = new Vector3 (999f, 999f, 999f);
				projectileMaterial = null;

				foreach (Projectile proj in activeProjectiles) {
						if (proj) {
								if (proj.myState == Projectile.ProjectileState.InPool || proj.myState == Projectile.ProjectileState.Idle) {
										Destroy (proj.gameObject);
								} else {
										proj.DestroyWhenDone = true;
								}
						}
				}

				GameData gameData = FindObjectOfType (typeof(GameData)) as GameData;
				Achievements.GetInstance ().UpdateUsedProjectiles (gameData.projectileTypeToSpawn.ToString ("G"));
				// Loaded from Resources at "Projectiles/" plus the type's string form. A missing
				// asset gives null.
				Projectile projectile = Resources.Load ("Projectiles/" + gameData.projectileTypeToSpawn, typeof(Projectile)) as Projectile;

				InstantiateProjectiles (projectile);
		}

		private void InstantiateProjectiles (Projectile projectile)
		{
				var count = 0;

				// Fills every slot from the same prefab, parks it at poolLocation, and deactivates
				// it.
				for (var i = 0; i < activeProjectiles.Length; i++) {
						activeProjectiles [i] = Instantiate (projectile, poolLocation, Quaternion.identity) as Projectile;

						// Only the first new instance sets the scale and material, because later
						// instances no longer see the markers.
						if (currentProjectileScale.x == 999f) {
								currentProjectileScale = activeProjectiles [i].transform.localScale;
						}

						if (projectileMaterial == null) {
								projectileMaterial = activeProjectiles [i].gameObject.renderer.material;
						}

						activeProjectiles [i].name = "PROJECTILE " + count;
						count++;

						activeProjectiles [i].transform.parent = projectileParent.transform;
						// Projectiles treat their own parent as their pool home, while other
						// pooled objects use this object's transform.
						activeProjectiles [i].PoolTransform = projectileParent.transform;
						activeProjectiles [i].gameObject.SetActiveRecursively (false);
				}
		}

		/// <summary>
		/// Returns the first projectile whose state is InPool and turns its object on. myState is
		/// left for the projectile to change. The method returns null when none is in the pool.
		/// </summary>
		public Projectile GetNewProjectile ()
		{
				foreach (Projectile proj in activeProjectiles) {
						if (proj.myState == Projectile.ProjectileState.InPool) {
								proj.gameObject.active = true;
								return proj;
						}
				}

				return null;
		}

		/// <summary>
		/// Activates the first free note at pos. It does nothing when all notes are busy or none
		/// were ever built.
		/// </summary>
		public void CreateMusicNote (Vector3 pos)
		{
				foreach (MusicNote note in this.musicNotes) {
						if (note != null && note.IsInPool) {
								note.Activate (pos);
								break;
						}
				}
		}

		/// <summary>
		/// Emits 20 particles 2 units below pos and 0.3 lower in z, with rotation reset. It does
		/// nothing when no emitter is assigned.
		/// </summary>
		public void PlayParticleBurst (Vector3 pos)
		{
				if (mysteryBoxBurst != null) {
				mysteryBoxBurst.transform.position = new Vector3 (pos.x, pos.y - 2f, pos.z - .3f);
						mysteryBoxBurst.transform.rotation = Quaternion.Euler ( Vector3.zero );
				mysteryBoxBurst.Emit (20);
				}
		}

		/// <summary>
		/// Wraps plain text in a new SpecialShot carrying the vertical offset and shows it like any
		/// other combo popup.
		/// </summary>
		public void CreatePopupTextOnly ( string myText, float yAdjust ) {
				GameValues.SpecialShot specialShot = new GameValues.SpecialShot ( myText, 0, 0, false );
				specialShot.yOffset = yAdjust;
				CreatePopupText (specialShot);
		}

		public void CreatePopupText (GameValues.SpecialShot specialShot)
		{
				CreatePopupText ( specialShot, 0f );
		}

		/// <summary>
		/// The popup is marked busy before its sound coroutine starts, so a second call in the same
		/// frame takes another popup. The sound plays 0.75 seconds later on that popup's
		/// AudioSource.
		/// </summary>
		public void CreatePopupText (GameValues.SpecialShot specialShot, float textWidth )
		{
				foreach (ComboPopup combo in this.comboPopups) {
						if (combo.IsInPool) {
								combo.isInPool = false;
								StartCoroutine ( PlayComboSound ( specialShot, combo ) );
								combo.Activate (specialShot, textWidth);
								break;
						}
				}
		}

		/// <summary>
		/// Returns true while any combo popup is out of the pool.
		/// </summary>
		public bool ComboStillActive ()
		{
				foreach (ComboPopup combo in this.comboPopups) {
						if (!combo.IsInPool) {
								return true;
						}
				}
				return false;
		}

		// Every coin pool: the six values and the super coins.
		LegObjectTimeout[][] AllCoins {
				// A new outer array is built on each read, but the inner arrays are the live
				// pools.
				get { return new LegObjectTimeout[][] { this.regularCoins, this.regularCoins1, this.regularCoins2, this.regularCoins3, this.regularCoins4, this.regularCoins5, this.superCoins }; }
		}

		/// <summary>
		/// Returns true as soon as any coin in any of the seven pools is out.
		/// </summary>
		public bool CoinStillActive ()
		{
				foreach (LegObjectTimeout[] coins in this.AllCoins) {
						foreach (LegObjectTimeout coin in coins) {
								if (!coin.IsInPool) {
										return true;
								}
						}
				}
				return false;
		}

		/// <summary>
		/// Sends every combo popup back and cleans up each coin that is out. It returns false in
		/// every case.
		/// </summary>
		public bool DeactivateCombosCoinsMystery ()
		{
				foreach (ComboPopup combo in this.comboPopups) {
						combo.SendBackToPool ();
				}
				foreach (LegObjectTimeout[] coins in this.AllCoins) {
						foreach (LegObjectTimeout coin in coins) {
								if (!coin.IsInPool) {
										coin.CleanUp (true);
								}
						}
				}

				return false;
		}

	/// <summary>
	/// Only the first free popup is tried. If its Activate throws, the error is logged and the loop
	/// still stops.
	/// </summary>
	public void CreateArcadeXPopup (Vector3 pos)
		{
				foreach (ArcadeXPopup arcadeX in this.arcadeXes) {
						if (arcadeX.IsInPool) {
			try {
								arcadeX.Activate (pos);
			} catch ( System.Exception e ) {
				Debug.LogError ( "ERROR " + e );
			}
								break;
						}
				}
	}

	/// <summary>
	/// Returns true while any arcade popup is out.
	/// </summary>
	public bool ArcadeStillActive ()
	{
		foreach (ArcadeXPopup arcadeX in this.arcadeXes) {
						if (!arcadeX.IsInPool) {
								return true;
						}
				}
				return false;
	}

	/// <summary>
	/// After 0.75 seconds, picks a clip from the shot's name. For names starting with "Crack", "1"
	/// is tested before "2" and "3", so "Crack 13" plays combo1, and a name containing none of them
	/// plays comboMax. Other shots are matched against the GameValues shots, then fall back to
	/// comboOther if canMove is set, and otherwise play nothing.
	/// </summary>
	public IEnumerator PlayComboSound ( GameValues.SpecialShot specialShot, ComboPopup  combo )
	{
		yield return new WaitForSeconds ( .75f );
		if ( specialShot.name.StartsWith ( "Crack" ) ) {
			if ( specialShot.name.Contains ( "1" ) ) {
				PlaySound ( combo.audio, combo1 );	
			} else if ( specialShot.name.Contains ( "2" ) ) {
				PlaySound ( combo.audio, combo2 );	
			} else if ( specialShot.name.Contains ( "3" ) ) {
				PlaySound ( combo.audio, combo3 );	
			} else {
				PlaySound ( combo.audio, comboMax );
			}
		} else if ( specialShot.name.StartsWith ( "Collection" ) ) {
			PlaySound ( combo.audio, collectionComplete );	
		} else if ( specialShot.Equals ( GameValues.SNIPER ) ) {
			PlaySound ( combo.audio, sniper );	
		} else if ( specialShot.Equals ( GameValues.RIM_SHOT ) ) {
			PlaySound ( combo.audio, rimshot );	
		} else if ( specialShot.Equals ( GameValues.BODY_SURFING ) ) {
			PlaySound ( combo.audio, yeehaw );	
		} else if ( specialShot.Equals ( GameValues.TRICK_SHOT ) ) {
			PlaySound ( combo.audio, booyah );	
		} else if ( specialShot.canMove ) {
			PlaySound ( combo.audio, comboOther );	
		}
	}

		/// <summary>
		/// There is a single stars object, so a request while it is out is ignored, including its
		/// sound.
		/// </summary>
		public void CreateStarsAnimation (Vector3 pos)
		{
				if (this.stars.IsInPool) {
						this.stars.Activate (pos);
						StartCoroutine ( PlayStunSound () );
				}
		}

		/// <summary>
		/// The head-hit clip plays at once at full volume, and the stars clip follows 0.5 seconds
		/// later at volume 0.3 on this object's AudioSource.
		/// </summary>
		public IEnumerator PlayStunSound ()
		{
				PlaySound ( hitHeadSound );
				yield return new WaitForSeconds ( .5f );
				PlaySound ( audio, starsSound, .3f);
		}

		/// <summary>
		/// Activates the first free, non-null puddle. If there is none, nothing happens.
		/// </summary>
		public void CreatePuddle (Vector3 pos)
		{
				foreach (Puddle puddle in this.puddles) {
						if (puddle != null && puddle.IsInPool) {
								puddle.Activate (pos);
								break;
						}
				}
		}

		/// <summary>
		/// Returns the first projectile whose state is Flying, or null.
		/// </summary>
		public Projectile GetFlyingProjectile ()
		{
				foreach (Projectile proj in activeProjectiles) {
						if (proj.myState == Projectile.ProjectileState.Flying) {
								return proj;
						}
				}
				return null;
		}

		public int GetFlyingProjectileCount ()
		{
				var count = 0;
				foreach (Projectile proj in activeProjectiles) {
						if (proj.myState == Projectile.ProjectileState.Flying) {
								count++;
						}
				}
				return count;
		}

		/// <summary>
		/// Destroys the projectile, puddle, note, popup and background objects. One try block wraps
		/// all the steps, so an exception partway, such as from a null array, silently skips the
		/// rest.
		/// </summary>
		public void DestroyPools ()
		{
				try {
						foreach (Projectile proj in activeProjectiles) {
								Destroy (proj.gameObject);
						}

						foreach (Puddle puddle in this.puddles) {
								if (puddle != null) {
										Destroy (puddle.gameObject);
								}
						}

						foreach (MusicNote note in this.musicNotes) {
								if (note != null) {
										Destroy (note.gameObject);
								}
						}

						foreach (ComboPopup combo in this.comboPopups) {
								Destroy (combo.gameObject);
						}

						foreach (ArcadeXPopup arcadeX in this.arcadeXes) {
								Destroy (arcadeX.gameObject);
						}

						Destroy (this.trophyBackground1.gameObject);
						Destroy (this.buckBackground1.gameObject);
						Destroy (this.trophyBackground2.gameObject);
						Destroy (this.buckBackground2.gameObject);
				} catch {
				}
		}

		/// <summary>
		/// Destroys all seven coin pools in order. An exception stops the remaining pools silently.
		/// </summary>
		public void DestroyCoins ()
		{
				try {
						foreach (LegObjectTimeout coin in this.regularCoins) {
								Destroy (coin.gameObject);
						}

						foreach (LegObjectTimeout coin in this.regularCoins1) {
								Destroy (coin.gameObject);
						}

						foreach (LegObjectTimeout coin in this.regularCoins2) {
								Destroy (coin.gameObject);
						}

						foreach (LegObjectTimeout coin in this.regularCoins3) {
								Destroy (coin.gameObject);
						}

						foreach (LegObjectTimeout coin in this.regularCoins4) {
								Destroy (coin.gameObject);
						}

						foreach (LegObjectTimeout coin in this.regularCoins5) {
								Destroy (coin.gameObject);
						}

						foreach (LegObjectTimeout coin in this.superCoins) {
								Destroy (coin.gameObject);
						}
				} catch {
				}
		}

		/// <summary>
		/// With killAll set, every slot is killed and counted. Otherwise only Flying projectiles
		/// are. The return value is how many were killed.
		/// </summary>
		public int KillProjectiles (bool killAll)
		{
				var numActiveProjectilesFlying = 0;
				foreach (Projectile proj in activeProjectiles) {
						if (killAll || proj.myState == Projectile.ProjectileState.Flying) {
								numActiveProjectilesFlying++;
								proj.Kill ();
						}
				}
				return numActiveProjectilesFlying;
		}

		/// <summary>
		/// Puts projectiles, puddles, coins, arcade popups and combo popups back to their start
		/// state. Coins are reset with false, whereas collection uses true.
		/// </summary>
		public void ResetGame ()
		{
				KillProjectiles (true);

				foreach (Puddle puddle in puddles) {
						if (puddle != null) {
								puddle.Reset ();
						}
				}

				foreach (LegObjectTimeout[] coins in this.AllCoins) {
						foreach (LegObjectTimeout coin in coins) {
								coin.Reset (false);
						}
				}

				foreach (ArcadeXPopup arcadeX in this.arcadeXes) {
						arcadeX.Reset ();
				}

				foreach (ComboPopup combo in this.comboPopups) {
						combo.Reset ();
				}
		}
	
		/// <summary>
		/// The single flare is ignored while it is already playing, and the same holds for the
		/// dollar flare.
		/// </summary>
		public void CreateFlareAnimation (Vector3 pos)
		{
				if (this.flare.IsInPool) {
						this.flare.Activate (pos);
				}
		}

		public void CreateDollarFlareAnimation (Vector3 pos)
		{
				if (this.dollarFlare.IsInPool) {
						this.dollarFlare.Activate (pos);
				}
		}
	
		/// <summary>
		/// Needs an object named HUDDollarSpawn in the scene, because its transform is read from
		/// the lookup result. When a game is running and not loading, a dollar trophy is spawned
		/// there and its win sound plays 0.4 seconds later. Otherwise one buck is saved as earned
		/// directly. The drop is tracked in both cases.
		/// </summary>
		public void SpawnBuckFromCoinMeter ()
		{
				if (this.coinDestination == null) {
						this.coinDestination = GameObject.Find ("HUDDollarSpawn").transform;
				}

				if (this.gameHandler != null && !this.gameHandler.isLoading) {
						Trophy myTrophy = Instantiate (this.randomDropScript.GetDollarTrophy ()) as Trophy;
						myTrophy.Activate (this.coinDestination.position, true);
						StartCoroutine (this.PlayDollarWin ());
				} else {
			GameValues.SaveModifiedBuckAmount ( 1, GameValues.ModifiedBuckType.Earned );
				}

				this.randomDropScript.TrackDollarDropped ();
		}

		/// <summary>
		/// Reads the cached controller directly, so GetPlumberController must have run at least
		/// once before this is called.
		/// </summary>
		public Vector3 GetAnkleSpawn ()
		{
				ankleSpawn = this.plumberController.legObjectSpawnPoint.position;
				return ankleSpawn;
		}

		public PlumberController GetPlumberController ()
		{
				if (plumberController == null) {
					plumberController = PlumberController.instance;
				}
				return plumberController;
		}

		/// <summary>
		/// Asks the drop script for a trophy using the current game data, the plumber's multiplier
		/// and cubesInPants, and passes whether cubesInPants is negative. A mystery drop becomes a
		/// box. Otherwise coinValue coins are pushed out in a chain after 0.01 seconds.
		/// </summary>
		public void SpewLegObjects (int cubesInPants)
		{
			Vector3 pos = GetPlumberController ().legObjectSpawnPoint.position;

				Trophy droppedTrophy = this.randomDropScript.getRandomDrop (this.gameHandler.GetGameData.tattooProperties, this.gameHandler.GetGameData.outfitProperties, this.gameHandler.GetGameData.gameModeProperties, this.gameHandler.GetGameData.projectileProperties, this.gameHandler.GetGameData.sceneProperties, this.gameHandler.Player.CrackStufferMultiplier, cubesInPants, this, (cubesInPants < 0));

				if (droppedTrophy.isMystery) {
						PushMysteryBox (droppedTrophy, pos);
				} else {
					StartCoroutine (PushCoinsOutOfPants (.01f, pos, droppedTrophy.coinValue, droppedTrophy));
				}
		}

		public void PlayCoinDropSound ()
		{
				// This object's AudioSource volume is forced to 1 first, since PlayStunSound can
				// leave it playing other clips at 0.3.
				audio.volume = 1;
				PlaySound (coinsDrop);
		}

		public void PlayMoreThan15Coins ()
		{
				PlaySound (multipleMoreThen15);
		}

		public void PlayLessThan15Coins ()
		{
				PlaySound (multipleLessThen15);
		}

		/// <summary>
		/// The two branches cover every count. For example, 14 plays multipleLessThen15 and 15
		/// plays multipleMoreThen15.
		/// </summary>
		public void PlayMultipleCoinDropSound ( int count  )
		{
		if ( count < 15 ) {
			PlaySound (multipleLessThen15);	
		} else if ( count >= 15 ) {
			PlaySound (multipleMoreThen15);	
		}
	}

	/// <summary>
	/// The drop sound plays only when at least one coin will come out. SpawnCoins then starts the
	/// chain.
	/// </summary>
	public IEnumerator PushCoinsOutOfPants (float time, Vector3 pos, int coinCount, Trophy droppedTrophy)
		{
				yield return new WaitForSeconds (time);

				if (coinCount > 0) {
						PlayCoinDropSound ();
				}

				SpawnCoins (pos, coinCount, droppedTrophy);
		}

		/// <summary>
		/// Spawns one coin worth CrackStufferMultiplier times GameValues.coinDivider and showing
		/// the multiplier, then passes coinsLeft minus one to its push. For example, 3 leads to
		/// pushes carrying 2, 1 and 0, and the call with 0 spawns nothing, giving three coins. If
		/// no coin is free, the chain ends early.
		/// </summary>
		private void SpawnCoins (Vector3 pos, int coinsLeft, Trophy droppedTrophy)
		{
				if (coinsLeft >= 1) {
			int crackMultiplier = GetPlumberController ().CrackStufferMultiplier;
						LegObjectTimeout coin = GetActivatedCoin (pos, crackMultiplier*GameValues.coinDivider, crackMultiplier, endCoinScale, false);

						if (coin != null) {
								StartCoroutine (PushObjectForward (coin, pos, (coinsLeft - 1), droppedTrophy));
						}
				}
		}

		/// <summary>
		/// A coinValue of zero or less is replaced by the plumber's multiplier, and a
		/// displayedValue of 0 is replaced by that coin value. The result picks the pool. If that
		/// pool is full and the value is 5 or less, the method retries with displayedValue plus
		/// one, so a full "2 Cent" pool falls through to 3, 4, 5 and then 6. A full pool at 6
		/// returns null. When displayedValue was 0, the retry starts from 1.
		/// </summary>
		public LegObjectTimeout GetActivatedCoin (Vector3 pos, int coinValue, int displayedValue, Vector3 coinTargetScale, bool isSuperCoin)
		{
				LegObjectTimeout[] coinPrefabs = this.regularCoins;
				int myCoinValue = (coinValue <= 0 ? this.GetPlumberController ().CrackStufferMultiplier : coinValue);

				int value = displayedValue;

				if (value == 0) {
						value = myCoinValue;
				}

				if (isSuperCoin) {
						coinPrefabs = superCoins;
				} else {
						if (value <= 5) {
								coinPrefabs = this.coinPrefabsArray [value - 1];
						} else {
								coinPrefabs = this.coinPrefabsArray [5];
						}
				}

				foreach (LegObjectTimeout coin in coinPrefabs) {
						if (coin.IsInPool) {
				coin.Activate (pos, myCoinValue);
				coin.gameObject.transform.localScale = this.startCoinScale;
								// Integer Random.Range excludes its upper bound, so each axis gets
								// a tilt from -30 to 29 degrees.
								coin.gameObject.transform.rotation = Quaternion.Euler (new Vector3 (Random.Range (-30, 30), Random.Range (-30, 30), Random.Range (-30, 30)));
								// Physics stays off while the push coroutine moves the coin and is
								// turned back on when the push ends.
								coin.gameObject.rigidbody.isKinematic = true;
								StartCoroutine (this.ScaleUpObject (coin.gameObject, coinTargetScale));
								return coin;
						}
				}

				if (value <= 5 && !isSuperCoin) {
						return GetActivatedCoin (pos, coinValue, displayedValue + 1, coinTargetScale, isSuperCoin);
				}

				return null;
		}

		public LegObjectTimeout GetActivatedCoin (Vector3 pos, int coinValue)
		{
				return GetActivatedCoin (pos, coinValue, 0, endCoinScale, false);
		}

		public LegObjectTimeout GetActivatedRegularCoin (Vector3 pos)
		{
				return GetActivatedCoin (pos, 0, 0, endCoinScale, false);
		}

		/// <summary>
		/// A zero count means PushObjectForward calls SpawnCoins with 0, which spawns nothing.
		/// </summary>
		public void PushMysteryBox (Trophy droppedTrophy, Vector3 pos)
		{
				StartCoroutine (PushBoxOutOfPants (.1f, pos, 0, droppedTrophy)); //Don't spawn coins
		}

	/// <summary>
	/// Stops and destroys the current mystery box if there is one. It also stops animations on
	/// arcade popups that are out, without returning them to the pool.
	/// </summary>
	public void StopMysteryBox ()
	{
			if (this.tmpMysteryBox != null) {
				EZAnimator.instance.Stop ( this.tmpMysteryBox );
			Object.DestroyObject (this.tmpMysteryBox.gameObject);
			}

		foreach (ArcadeXPopup arcadeX in this.arcadeXes) {
						if (arcadeX != null && !arcadeX.IsInPool) {
				EZAnimator.instance.Stop ( arcadeX );
						}
		}
	}

	/// <summary>
	/// Mystery boxes are not pooled: a new one is instantiated for each drop. The trophy and spawn
	/// point are recorded in GameData before the box is activated, and the trophy is set on the box
	/// right after activation.
	/// </summary>
	public IEnumerator PushBoxOutOfPants (float time, Vector3 pos, int coinsLeft, Trophy droppedTrophy)
		{
				yield return new WaitForSeconds (time);
		PlaySound ( boxDrop );

		Trophy.inGameScene = true;

		this.tmpMysteryBox = Instantiate (this.mysteryBoxPrefab, this.poolLocation, Quaternion.identity) as MysteryBox;
		this.tmpMysteryBox.gameHandler = this.gameHandler;

				this.gameHandler.GetGameData.lastTrophyDropped = droppedTrophy;
				this.gameHandler.GetGameData.lastTrophySpawnPoint = pos;

		this.tmpMysteryBox.Activate (pos);
		this.tmpMysteryBox.trophyInBox = droppedTrophy;
		this.tmpMysteryBox.gameObject.rigidbody.isKinematic = true;
				this.tmpMysteryBox.gameObject.transform.rotation = Quaternion.Euler (new Vector3 (Random.Range (-30, 30), Random.Range (-30, 30), Random.Range (-30, 30)));

				StartCoroutine (PushObjectForward (this.tmpMysteryBox.gameObject, pos, coinsLeft, droppedTrophy));

				this.tmpMysteryBox.gameObject.transform.localScale = this.startCoinScale;
				StartCoroutine (this.ScaleUpObject (this.tmpMysteryBox.gameObject, this.endCoinScale));
		}

		/// <summary>
		/// Runs for 0.4 seconds of frame time. The lerp factor falls from nearly 1 toward 0, so the
		/// first frame moves the box almost all the way to moveObjectTo and later frames move it
		/// less. Physics is then re-enabled and any remaining coins are spawned.
		/// </summary>
		public IEnumerator PushObjectForward (GameObject spawnObject, Vector3 startPos, int coins, Trophy droppedTrophy)
		{
				Transform spawnObjectTransform = spawnObject.transform;
				// For example, a first start position of (1, 2, 3) gives (0.8, 1.9, 1.8) for this
				// and every later push.
				if (moveObjectTo.x == 0f) {
					moveObjectTo = new Vector3 (startPos.x - .2f, startPos.y - .1f, startPos.z - 1.2f);
				}

				float time = 0.4f;
				float originalTime = time;

				while (time > 0) {
					time -= Time.deltaTime;
					spawnObjectTransform.position = Vector3.Lerp ( spawnObject.transform.position, moveObjectTo, time/originalTime);
						yield return null;
				}

				spawnObject.rigidbody.isKinematic = false;
				if (coins >= 0) {
					SpawnCoins (startPos, coins, droppedTrophy);
				}
		}

		/// <summary>
		/// Moves the coin until it is within 0.1 of moveObjectTo. The next coin is spawned only
		/// afterwards, which spaces out a multi-coin drop.
		/// </summary>
		public IEnumerator PushObjectForward (LegObjectTimeout coin, Vector3 startPos, int coins, Trophy droppedTrophy)
		{
		Transform coinTransform = coin.transform;
				if (moveObjectTo.x == 0f) {
						moveObjectTo = new Vector3 (startPos.x - .2f, startPos.y - .1f, startPos.z - 1.2f);
				}

		while (Vector3.Distance ( coinTransform.position, moveObjectTo ) > .1f) {
			// The factor is deltaTime times about 16.7. At 60 fps that is about 0.28, closing
			// roughly 28 percent of the gap each frame. Frames longer than 0.06 seconds push it
			// past 1, which Lerp clamps, so the coin snaps to the target.
			coinTransform.position = Vector3.Lerp ( coinTransform.position, moveObjectTo, Time.deltaTime*60/3.6f);
			yield return null;
		}

		coin.rigidbody.isKinematic = false;
				coin.WaitAndKillPhysics ();
				// The coin has its physics switched off again after a wait and is flagged for
				// collection after 0.3 seconds.
				coin.MarkForCollection (.3f);
				if (coins >= 0) {
						SpawnCoins (startPos, coins, droppedTrophy);
				}
		}

		/// <summary>
		/// Grows the scale by 0.025 per frame while x is at or below the target, then snaps to the
		/// target. With start and target both 0.8, one step gives 0.825 for a single frame before
		/// the snap back to 0.8.
		/// </summary>
		public IEnumerator ScaleUpObject (GameObject spawnObject, Vector3 targetCoinScale)
		{
				while (spawnObject.transform.localScale.x <= targetCoinScale.x) {
						spawnObject.transform.localScale += new Vector3 (0.025f, 0.025f, 0.025f);
						yield return null;
						} 

						spawnObject.transform.localScale = targetCoinScale;
						spawnObject.transform.localScale = targetCoinScale;
				}

		public void CollectMoneyFast ()
		{
				CollectAllMoney (.001f);
		}

		/// <summary>
		/// Collection is staggered across all seven pools, with the delay accumulating from one
		/// pool to the next. Three coins out with a delay of 0.05 are collected at 0, 0.05 and 0.10
		/// seconds, and the method returns 0.15.
		/// </summary>
		public float CollectAllMoney (float cleanDelay)
		{
				float wait = 0;
		wait = CleanAllCoins (this.regularCoins, wait, cleanDelay);
		wait = CleanAllCoins (this.regularCoins1, wait, cleanDelay);
		wait = CleanAllCoins (this.regularCoins2, wait, cleanDelay);
		wait = CleanAllCoins (this.regularCoins3, wait, cleanDelay);
		wait = CleanAllCoins (this.regularCoins4, wait, cleanDelay);
		wait = CleanAllCoins (this.regularCoins5, wait, cleanDelay);
		wait = CleanAllCoins (this.superCoins, wait, cleanDelay);
				return wait;
		}

		private float CleanAllCoins (LegObjectTimeout[] coins, float wait, float cleanDelay)
		{
						foreach (LegObjectTimeout coin in coins) {
						if (!coin.IsInPool) {
								// The waiting flag is cleared before the delayed Reset, so the
								// coin is not also picked up through its own collection path in
								// the meantime.
								coin.isWaitingForCollection = false;
								StartCoroutine (CollectACoin (coin, wait));	
								wait += cleanDelay;

							}
						}

						return wait;
		}

		/// <summary>
		/// Returns 1 if at least one coin was out and 0 otherwise. The dollar is reset if it is out
		/// but does not affect the result.
		/// </summary>
		public int CollectMoney ()
		{
				float wait = CollectAllMoney (.05f);

				if (!dollar.IsInPool) {
					dollar.Reset (true);
				}
				return ( wait > 0f ? 1 : 0 );
		}

		public IEnumerator CollectACoin (LegObjectTimeout coin, float wait)
		{
				yield return new WaitForSeconds (wait);
				coin.Reset (true);
		}

		public void PlayTrophyWin ()
		{
				PlaySound (this.trophyWin);
		}

		public IEnumerator PlayDollarWin ()
		{
				yield return new WaitForSeconds (.4f);
				PlaySound (this.dollarWin);
		}

		public void PlaySoftHit (AudioSource source)
		{
				PlaySound (source, this.softHitSound);
		}

		public void PlaySound ( AudioClip clip  ) 
		{
			PlaySound (audio, clip);
		}

	public void PlaySound ( AudioClip clip , float volume  ) 
	{
		PlaySound (audio, clip, volume);
	}

		public void PlaySound (AudioSource source, AudioClip clip)
		{
				PlaySound (source, clip, 1f);
		}

		/// <summary>
		/// Forwards to the sound manager only when the handler, its game data and the manager all
		/// exist. Otherwise it does nothing, which covers any call made before Start finds the
		/// handler. The shorter overloads default to this object's AudioSource and a volume of 1.
		/// </summary>
		public void PlaySound (AudioSource source, AudioClip clip, float volume)
		{
		if (this.gameHandler != null && this.gameHandler.GetGameData != null && this.gameHandler.GetGameData.soundManager != null) {
			this.gameHandler.GetGameData.soundManager.PlaySound (source, clip, volume);
		}
	}

		/// <summary>
		/// The female model plays no angry sound. Otherwise five equal bands of Random.value pick
		/// the clip; for example, 0.45 falls in the third band and plays angry3.
		/// </summary>
		public void PlayPlumberAngrySound ()
		{
				if (this.gameHandler.GetGameData.currentModel == Outfit.CharacterModel.FemalePlumber) {
						return;
				}
		float roll = Random.value;
				if (roll < .2f) {
						PlaySound (angry1);
				} else if (roll < .4f) {
						PlaySound (angry2);
				} else if (roll < .6f) {
						PlaySound (angry3);
				} else if (roll < .8f) {
						PlaySound (angry4);
				} else {
						PlaySound (angry5);
				}
		}

		/// <summary>
		/// Uses two independent rolls. idle5 can play only outside the listed levels, when the
		/// first roll is below 0.24 (6/25) and the clip loaded. Otherwise the second roll picks by
		/// model: the male plumber's quarters each check their clip, so a missing idle1 at 0.1
		/// falls through to idle2. Any other model uses the three female clips in thirds.
		/// </summary>
		public void PlayPlumberIdleSound ()
		{
		float roll = Random.value;
		float somePeopleHaveADateWithAWookie = Random.value;

		if (!this.gameHandler.GetGameData.levelNameToLoad.Contains (GameValues.xmasLevel) && 
			!this.gameHandler.GetGameData.levelNameToLoad.Contains (GameValues.beachLevel) &&
			!this.gameHandler.GetGameData.levelNameToLoad.Contains (GameValues.gardenLevel) &&
			!this.gameHandler.GetGameData.levelNameToLoad.Contains (GameValues.golfLevel) &&
			!this.gameHandler.GetGameData.levelNameToLoad.Contains (GameValues.halloweenLevel) &&
			this.idle5 &&
			roll < (6 / 25f)) {

						PlaySound (idle5);	
				} else if (this.gameHandler.GetGameData.currentModel == Outfit.CharacterModel.MalePlumber) {
			if (somePeopleHaveADateWithAWookie < .25f && this.idle1) {
				PlaySound ( idle1 );
				} else if (somePeopleHaveADateWithAWookie < .5f && this.idle2) {
				PlaySound ( idle2 );
					} else if (somePeopleHaveADateWithAWookie < .75f && this.idle3) {
				PlaySound ( idle3 );
				} else if ( this.idle4) {
				PlaySound ( idle4 );
				}
				} else {
						if (somePeopleHaveADateWithAWookie < .33f) {
								PlaySound (femaleidle1);
						} else if (somePeopleHaveADateWithAWookie < .66f) {
								PlaySound (femaleidle2);
						} else {
								PlaySound (femaleidle3);
						}
				}
		}

	public void PlayRandomEnvironmentSounds ()
	{
		// Starting the coroutine by name allows it to be stopped by name with StopCoroutine.
		StartCoroutine( "PlayRandomEnvironmentSound");
	}

	/// <summary>
	/// Waits 4 seconds plus a random share of GameValues.randomSoundDelayFactor, then rechecks the
	/// flag in case OnDestroy ran during the wait. Office is tested before beach and halloween.
	/// Other levels loop without playing anything.
	/// </summary>
	public IEnumerator PlayRandomEnvironmentSound ()
	{
		while (this.stillRunning) {
			yield return new WaitForSeconds (4f+Random.value*GameValues.randomSoundDelayFactor);
			if (!this.stillRunning) {
				break;
			}
			if ( GameData.GetInstance.levelNameToLoad.Contains ( GameValues.officeLevel ) ) {
				PlayRandomSound ( officeSounds );
			} else if ( GameData.GetInstance.levelNameToLoad.Contains ( GameValues.beachLevel ) ) {
				PlayRandomSound ( beachSounds );	
			} else if ( GameData.GetInstance.levelNameToLoad.Contains ( GameValues.halloweenLevel ) ) {
				PlayRandomSound ( halloweenSounds );	
			}
		}
	}

	/// <summary>
	/// Expects a non-empty list, since with a count of 0 the index 0 is out of range. The name
	/// moves to usedSounds even if its clip failed to load. For example, [a, b] picks b, leaving
	/// [a] and used [b]. Picking a then empties the list, which refills as [b, a].
	/// </summary>
	private void PlayRandomSound ( List<string> fileNames ) {
		int myRandom = Random.Range ( 0, fileNames.Count );
		AudioClip randomClip = Resources.Load ( "Sounds/" + fileNames[myRandom] ) as AudioClip;
		if ( randomClip ) {
			PlaySound ( randomClip, .3f );
		}
		usedSounds.Add ( fileNames[myRandom] );
		
		fileNames.RemoveAt ( myRandom );
		
		if ( fileNames.Count <= 0 ) {
			fileNames.AddRange ( usedSounds );
			usedSounds.Clear ();
		}
	}
}
