/*
 * Loads every CollectionData asset from the Collections resources folder into a persistent
 * singleton. It answers which collection an item belongs to and whether the item is locked, which
 * is true while its collection is incomplete. The unlock price of each collection's reward item is
 * spread between the configured start and end buck amounts, and is recomputed at Start and
 * whenever remote properties reload.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectionTracker : MonoBehaviour{
	
	private static CollectionTracker myInstance;
	private List<CollectionData> collections;

    public static CollectionTracker GetInstance{
		get{
			return myInstance;
		}
    }

    public List<CollectionData> Collections{
        get{
            return collections;
        }
    }

	void Awake(){
        // Later copies destroy themselves, so only the first instance loads collections and
        // subscribes.
        if (myInstance != null)
        { 
			Destroy(this.gameObject);
			return;
		}
		myInstance = this;
		DontDestroyOnLoad(this.gameObject);
		collections = new List<CollectionData>();
		Object[] objs = Resources.LoadAll("Collections", typeof(CollectionData));
		foreach(object obj in objs){
			collections.Add(obj as CollectionData);
		}
        // OnDestroy removes a new delegate built from the same instance and method; delegate
        // equality compares target and method, so that removes this subscription.
        FetchProperties.propertiesReloadedEvent += new FetchProperties.PropertiesReloaded(RefreshBuckRewards);
    }

    void Start(){
        Achievements.GetInstance().UpdateCollectAchievements();
        RefreshBuckRewards(); 
	}

    void OnDestroy()
    {
        FetchProperties.propertiesReloadedEvent -= new FetchProperties.PropertiesReloaded(RefreshBuckRewards);
    }

    private void RefreshBuckRewards()
    {
        // The price rises linearly with list position. With 5 collections, start 10 and end 50,
        // index 2 gives a ratio of 0.5 and a price of ceil(10 + 0.5 * 40) = 30. The index counts
        // every collection, including those with no unlockable item.
        int i = 0;
        int maxIndex = collections.Count - 1;
        float startAmt = GameValues.collectionsStartBuckAmount;
        float rangeAmt = GameValues.collectionsEndBuckAmount - GameValues.collectionsStartBuckAmount;
        foreach (CollectionData cData in collections)
        {
            if (cData.unlockableItem != null)
            {
                float ratio = i / ((float)maxIndex);
                cData.unlockableItem.unlockPriceInBucks = (int)Mathf.Ceil(startAmt + ratio * rangeAmt);
            }
            i++;
        }
    }
	
	/// <summary>
	/// Returns the name of the first collection that lists the item, or null; later collections
	/// listing the same name are never reached.
	/// </summary>
	public string GetCollectionForItem(string itemName){
		foreach(CollectionData collection in collections){
			foreach(string item in collection.unlockableItemNames){
				if(item == itemName){
					return collection.collectionName;
				}
			}
		}
		return null;
	}
	
	public CollectionData GetCollectionObjectForItem(string itemName){
		foreach(CollectionData collection in collections){
			foreach(string item in collection.unlockableItemNames){
				if(item == itemName){
					return collection;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Uses the first collection that lists the item: the item is locked exactly when that
	/// collection's completion check fails.
	/// </summary>
	public bool IsItemLocked(string itemName){
		foreach(CollectionData collection in collections){
			foreach(string item in collection.unlockableItemNames){
				if(item == itemName){
					return !collection.CheckCollectionCompletion();
				}
			}
		}
		return false;
		//isLocked defaults to false because if it cant find the item, it cant tell if its locked
		//this is dangerous in cases of coding errors when it returns false rather than true
	}

    public int GetCompletedCollectionsCount()
    {
        int toReturn = 0;
        foreach(CollectionData cData in collections)
        {
            if (cData.CheckCollectionCompletion() == true)
            {
                toReturn++;
            }
        }
        return toReturn;
    }
}
