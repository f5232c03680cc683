/*
 * Builds the trophy room popup: one scroll-list page per collection from CollectionTracker, each a
 * CollectionWall whose shelves are filled with trophy copies, plus a row of pagination dots. The
 * next and previous buttons step the scroll position by a fixed fraction. The snap callback or
 * UpdateDot then highlights the matching dot. Names of newly won trophies are kept as one
 * comma-joined string under a single KeychainPrefs key, and the static methods add to, count,
 * query and clear it. Start clears that list after calling Initialize.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TrophyPopup : PopupBase {
    CollectionTracker collectionTracker;
    
    UIScrollList scrollWall;
    /// <summary>
    /// Fraction of the scroll range per page, set to 1/(numCollections-1) in Initialized: with 5
    /// collections each step is 0.25, before scrollAmountAdj is added.
    /// </summary>
    float scrollAmount;
    
    /// <summary>
    /// Added to every page step: with 5 collections a tap moves 0.25 - 0.00175 = 0.24825.
    /// </summary>
    public float scrollAmountAdj = -0.00175f;
    
    /// <summary>
    /// Scroll position that SkipToPage starts from before adding page steps.
    /// </summary>
    public float initialScrollPosition = 0.0077f;

    /// <summary>
    /// KeychainPrefs key holding the comma-joined names stored by AddNewTrophy.
    /// </summary>
    static string newTrophyNamesParam = "NewTrophiesWon";

    public UIButton nextPage, prevPage;
    
    List<GameObject> dotSpawn;
    public List<GameObject> DotSpawn {
        get {
            return dotSpawn;
        }
    }
    
    int dotnumber;
    int tempIndex;
    /// <summary>
    /// Index of the highlighted dot, set by ItemDelegate and UpdateDot.
    /// </summary>
    int currWallIndex;
    int pageIncrement;
        
    public UIListItemContainer collectionBackgroundPrefab;
    
    public GameObject activeDot;
    int activeDotIndex;
    
    public SpriteText trophyCountPrefab;
    
    public GameObject trophyDot;
    
    public GameObject newTrophyIcon;
    
    public Shader unlocked, locked;
    
    public Camera trophyCamera;

    public void Awake() 
    {
        // Unloads unreferenced assets and forces a garbage collection before this popup builds its
        // content.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    void Start() {
        // Shader.Find returns null when the shader is not included in the build; both shaders are
        // later passed to ChangeUnlockItemState.
        unlocked = Shader.Find("Mobile/Transparent/Vertex Lit");
        locked = Shader.Find("Mobile/Transparent/Vertex Color");

        Initialize();
        // Clears the stored new-trophy names, so GetNewTrophyCount is 0 afterwards.
        ResetNewTrophyCount();

        if (GameData.GetInstance != null)
        {
            GameData.GetInstance.isLoading = false;
        }

        trophyCamera.orthographicSize = 4.9f;
    }
    
    /// <summary>
    /// Running x position, advanced before each dot is placed.
    /// </summary>
    private float dotX;
    
    
    /// <summary>
    /// Incremented once per collection in Initialized; it drives scrollAmount and the mapping from
    /// scroll position to dot index.
    /// </summary>
    private int numCollections;
    
    void Initialized(bool successful) {
        
        Debug.LogError("Trophies - log Screen visit");
        Yerdy.LogFeatureUse("Trophies");
    
        myPreKillDelegate = CleanUp;
        name = GetType().ToString();

        if(successful) {
            scrollWall = GetComponentInChildren<UIScrollList>();
            // With snapping on, the list settles on one wall, and ItemDelegate runs for the wall
            // it snapped to.
            scrollWall.snap = true;
            scrollWall.AddItemSnappedDelegate(ItemDelegate);
            
            collectionTracker = CollectionTracker.GetInstance;
            
            
            // Without a tracker there is nothing to show, so the popup is killed and setup stops.
            if(!collectionTracker) {
                Kill();
                return;
            }
            
            // The template dot stays hidden; each collection gets its own shown copy.
            activeDot.active = false;
            
            dotSpawn = new List<GameObject>();
            
            // Centers the dot row on the template. With 4 collections dotX starts 0.7 to the left,
            // and because it is advanced by 0.35 before each placement, the dots land at -0.35, 0,
            // 0.35 and 0.7 relative to it.
            dotX = activeDot.transform.position.x - 
                ((collectionTracker.Collections.Count / 2f) * 0.35f);
            
            currWallIndex = 0;
            int iter = 0;
            foreach(CollectionData d in collectionTracker.Collections) {
                
                //Instatiate the colleciton background UIItem
                UIListItemContainer tempContainer = Instantiate(collectionBackgroundPrefab) as UIListItemContainer;
                
                //Instantiate yhe dots for pagination
                GameObject tempDot = Instantiate(activeDot) as GameObject;
                tempDot.active = true;
                
                //Set the CollectionWall data to the collection dwta from the xml
                CollectionWall cw = tempContainer.GetComponent<CollectionWall>();
                
                cw.Initialize(d);
                
                // The container and its dot share the collection name; ItemDelegate finds the dot
                // for a snapped item by that name, so duplicate names would light several dots.
                tempContainer.name = d.collectionName;
                
                tempContainer.transform.parent = transform;
                
                tempDot.transform.parent = transform;
                
                dotSpawn.Add(tempDot);
                
                //Add the UIListItemContainer to the UIScrollList
                scrollWall.AddItem(tempContainer);
                
                dotX += 0.35f;
                
                //Calculate the x position for the dots
                tempDot.transform.position = new Vector3(dotX, 
                    activeDot.transform.position.y, 
                    activeDot.transform.position.z);
                
                numCollections++;
                
                // Only the first dot starts fully white; all the others get the dimmed color.
                if(iter == 0) {
                    tempDot.renderer.material.color = Color.white;
                } else {
                    tempDot.renderer.material.color = new Color(255, 255, 255, 0.3f);
                }
                
                tempDot.name = d.collectionName;
                
                iter++;
            }
            
            //Re Calculate the scroll amount, Number of collections - 1 
            scrollAmount = 1f / (numCollections-1);
            
            GameObject lockedPrefab = Resources.Load("LockedIcon/LockedIcon", typeof(GameObject)) as GameObject;
            
            // The paging buttons are wired only once scrollAmount has been computed from the final
            // collection count.
            prevPage.AddInputDelegate(PrevButtonDelegate);
            nextPage.AddInputDelegate(NextButtonDelegate);
            
            //Update the trohpyShelves continues
            int newTrophyCollectionIndex = -1;
            // Items were added in the same order as collectionTracker.Collections, so one index
            // addresses both lists.
            for(int index = 0; index < scrollWall.Items.Count; ++index) {    
                CollectionWall cw = scrollWall.Items[index].gameObject.GetComponent<CollectionWall>();
                if(cw) {
                    cw.CollectionDisplayName.Text = collectionTracker.Collections[index].collectionName.ToUpper();            
                    // Setup reads the collection data that Initialize stored in the first loop.
                    cw.Setup(this, collectionTracker.Collections[index].unlockableItem);
                    
                    List<Trophy> trophies = collectionTracker.Collections[index].trophies;

                    // Each trophy goes onto the first shelf that still has a free spot, and break
                    // stops after one placement; when every shelf is full, the trophy is not
                    // shown.
                    foreach(Trophy t in trophies) {
                        foreach(TrophyShelf s in cw.TrophyShelves){
                            if(s.IsFull() == false) {
                                // A copy is shelved with its collider disabled; the prefab itself
                                // is left as it is.
                                Trophy tempTrophy = Instantiate(t, Vector3.zero, Quaternion.identity) as Trophy;
                                tempTrophy.collider.enabled = false;
                                SpriteText tempText = Instantiate(trophyCountPrefab, Vector3.zero, Quaternion.identity) as SpriteText;
                                
                                GameObject tempNewIcon = null;
                                if(IsNewTrophy(t.trophyName)) {
                                    tempNewIcon = Instantiate(newTrophyIcon, Vector3.zero, Quaternion.identity) as GameObject;
                                    // Remembers the first collection holding a new trophy; -1
                                    // means there is none and the view stays on the first wall.
                                    if(newTrophyCollectionIndex < 0) {
                                        newTrophyCollectionIndex = index;
                                    }
                                 }

                                s.AddTrophy(tempTrophy, tempText, tempNewIcon);

                                // A saved count above zero marks the trophy unlocked and draws it
                                // with the unlocked shader; otherwise it gets the locked one.
                                if(GameValues.LoadTrophyCount(tempTrophy.trophyName) > 0) {

                                    tempTrophy.ChangeUnlockItemState(true, unlocked);
                                    } else {
                                    tempTrophy.ChangeUnlockItemState(false, locked);
                                }

                                break;
                            }
                        }
                    }

                    // Shelves that received no trophy are hidden together with their children.
                    foreach(TrophyShelf s in cw.TrophyShelves) {
                        if(s.IsEmpty()) {
                            s.gameObject.SetActiveRecursively(false);
                        }
                    }
                }
            }
            // Opens on the first collection that holds a new trophy, if there is one.
            SkipToPage(newTrophyCollectionIndex);
        } else {
            Kill();
        }
        
        //Tutorial message to press the assorted trophies to see them closer
        Tutorial.instance.ShowMessage(GameValues.TUT_TROPHY_SCREEN);
    }
    
    
    void CleanUp() {
        // Clears the list items before unloading the assets they referenced. Without a wall
        // (Initialized was not successful) there is nothing to clear.
        if(scrollWall)
            scrollWall.ClearList(true);
        
        Resources.UnloadUnusedAssets();
        
        System.GC.Collect();
    }
    
    /// <summary>
    /// Resets to initialScrollPosition, then adds page steps; page 0 or -1 stays on the first wall
    /// and leaves the dots as they are. With 5 collections, page 2 gives 0.0077 + 2 × 0.24825 =
    /// 0.5042, and 0.5042 × 5 = 2.52, so dot 2 is highlighted.
    /// </summary>
    void SkipToPage(int page) {
        scrollWall.ScrollPosition = initialScrollPosition;
        
        if(page > 0) {
            scrollWall.ScrollPosition += (page * (scrollAmount + scrollAmountAdj));
            
            // A position of 1 or more would map past the last dot, so the index is clamped to
            // numCollections-1.
            if(scrollWall.ScrollPosition * numCollections >= numCollections)
                UpdateDot(numCollections-1);
            else
                UpdateDot(scrollWall.ScrollPosition * numCollections);
        }
    }
    
    
    void NextButtonDelegate(ref POINTER_INFO pointer) {
      // Only a tap moves the wall; other pointer events are ignored.
      if(pointer.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            scrollWall.ScrollPosition += scrollAmount + scrollAmountAdj;
            
            if(scrollWall.ScrollPosition * numCollections >= numCollections) 
                UpdateDot(numCollections-1);
            else
                UpdateDot(scrollWall.ScrollPosition * numCollections);
            
        }
    }
    
    void PrevButtonDelegate(ref POINTER_INFO pointer) {
        if(pointer.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            scrollWall.ScrollPosition -= scrollAmount + scrollAmountAdj;
            
            // Any position whose product with numCollections is 1 or less highlights the first
            // dot: with 5 collections, 0.19 gives 0.95 and selects dot 0.
            if(scrollWall.ScrollPosition * numCollections <= 1f)
                UpdateDot(0f);
            else
                UpdateDot(scrollWall.ScrollPosition * numCollections);
        }
    }
    
    
    
    /// <summary>
    /// Runs when the list snaps to an item. The dot whose name equals the item's name turns white
    /// and becomes currWallIndex. Every other dot fades to the dimmed color with zero duration and
    /// zero delay.
    /// </summary>
    void ItemDelegate(IUIListObject obj) {
        int counter = 0;
        
        //Change the opacity of the dots no matter if they're next to or scrolled to
        foreach(GameObject go in dotSpawn) {
            if(go.name == obj.name) {
                go.renderer.material.color = Color.white;
                currWallIndex = counter;
                } else {
                    Color iniColor = new Color(255, 255, 255, 0.3f);
                    
                    Material curr = go.renderer.material;
                
                    FadeMaterial.Do(curr, EZAnimation.ANIM_MODE.To, iniColor, 
                    EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 
                    0f, 0f);
                }
            
            counter++;
        }
        
        //Obj.Index always 0, using a workaround
        obj.Index = activeDotIndex;
    }
    
    /// <summary>
    /// Truncates the float to a dot index, so 2.52 becomes 2, and highlights that dot the same way
    /// ItemDelegate does; an index outside the list leaves every dot dimmed.
    /// </summary>
    void UpdateDot(float floatIdx)
    {
        int counter = 0;
        int idx = (int)floatIdx;
        
        //Change the opacity of the dots no matter if they're next to or scrolled to
        foreach(GameObject go in dotSpawn) {
            if(counter == idx) {
                go.renderer.material.color = Color.white;
                currWallIndex = counter;
                }
            else {
                Color iniColor = new Color(255, 255, 255, 0.3f);
                
                Material curr = go.renderer.material;
                
                FadeMaterial.Do(curr, EZAnimation.ANIM_MODE.To, iniColor, 
                    EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 
                    0f, 0f);
                }
            
            counter++;
        }    
    }
    
    public void Update() {
        //Buttons (next and back) are disabled when autoscrolling
        if(scrollWall.autoScrolling) {
            nextPage.collider.enabled = false;
            prevPage.collider.enabled = false;
        } else {
            nextPage.collider.enabled = true;
            prevPage.collider.enabled = true;
            
            //Hide the next page button near the end of the list, exact position is not reliable
            if(scrollWall.ScrollPosition >= 0.99)
                nextPage.gameObject.active = false;
            else
                nextPage.gameObject.active = true;
            
            // Previous is hidden within 0.01 of the start, mirroring the 0.99 cutoff for next.
            if(scrollWall.ScrollPosition <= 0.01f)
                prevPage.gameObject.active = false;
            else
                prevPage.gameObject.active = true;
        }
    }

    /// <summary>
    /// Reads the stored list, appends the name and writes it back joined by commas. Duplicates are
    /// kept, so the same trophy added twice gives two entries. A name containing a comma splits
    /// into two entries on the next read.
    /// </summary>
    public static void AddNewTrophy(string newTrophy) {
        List<string> newTrophySaveList = new List<string>();

        if (KeychainPrefs.HasKey(newTrophyNamesParam)) {
            string trophyStr = KeychainPrefs.GetString(newTrophyNamesParam);
            string[] trophyArr = trophyStr.Split(',');
            newTrophySaveList = new List<string>(trophyArr);
        }

        newTrophySaveList.Add(newTrophy);
        KeychainPrefs.SetString(newTrophyNamesParam, String.Join(",", newTrophySaveList.ToArray()));
    }

    /// <summary>
    /// Counts the comma-separated entries, duplicates included: "A,B,A" gives 3; when the key is
    /// absent it returns 0.
    /// </summary>
    public static int GetNewTrophyCount() {
        if (KeychainPrefs.HasKey(newTrophyNamesParam)) {
            string trophyStr = KeychainPrefs.GetString(newTrophyNamesParam);
            string[] trophyArr = trophyStr.Split(',');

            return trophyArr.Length;
        }

        return 0;
    }

    /// <summary>
    /// Exact, case-sensitive match against the stored entries; returns false when nothing is
    /// stored.
    /// </summary>
    public static bool IsNewTrophy(string aTrophyName) {
        if (KeychainPrefs.HasKey(newTrophyNamesParam)) {
            string trophyStr = KeychainPrefs.GetString(newTrophyNamesParam);
            string[] trophyArr = trophyStr.Split(',');
            List<string> trophies = new List<string>(trophyArr);

            return trophies.Contains(aTrophyName);
        }

        return false;
    }

    /// <summary>
    /// Deletes the key and saves, so GetNewTrophyCount returns 0 and IsNewTrophy returns false
    /// until AddNewTrophy runs again.
    /// </summary>
    public static void ResetNewTrophyCount() {
        KeychainPrefs.DeleteKey(newTrophyNamesParam);
        KeychainPrefs.Save();
    }
}
