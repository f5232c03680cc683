using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rolls what comes out of the plumber's pants. A leg shake gives coins; a full mystery meter gives
/// a mystery box holding a buck, a power-up, a coin pouch or a trophy of a collection. The equipped
/// items, the mode and the scene add their buffs (fractions, +0.25 = +25%) to the chances.
/// Power-ups, the buck and coin pouches are the Trophy prefabs under Resources "Drops".
/// </summary>
public class RandomDropScript
{
	/// <summary>
	/// Promo-code test hooks: in test mode every box holds the next trophy of collection
	/// testCollectionIdx, starting at testTrophyIdx.
	/// </summary>
	public static int testCollectionIdx = 0;
	public static int testTrophyIdx = 0;
	public static bool testMode = false;

	const string dropsPath = "Drops";
	const string dollarsDroppedKey = "DollarsDropped";

	// Base weights of what a box holds, before buffs.
	float buckWeight = 0.1f;
	float powerupWeight = 0.3f;
	float coinPouchWeight = 0.2f;
	float trophyWeight = 0.4f;

	List<CollectionData> collections;
	List<Trophy> powerups;
	List<Trophy> coinPouches;
	Trophy dollarTrophy;
	/// <summary>
	/// Returned for coins; only its coinValue is read.
	/// </summary>
	Trophy coinDrop;

	public void Init()
	{
		collections = new List<CollectionData>();
		if (CollectionTracker.GetInstance != null)
		{
			collections.AddRange(CollectionTracker.GetInstance.Collections);
		}
		else
		{
			foreach (Object obj in Resources.LoadAll("Collections", typeof(CollectionData)))
				collections.Add(obj as CollectionData);
		}

		powerups = new List<Trophy>();
		coinPouches = new List<Trophy>();
		foreach (Object obj in Resources.LoadAll(dropsPath, typeof(Trophy)))
		{
			Trophy trophy = obj as Trophy;
			if (trophy == null)
				continue;
			if (trophy.GetComponent<PowerUp>() != null)
				powerups.Add(trophy);
			else if (trophy.dollarValue > 0)
			{
				if (dollarTrophy == null)
					dollarTrophy = trophy;
			}
			else if (trophy.coinPouchBubbles > 0)
				coinPouches.Add(trophy);
		}

		GameObject coinObject = new GameObject("CoinDrop");
		coinObject.active = false;
		coinDrop = coinObject.AddComponent<Trophy>();
	}

	public void Destroy()
	{
		if (coinDrop != null)
			Object.Destroy(coinDrop.gameObject);
		coinDrop = null;
		collections = null;
		powerups = null;
		coinPouches = null;
	}

	public Trophy GetDollarTrophy()
	{
		return dollarTrophy;
	}

	/// <summary>
	/// Keeps the lifetime count of bucks dropped.
	/// </summary>
	public void TrackDollarDropped()
	{
		KeychainPrefs.SetInt(dollarsDroppedKey, KeychainPrefs.GetInt(dollarsDroppedKey, 0) + 1);
	}

	public Trophy GetPowerupNamed(string name)
	{
		foreach (Trophy trophy in powerups)
		{
			if (trophy.trophyName == name)
				return trophy;
		}
		return null;
	}

	/// <summary>
	/// fromMeter (a negative cubesInPants) asks for a mystery box; the returned trophy then has
	/// isMystery set and is the box's content. Otherwise the returned trophy is coins, coinValue of
	/// them: the cubes in the pants, more with the coin buffs.
	/// </summary>
	public Trophy getRandomDrop(GameData.CurrentProbablilityProperties tattoo, GameData.CurrentProbablilityProperties outfit,
		GameData.CurrentProbablilityProperties gameMode, GameData.CurrentProbablilityProperties projectile,
		GameData.CurrentProbablilityProperties scene, int crackMultiplier, int cubesInPants, ObjectPool pool, bool fromMeter)
	{
		GameData.CurrentProbablilityProperties[] records = { tattoo, outfit, gameMode, projectile, scene };
		float coinBuff = 0, dollarBuff = 0, trophyBuff = 0;
		foreach (GameData.CurrentProbablilityProperties record in records)
		{
			if (record == null)
				continue;
			coinBuff += record.coinMultiplier;
			dollarBuff += record.chanceForDollar;
			trophyBuff += record.chanceForTrophy;
		}

		Trophy drop = null;
		if (fromMeter)
		{
			if (testMode)
				drop = TestTrophy();
			if (drop == null)
				drop = RollBox(records, dollarBuff, coinBuff, trophyBuff);
		}
		if (drop != null)
		{
			drop.isMystery = true;
			return drop;
		}

		coinDrop.isMystery = false;
		coinDrop.coinValue = Mathf.Max(1, Mathf.RoundToInt(Mathf.Abs(cubesInPants) * Mathf.Max(0, 1 + coinBuff)));
		return coinDrop;
	}

	Trophy RollBox(GameData.CurrentProbablilityProperties[] records, float dollarBuff, float coinBuff, float trophyBuff)
	{
		List<Trophy> spawnable = new List<Trophy>();
		foreach (Trophy trophy in powerups)
		{
			if (trophy.GetComponent<PowerUp>().CanSpawn())
				spawnable.Add(trophy);
		}

		float[] weights = {
			dollarTrophy != null ? Mathf.Max(0, buckWeight * (1 + dollarBuff)) : 0,
			spawnable.Count > 0 ? powerupWeight : 0,
			coinPouches.Count > 0 ? Mathf.Max(0, coinPouchWeight * (1 + coinBuff)) : 0,
			HasTrophies() ? Mathf.Max(0, trophyWeight * (1 + trophyBuff)) : 0
		};
		switch (Pick(weights))
		{
		case 0:
			return Plain(dollarTrophy);
		case 1:
			float[] powerupWeights = new float[spawnable.Count];
			for (int i = 0; i < spawnable.Count; i++)
				powerupWeights[i] = spawnable[i].dropProbability;
			int pick = Pick(powerupWeights);
			return Plain(spawnable[pick >= 0 ? pick : Random.Range(0, spawnable.Count)]);
		case 2:
			return Plain(coinPouches[Random.Range(0, coinPouches.Count)]);
		case 3:
			return CollectionTrophy(records);
		}
		return null;
	}

	bool HasTrophies()
	{
		foreach (CollectionData collection in collections)
		{
			if (collection != null && collection.trophies != null && collection.trophies.Count > 0)
				return true;
		}
		return false;
	}

	/// <summary>
	/// A collection weighs 1 plus what its lookup list gives for the names of the equipped items,
	/// the mode and the scene; its trophies are equally likely.
	/// </summary>
	Trophy CollectionTrophy(GameData.CurrentProbablilityProperties[] records)
	{
		float[] weights = new float[collections.Count];
		for (int i = 0; i < collections.Count; i++)
		{
			CollectionData collection = collections[i];
			if (collection == null || collection.trophies == null || collection.trophies.Count == 0)
				continue;
			float weight = 1;
			foreach (GameData.CurrentProbablilityProperties record in records)
			{
				if (record != null && record.myName != null)
					weight += collection.GetProbabilityFor(record.myName);
			}
			weights[i] = Mathf.Max(0, weight);
		}
		int index = Pick(weights);
		if (index < 0)
			return null;
		CollectionData chosen = collections[index];
		return Collected(chosen.trophies[Random.Range(0, chosen.trophies.Count)], chosen);
	}

	Trophy TestTrophy()
	{
		if (collections.Count == 0)
			return null;
		CollectionData collection = collections[Mathf.Abs(testCollectionIdx) % collections.Count];
		if (collection == null || collection.trophies == null || collection.trophies.Count == 0)
			return null;
		Trophy trophy = collection.trophies[Mathf.Abs(testTrophyIdx) % collection.trophies.Count];
		testTrophyIdx++;
		return Collected(trophy, collection);
	}

	/// <summary>
	/// Fills what the spawner sets on a collection trophy and counts the drop. The trophy unlocks
	/// the collection's item when that item is the one named after it.
	/// </summary>
	Trophy Collected(Trophy trophy, CollectionData collection)
	{
		if (trophy == null)
			return null;
		trophy.belongsToCollection = collection;
		UnlockItem unlock = collection.unlockableItem;
		bool unlocks = unlock != null && (unlock.belongsToTrophy != null
			? unlock.belongsToTrophy.trophyName == trophy.trophyName
			: unlock.unlockItemName == trophy.trophyName);
		trophy.thisTrophyUnlocks = unlocks ? unlock : null;
		trophy.IncrementTrophy();
		return trophy;
	}

	Trophy Plain(Trophy trophy)
	{
		trophy.belongsToCollection = null;
		trophy.thisTrophyUnlocks = null;
		return trophy;
	}

	/// <summary>
	/// Index chosen in proportion to the weights, -1 when they are all zero.
	/// </summary>
	static int Pick(float[] weights)
	{
		float total = 0;
		foreach (float w in weights)
			total += w;
		if (total <= 0)
			return -1;
		float roll = Random.value * total;
		for (int i = 0; i < weights.Length; i++)
		{
			if (weights[i] <= 0)
				continue;
			if (roll < weights[i])
				return i;
			roll -= weights[i];
		}
		for (int i = weights.Length - 1; i >= 0; i--)
		{
			if (weights[i] > 0)
				return i;
		}
		return -1;
	}
}
