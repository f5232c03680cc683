// Unity's part: the scenes of the build, under the names and indices the code loads them by. Each
// builder makes what the scene file would hold: every root object is put together as a prefab (all
// inspector fields set) and then instantiated, so Awake sees it complete, in the order that their
// Starts must run.
using System;
using UnityEngine;

static class Scenes
{
	public static void Register()
	{
		Prefabs.Register();
		EngineHost.RegisterScene(GameValues.mainMenuScene, 0, MainMenuScene);
		EngineHost.RegisterScene("Load", 1, LoadScene);
		EngineHost.RegisterScene(GameValues.gameScene, 2, GameScene);
		EngineHost.RegisterScene(GameValues.storeScene, 3, StoreScene);
		EngineHost.RegisterScene(GameValues.trophyScene, 4, TrophyScene);
		EngineHost.RegisterScene(GameValues.achievementScene, 5, AchievementScene);
	}

	// A root object put together by build, then instantiated.
	static GameObject Root(string name, Action<GameObject> build)
	{
		GameObject prefab = Make.Prefab(name);
		build(prefab);
		return Make.Spawn(prefab);
	}

	static T Root<T>(string name, params string[] skip) where T : Component
	{
		return Root(name, go => Make.Fill(go.AddComponent<T>(), skip)).GetComponent<T>();
	}

	// The main camera, the UI camera that EZ GUI takes input through, the achievements banner.
	static void Cameras(string uiCameraName, string layer)
	{
		Root("Main Camera", go =>
		{
			go.tag = "MainCamera";
			go.AddComponent<Camera>();
			go.AddComponent<AudioListener>();
		});
		Camera ui = Root(uiCameraName, go =>
		{
			go.layer = LayerMask.NameToLayer(layer);
			Camera c = go.AddComponent<Camera>();
			c.orthographic = true;
			c.depth = 1;
		}).GetComponent<Camera>();
		UIManager manager = Root<UIManager>("UIManager");
		manager.AddCamera(ui, ui.cullingMask, float.PositiveInfinity, 0);
		manager.rayCamera = ui;
		Banner();
	}

	// The banner that slides in when an achievement is reached (it starts off screen to the left).
	static void Banner()
	{
		Root("AchievementsPopup", go =>
		{
			go.transform.position = new Vector3(-8f, -1.15f, 0f);
			Make.Fill(go.AddComponent<AchievementsPopup>());
		});
	}

	// ---------------------------------------------------------------------------------------------
	// The first scene: the main menu, with the singletons that live for the whole run.

	static void MainMenuScene()
	{
		Cameras("MainMenuHudCamera", "MainMenuHud");
		Root<GameData>("GameData", "soundManager", "lastMysteryBox", "lastTrophyDropped", "playerSavedTattoo");
		Root<SoundManager>("SoundManager");
		Root<PopupManager>("PopupManager", "messageReceiver");
		Root<PlayerStats>("PlayerStats");
		Root<Achievements>("Achievements");
		Root<Tutorial>("Tutorial");
		Root<CollectionTracker>("CollectionTracker");
		Root<FetchPrices>("FetchPrices");
		Root<FetchTime>("FetchTime");
		Root<FetchProperties>("FetchProperties");
		Root<BundleTracker>("BundleTracker");
		Root<YerdyHandler>("YerdyHandler");
		Root<SessionMHandler>("SessionMHandler");
		Root<FacebookHandler>("FacebookHandler");
		Root<AmazonIAPEventHandler>("AmazonIAPEventHandler");

		Root("MainMenu", go =>
		{
			AudioSource music = go.AddComponent<AudioSource>();
			music.clip = (AudioClip)Resources.Load("Sounds/menu_song", typeof(AudioClip));
			music.loop = true;
			MainMenu menu = go.AddComponent<MainMenu>();
			go.AddComponent<MainMenuHandler>();
			menu.zenProbabilities = Mode(go, "ZenMode");
			menu.arcadeProbabilities = Mode(go, "ArcadeMode");
			menu.timeAttackProbabilities = Mode(go, "TimeAttackMode");
			menu.sharpShotProbabilities = Mode(go, "SharpShooterMode");
			UIButton cashplay = Make.Button(go, "cashplayButton", 0, -3f);
			menu.cashplayButton = cashplay.gameObject;
			// The mode buttons are told apart by their names.
			menu.gameModeButtons = new[]
			{
				Make.Button(go, "zenButton", 0, 1f), Make.Button(go, "arcadeButton", 0, 0),
				Make.Button(go, "timeAttackButton", 0, -1f), Make.Button(go, "sharpShooterButton", 0, -2f), cashplay
			};
			menu.badgePrefab = Prefabs.Badge;
			Make.Fill(menu, "choosePlumberPopup", "chooseScenePopup", "optionsPopup", "flurryInterstitialPopup", "lockedCityIcon");
			Upgrade(go, "arcadeUnlockButton", Prefabs.ArcadeUnlock, GameHandler.GameMode.Arcade, menu.arcadeProbabilities);
			Upgrade(go, "timeAttackUnlockButton", Prefabs.TimeAttackUnlock, GameHandler.GameMode.TimeAttack, menu.timeAttackProbabilities);
			Upgrade(go, "sharpShooterUnlockButton", Prefabs.SharpShooterUnlock, GameHandler.GameMode.SharpShooter, menu.sharpShotProbabilities);
		});
	}

	// A mode's buffs (none) under the name the drops and collections look up.
	static ProbablilityProperties Mode(GameObject menu, string name)
	{
		ProbablilityProperties p = Make.Obj(name, menu).AddComponent<ProbablilityProperties>();
		p.myName = name;
		p.coinMultiplier = 0;
		p.chanceForDollar = 0;
		p.chanceForTrophy = 0;
		return p;
	}

	// The menu button that sells a mode's full version.
	static void Upgrade(GameObject menu, string name, UnlockItem item, GameHandler.GameMode mode, ProbablilityProperties props)
	{
		GameObject go = Make.Button(menu, name).gameObject;
		UnlockShorts u = go.AddComponent<UnlockShorts>();
		u.unlockedItem = item;
		u.gameMode = mode;
		u.modeProbabilities = props;
		u.alsoDestroy = Make.Obj(name + "Lock", menu);
	}

	// ---------------------------------------------------------------------------------------------
	// "Load": every scene change passes through it.

	static void LoadScene()
	{
		Root("Main Camera", go => { go.tag = "MainCamera"; go.AddComponent<Camera>(); });
		Root<LoadingLevel>("LoadingLevel");
	}

	// ---------------------------------------------------------------------------------------------
	// The game: the pool (whose Start must come before the GameHandler's), the coin sound, the
	// main camera with the GameHandler and the Launcher, the cereal box. The level, the plumber and
	// the HUD are loaded by the GameHandler.

	static void GameScene()
	{
		Root("UIManager", go => go.AddComponent<UIManager>());
		Banner();
		Root("Anchors", Prefabs.Anchors);
		Transform center = Root("LevelCenter", go => go.transform.position = Prefabs.LevelCenter).transform;
		Root("ObjectPool", go =>
		{
			go.AddComponent<AudioSource>();
			Prefabs.Pool(go.AddComponent<ObjectPool>());
		});
		Root("CoinSoundControl", go =>
		{
			go.AddComponent<AudioSource>();
			go.AddComponent<CoinSoundControl>();
		});
		Root("Main Camera", go =>
		{
			go.tag = "MainCamera";
			go.transform.position = Prefabs.Eye;
			go.AddComponent<Camera>();
			go.AddComponent<AudioListener>();
			go.AddComponent<AudioSource>();
			GameHandler gh = go.AddComponent<GameHandler>();
			gh.arcadeUnlock = Prefabs.ArcadeUnlock;
			gh.timeattackUnlock = Prefabs.TimeAttackUnlock;
			gh.sharpshooterUnlock = Prefabs.SharpShooterUnlock;
			gh.comboPopupPrefab = Prefabs.Combo;
			Make.Fill(gh, "levelCenter", "currentModeUnlock", "backgroundMusic");
			Launcher launcher = go.AddComponent<Launcher>();
			// The throw starts below and in front of the camera; the ice drips there.
			launcher.projectileSpawn = Make.Obj("projectileSpawn", go, 0, -3f, 6f).transform;
			Make.Obj("drip", launcher.projectileSpawn.gameObject).AddComponent<ParticleEmitter>();
			Arrow arrow = Make.Obj("arrow", launcher.projectileSpawn.gameObject).AddComponent<Arrow>();
			Make.Renderer(Make.Obj("arrowSprite", arrow.gameObject));
			launcher.arrow = arrow;
			Make.Fill(launcher, "setState", "hitBox", "coinCluster");
		}).GetComponent<GameHandler>().levelCenter = center;
		// The cereal box prop, which keeps the HUD's cereal box button off until offers are available.
		Root("CerealBox", go => go.AddComponent<CerealBox>());
	}

	// ---------------------------------------------------------------------------------------------
	// The store: the store manager with its preview, the category tabs (whose Start comes before
	// the item list's) and the item list.

	static void StoreScene()
	{
		Cameras("StoreCamera", "StorePopup");
		Root("StoreHelper", go => go.AddComponent<StoreHelper>());
		SampleStoreManager store = Root("Store", go =>
		{
			SampleStoreManager s = go.AddComponent<SampleStoreManager>();
			PlumberPreview preview = go.AddComponent<PlumberPreview>();
			preview.storeManager = s;
			Make.Fill(preview, "currentButton", "currentCategory", "projectileCategoryButton");
			Make.Fill(s, "categoryList", "storeItemsList");
		}).GetComponent<SampleStoreManager>();

		CategoryList categories = Root("CategoryList", go =>
		{
			go.AddComponent<UIScrollList>();
			go.AddComponent<CategoryList>();
			int order = 0;
			foreach (StoreManager.CategoryType type in Enum.GetValues(typeof(StoreManager.CategoryType)))
			{
				if (type == StoreManager.CategoryType.Currency)
					continue;
				// A tab is a toggle button named after its category.
				GameObject tab = Make.Obj(type + "Tab", go);
				CategoryButton b = tab.AddComponent<CategoryButton>();
				b.backGround = Make.Add<UIStateToggleBtn>(tab);
				b.categoryType = type;
				b.displayOrder = order++;
				Make.Fill(b, "categoryList");
			}
		}).GetComponent<CategoryList>();

		ItemsList items = Root("ItemsList", go =>
		{
			go.AddComponent<UIScrollList>();
			ItemsList list = go.AddComponent<ItemsList>();
			// An item's button is the toggle on the item itself (it takes the item's name).
			ItemButton item = Make.Prefab("ItemButton").AddComponent<ItemButton>();
			item.button = Make.Add<UIStateToggleBtn>(item.gameObject);
			list.itemButtonPrefab = Make.Fill(item, "storeItem");
			// The price stands on the price overlay, which a purchase hides.
			item.priceText.transform.parent = item.priceOverlay.transform;
			Make.Fill(list, "categoryList");
		}).GetComponent<ItemsList>();

		store.categoryList = categories;
		store.storeItemsList = items;
		categories.storeItemsList = items;
		items.categoryList = categories;
		foreach (CategoryButton b in categories.GetComponentsInChildren<CategoryButton>())
		{
			b.categoryList = categories;
			if (b.categoryType == StoreManager.CategoryType.Projectiles)
				store.GetComponent<PlumberPreview>().projectileCategoryButton = b;
		}
	}

	// ---------------------------------------------------------------------------------------------
	// The trophy room: the helper that opens the trophy popup.

	static void TrophyScene()
	{
		Cameras("TrophyCamera", "TrophyPopup");
		Root("TrophyHelper", go => go.AddComponent<TrophyHelper>());
	}

	// ---------------------------------------------------------------------------------------------
	// The achievements scene: the banner and a screen listing the achievements, whose back button
	// returns where the player came from.

	static void AchievementScene()
	{
		Cameras("AchievementsCamera", "HudPopup");
		Root("AchievementsScreen", go =>
		{
			go.transform.position = new Vector3(0, 500f, 0);
			go.AddComponent<Camera>().orthographic = true;
			DialogOK screen = go.AddComponent<DialogOK>();
			screen.loadLevelOnCancel = true;
			screen.cancelButton = Make.Button(go, "backButton");
			Make.Fill(screen);
			Make.Fill(go.AddComponent<AchievementsScreen>());
		});
	}
}
