/*
 * Sets up one collection's wall in the trophy room. Initialize stores the collection data, clears
 * the title and the completion marker, and gathers every child TrophyShelf in hierarchy order.
 * Setup must come after Initialize, because it reads collectionData to label the reward. It also
 * places an instantiated copy of the given UnlockItem at collectionItemPosition. TrophyPopup fills
 * the shelves through TrophyShelves, and GetNextEmptyShelf reports the first one that still has a
 * free spot.
 */
using UnityEngine;
using System.Collections.Generic;


public class CollectionWall : MonoBehaviour {
    
    public Transform collectionItemPosition;
    TrophyPopup trophyPopup;
    
    public bool isCollectionUnlocked;
    UnlockItem collectionUnlockItem;
    public UnlockItem CollectionUnlockItem {
        get {
            return collectionUnlockItem;
        }
        set {
            collectionUnlockItem = value;
        }
    }
    
    public SpriteText collectionDisplayName;
    public SpriteText CollectionDisplayName {
        get {
            return collectionDisplayName;
        }
        set {
            collectionDisplayName = value;
        }
    }
    
    public GameObject finishToUnlock;
    public SpriteText collectionItemName;
    public SpriteText collectionItemBuy;
    public UIButton collectionItemBuyButton;
    public GameObject collectionComplete;
    
    
    List<TrophyShelf> trophyShelves;
    public List<TrophyShelf> TrophyShelves {
        get {
            return trophyShelves;
        }
    }
    
    
    public CollectionData collectionData;
    
    void Awake() {
        // Hides the finish-to-unlock marker and all its children before any setup runs.
        finishToUnlock.gameObject.SetActiveRecursively(false);
    }
    
    public void Initialize(CollectionData cd) {
        collectionData = cd;
        collectionDisplayName.Text = string.Empty;
        collectionComplete.gameObject.active = false;
        
        trophyShelves = new List<TrophyShelf>();
        
        TrophyShelf[] shelfAry = GetComponentsInChildren<TrophyShelf>();
        
        for(int i = 0; i < shelfAry.Length; i++) {
            // The number in each name matches the shelf's index in trophyShelves: Shelf_0, Shelf_1
            // and so on.
            shelfAry[i].name = "Shelf_" + i;
            trophyShelves.Add(shelfAry[i]);
        }
    }
    
    
    /// <summary>
    /// Returns the index of the first shelf that reports a free spot, or -1 when every shelf is
    /// full or there are no shelves; trophyShelves exists only after Initialize.
    /// </summary>
    public int GetNextEmptyShelf() {
        for(int i= 0; i < trophyShelves.Count; i++) {
            if(trophyShelves[i].IsFull() == false) {
                return i;
            }
        }
        
        return -1;
    }
    
    public void Setup(TrophyPopup tP, UnlockItem item) {
        trophyPopup = tP;
        
        // The wall works on its own instantiated copy, so reparenting and repositioning it below
        // leaves the passed item where it was.
        collectionUnlockItem = Object.Instantiate(item) as UnlockItem;
        collectionUnlockItem.ShowTrophyRoom();
        
        // Only the first entry of unlockableItemNames is shown, upper-cased.
        collectionItemName.Text = string.Empty + collectionData.unlockableItemNames[0].ToString().ToUpper();      
        
        UIButton button = collectionUnlockItem.gameObject.GetComponent<UIButton>();
        button.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER);

        collectionItemBuy.Text = "Finish Collection to Earn".ToUpper();

        // Parenting first and then zeroing the local position puts the item exactly on the anchor
        // transform.
        collectionUnlockItem.transform.parent = collectionItemPosition;
        collectionUnlockItem.transform.localPosition = Vector3.zero;
    }
}
