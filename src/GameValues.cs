/*
 * Static fields hold the game's tuning values and pref key names, and static methods read and
 * write the player's saved progress. Each save method reads the stored value, changes it and
 * writes it back, so every call works on what is stored rather than on a cached copy. Static
 * fields are set in textual order when the class is first used. Several are built from fields
 * above them (the combo arrays, the product maps and the upgrade texts), so they keep the values
 * those fields had at that moment. A power-up is saved as one bar-separated string, and
 * LoadPowerUp needs GameData's instance to exist.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The game's settings, tuning values, pref keys and names, and the saved counts (bucks, bombs,
/// owned items, trophies, hit and throw totals, the running power-up), all kept in KeychainPrefs.
/// FetchProperties sets featuredScene, the collections buck amounts and sessionMEnabled.
/// </summary>
public static class GameValues {

	#region Platform, build flags and remote settings
	/// <summary>
	/// A read-only pass-through: every read asks GamePlatform again, and no value is kept here.
	/// </summary>
	public static string app_platform { get { return GamePlatform.app_platform; } }
	public static string app_id = "1";
	public static string bucketFolder = "prices";
	public static string googlePublicKey = "";
	public static bool googleBillingEnabled = false;	// set by the billing events
	/// <summary>
	/// Called once, when the class is first used; the result then stays in the field.
	/// </summary>
	public static bool isShittyDevice = UtilScript.isShittyDevice();
	public static bool isHackedDevice = false;
	public const string isHackedDeviceKey = "isHackedDevice";
	public static bool allowBombsInArcade = true;	// Mulligan, an Arcade-only power-up, needs it
	public static bool disableAdsEnabled = false;
	public static bool disableAdsViaProMode = false;
	public static bool downloadContentEnabled = false;
	public static bool enableCashplay = false;
	public static bool lightingEnabled = true;
	public static bool promoCodesEnabled = false;
	public static bool sessionMEnabled = false;
	public static bool showMoreGames = false;
	public static bool streakerButtonOn = false;
	public static string streakerGoogleURL = "";
	public static string streakerAmazonURL = "";
	public static string featuredScene = "none";	// none, halloween, easter, summer or xmas
	public static int localPushMode = 0;	// 0 or 1: notify when the bombs are full
	public static int collectionsStartBuckAmount = 10;
	public static int collectionsEndBuckAmount = 50;

	public static string GetMinorVersion() {
		return "1.0";
	}

	public static float CurrentUnixTime() {
		return UtilScript.CurrentUnixTime();
	}
	#endregion

	#region Scenes and levels
	public const string mainMenuScene = "MainMenu";
	public const string gameScene = "Game";
	public const string storeScene = "Store";
	public const string trophyScene = "Trophies";
	public const string achievementScene = "Achievements";

	// Level prefabs under Resources/Levels/; no name may contain another.
	public const string kitchenLevel = "Kitchen";
	public const string officeLevel = "Office";
	public const string xmasLevel = "Xmas";
	public const string beachLevel = "Beach";
	public const string gardenLevel = "Garden";
	public const string golfLevel = "Golf";
	public const string halloweenLevel = "Halloween";
	#endregion

	#region UI
	public static string bucksString = "Crack Bucks";
	public static POINTER_INFO.INPUT_EVENT buttonPressedType = POINTER_INFO.INPUT_EVENT.PRESS;
	public static EZAnimation.EASING_TYPE defaultEasingType = EZAnimation.EASING_TYPE.Linear;
	/// <summary>
	/// No store page asked for: the store opens on the outfits of the current model.
	/// </summary>
	public static StoreCustomizationButton.ItemType defaultSelectedCustomizationItem = StoreCustomizationButton.ItemType.Outfits;
	public static string storeItemGreenColor = "[#00FF00]";
	public static string storeItemRedColor = "[#FF0000]";
	#endregion

	#region Game modes (trial limits while a mode is locked)
	/// <summary>
	/// Each mode has a full value, a smaller trial value and a third field that starts at the full
	/// value: 3 and 2 lives, 60 and 30 seconds, 20 and 10 shots.
	/// </summary>
	public static int arcadeDefault = 3;
	public static int arcadeTrial = 2;
	public static int arcadeLives = 3;
	public static int timeAttackDefault = 60;
	public static int timeAttackTrial = 30;
	public static int timeAttackTime = 60;
	public static int sharpshooterDefault = 20;
	public static int sharpshooterTrial = 10;
	public static int sharpshooterCount = 20;

	/// <summary>
	/// Placement of the projectile shown on the Sharp Shooter HUD, per projectile type.
	/// </summary>
	[Serializable]
	public class HUDObjectPosition {
		public ProjectileType type;
		public Vector3 offset;
		/// <summary>
		/// With one and identity as defaults, an entry that sets only its offset keeps the
		/// projectile's own size and turn.
		/// </summary>
		public Vector3 scale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;
	}

	/// <summary>
	/// Types without an entry keep the HUD's own placement.
	/// </summary>
	public static HUDObjectPosition[] sharpshooterHudObjectPositions = new HUDObjectPosition[0];
	#endregion

	#region Economy
	public static int coinsToBuck = 100;
	public static int coinDivider = 5;
	public static int coinsPerMeterBubble = 5;
	public static int mysteryPointsToBox = 20;
	public static float timeZoneCoinMeterFactor = 1f;
	public static float timeZoneMysteryMeterFactor = 1f;
	#endregion

	#region Coin multiplier tiers and dump combos
	public static int combo0CubeCount = 0;
	public static int combo1CubeCount = 5;
	public static int combo2CubeCount = 10;
	public static int combo3CubeCount = 15;
	public static int combo4CubeCount = 20;
	public static int combo5CubeCount = 25;
	public static int combo0CoinMultiplier = 1;
	public static int combo1CoinMultiplier = 2;
	public static int combo2CoinMultiplier = 3;
	public static int combo3CoinMultiplier = 4;
	public static int combo4CoinMultiplier = 5;
	public static int combo5CoinMultiplier = 10;
	/// <summary>
	/// These arrays are filled from the combo fields when the class initializes, so index i pairs
	/// the i-th cube count with the i-th multiplier (index 2 is 10 cubes and multiplier 3). Later
	/// changes to a comboN field do not reach the arrays. Moved above those fields, they would be
	/// filled with zeros.
	/// </summary>
	public static int[] comboCubeCountOrder = { combo0CubeCount, combo1CubeCount, combo2CubeCount, combo3CubeCount, combo4CubeCount, combo5CubeCount };
	public static int[] comboCoinMultiplierOrder = { combo0CoinMultiplier, combo1CoinMultiplier, combo2CoinMultiplier, combo3CoinMultiplier, combo4CoinMultiplier, combo5CoinMultiplier };

	// Crack hits landed after the last throw; the highest level reached wins.
	public static int[] dumpComboLevels = { 3, 5, 7, 10 };
	/// <summary>
	/// Parallel to dumpComboLevels, dumpComboCoins and dumpComboAchievements, which are all read at
	/// the same index, so the four arrays must keep one length. Example: 8 hits after the last
	/// throw passes levels 3, 5 and 7, so index 2 wins: Massive Dump!, 30 coins and dump.major.
	/// </summary>
	public static string[] dumpComboLevelNames = { "Triple Dump!", "Minor Dump!", "Massive Dump!", "The Deuce!" };
	public static int[] dumpComboCoins = { 10, 20, 30, 50 };
	public static string[] dumpComboAchievements = { "dump.triple", "dump.minor", "dump.major", "dump.king" };
	#endregion

	#region Gameplay tuning
	public static float projectileSpawnDelay = 0.5f;
	public static float projectileSpawnDelayTimeAttack = 0.25f;
	public static int firstHitsToHelpWith = 10;
	public static int consecutiveMissesToStartHelping = 3;
	/// <summary>
	/// Kept in memory; the hit methods below mirror it to its pref. consecutiveMisses is never
	/// saved, so it starts at 0 on each launch.
	/// </summary>
	public static int hitsToDate = 0;
	public static int consecutiveMisses = 0;
	public static float rimJobTime = 0.5f;
	// A body surf starts on the plumber past this z: his shoulders, where Projectile's back wind
	// always blows toward the crack (shouldersStartAtWindAtZ).
	public static float maxZRequiredForSurfMale = 60f;
	public static float maxZRequiredForSurfFemale = 60f;
	public static int maxProjectilesBeforeSpewStart = 5;
	public static int maxProjectilesBeforeSpew = 10;
	public static float timeBetweenFarts = 6f;
	public static float randomSoundDelayFactor = 8f;
	public static float minSoundDelayTime = 4f;
	/// <summary>
	/// Counts the members of ProjectileType when the class initializes, so it follows the enum with
	/// no edit here.
	/// </summary>
	public static int numberOfProjectiles = Enum.GetValues(typeof(ProjectileType)).Length;

	/// <summary>
	/// Every type gives 1, so the projectile type does not change points here.
	/// </summary>
	public static int getProjectilePointsMultiplier(ProjectileType type) {
		return 1;
	}
	#endregion

	#region Special shots
	/// <summary>
	/// A bonus popup: its text, the coins it spawns, the points it awards.
	/// </summary>
	public class SpecialShot {
		public string name;
		public int coinBonus;
		public int pointBonus;
		public bool canMove;
		public float duration = 2f;	// seconds the popup shows
		public float scale = 0f;	// above 0 replaces the popup's scale
		public float yOffset = 0f;

		public SpecialShot(string name, int coinBonus, int pointBonus, bool canMove) {
			this.name = name;
			this.coinBonus = coinBonus;
			this.pointBonus = pointBonus;
			this.canMove = canMove;
		}
	}

	// Single instances: the combo sounds compare against them.
	public static readonly SpecialShot CRACK_IN_ONE = new SpecialShot("Crack In One!", 10, 5, false);
	/// <summary>
	/// readonly stops these fields from being replaced, but each object's fields stay public and
	/// writable, so changing one bonus changes it for every user of that shot.
	/// </summary>
	public static readonly SpecialShot SNIPER = new SpecialShot("Sniper!", 10, 5, false);
	public static readonly SpecialShot RIM_SHOT = new SpecialShot("Rim Shot!", 10, 5, false);
	public static readonly SpecialShot TRICK_SHOT = new SpecialShot("Trick Shot!", 10, 5, false);
	public static readonly SpecialShot DUCK_HUNT = new SpecialShot("Duck Hunt!", 10, 5, false);
	public static readonly SpecialShot BODY_SURFING = new SpecialShot("Spine Rider!", 10, 5, false);
	#endregion

	#region Bombs
	const string bombCountKey = "bombCount";
	const string bombsUsedKey = "bombsUsed";
	public const string bombRegenLastTimePlayed = "bombRegenLastTimePlayed";
	public const string bombRegenSecondsTillNext = "bombRegenSecondsTillNext";
	public static int bombRegenMaxBombs = 5;
	public static float bombRegenTimeOffline = 600f;
	public static float bombRegenTimePlaying = 300f;
	public static int bombsForComingBack = 3;
	public static int daysTillComebackBombs1 = 1;
	public static int daysTillComebackBombs2 = 3;
	public static string BOMB_EARNED_MESSAGE_1 = "You earned ";
	public static string BOMB_EARNED_MESSAGE_2_MULTIPLE = " bombs while you were away!";
	public static string BOMB_EARNED_MESSAGE_2_SINGLE = " bomb while you were away!";

	/// <summary>
	/// A new player starts with a full count.
	/// </summary>
	public static int GetCurrentBombCount() {
		return KeychainPrefs.GetInt(bombCountKey, bombRegenMaxBombs);
	}

	/// <summary>
	/// Adds count (negative to spend); the count never goes below 0. Only regeneration is capped.
	/// </summary>
	public static void IncrementBombs(int count) {
		// Example: 2 bombs plus -3 gives -1, which is stored as 0. 4 bombs plus 3 gives 7, which
		// is more than bombRegenMaxBombs.
		KeychainPrefs.SetInt(bombCountKey, Math.Max(0, GetCurrentBombCount() + count));
	}

	/// <summary>
	/// Bombs detonated, ever.
	/// </summary>
	public static int bombsUsed { get { return KeychainPrefs.GetInt(bombsUsedKey, 0); } }

	public static void SaveBombsUsedCount(int count) {
		// Adds count to the stored total rather than replacing it, so callers pass only the new
		// detonations.
		KeychainPrefs.SetInt(bombsUsedKey, bombsUsed + count);
	}
	#endregion

	#region Hits and throws
	const string hitsToDateKey = "hitsToDate";
	const string totalHitsKey = "TotalHits";	// the key BundleTracker.Start looks for
	const string totalThrowsKey = "totalThrows";
	public const string LAUNCH_COUNT = "launchCount";

	public static int totalHits { get { return KeychainPrefs.GetInt(totalHitsKey, 0); } }
	public static int totalThrows { get { return KeychainPrefs.GetInt(totalThrowsKey, 0); } }

	public static void LoadHitsToDate() {
		// Reads only hitsToDate; consecutiveMisses keeps whatever is in memory.
		hitsToDate = KeychainPrefs.GetInt(hitsToDateKey, 0);
	}

	/// <summary>
	/// Restarts the aim assist; the miss run that called for it is over.
	/// </summary>
	public static void ResetHitsToDate() {
		hitsToDate = 0;
		consecutiveMisses = 0;
		KeychainPrefs.SetInt(hitsToDateKey, hitsToDate);
	}

	public static void SaveHitMissCounts(int hits, int misses) {
		hitsToDate += hits;
		// Any hit ends the miss run; otherwise the misses add to it. Example: 1 earlier miss plus
		// a round of 0 hits and 2 misses gives 3, which equals consecutiveMissesToStartHelping.
		consecutiveMisses = (hits > 0) ? 0 : consecutiveMisses + misses;
		KeychainPrefs.SetInt(hitsToDateKey, hitsToDate);
		KeychainPrefs.SetInt(totalHitsKey, totalHits + hits);
		// Every throw is either a hit or a miss, so the throw total grows by hits plus misses.
		// Both totals add to the stored values, not to fields.
		KeychainPrefs.SetInt(totalThrowsKey, totalThrows + hits + misses);
	}
	#endregion

	#region Bucks and in-app purchases
	const string bucksKey = "bucks";
	const string bucksToDateKey = "bucksToDate";	// + ModifiedBuckType

	/// <summary>
	/// The member names become key suffixes (bucksToDateEarned, bucksToDatePurchased,
	/// bucksToDateSpent), so renaming a member starts a new total at 0.
	/// </summary>
	public enum ModifiedBuckType { Earned, Purchased, Spent }

	/// <summary>
	/// These amounts are copied into BUCKS_IN_PRODUCT when the class initializes; a later change
	/// here does not change what ReportBuckValue returns.
	/// </summary>
	public static int level1BuckPurchaseAmount = 25;
	public static int level2BuckPurchaseAmount = 125;
	public static int level3BuckPurchaseAmount = 250;
	public static int level4BuckPurchaseAmount = 500;
	public static int level5BuckPurchaseAmount = 1000;
	public static int starterBundle1PurchaseAmount = 250;
	public static int starterBundle2PurchaseAmount = 250;
	public static int firstGameOverUpsellAfter = 3;
	public static int showGameOverUpsellEvery = 3;

	// Product codes (also the Amazon SKUs) and Google Play ids; no-ads has one id on both.
	public const string buy25Bucks = "buy25Bucks";
	public const string buy125Bucks = "buy125Bucks";
	public const string buy250Bucks = "buy250Bucks";
	public const string buy500Bucks = "buy500Bucks";
	public const string buy1000Bucks = "buy1000Bucks";
	public const string buyStarterBundle1 = "buyStarterBundle1";
	public const string buyStarterBundle2 = "buyStarterBundle2";
	public const string buyNoAds = "noads";
	public const string buy25BucksGoogle = "bucks25";
	public const string buy125BucksGoogle = "bucks125";
	public const string buy250BucksGoogle = "bucks250";
	public const string buy500BucksGoogle = "bucks500";
	public const string buy1000BucksGoogle = "bucks1000";
	public const string buyStarterBundle1Google = "starterbundle1";
	public const string buyStarterBundle2Google = "starterbundle2";

	/// <summary>
	/// Collection initializers call Add, so a repeated product code throws during type
	/// initialization, and every later use of GameValues then fails. Values must stay distinct too,
	/// because Invert keeps only one code per id.
	/// </summary>
	public static Dictionary<string, string> PROD_CODE_TO_GOOGLE_ID = new Dictionary<string, string>() {
		{ buy25Bucks, buy25BucksGoogle },
		{ buy125Bucks, buy125BucksGoogle },
		{ buy250Bucks, buy250BucksGoogle },
		{ buy500Bucks, buy500BucksGoogle },
		{ buy1000Bucks, buy1000BucksGoogle },
		{ buyNoAds, buyNoAds },
		{ buyStarterBundle1, buyStarterBundle1Google },
		{ buyStarterBundle2, buyStarterBundle2Google },
	};
	/// <summary>
	/// Must come after PROD_CODE_TO_GOOGLE_ID: static fields initialize in textual order, and above
	/// it the map would still be null and Invert would throw.
	/// </summary>
	public static Dictionary<string, string> GOOGLE_ID_TO_PROD_CODE = Invert(PROD_CODE_TO_GOOGLE_ID);
	/// <summary>
	/// Every product code gets the same test id, so this map is not inverted; an inverse would keep
	/// only one entry.
	/// </summary>
	public static Dictionary<string, string> PROD_CODE_TO_GOOGLE_TEST_ID = TestIds(PROD_CODE_TO_GOOGLE_ID);

	/// <summary>
	/// Has no entry for buyNoAds, so ReportBuckValue values that product at 0 bucks.
	/// </summary>
	static Dictionary<string, int> BUCKS_IN_PRODUCT = new Dictionary<string, int>() {
		{ buy25Bucks, level1BuckPurchaseAmount },
		{ buy125Bucks, level2BuckPurchaseAmount },
		{ buy250Bucks, level3BuckPurchaseAmount },
		{ buy500Bucks, level4BuckPurchaseAmount },
		{ buy1000Bucks, level5BuckPurchaseAmount },
		{ buyStarterBundle1, starterBundle1PurchaseAmount },
		{ buyStarterBundle2, starterBundle2PurchaseAmount },
	};

	public const string noAdsPrefParam = "noAdsPurchased";
	public const string isPurchasable = "isPurchasable";
	public static string purchaseIncompleteEvent = "Purchase Incomplete";
	public static Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// Uses the indexer rather than Add, so a repeated value does not throw: one of its codes wins,
	/// and Dictionary's enumeration order decides which.
	/// </summary>
	static Dictionary<string, string> Invert(Dictionary<string, string> map) {
		Dictionary<string, string> inverse = new Dictionary<string, string>();
		foreach (KeyValuePair<string, string> pair in map) inverse[pair.Value] = pair.Key;
		return inverse;
	}

	static Dictionary<string, string> TestIds(Dictionary<string, string> map) {
		Dictionary<string, string> test = new Dictionary<string, string>();
		foreach (string code in map.Keys) test[code] = "android.test.purchased";
		return test;
	}

	public static int GetCurrentBuckAmount() {
		return KeychainPrefs.GetInt(bucksKey, 0);
	}

	/// <summary>
	/// Adds amount (negative when spent) to the balance and to the running total of its kind.
	/// </summary>
	public static void SaveModifiedBuckAmount(int amount, ModifiedBuckType type) {
		// The balance is not clamped here, unlike the bomb count in IncrementBombs.
		KeychainPrefs.SetInt(bucksKey, GetCurrentBuckAmount() + amount);
		string totalKey = bucksToDateKey + type;
		// The totals add the size of the change. Spending 30 (amount -30) lowers the balance by 30
		// and raises bucksToDateSpent by 30.
		KeychainPrefs.SetInt(totalKey, KeychainPrefs.GetInt(totalKey, 0) + Math.Abs(amount));
		// Save is called here and by no other method in this class.
		KeychainPrefs.Save();
	}

	/// <summary>
	/// Starts the earned, purchased and spent running totals at 0 on a first launch.
	/// </summary>
	public static void initBucksBoughtToDate() {
		// Writes only keys that are missing, so totals already saved are left as they are; each
		// ModifiedBuckType gets its own key.
		foreach (ModifiedBuckType type in Enum.GetValues(typeof(ModifiedBuckType))) {
			if (!KeychainPrefs.HasKey(bucksToDateKey + type)) KeychainPrefs.SetInt(bucksToDateKey + type, 0);
		}
	}

	/// <summary>
	/// The bucks a product (by product code or Google id) holds; the caller credits them.
	/// </summary>
	public static int ReportBuckValue(string productId, string receipt = null) {
		string code;
		// A Google id is first turned into its product code, and a product code passes through
		// unchanged. Example: bucks125 becomes buy125Bucks and gives 125, and buy125Bucks also
		// gives 125. noads maps to itself and gives 0, because TryGetValue leaves bucks at 0 for
		// it, for null and for unknown ids.
		if (productId != null && GOOGLE_ID_TO_PROD_CODE.TryGetValue(productId, out code)) productId = code;
		int bucks = 0;
		if (productId != null) BUCKS_IN_PRODUCT.TryGetValue(productId, out bucks);
		return bucks;
	}

	/// <summary>
	/// Text for a promo-code server error; "0" is an empty or invalid code.
	/// </summary>
	public static string LookupErrorCode(string errorCode) {
		if (errorCode == "0") return "Please enter a valid code.";
		return "This code can't be redeemed (error " + errorCode + ").";
	}

	/// <summary>
	/// Counts a chance to show an offer under counterKey: true on the firstAfter-th chance and every
	/// every-th after it.
	/// </summary>
	public static bool ShouldShowPlayhaven(string counterKey, int firstAfter, int every) {
		// The counter is stored and advanced on every call, whether or not the call returns true.
		int count = KeychainPrefs.GetInt(counterKey, 0) + 1;
		KeychainPrefs.SetInt(counterKey, count);
		// Example with firstAfter 3 and every 3: calls 3, 6 and 9 return true. With every at 0,
		// only the firstAfter-th call is true. With firstAfter at 0, counting starts at 1, so the
		// first true comes at the every-th call.
		return count == firstAfter || (count > firstAfter && every > 0 && (count - firstAfter) % every == 0);
	}
	#endregion

	#region Downloadable content
	const string lastDlcTimeKey = "lastDlcCheck";
	const float minTimeBetweenDlcChecks = 15 * 60;

	/// <summary>
	/// True when content downloads are on and no check succeeded in the last 15 minutes.
	/// </summary>
	public static bool ShouldCheckDLC() {
		if (!downloadContentEnabled) return false;
		if (!KeychainPrefs.HasKey(lastDlcTimeKey)) return true;
		// Math.Abs also counts a saved time in the future (the clock moved back) as elapsed, so
		// checks resume once the gap passes 900 in either direction. Example: saved at 1000 and
		// now 1500 gives 500, so no check.
		return Math.Abs(CurrentUnixTime() - KeychainPrefs.GetFloat(lastDlcTimeKey)) > minTimeBetweenDlcChecks;
	}

	public static void SaveLastDlcTime() {
		// Stores the time from which ShouldCheckDLC measures its 900.
		KeychainPrefs.SetFloat(lastDlcTimeKey, CurrentUnixTime());
	}
	#endregion

	#region Saved items, trophies, prefs
	const string purchasedPrefix = "purchased.";
	const string unlockedPrefix = "unlocked.";
	const string trophyPrefix = "trophyCount.";
	const string hasSeenAllTutorialsKey = "hasSeenAllTutorials";
	public const string CONTROL_FLIP_PARAM = "controlFlip";
	public const string trophyInventoryCount = "trophyInventoryCount";
	public static float defaultInventoryCount = 0f;

	public static int LoadIntPref(string key) {
		return KeychainPrefs.GetInt(key, 0);
	}

	public static void SaveIntPref(string key, int value) {
		KeychainPrefs.SetInt(key, value);
	}

	public static bool LoadIsItemPurchased(string itemName) {
		// Stored as 1 or 0 under purchased.<itemName>; any other stored value reads as not
		// purchased.
		return KeychainPrefs.GetInt(purchasedPrefix + itemName, 0) == 1;
	}

	public static void SaveIsItemPurchased(string itemName, bool value) {
		KeychainPrefs.SetInt(purchasedPrefix + itemName, value ? 1 : 0);
	}

	public static bool LoadItemUnlocked(string itemName) {
		// Same 1 or 0 scheme under unlocked.<itemName>. Unlocked and purchased are separate keys,
		// and setting one does not set the other.
		return KeychainPrefs.GetInt(unlockedPrefix + itemName, 0) == 1;
	}

	public static void SaveItemUnlocked(string itemName, bool value) {
		KeychainPrefs.SetInt(unlockedPrefix + itemName, value ? 1 : 0);
	}

	/// <summary>
	/// Times the trophy was collected; 0 is never.
	/// </summary>
	public static int LoadTrophyCount(string trophyName) {
		return KeychainPrefs.GetInt(trophyPrefix + trophyName, 0);
	}

	public static void SaveTrophyCount(string trophyName, int count) {
		// Replaces the count, so callers pass the new total, unlike SaveBombsUsedCount, which
		// adds.
		KeychainPrefs.SetInt(trophyPrefix + trophyName, count);
	}

	public static bool HasSeenAllTutorials() {
		return KeychainPrefs.GetInt(hasSeenAllTutorialsKey, 0) == 1;
	}

	public static void SetHasSeenAllTutorials(bool seen) {
		KeychainPrefs.SetInt(hasSeenAllTutorialsKey, seen ? 1 : 0);
	}
	#endregion

	#region The running power-up
	const string savedPowerUpKey = "savedPowerUp";

	/// <summary>
	/// Kept as "type|boost|useCubes|timeRemaining|cubesRemaining|name".
	/// </summary>
	public static void SavePowerUp(GameData.PowerUpData data) {
		// A null power-up deletes the saved entry instead of writing an empty one.
		if (data == null) {
			ClearSavedPowerUp();
			return;
		}
		// Numbers use the invariant culture, so the decimal point is always '.' and LoadPowerUp
		// parses it the same way on any device locale. The name goes last, so it may contain bars.
		KeychainPrefs.SetString(savedPowerUpKey, data.type + "|" + data.boost.ToString(CultureInfo.InvariantCulture) + "|" + (data.useCubes ? 1 : 0) + "|"
			+ data.timeRemaining.ToString(CultureInfo.InvariantCulture) + "|" + data.cubesRemaining + "|" + data.name);
	}

	/// <summary>
	/// Makes the saved power-up the current one, or leaves none when nothing is saved.
	/// </summary>
	public static void LoadPowerUp() {
		// Without a GameData instance the method returns before touching the current power-up or
		// the saved key.
		GameData gameData = GameData.GetInstance;
		if (gameData == null) return;
		// Cleared first, so a missing or unreadable save leaves no power-up rather than an older
		// one.
		gameData.currentPowerUp = null;
		if (!KeychainPrefs.HasKey(savedPowerUpKey)) return;
		try {
			// Splitting into at most 6 parts keeps every bar after the fifth inside parts[5], the
			// name. A string with fewer than 6 parts throws on indexing and is caught below.
			string[] parts = KeychainPrefs.GetString(savedPowerUpKey).Split(new char[] { '|' }, 6);
			// The constructor takes the fields in a different order from the stored one: boost,
			// useCubes, timeRemaining, cubesRemaining, type, name. parts[0] must be a PowerUpType
			// member name, so renaming a member makes older saves fail to parse.
			gameData.currentPowerUp = new GameData.PowerUpData(float.Parse(parts[1], CultureInfo.InvariantCulture), parts[2] == "1",
				float.Parse(parts[3], CultureInfo.InvariantCulture), int.Parse(parts[4]), (PowerUp.PowerUpType)Enum.Parse(typeof(PowerUp.PowerUpType), parts[0]), parts[5]);
		} catch (Exception e) {
			Debug.Log("Saved power-up unreadable: " + e.Message);
			// Deleting the unreadable entry stops the same failure from repeating on every load.
			ClearSavedPowerUp();
		}
	}

	public static void ClearSavedPowerUp() {
		KeychainPrefs.DeleteKey(savedPowerUpKey);
	}
	#endregion

	#region Outfit and store keys and defaults
	// Equipped item names (written with PlayerPrefs, read with KeychainPrefs: one store).
	public const string nameModel = "nameModel";
	public const string nameOutfit = "nameOutfit";
	public const string nameOutfitFemale = "nameOutfitFemale";
	public const string nameTattoo = "nameTattoo";
	public const string nameProjectile = "nameProjectile";
	public const string lastSelectedOutfitButton = "lastSelectedOutfitButton";
	public const string lastSelectedTattooButton = "lastSelectedTattooButton";
	public const string lastSelectedProjectileButton = "lastSelectedProjectileButton";

	// Asset names of the saved outfit's parts.
	public const string savedOutfitTextureName = "savedOutfitTextureName";
	public const string savedTattooTextureName = "savedTattooTextureName";
	public const string savedAccessoryName = "savedAccessoryName";
	public const string savedHairPrefabName = "savedHairPrefabName";
	public const string savedHairTextureName = "savedHairTextureName";
	public const string savedHatTextureName = "savedHatTextureName";
	public const string savedShoeLPrefabName = "savedShoeLPrefabName";
	public const string savedShoeLTexName = "savedShoeLTexName";
	public const string savedShoeRPrefabName = "savedShoeRPrefabName";
	public const string savedShoeRTexName = "savedShoeRTexName";
	public const string savedHipLPrefabName = "savedHipLPrefabName";
	public const string savedHipLTexName = "savedHipLTexName";
	public const string savedHipRPrefabName = "savedHipRPrefabName";
	public const string savedHipRTexName = "savedHipRTexName";

	// Store item names (Resources/StoreItems/<folder>/<name>).
	public static string defaultOutfit = "Original";
	public static string defaultOutfitFemale = "OriginalFemale";
	public static string defaultTattoo = "None";
	public static ProjectileType defaultProjectile = ProjectileType.IceCube;
	public static string defaultITTMaleOutfit = "ITT";
	public static string defaultITTFemaleOutfit = "ITTFemale";
	public static string defaultXmasMaleOutfit = "Xmas";
	public static string defaultXmasFemaleOutfit = "XmasFemale";
	public static string defaultBeachMaleOutfit = "Beach";
	public static string defaultBeachFemaleOutfit = "BeachFemale";
	public static string defaultGardenMaleOutfit = "Garden";
	public static string defaultGardenFemaleOutfit = "GardenFemale";
	public static string defaultGolferMaleOutfit = "Golfer";
	public static string defaultGolferFemaleOutfit = "GolferFemale";
	public static string defaultHalloweenMaleOutfit = "Halloween";
	public static string defaultHalloweenFemaleOutfit = "HalloweenFemale";
	#endregion

	#region Tutorials (each key is its own name, as TutorialArrows are set up with it)
	public const string TUT_TAP_ZEN = "TUT_TAP_ZEN";
	public const string TUT_ARCADE = "TUT_ARCADE";
	public const string TUT_TIME = "TUT_TIME";
	public const string TUT_SHARP = "TUT_SHARP";
	public const string TUT_SLOW_SWIPE = "TUT_SLOW_SWIPE";
	public const string TUT_COIN = "TUT_COIN";
	public const string TUT_MYSTERY = "TUT_MYSTERY";
	public const string TUT_MULTIPLIER = "TUT_MULTIPLIER";
	public const string TUT_BOMB = "TUT_BOMB";
	public const string TUT_BOMB_BAD = "TUT_BOMB_BAD";
	public const string TUT_GOT_TROPHY = "TUT_GOT_TROPHY";
	public const string TUT_CRACK_BUCK = "TUT_CRACK_BUCK";
	public const string TUT_ENOUGH_BUCKS = "TUT_ENOUGH_BUCKS";
	public const string TUT_UNLOCK = "TUT_UNLOCK";
	public const string TUT_STORE_SREEN = "TUT_STORE_SREEN";
	public const string TUT_STORE_CLEAN = "TUT_STORE_CLEAN";
	public const string TUT_TATTOO = "TUT_TATTOO";
	public const string TUT_TROPHY_SCREEN = "TUT_TROPHY_SCREEN";
	public const string TIP_CLEANING_UP = "TIP_CLEANING_UP";

	/// <summary>
	/// Starts empty; nothing in this class adds to it.
	/// </summary>
	public static Dictionary<string, TutorialArrow> TUTORIAL_ARROWS = new Dictionary<string, TutorialArrow>();
	#endregion

	#region Mode upgrade texts (the *1_KEY is also the price-list name of the upgrade)
	public const string UPG_ARCADE1_KEY = "UPG_ARCADE1_KEY";
	public const string UPG_ARCADE2_KEY = "UPG_ARCADE2_KEY";
	public const string UPG_SHARPSHOOTER1_KEY = "UPG_SHARPSHOOTER1_KEY";
	public const string UPG_SHARPSHOOTER2_KEY = "UPG_SHARPSHOOTER2_KEY";
	public const string UPG_TIMEATTACK1_KEY = "UPG_TIMEATTACK1_KEY";
	public const string UPG_TIMEATTACK2_KEY = "UPG_TIMEATTACK2_KEY";
	public const string UPG_TITLE_KEY = "UPG_TITLE_KEY";
	public const string UPG_COMPLETE_KEY = "UPG_COMPLETE_KEY";
	/// <summary>
	/// Built once at type initialization from arcadeDefault and bucksString, which are declared
	/// above and so already set. The full text reads "Unlock the full Arcade mode, with 3 lives,
	/// for ", then the price, then " Crack Bucks?". Later changes to those fields do not reach
	/// these texts.
	/// </summary>
	public static string UPG_ARCADE1_MSG = "Unlock the full Arcade mode, with " + arcadeDefault + " lives, for ";
	public static string UPG_ARCADE2_MSG = " " + bucksString + "?";
	public static string UPG_SHARPSHOOTER1_MSG = "Unlock the full Sharp Shooter mode, with " + sharpshooterDefault + " shots, for ";
	public static string UPG_SHARPSHOOTER2_MSG = " " + bucksString + "?";
	public static string UPG_TIMEATTACK1_MSG = "Unlock the full Time Attack mode, with " + timeAttackDefault + " seconds, for ";
	public static string UPG_TIMEATTACK2_MSG = " " + bucksString + "?";
	public static string UPG_TITLE_MSG = "Upgrade";
	public static string UPG_COMPLETE_MSG = "Upgrade complete!";
	#endregion
}
