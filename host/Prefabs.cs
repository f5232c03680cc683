// Unity's part: the prefabs the game loads from Resources or names in its inspectors (levels,
// plumbers, projectiles, popups, the HUD, drops, store items, collections), registered under the
// paths the code loads. Values come from the data files in src/Resources/Data where they are data.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

static class Prefabs
{
	// World layout (640x960 screen): the main camera at Eye looking along +z; the floor's top at
	// y = 0; the crack about 55 units away and 10 up (the game's own back-wind and window
	// constants assume that size); the things the game shows on screen (trophies, combos, the box)
	// fly to anchors standing on the plane z = HudZ in front of the camera.
	public const float HudZ = 8f;
	public static readonly Vector3 Eye = new Vector3(0f, 8f, 0f);
	public static readonly Vector3 LevelCenter = new Vector3(0f, 0f, 50f);
	// Popups live far from the play field.
	static readonly Vector3 PopupPlace = new Vector3(0f, 500f, 0f);

	// Shared inspector references: the mode upgrades (menu, game, game over) and the badge.
	public static UnlockItem ArcadeUnlock, TimeAttackUnlock, SharpShooterUnlock;
	public static BadgeScript Badge;
	public static ComboPopup Combo;

	public static void Register()
	{
		ArcadeUnlock = ModeUnlock("ArcadeMode");
		TimeAttackUnlock = ModeUnlock("TimeAttackMode");
		SharpShooterUnlock = ModeUnlock("SharpShooterMode");
		Badge = Make.Fill(Make.Prefab("Badge").AddComponent<BadgeScript>());
		Combo = ComboPopup();

		foreach (string level in new[] { GameValues.kitchenLevel, GameValues.officeLevel, GameValues.xmasLevel, GameValues.beachLevel,
			GameValues.gardenLevel, GameValues.golfLevel, GameValues.halloweenLevel })
			Level(level);
		foreach (Outfit.CharacterModel model in Enum.GetValues(typeof(Outfit.CharacterModel)))
		{
			Plumber(model, true);
			Plumber(model, false);
			StorePlumber(model);
		}
		foreach (ProjectileType type in Enum.GetValues(typeof(ProjectileType)))
			Projectile(type, "Projectiles/" + type);

		Popups();
		Hud("Popups/HudPopup");
		Hud("Alternative/HudPopupShrunk");
		Make.Prefab("LockedIcon", "LockedIcon/LockedIcon");
		Make.Add<UIButton>(Make.Prefab("LockedIconButton", "LockedIcon/LockedIconButton"));

		Data.Register();
	}

	// A mode upgrade sold for bucks; its name is the saved unlock key.
	static UnlockItem ModeUnlock(string name)
	{
		UnlockItem u = Make.Prefab(name).AddComponent<UnlockItem>();
		u.unlockItemName = name;
		return Make.Fill(u, "belongsToTrophy");
	}

	// ---------------------------------------------------------------------------------------------
	// Levels: floor, counter, sniper lines, rim, the HitBox coins are tapped on, the scene's buffs.

	static void Level(string name)
	{
		GameObject level = Make.Prefab(name, "Levels/" + name);
		ProbablilityProperties p = level.AddComponent<ProbablilityProperties>();
		p.myName = name;
		p.coinMultiplier = 0;
		p.chanceForDollar = 0;
		p.chanceForTrophy = 0;
		// Positions are relative to the level, placed at LevelCenter + (0, 0, 1.5).
		GameObject floor = Make.Obj("Floor", level, 0, -1f, 0);
		floor.tag = "Floor";
		Make.Box(floor, new Vector3(200f, 2f, 300f), new Vector3(0, 0, 40f));
		GameObject counter = Make.Obj("Counter", level, 0, 2f, 12f);
		counter.tag = "Counter";
		Make.Box(counter, new Vector3(30f, 4f, 4f));
		// The sniper lines run along both sides of the throw; a straight throw crosses neither.
		Make.Box(Make.Obj("Sniper1", level, -4.5f, 6f, -25f), new Vector3(0.2f, 12f, 40f), default(Vector3), true);
		Make.Box(Make.Obj("Sniper2", level, 3.5f, 6f, -25f), new Vector3(0.2f, 12f, 40f), default(Vector3), true);
		// Coins and the mystery box land around the plumber; a touch there collects them.
		Make.Box(Make.Obj("HitBox", level, 0, 8f, -5f), new Vector3(40f, 16f, 30f), default(Vector3), true);
	}

	// ---------------------------------------------------------------------------------------------
	// Plumbers: sitting and standing, per model. The root is tagged Character, the crack collider
	// ButtCrack; the body and the right hand catch throws that miss.

	static readonly string[] Clips = { "smallidle", "largeidle", "sidestep", "shiver", "hitreact", "bumscratch", "pulluppants", "stars" };

	static void Plumber(Outfit.CharacterModel model, bool sitting)
	{
		GameObject root = Make.Prefab(model.ToString(), "GameCharacters/" + (sitting ? "Sitting/" : "Standing/") + model);
		root.tag = "Character";
		PlumberController pc = root.AddComponent<PlumberController>();
		pc.isMale = model == Outfit.CharacterModel.MalePlumber;
		pc.zOffset = 5f;
		Animation anim = root.AddComponent<Animation>();
		foreach (string clip in Clips)
			anim.AddClip(new AnimationClip(clip, clip == "shiver" ? 1.4f : 2f), clip);
		// The plumber is turned 180 degrees: its local +z (and the crack) faces the camera, its
		// local x is mirrored. He is bent over: legs below the crack, the back rising from the crack
		// (about 55 units from the camera) to the neck (65; the game's back wind blows over it
		// toward the crack), too steep for a throw to rest on, the head past it. The crack sits
		// where the launcher's aim help sends a throw; the right hand, beside it, turns a throw
		// that strikes it into the crack.
		Make.Box(Make.Obj("Legs", root, 0, 4.6f, -1f), new Vector3(5f, 9.2f, 2.4f));
		GameObject back = Make.Obj("Back", root, 0, 13.39f, -4.73f);
		back.transform.localRotation = Quaternion.Euler(35f, 0, 0);
		Make.Box(back, new Vector3(5f, 1f, 10f));
		Make.Box(Make.Obj("Head", root, 0, 14.5f, -10.5f), new Vector3(3f, 3f, 3f));
		GameObject hand = Make.Obj("RightHandCol", root, 3.2f, 10.2f, 0.2f);
		hand.transform.localRotation = Quaternion.Euler(0, -45f, 0);
		Make.Box(hand, new Vector3(1.6f, 1.6f, 0.4f));
		GameObject crack = Make.Obj("Crack", root, 1.1f, 10.2f, 0.2f);
		crack.tag = "ButtCrack";
		crack.AddComponent<CrackCollider>();
		Make.Box(crack, new Vector3(3f, 1.6f, 1.2f));
		// The rim surrounds the crack and the foot of the back: a throw rolling on it for a while
		// before it drops in is a rim shot.
		GameObject rim = Make.Obj("Rim", root, 1.1f, 10.2f, 0.2f);
		rim.AddComponent<RimJob>();
		Make.Box(rim, new Vector3(3.6f, 4f, 4.2f), new Vector3(0, 0.9f, -1.1f), true);
		pc.legObjectSpawnPoint = Make.Obj("legObjectSpawnPoint", root, 0, 2f, 1.5f).transform;
		pc.starsSpawnPoint = Make.Obj("starsSpawnPoint", root, 0, 15f, 0).transform;
		pc.bone = Make.Obj("bone", root, 0, 10f, 0).transform;
		pc.pantsFixedJoint = Make.Obj("pantsFixedJoint", root, 0, 9f, 0).transform;
		PlumberBones bones = root.AddComponent<PlumberBones>();
		Make.Fill(bones);
		Make.Fill(pc, "accessory", "setState", "hairObject", "shoeLObject", "shoeRObject");
	}

	static void StorePlumber(Outfit.CharacterModel model)
	{
		StorePlumber sp = Make.Prefab("Store" + model, "GameCharacters/Store/" + model).AddComponent<StorePlumber>();
		sp.characterModel = model;
		sp.gameObject.AddComponent<PlumberBones>();
		Make.Fill(sp.GetComponent<PlumberBones>());
		Make.Fill(sp, "currentAccessory", "currentHair", "currentShoeL", "currentShoeR", "currentHipL", "currentHipR");
	}

	// ---------------------------------------------------------------------------------------------
	// Projectiles: one per ProjectileType, heavy enough that the launcher's impulses give a throw of
	// a few dozen units a second.

	public static GameObject Projectile(ProjectileType type, string path)
	{
		GameObject go = Make.Prefab(type.ToString(), path);
		go.tag = "Projectile";
		Rigidbody rb = go.AddComponent<Rigidbody>();
		rb.mass = 1000f;
		// Gravity is switched on by Launch (and off again by Kill): a waiting projectile gathers no speed.
		rb.useGravity = false;
		go.AddComponent<ConstantForce>();
		Make.Renderer(go);
		go.AddComponent<AudioSource>();
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(0.6f, 0.6f, 0.6f);
		go.transform.localScale = Vector3.one;
		Projectile p = go.AddComponent<Projectile>();
		p.projectileType = type;
		return Make.Fill(p, "setState").gameObject;
	}

	// ---------------------------------------------------------------------------------------------
	// Popups: a camera on the root (PopupBase takes over the UI cameras with it) and the dialog's
	// own fields.

	static T Popup<T>(string name, params string[] skip) where T : Component
	{
		GameObject go = Make.Prefab(name, "Popups/" + name);
		go.transform.position = PopupPlace;
		Camera cam = go.AddComponent<Camera>();
		cam.orthographic = true;
		cam.depth = 2;
		return Make.Fill(go.AddComponent<T>(), skip);
	}

	static void Popups()
	{
		Popup<DialogYesNo>("DialogYesNo");
		Popup<DialogOK>("DialogOK");
		Popup<DialogBuyWait>("DialogBuyWait");
		Popup<DialogBuyOrOK>("DialogBuyOrOK");
		Popup<DialogLoading>("DialogLoading");
		Popup<DialogTutorial>("DialogTutorial", "destroyDelegate");
		Make.Obj("UnlockDiagDest", Popup<DialogUnlock>("DialogUnlock", "unlockItem").gameObject, 0, 0, 5f);
		Make.Obj("UnlockThrowDiagDest", Popup<DialogUnlockThrowable>("DialogUnlockThrowable", "unlockItem").gameObject, 0, 0, 5f);
		Make.Obj("DiagTrophyDest", Popup<DialogTrophy>("DialogTrophy", "trophyGO").gameObject, 0, 0, 5f);
		PauseMenuPopup pause = Popup<PauseMenuPopup>("PauseMenuPopup");
		pause.soundButton.states = OnOff();
		// The restart button stands in its group, which Zen hides.
		pause.restartButton.transform.parent = pause.restartButtonTopLevel;

		// The game over popup is not dismissed: it has no cancel button.
		GameOverPopup over = Popup<GameOverPopup>("GameOverPopup", "arcadeUnlock", "timeattackUnlock", "sharpshooterUnlock", "cancelButton");
		over.arcadeUnlock = ArcadeUnlock;
		over.timeattackUnlock = TimeAttackUnlock;
		over.sharpshooterUnlock = SharpShooterUnlock;

		DollarMoneyPopup money = Popup<DollarMoneyPopup>("DollarMoneyPopUp", "promoCodeClient");
		// The five buck packs' price labels, in the order 25, 125, 250, 500, 1000, each on its button,
		// as the no-ads and bundle labels are; the promo code field and button are in its panel.
		UIButton[] packs = { money.levelOneButton, money.levelTwoButton, money.levelThreeButton, money.levelFourButton, money.levelFiveButton };
		foreach (string pack in new[] { "price25", "price125", "price250", "price500", "price1000" })
			money.buckPriceLabels.Add(Make.Text(packs[money.buckPriceLabels.Count].gameObject, pack));
		money.noadsPriceLabel.transform.parent = money.noAdsButton.transform;
		money.bundlePriceLabel.transform.parent = money.bundleButton.transform;
		money.promoSubmitButton.transform.parent = money.promoCodeStuff.transform;
		money.promoCodeInput.transform.parent = money.promoCodeStuff.transform;

		OptionsPopup options = Popup<OptionsPopup>("OptionsPopup");
		options.tutorialButton.states = OnOff();
		options.notifyButton.states = OnOff();
		options.soundButton.states = OnOff();
		Popup<OffersPopup>("OffersPopup");
		Popup<ChooseScenePopup>("ChooseScenePopup", "plumberPickedDelegate");
		Popup<ChoosePlumberPopup>("ChoosePlumberPopup", "plumberPickedDelegate").gameObject.AddComponent<PlayerCustomization>();

		HudTutorial tip = Make.Fill(Make.Prefab("HudTutorial", "Popups/HudTutorial").AddComponent<HudTutorial>(), "destroyDelegate");
		tip.transform.position = new Vector3(0, 0, HudZ);

		TrophyRoom.Popup();
	}

	// A toggle whose states are named On and Off (index 1 is off).
	public static TextureAnim[] OnOff()
	{
		return new[] { new TextureAnim("On"), new TextureAnim("Off") };
	}

	public static TextureAnim[] States(int n)
	{
		TextureAnim[] s = new TextureAnim[n];
		for (int i = 0; i < n; i++)
			s[i] = new TextureAnim("State " + i);
		return s;
	}

	// ---------------------------------------------------------------------------------------------
	// The HUD: its camera on the root, the buttons, the meters, the bomb counter, the strike marks,
	// the bubbles; the rest of its inspector fields generically.

	static void Hud(string path)
	{
		GameObject hud = Make.Prefab("HudPopup", path);
		Camera cam = hud.AddComponent<Camera>();
		cam.orthographic = true;
		cam.depth = 1;
		hud.AddComponent<ToolTips>();
		HUDPopup h = hud.AddComponent<HUDPopup>();

		h.pauseButton = Make.Button(hud, "PauseButton", 2.5f, -4f);
		h.pauseButton.gameObject.AddComponent<EZScreenPlacement>().screenPos = new Vector3(-5, 5, HudZ);
		h.trophyButton = Make.Button(hud, "trophyButton", -2.5f, 4f);
		h.trophyButton.gameObject.AddComponent<ThrobbingIcon>();
		// These two play their click before they hide.
		h.trophyButton.gameObject.AddComponent<AudioSource>();
		h.storeButton = Make.Button(hud, "storeButton", 2.5f, 4.5f);
		h.storeButton.gameObject.AddComponent<AudioSource>();
		h.coinMultiplierCoin = Make.Obj("coinMultiplierCoin", hud, 2.5f, 3f);
		h.coinMultiplierCoin.AddComponent<ThrobbingIcon>();
		h.coinMultiplier = Make.Child<UIStateToggleBtn>(hud, "coinMultiplier", 2.5f, 3f);
		// The multiplier shows x1, x2, x3, x4, x5 or x10.
		h.coinMultiplier.states = new[] { new TextureAnim("x1"), new TextureAnim("x2"), new TextureAnim("x3"), new TextureAnim("x4"), new TextureAnim("x5"), new TextureAnim("x10") };

		BombCounter bombs = Make.Child<BombCounter>(hud, "BombCounter", -2.5f, -4f);
		bombs.gameObject.AddComponent<EZScreenPlacement>().screenPos = new Vector3(5, 0, HudZ);
		bombs.bombButton.states = States(3);
		// The count's colours: white, yellow when low, red when out.
		bombs.regularTextColor = Color.white;
		bombs.lowTextColor = new Color(1, 1, 0, 1);
		bombs.emptyTextColor = Color.red;
		h.bombCounter = bombs;

		// Strike marks for two and for three lives.
		h.xx = Strikes(hud, "xx", 2);
		h.xxx = Strikes(hud, "xxx", 3);
		Make.Text(Make.Child<SharpShooterBubble>(hud, "SharpShooterBubble", 0, 3.5f).gameObject, "shotsLeft");
		Make.Text(Make.Child<TimeAttackBubble>(hud, "TimeAttackBubble", 0, 3.5f).gameObject, "timeLeft").gameObject.AddComponent<ThrobbingIcon>();

		// The meters fill their own sprite.
		Make.Fill(Make.Add<SharedSheetSprite>(Make.Obj("CoinMeter", hud, -3f, 0)).gameObject.AddComponent<CoinMeter>(), "coinMeterFg");
		Make.Fill(Make.Add<SharedSheetSprite>(Make.Obj("MysteryMeter", hud, 3f, 0)).gameObject.AddComponent<MysteryMeter>());
		Make.Child<CoinMultiplierMeter>(hud, "CoinMultiplierMeter", 2.5f, 2.5f);
		h.coinPowerupMeter = Make.Child<PowerupMeter>(hud, "coinPowerupMeter", -3f, 1.5f);
		h.mysteryPowerupMeter = Make.Child<PowerupMeter>(hud, "mysteryPowerupMeter", 3f, 1.5f);
		h.genericPowerupMeter = Make.Child<PowerupMeter>(hud, "genericPowerupMeter", 0, 4.2f);
		h.badgePrefab = Badge;

		Make.Obj("HUDMulliganDestination", bombs.gameObject, 0.8f, 0.6f);

		// What a touch through the HUD camera opens a tool tip on.
		ToolTip(hud.transform.Find("CoinMeter").gameObject, "CoinToolTip");
		ToolTip(hud.transform.Find("MysteryMeter").gameObject, "MysteryToolTip");
		ToolTip(h.coinMultiplier.gameObject, "MultiplierToolTip");
		ToolTip(bombs.gameObject, "BombToolTip");
		ToolTip(h.coinPowerupMeter.gameObject, "CoinBoostToolTip");
		ToolTip(h.mysteryPowerupMeter.gameObject, "MysteryBoostToolTip");

		Make.Fill(h, "strikeDisplay");
		// The buck count shows on the buck button's label.
		Make.Text(h.buckButton.gameObject, "bucksText");
		h.projectilePreview.localPosition = new Vector3(0, -3f, 0);
	}

	// The places on screen the game finds by name (trophies, combos, bucks, the box, the strikes fly
	// there), on the HUD plane.
	public static void Anchors(GameObject root)
	{
		root.transform.position = Eye + new Vector3(0, 0, HudZ);
		foreach (KeyValuePair<string, Vector2> a in new Dictionary<string, Vector2>
		{
			{ "HUDTrophyDestination", new Vector2(0, 2.5f) }, { "HUDTrophyButtonDestination", new Vector2(-2.5f, 4f) },
			{ "HUDDollarSpawn", new Vector2(0, 1.5f) }, { "HUDDollarDestination", new Vector2(2.5f, 4f) },
			{ "ComboDestination", new Vector2(0, 2f) }, { "ComboCoinSpawnPoint", new Vector2(0, 1f) },
			{ "CoinMeterPowerupDest", new Vector2(-3f, 1.5f) }, { "MysteryMeterPowerupDest", new Vector2(3f, 1.5f) },
			{ "GenericPowerupDestination", new Vector2(0, 4.2f) }, { "ScoreDestination", new Vector2(0, 4.5f) },
			{ "TrophyDestination", new Vector2(0, 2.5f) }, { "ArcadeDestination", new Vector2(-1f, 4.5f) },
			{ "SharpShooterItemDest", new Vector2(0, 3.5f) }, { "TimeItemDest", new Vector2(0, 3.5f) },
			{ "MysteryDestination1", new Vector2(1.5f, 1f) }, { "MysteryDestination2", new Vector2(0, 1.5f) }
		})
			Make.Obj(a.Key, root, a.Value.x, a.Value.y);
	}

	static void ToolTip(GameObject parent, string name)
	{
		Make.Box(Make.Obj(name, parent, 0, 0, 0), new Vector3(0.8f, 0.8f, 0.1f), default(Vector3), true);
	}

	static GameObject Strikes(GameObject hud, string name, int n)
	{
		GameObject go = Make.Obj(name, hud, -1f, 4.5f);
		XXX x = go.AddComponent<XXX>();
		x.strikes = new GameObject[n];
		// Each mark is the letter X.
		for (int i = 0; i < n; i++)
		{
			x.strikes[i] = Make.Obj("strike" + (i + 1), go, i * 0.5f, 0);
			Make.Add<SpriteText>(x.strikes[i]).Text = "X";
		}
		return go;
	}

	// ---------------------------------------------------------------------------------------------
	// The object pool's inspector prefabs.

	public static void Pool(ObjectPool pool)
	{
		pool.puddlePrefab = Make.Prefab("Puddle").AddComponent<Puddle>();
		Make.Renderer(pool.puddlePrefab.gameObject);
		pool.puddlePrefab.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		pool.coinPrefab = Coin("Coin1");
		pool.coinPrefab1 = Coin("Coin2");
		pool.coinPrefab2 = Coin("Coin3");
		pool.coinPrefab3 = Coin("Coin4");
		pool.coinPrefab4 = Coin("Coin5");
		pool.coinPrefab5 = Coin("Coin6");
		pool.superCoinPrefab = Coin("SuperCoin");
		pool.dollar = Coin("Dollar");

		MysteryBox box = Make.Prefab("MysteryBox").AddComponent<MysteryBox>();
		box.gameObject.AddComponent<Rigidbody>().mass = 1f;
		Make.Box(box.gameObject, new Vector3(1.5f, 1.5f, 1.5f));
		Animation open = Make.Obj("Box", box.gameObject).AddComponent<Animation>();
		open.AddClip(new AnimationClip("open", 1f), "open");
		pool.mysteryBoxPrefab = Make.Fill(box, "trophyInBox", "myTransform", "myCollider", "mysteryPath1", "mysteryPath2", "gameHandler");

		pool.musicNotePrefab = Make.Prefab("MusicNote").AddComponent<MusicNote>();
		Make.Renderer(pool.musicNotePrefab.gameObject);
		pool.stars = Make.Fill(Make.Prefab("Stars").AddComponent<Stars>());
		pool.trophyBackgroundPrefab = Background("TrophyBackground");
		pool.buckBackgroundPrefab = Background("BuckBackground");
		pool.unlockFlare = Flare("UnlockFlare");
		pool.flare = Flare("Flare");
		pool.dollarFlare = Flare("DollarFlare");
		pool.wonTrophyStars = Flare("WonTrophyStars");

		pool.comboPopupPrefab = Combo;
		pool.bonusPointPopup = Make.Fill(Make.Prefab("BonusPointPopup").AddComponent<BonusPointPopup>(), "objectPool");
		pool.arcadeXPopup = Make.Fill(Make.Prefab("ArcadeXPopup").AddComponent<ArcadeXPopup>(), "zoomPath1", "zoomPath2");
		Make.Renderer(pool.arcadeXPopup.gameObject);
		pool.arcadeXPopup.gameObject.AddComponent<AudioSource>();

		// The levels' ambient clips (blank placeholder sounds).
		pool.officeSounds.AddRange(new[] { "office1", "office2", "office3" });
		pool.beachSounds.AddRange(new[] { "beach1", "beach2", "beach3" });
		pool.halloweenSounds.AddRange(new[] { "halloween1", "halloween2", "halloween3" });

		TapDetector tap = Make.Obj("TapDetector", pool.gameObject).AddComponent<TapDetector>();
		Make.Box(tap.gameObject, Vector3.one, default(Vector3), true);
		pool.tapDetector = tap;
		Make.Fill(pool, "tmpMysteryBox", "randomDropScript", "gameHandler", "trophyBackground1", "trophyBackground2",
			"buckBackground1", "buckBackground2", "projectileMaterial", "snow", "dollar");
	}

	// The popup of texts the game shows over the play field (bonuses, READY/SET/GO, high score).
	static ComboPopup ComboPopup()
	{
		ComboPopup combo = Make.Prefab("ComboPopup").AddComponent<ComboPopup>();
		Make.Renderer(combo.gameObject);
		combo.gameObject.AddComponent<AudioSource>();
		Make.Child<SimpleSprite>(combo.gameObject, "coin");
		return Make.Fill(combo, "coinImage");
	}

	static LegObjectTimeout Coin(string name)
	{
		GameObject go = Make.Prefab(name);
		go.AddComponent<Rigidbody>().mass = 1f;
		Make.Box(go, new Vector3(0.5f, 0.1f, 0.5f));
		Make.Renderer(go);
		LegObjectTimeout coin = go.AddComponent<LegObjectTimeout>();
		coin.itemType = LegObjectTimeout.ItemType.Coin;
		coin.timeOut = 5f;
		return coin;
	}

	static PooledObject Background(string name)
	{
		PooledObject bg = Make.Prefab(name).AddComponent<PooledObject>();
		Make.Box(bg.gameObject, new Vector3(2f, 2f, 0.1f), default(Vector3), true);
		bg.tappableCollider = bg.gameObject.AddComponent<TapDetector>();
		return bg;
	}

	static Flare Flare(string name)
	{
		Flare f = Make.Prefab(name).AddComponent<Flare>();
		Make.Obj("particles", f.gameObject).AddComponent<ParticleEmitter>();
		return f;
	}
}
