/*
 * A data asset for a trophy collection. It holds the collection's trophies, an optional unlock
 * item, and a name-to-probability table kept as two parallel lists. Its completion and unlock
 * checks read each trophy's saved count through GameValues.LoadTrophyCount.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]

public class CollectionData : ScriptableObject {

	public string collectionName;
	public string collectionPath;
	public List<Trophy> trophies;
	public List<string> unlockableItemNames; // May or may not have unlockable item
	public UnlockItem unlockableItem;

	public List<string> nameToLookup;
	public List<float> lookupValue;

	/// <summary>
	/// Scans nameToLookup for the first exact match and returns lookupValue at the same index, so
	/// the two lists must stay aligned. An absent key returns 0.
	/// </summary>
	public float GetProbabilityFor(string key)
	{
		int i = 0;
		foreach (string strName in nameToLookup)
		{
			if (strName == key)
			{
				return lookupValue[i];
			}
			i++;
		}
		return 0;
	}
	
	// Check all trophies
	public bool CheckCollectionCompletion()
	{
		foreach (Trophy trophy in trophies)
		{
			// A collection with no trophies counts as complete, because the loop never returns
			// false.
			if (GameValues.LoadTrophyCount(trophy.trophyName) == 0)
				return false;
		}
		return true;
	}

	// Check all trophies
	public UnlockItem GetItemUnlocked(int currentTrophyCount)
	{
		if (unlockableItem == null)
			return null;
		
		foreach (Trophy trophy in trophies)
		{
			// The item is granted only when every trophy's saved count is at least
			// currentTrophyCount; one count below it returns null.
			if (GameValues.LoadTrophyCount(trophy.trophyName) < currentTrophyCount)
				return null;
		}
		// Returns a new instance of the asset rather than the asset itself.
		return(UnlockItem)Instantiate(unlockableItem);
	}
}
