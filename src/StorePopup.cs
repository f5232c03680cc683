/*
 * Runs the store screen, where a bar of category buttons picks a page and that page's item buttons
 * are laid out two per column in a scroll list. The buttons come from Resources, and a same-named
 * button from a downloaded asset bundle can replace one of them. Tapping an item previews it on
 * the character or as a projectile model. An owned or unlocked item is then equipped; otherwise
 * the item moves to the buy state and a confirmation is opened, and a "Yes" passed to
 * PromptClicked runs FinishPurchase, which charges bucks or coins, saves ownership and equips.
 * SwitchCustomizationItemMenu is the path every page change takes, including after each
 * content-download outcome, and it unloads the previous page's bundles. lastItemClicked,
 * storeItemButtons and customizationItemSelected carry state between these steps, and OnDestroy
 * pushes the final outfit and projectile choice back to the running game.
 */
#define DEBUG_WARN
#define DEBUG_ERROR

using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public class StorePopup : PopupBase
{
	/// <summary>
	/// One toggle per category container under customizationSelectionBar, filled by
	/// InitializeCustomizationBar; page switches and projectile taps search it by
	/// StoreCustomizationButton.myType, so it must be built before the first
	/// SwitchCustomizationItemMenu.
	/// </summary>
	private UIStateToggleBtn[] customizationButtons;
    /// <summary>
    /// Overlay on the character's BuyMe target; HandleClick starts a purchase from a BuyMe hit only
    /// while this cover is shown, and PreviewItem shows it just for unpurchased outfits.
    /// </summary>
    public SimpleSprite buyMeCover;
    public UIButton buckButton;
    public UIButton bombButton;
	public UIButton buyBucksButton;
    public UIButton earnBucksButton;
    public UIButton prevPageButton;
    public UIButton nextPageButton;
    public UIScrollList customizationSelectionBar;
    public UIScrollList selectedItemScrollList;	
	public Transform popoverDestination;
	
	/// <summary>
	/// Instantiated item buttons of the current page in load order, so index i matches
	/// newButtons[i] in LoadButtons; addButton pairs item i with entry i-1, and SelectItem(int)
	/// indexes into it. Replaced by a new list on every page switch.
	/// </summary>
	private List<StoreItemButton> storeItemButtons;
	
	private PlayerCustomization playerCustomization;
	/// <summary>
	/// Bundles opened for the current page; the next page switch unloads them with Unload(true),
	/// which also releases the button objects loaded from them.
	/// </summary>
	private List<AssetBundle> bundles;
    private Transform projectileSpawnPoint;
    /// <summary>
    /// The one projectile preview under projectileSpawnPoint; every path that makes a new preview
    /// destroys this first, so only one exists at a time.
    /// </summary>
    private GameObject currentProjectilePreview;
	private CollectionTracker collectionTracker;

	private StoreCustomizationButton.ItemType customizationItemSelected;
    /// <summary>
    /// Last coin and buck totals shown; LateUpdate compares them with playerStats and GameValues
    /// each frame to decide when to refresh labels, and PurcahseItem reads bucks to test
    /// affordability.
    /// </summary>
    private int coins;
    private int bucks;
	public SpriteText selectedItemProperties;

	/// <summary>
	/// Item most recently selected; PreviewItem, PurcahseItem and FinishPurchase all act on it, so
	/// SelectItem must set it before any of them run.
	/// </summary>
	private StoreItemButton lastItemClicked;
    /// <summary>
    /// Name of the item a prompt concerns, captured in PurcahseItem, used as the analytics label in
    /// PromptClicked and then cleared.
    /// </summary>
    private string purchaseItemHolder;
	
	/// <summary>
	/// PlayerPrefs key under which each page switch stores the selected category's enum name.
	/// </summary>
	private const string LastSelectedPageKey = "StorePopupLastSelectedPage";
	
	private enum CurrentPopup
	{
		PurchaseItem,
		UnlockWithBucks
	};
	
	private CurrentPopup currentPopup;
    /// <summary>
    /// Projectile type in effect when setup finished; OnDestroy compares it with
    /// gameData.projectileTypeToSpawn to decide whether the game's launcher must respawn its
    /// projectile.
    /// </summary>
    private ProjectileType currentProjectileType;
	
	public Camera storeCamera;

    /// <summary>
    /// Column count of the current page, ceil(items / 2) because each scroll-list entry stacks two
    /// buttons; compared with selectedItemScrollListColsPerPage for paging.
    /// </summary>
    private int selectedItemScrollListNumOfCols = 0;
    /// <summary>
    /// Server prices keyed by item name, or by "Sale" plus the name for a sale price; addButton
    /// reloads it from FetchPrices.GetData for every button.
    /// </summary>
    private Dictionary<string, int> priceList;

    /// <summary>
    /// -1 means not yet counted; GetCachedOutfitsCount fills it from Resources, and LoadButtons
    /// overwrites it with the merged count, downloaded outfits included, whenever the Outfits page
    /// loads.
    /// </summary>
    private static int cachedOutfitsCount = -1;

    private ContentDownloader contentDownloader;
    /// <summary>
    /// True while a content check or download runs; LoadButtons skips the downloaded bundle file
    /// during that time, and the outcome handlers clear it and rebuild the page.
    /// </summary>
    private bool downloadingContent = false;
	
	/// <summary>
	/// The vertical spacing between buttons.  This can be adjusted
	/// </summary>
    public float verticalSpacingBetweenButtons = 0.03f;
	
	/// <summary>
	/// Created on the first earn-bucks tap and reused on later ones.
	/// </summary>
	private OffersPopup offersPopup;
		
	public CollectionTracker GetCollectionTracker
	{
		get { return collectionTracker; }
	}

    /// <summary>
    /// Counts the male outfit buttons in Resources once and caches the result, unless LoadButtons
    /// already stored a count; later calls return the cache without loading anything.
    /// </summary>
    public static int GetCachedOutfitsCount()
    {
        if (cachedOutfitsCount < 0)
        {
            Object[] newButtons = Resources.LoadAll("StoreButtons/Outfits", typeof(StoreItemButton));
            cachedOutfitsCount = newButtons.Length;
        }

        return cachedOutfitsCount;
    }

    /// <summary>
    /// Frees unused assets and forces a garbage collection before Start loads the store's assets,
    /// then sets the store camera's orthographic size.
    /// </summary>
    public void Awake()
    {
        // Aggressively unload shit (spaz gc hopefully?)
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        // solution: bring camera into view
        storeCamera.orthographicSize = 4.9f;
    }

    /// <summary>
    /// Frames since the last handled touch; Update uses it as a 30-frame debounce between taps and
    /// to show the store tutorial message when it reaches 40.
    /// </summary>
    private int framesSinceLastClick;
	
    /// <summary>
    /// Sets downloadingContent before Initialize, so any page LoadButtons builds while the content
    /// check runs skips the bundle file; the outcome handlers rebuild the page once the check ends.
    /// </summary>
    void Start()
    {
        if(GameValues.ShouldCheckDLC()) {
            contentDownloader = new ContentDownloader(gameObject, "PlumberCrack1.0");
            contentDownloader.Downloading += OnDownloadProgress;
            contentDownloader.NewContent += OnNewContent;
            contentDownloader.NoNewContent += OnNoNewContent;
            contentDownloader.Failed += OnContentFailed;
            downloadingContent = true;
            contentDownloader.CheckForNewContent();
        }

		Initialize();
        buyMeCover.Hide(true);
        StoreItemButton.ResetNewBuyableCount();
        gameData.isLoading = false;
	}

	/// <summary>
	/// Completes setup when successful is true: finds the projectile spawn point by tag, the
	/// PlayerCustomization on this object and a CollectionTracker in the scene, calling Kill and
	/// stopping if either component is missing. The bar is built before the first page switch
	/// because SwitchCustomizationItemMenu and updateCustomizationButtons walk
	/// customizationButtons.
	/// </summary>
	private void Initialized(bool successful)
	{
		// Renames the object to its type name, which also prefixes the messages below.
		name = GetType().ToString();

		if(successful)
		{
			projectileSpawnPoint = GameObject.FindGameObjectWithTag("ProjectileSpawn").transform;

	        playerCustomization = GetComponent<PlayerCustomization>();
	        if (!playerCustomization)
	        {
	            Log.W(name + " COULD NOT FIND " + typeof(PlayerCustomization) + "!");
	            Kill();
	            return;
	        }
	        playerCustomization.Initialize(gameData);
			
			collectionTracker = FindObjectOfType(typeof(CollectionTracker)) as CollectionTracker;
			
			if(!collectionTracker)
			{
				Log.W(name + " COULD NOT FIND " + typeof(CollectionTracker) + "!");
				Kill();
				return;
			}

			InitializeCustomizationBar();
		
			// set default selected item
            if (GameData.GetInstance != null && GameData.GetInstance.preselectStorePage != GameValues.defaultSelectedCustomizationItem)
			{
                // A preselected page in GameData that differs from the default wins: the female or
                // male outfit page forces the matching store model, any other page keeps the
                // current model, and the request is reset afterwards so the next opening falls
                // back to the model-based choice.
                if (GameData.GetInstance.preselectStorePage == StoreCustomizationButton.ItemType.OutfitsFemale)
                {
                    gameData.currentStoreModel = Outfit.CharacterModel.FemalePlumber;
                }
                else if (GameData.GetInstance.preselectStorePage == StoreCustomizationButton.ItemType.Outfits)
                {
                    gameData.currentStoreModel = Outfit.CharacterModel.MalePlumber;
                }
                else
                {
                    gameData.currentStoreModel = gameData.currentModel;
                }
                SwitchCustomizationItemMenu(GameData.GetInstance.preselectStorePage);
                GameData.GetInstance.preselectStorePage = GameValues.defaultSelectedCustomizationItem;
			}
            else if (gameData.currentModel == Outfit.CharacterModel.FemalePlumber)
            {
                // Without a preselection the store opens on the outfit page matching the player's
                // current model.
                gameData.currentStoreModel = Outfit.CharacterModel.FemalePlumber;
                SwitchCustomizationItemMenu(StoreCustomizationButton.ItemType.OutfitsFemale);
            }
			else
			{
                gameData.currentStoreModel = Outfit.CharacterModel.MalePlumber;
				SwitchCustomizationItemMenu(StoreCustomizationButton.ItemType.Outfits);
			}
			
			UpdateMoneyValues();
			
			earnBucksButton.gameObject.SetActiveRecursively(false);
			StartCoroutine(InternetStatus.SetButtonStateIfConnected(
				earnBucksButton.gameObject, 
				OffersAndVideoAvailability.ShouldShowOffersAndVideosButton));
			
			buckButton.AddInputDelegate(BuckButtonDelegate);
			bombButton.AddInputDelegate(BombButtonDelegate);
			
			buyBucksButton.AddInputDelegate(BuyBucksButtonDelegate);
			earnBucksButton.AddInputDelegate(EarnBucksButtonDelegate);

	        prevPageButton.AddInputDelegate(PrevPageButtonDelegate);
	        nextPageButton.AddInputDelegate(NextPageButtonDelegate);
			
	        ApplySavedImages();
	        UpdateMoneyValues();
		    // Snapshot for OnDestroy, taken after the saved projectile preview is applied.
		    currentProjectileType = gameData.projectileTypeToSpawn;

	        updateCustomizationButtons();
		}
		else
		{
			Log.W(name + " DID NOT INITIALIZE SUCCESSFULLY!");
            Kill();
		}
	}

    // Update is called once per frame
    void Update()
    {
        // Fires on the frame the counter equals 40: about 40 frames after the store opens, and
        // again 40 frames after every handled touch, since a touch resets the counter to 0.
        if (framesSinceLastClick == 40)
            Tutorial.instance.ShowMessage(GameValues.TUT_STORE_SREEN);

        // Prev and next enablement is recomputed every frame from the scroll position.
        CheckScrollPositions();

        framesSinceLastClick++;

        //Raycast whenever a touch ends
        if (Input.touchCount > 0 && framesSinceLastClick > 30)
        {
            // Only the first touch is read, and only in its Ended phase, so a tap counts when the
            // finger lifts; the 30-frame gate drops taps that follow a handled one too closely.
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Ended)
            {
                // Reset before the raycast so both the debounce and the tutorial timing restart
                // from this tap.
                framesSinceLastClick = 0;
                // The ray comes from Camera.main, not storeCamera.
                HandleClick(Camera.main.ScreenPointToRay(touch.position));
            }
        }
	}

    /// <summary>
    /// Tests every collider under the tap, not just the nearest: one tagged Projectile opens the
    /// projectile page if that category's button allows selection, and a hit on the object named
    /// BuyMe purchases lastItemClicked while the cover is visible. Both can fire for one tap.
    /// </summary>
    private void HandleClick(Ray ray)
    {
        RaycastHit[] hit = Physics.RaycastAll(ray);
        for (int i = 0; i < hit.Length; i++)
        {
            if (hit[i].collider.gameObject.tag == "Projectile")
            {
                StoreCustomizationButton storeCustomizationProjectilesButton = null;
                foreach (UIStateToggleBtn btn in customizationButtons)
                {
                    StoreCustomizationButton cButton = btn.GetComponent<StoreCustomizationButton>();
                    if (cButton.myType == StoreCustomizationButton.ItemType.Projectiles)
                    {
                        storeCustomizationProjectilesButton = cButton;
                        break;
                    }
                }
                if (storeCustomizationProjectilesButton.CanSelect())
                {
                    SwitchCustomizationItemMenu(StoreCustomizationButton.ItemType.Projectiles);
                }
            }

            //Check if the item was clicked
            if (hit[i].collider.gameObject.name == "BuyMe" && !buyMeCover.IsHidden())
            {
                PurcahseItem();
            }
        }
    }
	
	/// <summary>
	/// Reorders items so that, once addButton pairs consecutive entries into two-button columns,
	/// the first half fills the top row left to right and the second half the bottom row. With five
	/// items A-E the midpoint is 3, the halves are A,B,C and D,E, and the result A,D,B,E,C gives
	/// columns (A,D), (B,E), (C). An empty list returns empty.
	/// </summary>
	private List<Object> interlaceStoreItems(List<Object> btns)
	{
		List<Object> coll1 = new List<Object>();
		List<Object> coll2 = new List<Object>();
		// Rounds up, so with an odd count the first half, the top row, holds the extra item.
		int midpoint = btns.Count / 2 + btns.Count % 2;
		for (int b = 0; b < btns.Count; b++)
		{
			if(b < midpoint)
			{
				coll1.Add(btns[b]);
			}
			else
			{
				coll2.Add(btns[b]);
			}
		}
		
		List<Object> orderedButtons = new List<Object>();
		
		for(int i = 0; i < coll1.Count; i++)
		{
			orderedButtons.Add(coll1[i]);
			if(i < coll2.Count)
			{
				orderedButtons.Add(coll2[i]);
			}
		}
		
		return orderedButtons;
	}
	
	/// <summary>
	/// Passes true to UpdateState only for the category matching customizationItemSelected and
	/// false for the rest.
	/// </summary>
	private void updateCustomizationButtons()
	{
		foreach(UIStateToggleBtn btn in customizationButtons)
		{
			StoreCustomizationButton cButton = btn.GetComponent<StoreCustomizationButton>();
			
			cButton.UpdateState(cButton.myType == customizationItemSelected);
		}
	}
	
	/// <summary>
	/// Returns the first bar button whose myType matches, or null when the bar has none for that
	/// type.
	/// </summary>
	private StoreCustomizationButton storeCustomizationButtonForType(StoreCustomizationButton.ItemType type)
	{
		foreach(UIStateToggleBtn btn in customizationButtons)
		{
			StoreCustomizationButton cButton = btn.GetComponent<StoreCustomizationButton>();
			
			if(cButton.myType == type)
			{
				return cButton;
			}
		}
		
		return null;
	}

    /// <summary>
    /// Rebuilds the item list for a category. Order matters: any open popover is aborted, the
    /// choice is saved, the old list and bundles are torn down, the character preview is reset to
    /// the saved look, and only then are new buttons loaded. StartCoroutine runs LoadButtons up to
    /// its first yield at once, so a page with no bundle to wait on is fully built before the
    /// highlight and DidSelect below; otherwise it finishes on later frames.
    /// </summary>
    private void SwitchCustomizationItemMenu(StoreCustomizationButton.ItemType currentSelectedItemType)
    {
        // The projectile page is refused when the store was opened from a scene whose name
        // contains "Game" outside Zen mode; nothing changes, not even the selection.
        if (currentSelectedItemType == StoreCustomizationButton.ItemType.Projectiles && gameData.sceneComingFrom.Contains("Game") && gameData.gameMode != GameHandler.GameMode.Zen) { return; }

        customizationItemSelected = currentSelectedItemType;

        if (currentPopover != null)
        {
            currentPopover.Abort();
        }

        // "G" formats the enum as its name, e.g. Outfits.
        PlayerPrefs.SetString(LastSelectedPageKey, customizationItemSelected.ToString("G"));

        //If the type is not an outfit, don't show buy me
        if (currentSelectedItemType != StoreCustomizationButton.ItemType.Outfits && currentSelectedItemType != StoreCustomizationButton.ItemType.OutfitsFemale)
        {
            buyMeCover.Hide(true);
        }

        //Clear items from the list
        selectedItemScrollList.ClearList(true);

        //force the list to reposition
        selectedItemScrollList.PositionItems();
        
        //Reset old buttons
        storeItemButtons = new List<StoreItemButton>();

        // The list is created on first use; afterwards each previous bundle is unloaded along with
        // its loaded objects before the list is emptied.
        if (bundles == null)
        {
            bundles = new List<AssetBundle>();
        }
        else
        {
            foreach (AssetBundle bundle in bundles)
            {
                bundle.Unload(true);
            }
            bundles.Clear();
        }

		// Default probability text first; the Powerups page replaces it, and addButton replaces it
		// again for an equipped item.
		selectedItemProperties.Text = ProbablilityProperties.GetDefaultValues();

        //Powerups show N.A. props
        if (currentSelectedItemType == StoreCustomizationButton.ItemType.Powerups)
        {
            selectedItemProperties.Text = ProbablilityProperties.GetNAValues();
        }

		//Clear the users customization back to what the user has saved for all the types.
		//This clears something that shouldnt show if a user clicks back and forth too fast
        if (gameData.playerSavedOutfit.tattooTexture)
        {
            // Uses the same true flag as EquipItem, while previews pass false.
            playerCustomization.SwitchTattoo(gameData.playerSavedOutfit.tattooTexture, true);
        }
        playerCustomization.SwitchPreviewToEquipped();

        //We want to cover the buy me everytime we switch equipment types.
        buyMeCover.Hide(true);

        //Load the buttons for the currently selected customization type
        StartCoroutine(LoadButtons(currentSelectedItemType));

        updateCustomizationButtons();

        //Start the item button as selected
        StoreCustomizationButton newSelectedButton = storeCustomizationButtonForType(currentSelectedItemType);

        // If the bar lacks a button for this type, nothing is marked selected.
        if (newSelectedButton != null)
        {
            newSelectedButton.DidSelect();
        }
    }

    /// <summary>
    /// Builds one page: gathers StoreItemButton prefabs from Resources/StoreButtons/&lt;type
    /// name&gt;, lets same-named prefabs from &lt;content path&gt;/&lt;type name&gt;.assetbundle
    /// replace built-in ones or add new ones, sorts and orders them for display, and instantiates
    /// each through addButton. The paging buttons are shown only when the columns exceed one page.
    /// </summary>
    private IEnumerator LoadButtons(StoreCustomizationButton.ItemType type)
    {
        popupManager.ShowLoadingPopup("Loading...");

		List<Object> btns = new List<Object>();
		string subpath = type.ToString();
        Object[] newButtons = Resources.LoadAll("StoreButtons/" + subpath, typeof(StoreItemButton));
        btns.AddRange(newButtons);

        string path = ContentDownloader.GetContentPath() + "/" + subpath + ".assetbundle";

        // The bundle is read only when the file exists and no download is running; the outcome
        // handlers rebuild the page after the download ends.
        if(File.Exists(path) && !downloadingContent) {
            Debug.Log("Checking for downloadable content " + path);
            // The whole file is read into memory and handed to CreateFromMemory, which loads
            // asynchronously; the loop yields one frame at a time until it completes.
            FileStream fs = new FileStream(path, FileMode.Open);
            byte[] data = new byte[fs.Length];
            fs.Read(data, 0, data.Length);
            fs.Close();

            AssetBundleCreateRequest request = AssetBundle.CreateFromMemory(data);
            while(!request.isDone) {
                yield return 0;
            }

            AssetBundle bundle = request.assetBundle;

            if(bundle == null) {
                Debug.LogError("File '" + Path.GetFileName(path) + "' is not an asset bundle");
            } else {
                // Kept so the next page switch unloads it.
                bundles.Add(bundle);
                Object[] objects = bundle.LoadAll(typeof(StoreItemButton));
                // Because of lameass resource loading we have no other choice right now
                // other that to duplicate all the assets in the base game for new downloads.
                // This basically lets us override any installed data
                foreach(StoreItemButton button in objects) {
                    if(button == null) {
                        continue;
                    }

                    // A downloaded button whose name matches a built-in one replaces it; removing
                    // from btns inside this foreach works only because the loop breaks immediately
                    // after.
                    foreach(StoreItemButton existingButton in btns) {
                        if(existingButton.name == button.name) {
                            btns.Remove(existingButton);
                            break;
                        }
                    }

                    btns.Add(button);
                }
            }
        }

		popupManager.HideLoadingPopup();
		
		// Only the male Outfits page refreshes the cached count, and that count includes
		// downloaded outfits.
		if(type == StoreCustomizationButton.ItemType.Outfits) {
			cachedOutfitsCount = btns.Count;
		}

		// Sorting fixes the order whatever the load order from Resources or bundles, using the
		// elements' own default comparison.
		btns.Sort();
		
		// More than six items keep sorted order, so each column holds two consecutive items; six
		// or fewer are interlaced so the top row reads in sorted order.
		if(btns.Count > 6)
		{
		    // dynamically generated / dlc'd store items are added to resource directories
		    // which cant control the order they are loaded in, or the rules by which the assets are loaded.
		    // Its much easier to control the items by sorting them in code instead of trying to control
		    // their load order remotely.
			newButtons = btns.ToArray();
		}
		else
		{
			// cheap check since I cant remember how the interlace function works
			// interlaces odd amount of rows.. if that matters
       	    newButtons = interlaceStoreItems(btns).ToArray();
			}
		
        // Columns round up: 7 buttons give 7 / 2 = 3, plus 1 for the odd remainder, so 4 columns,
        // the last holding one button.
        selectedItemScrollListNumOfCols = newButtons.Length / 2;
		
        //add one more column for odd number rows because we stagger them
        if (newButtons.Length % 2 == 1)
        {
            selectedItemScrollListNumOfCols += 1;
        }
		
        //Populate the bottom scrollbar with the currently active buttons
        for (int a = 0; a < newButtons.Length; a++)
        {
            addButton(newButtons, a, type);
        }

        //if we can fit less than the items in the scroll up event spot in one, remove prev and next buttons
        if (selectedItemScrollListNumOfCols <= selectedItemScrollListColsPerPage)
        {
            // With 3 columns per page, up to 6 buttons fit without paging; at exactly 3 columns
            // the list is scrolled to entry 1 with a zero second argument.
            prevPageButton.gameObject.SetActiveRecursively(false);
            nextPageButton.gameObject.SetActiveRecursively(false);
            if (selectedItemScrollListNumOfCols == selectedItemScrollListColsPerPage)
            {
                selectedItemScrollList.ScrollToItem(1, 0);
            }
        }
        else
        {
            prevPageButton.gameObject.SetActiveRecursively(true);
            nextPageButton.gameObject.SetActiveRecursively(true);
        }

		yield break;
    }
	
	/// <summary>
	/// Instantiates newButtons[i], wires it to SelectedItemScrollListDelegate, applies server
	/// prices and, at each odd index or a lone last item, wraps it with its partner into a column
	/// container. It then checks whether the item is the saved equipped one: outfits and tattoos
	/// compare against saved button names, bomb items never match, and projectiles compare against
	/// the saved projectile string.
	/// </summary>
	private void addButton(Object[] newButtons, int i, StoreCustomizationButton.ItemType currentSelectedItemType)
	{
		// Add and instantiate the button
        StoreItemButton item = Instantiate(newButtons[i]) as StoreItemButton;
		// Restores the prefab name, since Instantiate appends "(Clone)"; saved selections, price
		// keys and bundle overrides all match on this name.
		item.name = newButtons[i].name;
        string btnToFind = string.Empty;
		switch (currentSelectedItemType)
        {
		case StoreCustomizationButton.ItemType.Outfits:
		case StoreCustomizationButton.ItemType.OutfitsFemale:
        	btnToFind = gameData.selectedStoreButtons.outfitButton;
        	break;
		case StoreCustomizationButton.ItemType.Tattoos:
			btnToFind = gameData.selectedStoreButtons.tattooButton;
        	break;
		}

        // The toggle is a child of the StoreItemButton; SelectedItemScrollListDelegate relies on
        // that to find the item through its parent.
        item.GetComponentInChildren<UIStateToggleBtn>().AddInputDelegate(SelectedItemScrollListDelegate);

		storeItemButtons.Add(item);
		item.myStart(this);

        // BACK END STUFF
        priceList = FetchPrices.GetData;
        // If there is a populated price list, fill in the blanks
        // with the real data in the server.
        if (priceList != null)
        {
            // If the prices exist in the list, substitute the default prices for
            if (priceList.ContainsKey(newButtons[i].name))
            {
                // An exact-name price wins; a "Sale"-prefixed key is used only when no plain one
                // exists, and with neither the button's own price is left unchanged.
                item.SetPrice(priceList[newButtons[i].name]);
            }
            else if (priceList.ContainsKey("Sale" + newButtons[i].name))
            {
                item.SetSale(priceList["Sale" + newButtons[i].name]);
            }
        }
		
		// Odd indices close a column with the previous button, so 0 and 1 share a container, then
		// 2 and 3; an even index that is the last button gets its own container.
		// storeItemButtons[i-1] is item i-1 because the list is reset per page and filled in index
		// order.
		if(i % 2 != 0)
		{
			UIListItemContainer container = PositionButtonsIntoContainer(storeItemButtons[i-1], item);
			selectedItemScrollList.AddItem(container);
		}
		else if (i + 1 >= newButtons.Length)
		{
			UIListItemContainer container=  PositionButtonsIntoContainer(item, null);
			selectedItemScrollList.AddItem(container);
		}
		
		
	
		//If the item is a bomb, the button should be set to default
        if (item.bombCount > 0)
        {
            btnToFind = null; //bombs shouldn't be equiped for customization stuff.
        }
		
        //Set projectile button equipped state
        if (currentSelectedItemType == StoreCustomizationButton.ItemType.Projectiles)
        {
            // Runs after the bomb check, so the projectile page always compares against the saved
            // projectile string, which EquipItem stores as the ProjectileType name; a projectile
            // button shows as equipped only if its prefab name equals that type name.
            btnToFind = gameData.selectedStoreButtons.projectileButton;
        }

        if (btnToFind != null && newButtons[i].name == btnToFind)
        {
            item.SwitchToEquipedState();

			//save the props values and show them
			if(item.MyProbablilityProperties)
			{
				selectedItemProperties.Text = item.MyProbablilityProperties.GetValuesForStore();
			}

            //If projectiles is the selected tab, show the previews
            if (currentSelectedItemType == StoreCustomizationButton.ItemType.Projectiles)
            {
                // Replaces any existing preview first, the same steps PreviewItem and
                // ApplySavedImages use, so only the equipped projectile is shown.
                if (currentProjectilePreview)
                {
                    Destroy(currentProjectilePreview);
                    currentProjectilePreview = null;
                }

                if (item.projectilePreviewPrefab)
                {
                    currentProjectilePreview = Instantiate(item.projectilePreviewPrefab, projectileSpawnPoint.position, Quaternion.identity) as GameObject;
                    currentProjectilePreview.transform.parent = projectileSpawnPoint.transform;
                    RotateAndPositionProjectile(currentProjectilePreview.transform, item.projectileType);

                    // An enabled trigger collider lets raycasts from HandleClick hit the preview
                    // without physical collisions; every child is also moved onto this popup's
                    // layer.
                    currentProjectilePreview.collider.enabled = true;
                    currentProjectilePreview.collider.isTrigger = true;

                    foreach (Transform childTrans in currentProjectilePreview.GetComponentsInChildren<Transform>())
                    {
                        childTrans.gameObject.layer = gameObject.layer;
                    }
                }
            }
        }
	}
    /// <summary>
    /// Passes "Store" and true to CreateDollarMoneyPopup; BuyBucksButtonDelegate makes the same
    /// call.
    /// </summary>
    private void BuckButtonDelegate(ref POINTER_INFO pointer)
    {
        //If our input is a button press...
        if (pointer.evt == GameValues.buttonPressedType)
        {
			popupManager.CreateDollarMoneyPopup("Store", true);
        }
    }

    /// <summary>
    /// The bomb-count button switches to the Powerups page.
    /// </summary>
    private void BombButtonDelegate(ref POINTER_INFO pointer)
    {
        //If our input is a button press...
        if (pointer.evt == GameValues.buttonPressedType)
        {
            SwitchCustomizationItemMenu(StoreCustomizationButton.ItemType.Powerups);
        }
    }

    private void BuyBucksButtonDelegate(ref POINTER_INFO pointer)
    {
        //If our input is a button press...
        if (pointer.evt == GameValues.buttonPressedType)
        {
			popupManager.CreateDollarMoneyPopup("Store", true);
        }
    }

    /// <summary>
    /// The offers popup is created once and reactivated on later taps, on the StorePopup layer.
    /// </summary>
    private void EarnBucksButtonDelegate(ref POINTER_INFO pointer)
    {
        //If our input is a button press...
        if (pointer.evt == GameValues.buttonPressedType)
        {
            if (!offersPopup)
            {
                offersPopup = popupManager.CreateOffersPopup();
            }

            offersPopup.Activate(gameObject, LayerMask.NameToLayer("StorePopup"), 1);
        }
    }

    /// <summary>
    /// CanSelect gates the switch, the same check HandleClick applies to projectile taps.
    /// </summary>
    private void CustomizationBarButtonDelegate(ref POINTER_INFO pointer)
    {
        //If our input is a button press...
        if (pointer.evt == GameValues.buttonPressedType)
        {
            StoreCustomizationButton button = pointer.targetObj.gameObject.GetComponent<StoreCustomizationButton>();
            if (button.CanSelect())
                SwitchCustomizationItemMenu(button.myType);
        }
    }

    /// <summary>
    /// Changes only the components' enabled flags; LoadButtons is what hides or shows the objects.
    /// </summary>
    private void UpdatePrevNextButtons(bool showPrev, bool showNext)
    {
		prevPageButton.enabled = showPrev;
		nextPageButton.enabled = showNext;
    }

    /// <summary>
    /// Prev is enabled once the list has scrolled past 0.05 and next until it reaches 0.95, both
    /// only when the page has more columns than fit at once; e.g. 5 columns at position 0.5 enable
    /// both, at 0.0 only next.
    /// </summary>
    private void CheckScrollPositions() {
        UpdatePrevNextButtons(selectedItemScrollList.ScrollPosition > 0.05 && selectedItemScrollListNumOfCols > selectedItemScrollListColsPerPage,
            selectedItemScrollList.ScrollPosition < 0.95 && selectedItemScrollListNumOfCols > selectedItemScrollListColsPerPage);
    }

    /// <summary>
    /// Derives the current page from the scroll position and scrolls to the second column of the
    /// target page. With 8 columns and 3 per page there are 2.67 pages; at position 0.5 the current
    /// page is (int)1.33 = 1, so next targets entry 2 * 3 + 1 = 7, within the 8 entries. Going back
    /// from page 0 gives -2, clamped to 0.
    /// </summary>
    private IEnumerator PageButtonScroll(int pages)
    {
        float numOfPages = (float)selectedItemScrollListNumOfCols / (float)selectedItemScrollListColsPerPage;
        float pageWidth = 1f/Mathf.Ceil(numOfPages);
        float currentPos = selectedItemScrollList.ScrollPosition;

        int currentPage = (int)(currentPos * numOfPages);
        int nextPage = currentPage + pages;
		
		int item = nextPage * selectedItemScrollListColsPerPage + 1;
				
		if(item >= selectedItemScrollList.Items.Count)
		{
			item = selectedItemScrollList.Items.Count - 1;
		}
		if(item < 0)
		{
			item = 0;
		}
		
		selectedItemScrollList.ScrollToItem(item, 0.5f);
		yield return new WaitForSeconds(0.05f);
    }

    private void PrevPageButtonDelegate(ref POINTER_INFO pointer)
    {
        //If our input is a button press...
        if (pointer.evt == GameValues.buttonPressedType)
        {
            StartCoroutine(PageButtonScroll(-1));
        }
    }

    private void NextPageButtonDelegate(ref POINTER_INFO pointer)
    {
        //If our input is a button press...
        if (pointer.evt == GameValues.buttonPressedType)
        {
            StartCoroutine(PageButtonScroll(1));
        }
    }
	
	/// <summary>
	/// The tapped toggle's parent must carry a StoreItemButton, otherwise the tap is ignored;
	/// on-screen taps always try to buy.
	/// </summary>
	private void SelectedItemScrollListDelegate(ref POINTER_INFO pointer)
    {
        //If our input is a button press...
        if (pointer.evt == GameValues.buttonPressedType)
        {
            StoreItemButton button = pointer.targetObj.transform.parent.GetComponent<StoreItemButton>();
            if(!button) {
                return;
            }
            SelectItem(button, true);
		}

	}

	// should never be used by onscreen panels, anywhere else such as tutorial screens
	public void SelectItem(int index, bool tryBuying)
	{
		// index follows storeItemButtons, the page's display order after sorting and interlacing,
		// and must be below its count.
		SelectItem(storeItemButtons[index], tryBuying);
	}

    /// <summary>
    /// Makes item the selection, clears the overlay on every other button and returns them to
    /// default unless equipped or locked, then previews it. An owned item, or one with an unlocked
    /// unlockItem, is equipped; otherwise a Default button moves to Buy, and with tryBuying a Buy
    /// or Default button also opens the purchase prompt. With tryBuying false, a later selection of
    /// a Buy button does nothing further.
    /// </summary>
    public void SelectItem(StoreItemButton item, bool tryBuying) {
        lastItemClicked = item;

        selectedItemProperties.Text = lastItemClicked.MyProbablilityProperties.GetValuesForStore();

        //Switch all other buttons to default state
        foreach (StoreItemButton button in storeItemButtons)
        {
            if (!lastItemClicked.Equals(button))
            {
                button.ShowSelectedOverlay(false);
                
                //dont allow a button to revert back to default state, if its already
                //set to equipped because there are no new items to view for a category
                if(button.Button.StateNum != (int)StoreItemButton.StoreItemButtonState.Equiped &&
				   button.Button.StateNum != (int)StoreItemButton.StoreItemButtonState.Locked) //or Locked
                {
                    button.SwitchToDefaultState();
                }
            }
        }

        // Preview runs before the ownership test, so a locked item is still shown. The test reads
        // as isPurchased || (unlockItem != null && !IsLocked()), since && binds tighter than ||.
        PreviewItem();

        //Only the projectiles and powerups will hit this if statement.
        //The item has been purchased OR has an unlockItem that is not locked
        if (lastItemClicked.MyBuyableProperties.isPurchased || lastItemClicked.unlockItem != null && !lastItemClicked.unlockItem.IsLocked())
        {
            //equip the item
            EquipItem(lastItemClicked);

            //If the button still shows the buy state, reset it
            if (lastItemClicked.Button.StateNum == (int)StoreItemButton.StoreItemButtonState.Buy)
            {
                lastItemClicked.SwitchToDefaultState();
            }
        }
        else if (lastItemClicked.Button.StateNum == (int)StoreItemButton.StoreItemButtonState.Buy)
        {
			//The item is not equiped, and not locked, and has not been purchased.  It is already in the buy state
            Debug.Log("store button clicked, statenum = 2");
            if (tryBuying)
            {
				PurcahseItem();
			}
		}
        else if (lastItemClicked.Button.StateNum == (int)StoreItemButton.StoreItemButtonState.Default)
        {
			//The item is not equipped, not locked, and has not been purchased, switch it to the buy state.
            Debug.Log("store button clicked, statenum = 2");
            lastItemClicked.SwitchToBuyState();
            if (tryBuying)
            {
                PurcahseItem();
            }
		}
	}
	
	/// <summary>
	/// Shows the selected overlay and previews lastItemClicked for the current category: outfits
	/// set the store model and show the buy-me cover only when unpurchased, tattoos switch the
	/// tattoo, projectiles replace the preview model. Previews pass false to the switch calls,
	/// unlike EquipItem, and other categories get only the overlay.
	/// </summary>
	private void PreviewItem()
	{
		//Turn on item selected on|off overlay
        lastItemClicked.ShowSelectedOverlay(true);

        //Show the previews of the item
        if (customizationItemSelected == StoreCustomizationButton.ItemType.Outfits)
        {
            gameData.currentStoreModel = Outfit.CharacterModel.MalePlumber;
        }
        else if (customizationItemSelected == StoreCustomizationButton.ItemType.OutfitsFemale)
        {
            gameData.currentStoreModel = Outfit.CharacterModel.FemalePlumber;
        }

        switch (customizationItemSelected)
        {
            case StoreCustomizationButton.ItemType.Outfits:
			case StoreCustomizationButton.ItemType.OutfitsFemale:
                
                if (lastItemClicked.MyBuyableProperties.isPurchased)
                {
                    buyMeCover.Hide(true);
                }
                else
                {
                    buyMeCover.Hide(false);
                }
                playerCustomization.SwitchOutfit(lastItemClicked.outfit, false);
                break;
            case StoreCustomizationButton.ItemType.Tattoos:
                playerCustomization.SwitchTattoo(lastItemClicked.tattooTexture, false);
                break;
            case StoreCustomizationButton.ItemType.Projectiles:
                if (currentProjectilePreview)
                {
                    Destroy(currentProjectilePreview);
                    currentProjectilePreview = null;
                }

                //Show the projectile preview
                if (lastItemClicked.projectilePreviewPrefab)
                {
                    currentProjectilePreview = Instantiate(lastItemClicked.projectilePreviewPrefab, projectileSpawnPoint.position, Quaternion.identity) as GameObject;   
                }
                else
                {
                    // Without a preview prefab the old preview is already destroyed, so the
                    // projectile page shows none.
                    break;
                }

                currentProjectilePreview.transform.parent = projectileSpawnPoint.transform;

                RotateAndPositionProjectile(currentProjectilePreview.transform, lastItemClicked.projectileType);

                currentProjectilePreview.collider.enabled = true;
                currentProjectilePreview.collider.isTrigger = true;

                foreach (Transform childTrans in currentProjectilePreview.GetComponentsInChildren<Transform>())
                {
                    childTrans.gameObject.layer = gameObject.layer;
                }
                break;
        }
	}

    /// <summary>
    /// Starts buying lastItemClicked. With a bucks price it opens either the not-enough-bucks popup
    /// or a yes/no confirmation naming the price, e.g. with 40 bucks a 50-buck item gets the first
    /// and a 30-buck item the second. Items whose bucks price is zero return with no prompt.
    /// </summary>
    private void PurcahseItem()
    {
        Debug.Log("PurchaseItem()");
        // Recorded before the branches, so it is set even when the method returns without a
        // prompt.
        purchaseItemHolder = lastItemClicked.name;

        //Bucks
        if (lastItemClicked.MyBuyableProperties.priceInBucks > 0 && bucks < lastItemClicked.MyBuyableProperties.priceInBucks)
        {
			//need more bucks popup
			popupManager.CreateDollarMoneyPopup("StoreNotEnough", true);
		}
		//Buyable with bucks popup
		else if (lastItemClicked.MyBuyableProperties.priceInBucks > 0)
		{
			popupManager.YesNoPopup("Are You Sure You Want To Buy This Item For " + 
			                        lastItemClicked.MyBuyableProperties.priceInBucks + " " +
			                        GameValues.bucksString+ "?", "Buy Item");
        }
        else
        {
            return;
        }
        currentPopup = CurrentPopup.PurchaseItem;
    }

    /// <summary>
    /// Applies a confirmed purchase of lastItemClicked. Bomb packs add to the bomb count and
    /// discard held and saved projectiles, and are never marked purchased, so they stay buyable;
    /// any other item is marked purchased, saved and equipped. The price is then charged in bucks,
    /// or otherwise in coins.
    /// </summary>
    private void FinishPurchase()
    {
        //Bombs
        if (lastItemClicked.bombCount > 0)
        {
            gameData.IncrementBombs(lastItemClicked.bombCount);
            
            // throw away held items if you bought bombs
            gameData.lastNumberInPants = 0;
            if (gameData.currentGameSaveData != null)
            {
                gameData.currentGameSaveData.projectiles = new List<GameData.SavedProjectileInfo>();
            }
        }
		//This is a buyable item
		else
		{
			lastItemClicked.MyBuyableProperties.isPurchased = true;
	        lastItemClicked.MyBuyableProperties.isPurchasable = false;
	        lastItemClicked.SaveData();
            EquipItem(lastItemClicked);
		}

        //Bucks
        if (lastItemClicked.MyBuyableProperties.priceInBucks > 0)
        {
            // The bucks spend is also reported to the analytics call with the item's uniqueName
            // and counted toward the three spend achievements.
            playerStats.ModifyBuckValue(-lastItemClicked.MyBuyableProperties.priceInBucks, GameValues.ModifiedBuckType.Spent);
			
			//Yerdy Buckets Tracking
			Yerdy.PurchasedItem(
				lastItemClicked.MyBuyableProperties.uniqueName, 
				"Bucks", 
				lastItemClicked.MyBuyableProperties.priceInBucks, 
				false);

			//Yerdy Achievements
			updateSpentBucksAchievement(lastItemClicked.MyBuyableProperties.priceInBucks);
        }
        //Coins
        else
        {
            playerStats.ModifyCoinValue(-lastItemClicked.MyBuyableProperties.priceInCoins);
        }
    }

    /// <summary>
    /// Makes button the page's only equipped item by resetting every button to default first, then
    /// saves the choice for the current category and the last selected buttons. Projectiles store
    /// the ProjectileType name, which addButton compares with prefab names; Powerups have no case
    /// and only reach the final save.
    /// </summary>
    private void EquipItem(StoreItemButton button)
    {
        buyMeCover.Hide(true);

		foreach (StoreItemButton scrollBtn in storeItemButtons)
        {
            scrollBtn.SwitchToDefaultState();
        }
        button.SwitchToEquipedState();

		//Save the changed button for the active customization
        switch (customizationItemSelected)
        {
            case StoreCustomizationButton.ItemType.Outfits:
                gameData.selectedStoreButtons.outfitButton = button.name;
                gameData.currentStoreModel = Outfit.CharacterModel.MalePlumber;
                playerCustomization.SwitchOutfit(button.outfit, true);
                gameData.SaveOutfit(button.name); //should probably save into the charmodel info
                break;
            case StoreCustomizationButton.ItemType.OutfitsFemale:
			Debug.Log("Femal customization item selected");
                gameData.selectedStoreButtons.outfitButton = button.name;
                gameData.currentStoreModel = Outfit.CharacterModel.FemalePlumber;
                playerCustomization.SwitchOutfit(button.outfit, true);
                gameData.SaveFemaleOutfit(button.name); //should probably save into the charmodel info
                break;
            case StoreCustomizationButton.ItemType.Tattoos:
                gameData.selectedStoreButtons.tattooButton = button.name;
                playerCustomization.SwitchTattoo(button.tattooTexture, true);
                gameData.SaveTattooProperties(button.name);
                break;
            case StoreCustomizationButton.ItemType.Projectiles:
                gameData.projectileTypeToSpawn = button.projectileType;
                gameData.selectedStoreButtons.projectileButton = button.projectileType.ToString();
                gameData.SaveProjectile(button.name);
                break;
        }
        gameData.SaveLastSelectedButtons();
	}
	
	/// <summary>
	/// Refreshes the money labels only when a total has changed, and forces Time.timeScale back to
	/// 1 every frame while the store is open.
	/// </summary>
	void LateUpdate ()
    {
        if (coins != playerStats.Coins || bucks != GameValues.GetCurrentBuckAmount())
        {
            UpdateMoneyValues();
        }

        if(Time.timeScale != 1)
            Time.timeScale = 1;
    }
	
    /// <summary>
    /// Coins are truncated to int; only the buck label is written, and coins is kept for
    /// LateUpdate's change test. Each block runs only when its object exists.
    /// </summary>
    private void UpdateMoneyValues()
    {
        if (playerStats)
        {
            coins = (int)playerStats.Coins;
            bucks = GameValues.GetCurrentBuckAmount();

			//Update Labels
            buckButton.Text = HUDPopup.stringForCashValue(bucks);
		}

		if(gameData)
		{
			bombButton.Text = GameValues.GetCurrentBombCount().ToString();
        }
    }

    /// <summary>
    /// Collects the category containers under the bar, takes the first toggle in each, and sizes
    /// the viewable area from the sum of their widths and the first one's height. It then adds them
    /// with CustomizationBarButtonDelegate and scrolls to the middle entry, e.g. index 2 of 5. At
    /// least one container is required, since the height comes from customizationButtons[0].
    /// </summary>
    private void InitializeCustomizationBar()
    {
        UIListItemContainer[] customizationItemsInScene = customizationSelectionBar.gameObject.GetComponentsInChildren<UIListItemContainer>();
        customizationButtons = new UIStateToggleBtn[customizationItemsInScene.Length];
        float totalScrollListWidth = 0;
        for (int a = 0; a < customizationItemsInScene.Length; a++)
        {
            customizationButtons[a] = customizationItemsInScene[a].GetComponentInChildren<UIStateToggleBtn>();
            totalScrollListWidth += customizationButtons[a].width;
        }
        customizationSelectionBar.viewableArea.y = customizationButtons[0].height;
        customizationSelectionBar.viewableArea.x = totalScrollListWidth;
        //Set the customization bar up
        for (int a = 0; a < customizationItemsInScene.Length; a++)
        {
            customizationSelectionBar.AddItem(customizationItemsInScene[a]);
            customizationButtons[a].AddInputDelegate(CustomizationBarButtonDelegate);
        }

        customizationSelectionBar.ScrollToItem(customizationSelectionBar.Items.Count / 2, 0);
    }

    /// <summary>
    /// Shows the saved outfit and tattoo as previews, then builds the preview for the button
    /// matching gameData.projectileTypeToSpawn, searching only the Resources projectile buttons,
    /// not bundles. With no projectile buttons at all the popup is killed.
    /// </summary>
    private void ApplySavedImages()
    {
        playerCustomization.SwitchOutfit(gameData.playerSavedOutfit, false);
        if (gameData.playerSavedTattoo)
        {
            playerCustomization.SwitchTattoo(gameData.playerSavedTattoo, false);
        }
        //This loads all the projectiles from resources
        Object[] legacyBtns = Resources.LoadAll("StoreButtons/Projectiles", typeof(StoreItemButton));
        if (legacyBtns.Length == 0)
        {
            Log.E("COULDNT FIND PROJETILE BUTTONS FROM RESOURCE FOLDER");
            Kill();
            return;
        }

        foreach (StoreItemButton button in legacyBtns)
        {
            //If the button is the active item
            if (button.projectileType == gameData.projectileTypeToSpawn)
            {
                if (currentProjectilePreview)
                {
                    Destroy(currentProjectilePreview);
                    currentProjectilePreview = null;
                }

                currentProjectilePreview = Instantiate(button.projectilePreviewPrefab, projectileSpawnPoint.position, Quaternion.identity) as GameObject;           
                currentProjectilePreview.transform.parent = projectileSpawnPoint.transform;
                RotateAndPositionProjectile(currentProjectilePreview.transform, button.projectileType);

                currentProjectilePreview.collider.enabled = true;
                currentProjectilePreview.collider.isTrigger = true;

                foreach (Transform childTrans in currentProjectilePreview.GetComponentsInChildren<Transform>())
                {
                    childTrans.gameObject.layer = gameObject.layer;
                }
            }
        }
    }

    /// <summary>
    /// Exactly "Yes" finishes the purchase and logs Completed, any other value logs Canceled; both
    /// use purchaseItemHolder as the label, which is then cleared.
    /// </summary>
    public void PromptClicked(string buttonClicked)
    {
        if (buttonClicked == "Yes")
            FinishPurchase();

        if(buttonClicked == "Yes")
        {
			StatsTracking.logEvent("Purchase", "Completed", purchaseItemHolder);
		}
		else
		{
			StatsTracking.logEvent("Purchase", "Canceled", purchaseItemHolder);
		}

        purchaseItemHolder = null;
    }

    /// <summary>
    /// The same amount is checked against each of the three spend achievements.
    /// </summary>
    private void updateSpentBucksAchievement(int amount)
    {
        Achievements.GetInstance().CheckAchievement(Achievements.shop50, amount, false);
		Achievements.GetInstance().CheckAchievement(Achievements.shop250, amount, false);
		Achievements.GetInstance().CheckAchievement(Achievements.shop500, amount, false);
    }
	
    /// <summary>
    /// On close, reloads the saved outfit for the current model, replacing whatever previews set,
    /// and updates the game's clothing. If the projectile type changed while the store was open, it
    /// reloads the pool's projectiles, kills the launcher's current projectile and spawns a new
    /// one. The preselected page is reset to Outfits.
    /// </summary>
    void OnDestroy()
    {
        if (contentDownloader != null) {
            contentDownloader.Dispose();
            contentDownloader = null;
        }

        gameData.playerSavedOutfit = Outfit.LoadSavedOutfit(gameData, gameData.currentModel);

        GameHandler gh = gameHandler;
        if(gh) {
            gh.UpdateClothing();

            if(currentProjectileType != gameData.projectileTypeToSpawn) {
                gh.GetObjectPool.LoadProjectiles();

                if(gh.Launcher.CurrentProjectile != null) {
                    gh.Launcher.CurrentProjectile.Kill();
                }

                gh.Launcher.SpawnProjectile();
            }
        }

        GameData.GetInstance.preselectStorePage = StoreCustomizationButton.ItemType.Outfits;
    }

    /// <summary>
    /// Releases the content downloader as OnDestroy also does; the null check keeps a second
    /// release from running.
    /// </summary>
    protected override void OnKill()
    {
        if (contentDownloader != null) {
            contentDownloader.Dispose();
            contentDownloader = null;
        }
    }

    /// <summary>
    /// Positions the buttons into container.
    /// </summary>
    /// <returns>The container holding the buttons.</returns>
    /// <param name="buttonOne">Button one.</param>
    /// <param name="buttonTwo">Button two.</param>
    UIListItemContainer PositionButtonsIntoContainer(StoreItemButton buttonOne, StoreItemButton buttonTwo)
    {
        // A new container at the origin holds one column: buttonOne sits above its centre and
        // buttonTwo below, each offset by half its height plus verticalSpacingBetweenButtons. With
        // height 0.5 and spacing 0.03 they land at y = 0.28 and -0.28. Either argument may be
        // null; addButton passes null for a lone last button.
        UIListItemContainer container = new GameObject("ButtonContainer").AddComponent<UIListItemContainer>();
        container.transform.position = Vector3.zero;
        container.transform.localPosition = Vector3.zero;

        if(buttonOne)
        {
        	container.MakeChild(buttonOne.gameObject);
        }
        
        if(buttonTwo)
		{
			container.MakeChild(buttonTwo.gameObject);   
        }
    

        if (buttonOne)
        {
            buttonOne.transform.localPosition = new Vector3(0,
                                                            buttonOne.Button.height / 2 + verticalSpacingBetweenButtons,
                                                            0);
        }
        if (buttonTwo)
        {
            buttonTwo.transform.localPosition = new Vector3(0,
                                                            - (buttonTwo.Button.height / 2 + verticalSpacingBetweenButtons),
                                                            0);
        }

		return container;
    }

    /// <summary>
    /// Places, rotates and scales a preview under the spawn point with fixed per-type values and
    /// adds a Rotate component; BottleCap, SeaShell and Quarter turn on Z, Peanut and Strawberry on
    /// Y, the rest on Rotate's default axis. Strawberry keeps its prefab scale, and unknown types
    /// are only logged.
    /// </summary>
    private void RotateAndPositionProjectile(Transform projectile, ProjectileType type)
    {
        Debug.LogError("Calling RotateAndPositionProjectile for " + projectile.name + " of type " + type);
        switch (type)
        {
            case ProjectileType.BottleCap:
                projectile.localPosition = new Vector3(-.08f, -.01f, .035f);
                projectile.localRotation = Quaternion.Euler(new Vector3(79.46f, 94.9f, 253.3f));
                projectile.localScale = new Vector3(.44f, .44f, .44f);
                projectile.gameObject.AddComponent<Rotate>();
                projectile.gameObject.GetComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Z;
                break;
            case ProjectileType.SeaShell:
                projectile.localPosition = new Vector3(-.08f, -.01f, .035f);
                projectile.localRotation = Quaternion.Euler(new Vector3(79.46f, 94.9f, 253.3f));
                projectile.localScale = new Vector3(.044f, .044f, .044f);
                projectile.gameObject.AddComponent<Rotate>();
                projectile.gameObject.GetComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Z;
                break;
            case ProjectileType.GolfBall:
                projectile.localPosition = new Vector3(-.07f, .01f, .02f);
                projectile.localRotation = Quaternion.Euler(new Vector3(18.7f, 24.5f, .01f));
                projectile.localScale = new Vector3(.45f, .45f, .45f);
                projectile.gameObject.AddComponent<Rotate>();
                break;
            case ProjectileType.MiniSoccerBall:
                projectile.localPosition = new Vector3(0, .09f, .14f);
                projectile.localRotation = Quaternion.Euler(new Vector3(337.51f, 239.17f, 312.54f));
                projectile.localScale = new Vector3(.31f, .31f, .31f);
                projectile.gameObject.AddComponent<Rotate>();
                break;
            //Power up projectiles
            case ProjectileType.BouncyBall:
                projectile.localPosition = new Vector3(-.06f, .01f, .04f);
                projectile.localRotation = Quaternion.Euler(new Vector3(6.27f, 57.02f, 36.11f));
                projectile.localScale = new Vector3(.45f, .45f, .45f);
                projectile.gameObject.AddComponent<Rotate>();
                break;
            case ProjectileType.IceCube:
                projectile.localPosition = new Vector3(-.1f, 0, 0);
                projectile.localRotation = Quaternion.Euler(new Vector3(5.95f, 39.91f, 30.91f));
                projectile.localScale = new Vector3(.48f, .48f, .48f);
                projectile.gameObject.AddComponent<Rotate>();
                break;
            case ProjectileType.Nut:
                projectile.localPosition = new Vector3(-.07f, -.01f, -.01f);
                projectile.localRotation = Quaternion.Euler(new Vector3(350.13f, 13.02f, 49.65f));
                projectile.localScale = new Vector3(.36f, .36f, .36f);
                projectile.gameObject.AddComponent<Rotate>();
                break;
            case ProjectileType.Peanut:
                projectile.localPosition = new Vector3(-.08f, .01f, 0);
                projectile.localRotation = Quaternion.Euler(new Vector3(4.93f, 22.6f, 196.94f));
                projectile.localScale = new Vector3(.39f, .39f, .39f);
                projectile.gameObject.AddComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Y;
                break;
            case ProjectileType.Quarter:
                projectile.localPosition = new Vector3(-.08f, -.01f, .035f);
                projectile.localRotation = Quaternion.Euler(new Vector3(79.46f, 94.9f, 253.3f));
                projectile.localScale = new Vector3(.44f, .44f, .44f);
                projectile.gameObject.AddComponent<Rotate>();
                projectile.gameObject.GetComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Z;
                break;
            case ProjectileType.Strawberry:
                projectile.localPosition = new Vector3(-.09f, .067f, 0);
                projectile.localRotation = Quaternion.Euler(new Vector3(8.89f, 345.8f, 342));
                projectile.gameObject.AddComponent<Rotate>().axisToRotateOn = Rotate.AxisToRotateOn.Y;
                break;
            default:
                Debug.LogError("Rotation code not added for object of type " + type);
                break;
        }
    }
	
	/// <summary>
	/// Handle downloadable content
	/// </summary>
    private void OnDownloadProgress(float progress) {
        // progress is a fraction; 0.374 shows as 37% because the cast truncates. Setting
        // downloadingContent keeps LoadButtons off the bundle file during the download.
        string str = "Downloading new content... " + ((int)(progress*100)) + "%";
        downloadingContent = true;
        popupManager.ShowLoadingPopup(str);
    }

    /// <summary>
    /// Each outcome clears downloadingContent and rebuilds the current page, so LoadButtons now
    /// reads the bundle file if present. New content keeps the downloader until OnDestroy or
    /// OnKill; the no-content and failed handlers release it at once, and the failed handler does
    /// not save the check time.
    /// </summary>
    private void OnNewContent() {
        popupManager.HideLoadingPopup();
        downloadingContent = false;
        SwitchCustomizationItemMenu(customizationItemSelected);
        GameValues.SaveLastDlcTime();
    }

    private void OnNoNewContent() {
        popupManager.HideLoadingPopup();
        downloadingContent = false;
        SwitchCustomizationItemMenu(customizationItemSelected);
        if (contentDownloader != null) {
            contentDownloader.Dispose();
            contentDownloader = null;
        }

        GameValues.SaveLastDlcTime();
    }

    private void OnContentFailed(string error) {
        popupManager.HideLoadingPopup();
        downloadingContent = false;
        SwitchCustomizationItemMenu(customizationItemSelected);
        if (contentDownloader != null) {
            contentDownloader.Dispose();
            contentDownloader = null;
        }
    }
	
	/// <summary>
	/// At most one popover exists at a time; ShowPopover refuses another while this is set, and
	/// page switches abort it.
	/// </summary>
	private StorePopupPopover currentPopover;
	
	/// <summary>
	/// Columns visible at once; paging, prev/next enablement and LoadButtons' paging decision all
	/// use it.
	/// </summary>
	private int selectedItemScrollListColsPerPage = 3;
	
	/// <summary>
	/// Loads the prefab from Resources/Popups/StorePopupPopovers/&lt;popoverName&gt; and shows it
	/// through the prefab overload.
	/// </summary>
	public StorePopupPopover ShowPopover(string popoverName)
	{
		StorePopupPopover popoverPrefab = Resources.Load("Popups/StorePopupPopovers/" + popoverName,
		                                           typeof(StorePopupPopover)) as StorePopupPopover;
		return ShowPopover(popoverPrefab);
	}
	
	/// <summary>
	/// Returns null and shows nothing while another popover is open; the new one sits at the
	/// destination's origin, and accept, cancel and abort all route to ClosePopover.
	/// </summary>
	public StorePopupPopover ShowPopover(StorePopupPopover popoverPrefab)
	{
		if(currentPopover != null)
		{
			return null;
		}
		
		StorePopupPopover popover = Instantiate(popoverPrefab) as StorePopupPopover;
		popover.gameObject.transform.parent = popoverDestination;
		popover.gameObject.transform.localPosition = Vector3.zero;
		popover.AddAcceptButtonAction(ClosePopover);
		popover.AddCancelButtonAction(ClosePopover);
		popover.AddAbortAction(ClosePopover);
		
		currentPopover = popover;
		return popover;
	}
	
	/// <summary>
	/// Destroys whichever popover is current, whatever the argument, freeing the slot for the next
	/// one.
	/// </summary>
	public void ClosePopover(StorePopupPopover popover)
	{
		if(currentPopover != null)
		{
			Destroy(currentPopover.gameObject);
			currentPopover = null;
		}
	}

    /// <summary>
    /// addButton reassigns priceList from FetchPrices.GetData for each button it builds, so a
    /// dictionary set here is replaced on the next page build.
    /// </summary>
    public void SetPriceList(Dictionary<string,int> newDictionary)
    {
        priceList = newDictionary;
    }
}	
