using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// List of items in the store, loaded from StoreItems folder (or where the object is pointing to)
/// </summary>
public class ItemsList : MonoBehaviour {
	
	/// <summary>
	/// UIScrollList on this object; each of its entries is a container holding one or two buttons
	/// stacked vertically.
	/// </summary>
	private UIScrollList itemScrollList;
	
	private int selectedItemScrollListNumOfCols;
	/// <summary>
	/// Number of two-button columns visible at once. The arrows and paging are measured against it.
	/// </summary>
	private int selectedItemScrollListColsPerPage = 3;
	
	public ItemButton itemButtonPrefab;
	public UIButton prevPageButton;
	public UIButton nextPageButton;	
	
	public float verticalSpacingBetweenButtons = .03f;
	
	public CategoryList categoryList;
	
	/// <summary>
	/// store items read in from Resources folder
	/// </summary>
	private List<StoreItem> storeItems;
	/// <summary>
	/// UI buttons that have been instantiated and are in the UIScrollList
	/// </summary>
	private List<ItemButton> storeItemButtons;
	
	
	private CategoryButton currentCategory;
	private StoreManager storeManager;
	
	private ContentDownloader contentDownloader;
	
	/// <summary>
	/// While true, LoadButtons skips the downloaded bundle, so a category opened meanwhile lists
	/// built-in items only.
	/// </summary>
	private bool downloadingContent = false;
	
	
	private float lastDownloadTime = 0;
	void Awake() {
	}
	void Start () {
		storeManager = StoreManager.instance;
		itemScrollList = GetComponent<UIScrollList>();
		prevPageButton.AddInputDelegate(PrevPageButtonDelegate);
		nextPageButton.AddInputDelegate(NextPageButtonDelegate);

		Debug.LogError(AspectRatio.GetNearest());
		switch (AspectRatio.GetNearest()) {
			case (AspectRatio.DeviceRatio.iPhone5Tall):
				itemScrollList.extraEndSpacing = .5f;
				break;

			case (AspectRatio.DeviceRatio.iPhoneTall):
				itemScrollList.extraEndSpacing = .0f;
				break;

			case (AspectRatio.DeviceRatio.iPadTall):
				itemScrollList.extraEndSpacing = -.5f;
				break;
		}


		// The downloader is only created when DLC is on and the network is reachable.
		// downloadingContent is raised before the check starts so categories loaded in the
		// meantime do not read the bundle.
		if (storeManager.DLC_ENABLED() && Application.internetReachability != NetworkReachability.NotReachable) { //only load DLC if, ummm... DLC is enabled
			contentDownloader = new ContentDownloader(this.gameObject, storeManager.DLC_CLOUD_BUCKET());
			contentDownloader.Downloading += OnDownloadProgress;
			contentDownloader.NewContent += OnNewContent;
			contentDownloader.NoNewContent += OnNoNewContent;
			contentDownloader.Failed += OnContentFailed;
			downloadingContent = true;
			contentDownloader.CheckForNewContent();
		}
		
		categoryList.SwitchToDefaultCategory();
	}

	void Update () {
		DisableScrollButtonsIfNecessary();
	}
	
	public void LoadItemsForCategory(CategoryButton category) {
		//set the current category, so that we can reload if necessary
		currentCategory = category;
		
		// Clearing with true destroys the old containers and buttons before the coroutine refills
		// the list.
		itemScrollList.ClearList(true);
		itemScrollList.PositionItems();
		// Only one load runs: an earlier one still waiting on its bundle is stopped.
		StopCoroutine("LoadButtons");
		StartCoroutine("LoadButtons", category);
	}
	
	public void DestroyButtons() {
		categoryList.DestroyButtons();
		itemScrollList.ClearList(true);
	}
	
	IEnumerator LoadButtons(CategoryButton category) {
		//items and itemButtons should only be re-created, when this method is mehtod is called
		storeItems = new List<StoreItem>();
		storeItemButtons = new List<ItemButton>();
		
		
		Object[] builtInItems = Resources.LoadAll(storeManager.STORE_ROOT_PATH() + category.categoryType, typeof(StoreItem));
		foreach(Object loadedStoreItemObj in builtInItems) {
			storeItems.Add((StoreItem)loadedStoreItemObj);
		}
		
		Debug.Log("DLC content available");
		storeManager.dialog.ShowNoButtons("Loading", "Loading...");
		// Downloaded items for a category live in one bundle named after the category type, under
		// the content path.
		string fullPath = ContentDownloader.GetContentPath() + "/" + storeManager.STORE_ROOT_PATH() + category.categoryType.ToString() + ".assetbundle";
		
		if(File.Exists(fullPath) && !downloadingContent) {
			AssetBundle bundle = null;
			// Bundles are cached by full path, so reopening a category reuses the bundle already
			// loaded instead of creating it a second time.
			if(!GameValues.bundles.ContainsKey(fullPath)) {
				Debug.Log("Loading " + fullPath);
				FileStream fs = new FileStream(fullPath, FileMode.Open);
				byte[] data = new byte[fs.Length];
				fs.Read(data, 0, data.Length);
				fs.Close();
				
				AssetBundleCreateRequest request = AssetBundle.CreateFromMemory(data);
				
				// Yields one frame at a time until the bundle is built from the bytes read above.
				while (!request.isDone) {
					yield return 0;
				} 
				
				bundle = request.assetBundle;
	
				GameValues.bundles.Add(fullPath, bundle);
			} else {
				bundle = GameValues.bundles[fullPath];
			}
			
			if(bundle == null) { 
				Debug.LogError("File '" + Path.GetFileName(fullPath) + "' is not an asset bundle");
			} else {
				Object[] objects = bundle.LoadAll(typeof(StoreItem));
				foreach(StoreItem button in objects) {
					if(button != null) {
						Debug.Log("Adding downloaded button: " + button.name);
						storeItems.Add(button);
					}
				}
			}
		} else {
			Debug.Log("Already loading (loading=" + downloadingContent + ") or path invalid: " + fullPath);
			storeManager.dialog.Hide();
		}
		
		lastDownloadTime = Time.time;
		
		// The loading dialog is hidden on every path before the buttons are built.
		storeManager.dialog.Hide();
		AddButtonsToList();
	}
	
	private void AddButtonsToList() {
		if(storeItems == null) {
			return;
		}

		//sort store items (on Price)
		storeItems.Sort();
		// halfCount is count/2 rounded up. With 5 sorted items a..e, the result is a,d,b,e,c,
		// which pairs into containers (a,d),(b,e),(c): the top row reads a,b,c and the bottom row
		// d,e, so sorted order runs along each row.
		storeItems = InterlaceStoreItems(storeItems);
		
		int currentStoreItemNum = 0;
		ItemButton lastButton = null;
		ItemButton defaultButton = null;
		ItemButton equippedButton = null;

		foreach (StoreItem item in storeItems) {
			ItemButton itemButton = Instantiate(itemButtonPrefab) as ItemButton;
			itemButton.name = item.name;
			itemButton.InitWith(item, this);
			storeItemButtons.Add(itemButton);
			if (item.isDefault) {
				defaultButton = itemButton;
			}
			if(storeManager.isEquipped(item)) {
				equippedButton = itemButton;
			}
			
			//if current index is odd
			if (currentStoreItemNum % 2 != 0) {
				//Each container should only care about vertical alignment, since horizontal is scrollable
				UIListItemContainer buttonsContainer = PositionButtonsIntoContainer(lastButton, itemButton);
				//place the container - this will call PositionItems
				itemScrollList.AddItem(buttonsContainer);
			}
		 	//if current index is even && last item
			else if (currentStoreItemNum+1 >= storeItems.Count) {
				// An even index that is also last has no partner, so it gets a container of its
				// own on the top row. For example, 5 items give containers (0,1), (2,3), (4).
				UIListItemContainer buttonsContainer = PositionButtonsIntoContainer(itemButton, null);
				//place the container - this will call PositionItems
				itemScrollList.AddItem(buttonsContainer);
			}
			// Kept so the next odd index can pair with it as the top button.
			lastButton = itemButton;
			// add 1
			++currentStoreItemNum;
		}
		
		//fake setting the default button equipped
		if (equippedButton) {
			// An equipped item takes priority over the default. The default is only marked when it
			// is equipable and nothing of its type is equipped.
			equippedButton.SetSelected();
		} else if (defaultButton && defaultButton.storeItem is EquipableItem) {
			EquipableItem item = (EquipableItem)defaultButton.storeItem;
			if(storeManager.GetEquippedItemOfType(item.equipType()) == null) { //if nothing of this type is equipped, set the default as equipped
				defaultButton.SetSelected();
			}
		}
		
		EnableDisableScrollArrows(storeItems);
	}
	
	public void UpdateAffordability() {
		if (storeItemButtons != null) {
			foreach (ItemButton currentButton in storeItemButtons) {
				currentButton.UpdateAffordability();
			}
		}
	}
	
	private void EnableDisableScrollArrows(List<StoreItem> storeItems) {
		//divide by number of buttons per row (2)
		selectedItemScrollListNumOfCols = storeItems.Count / 2;
		// %2 rows means we need an additionally row
		if (storeItems.Count % 2 == 1) {
			// Columns are count/2 rounded up, so 7 items give 4 columns.
			selectedItemScrollListNumOfCols++; 
		}
		
		// Everything fits on one page of 3 columns, so both arrows are hidden.
		if (selectedItemScrollListNumOfCols <= selectedItemScrollListColsPerPage) {
			prevPageButton.gameObject.SetActiveRecursively(false);
			nextPageButton.gameObject.SetActiveRecursively(false);
			
			//if cols is eaxctly 3, scroll to first button, because it doesn't scroll automatically
			if (selectedItemScrollListNumOfCols == selectedItemScrollListColsPerPage) {
				itemScrollList.ScrollToItem(1,0);
			}
		} else {
			prevPageButton.gameObject.SetActiveRecursively(true);
			nextPageButton.gameObject.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// Interlaces the store items so that they will show up in 2 rows
	/// </summary>
	/// <returns>
	/// The store items.
	/// </returns>
	/// <param name='btns'>
	/// Btns.
	/// </param>
	/// <remarks>
	/// array.length = 6
	/// 
	/// step1: [0,1,2][3,4,5]
	/// step2: [0,3],[1,4],[2,5]
	/// step3: [0,3,1,4,2,5]
	/// </remarks>
	private List<StoreItem> InterlaceStoreItems(List<StoreItem> btns) {
		List<StoreItem> list1 = new List<StoreItem>();
		List<StoreItem> list2 = new List<StoreItem>();

		// The first half gets the extra item when the count is odd. An empty list returns an empty
		// list.
		int halfCount = (btns.Count/2) + (btns.Count%2);
		
		// divide array into 2 equal size arrays
		// first array gets odd numbers as well
		for (int i = 0; i < btns.Count; i++) {
			if (i < halfCount) {
				list1.Add(btns[i]);
			} else {
				list2.Add(btns[i]);
			}
		}
		
		// combine list1 and list 2 to form one new list
		List<StoreItem> newList = new List<StoreItem>();
		for (int i = 0; i < list1.Count; i++) {
			newList.Add(list1[i]);
			if (i < list2.Count) {
				newList.Add(list2[i]);
			}
		}
		
		return newList;
	}
	

	private UIListItemContainer PositionButtonsIntoContainer(ItemButton buttonOne, ItemButton buttonTwo) {
		UIListItemContainer itembtns = new GameObject("ButtonContainer").AddComponent<UIListItemContainer>();
		//don't touch the x position, let the container move that
		itembtns.transform.position = Vector3.zero;
		itembtns.transform.localPosition = Vector3.zero;
		if(buttonOne) 
			itembtns.MakeChild(buttonOne.gameObject);
		if(buttonTwo) 
			itembtns.MakeChild(buttonTwo.gameObject);
		
		// The first button sits above the container's centre and the second below it. Each is
		// offset by half its height plus the spacing, leaving twice the spacing between them.
		if(buttonOne) 
			buttonOne.transform.localPosition = new Vector3(0, (buttonOne.button.height/2)+verticalSpacingBetweenButtons, 0);
		if(buttonTwo) 
			buttonTwo.transform.localPosition = new Vector3(0, -(buttonTwo.button.height/2)-verticalSpacingBetweenButtons, 0);
		
		return itembtns;
	}
	
	
	
	/// <summary>
	/// Runs every frame. Within 5% of either end the matching arrow is disabled, and both stay
	/// disabled when all columns fit on one page.
	/// </summary>
	private void DisableScrollButtonsIfNecessary() {
		//if scrolled to end, than disable prev button
		prevPageButton.enabled = (itemScrollList.ScrollPosition > 0.05f && selectedItemScrollListNumOfCols > selectedItemScrollListColsPerPage);
		nextPageButton.enabled = (itemScrollList.ScrollPosition < 0.95f && selectedItemScrollListNumOfCols > selectedItemScrollListColsPerPage);
	}
	
	private void PrevPageButtonDelegate(ref POINTER_INFO pointer) {
		// Paging is ignored while the store dialog is up, such as during loading.
		if (storeManager.dialog.gameObject.active) {
			return;
		}
		if(pointer.evt == GameValues.buttonPressedType) {
			StartCoroutine(PageButtonScroll(-1));
		}
	}
	
	private void NextPageButtonDelegate(ref POINTER_INFO pointer) {
		if (storeManager.dialog.gameObject.active) {
			return;
		}
		if(pointer.evt == GameValues.buttonPressedType) {
			StartCoroutine(PageButtonScroll(1));
		}
	}
	
	/// <summary>
	/// Pages Button move to next row in list
	/// </summary>
	private IEnumerator PageButtonScroll(int pages) {
		//2.25 iPhone --- 3 iPad
		float numOfPages = (float)selectedItemScrollListNumOfCols/(float)selectedItemScrollListColsPerPage;
		float pageWidth = 1/Mathf.Ceil(numOfPages);
		

		//we have to get realative item # based on current position, so we need to get the current position
		float currentPos = itemScrollList.ScrollPosition;
		// For example, 8 columns at 3 per page give numOfPages 2.67. At scroll position 0.5 the
		// current page is 1, so Next targets page 2 and item 2*3+1 = 7, the last of 8 containers.
		int currentPage = (int)(currentPos*numOfPages);
		//test to make sure we not at last index (when we add pages, we might overshoot the total # so just set to last index
		if(currentPage >= Mathf.Ceil(numOfPages)) {
			currentPage = (int)Mathf.Ceil(numOfPages)-1;
		}
		
		int nextPage = currentPage + pages;
		
		//seems we can just use and Item and since all items are the same width (shouldn't they all be?)
		int item = (nextPage*selectedItemScrollListColsPerPage)+1;
		// Clamped into the range of containers, so Prev from page 0 (item -2) goes to 0 and paging
		// past the end stops at the last one.
		if(item >= itemScrollList.Items.Count) {
			item = itemScrollList.Items.Count-1;
		}
		if(item < 0) {
			item = 0;
		}
		itemScrollList.ScrollToItem(item, .5f);
		
		//UI goes away on ios because we are too busy moving?
		yield return new WaitForSeconds(.05f);
	}
	
	private void OnDownloadProgress(float progress) {
		// progress runs from 0 to 1 and is truncated to a whole percent, so 0.456 shows 45%.
		string text = "Downloading new content... " + ((int)(progress*100)) + "%";
		downloadingContent = true;
		storeManager.dialog.ShowNoButtons("Loading", text);
	}
	
	private void OnNewContent() {
		storeManager.dialog.Hide();
		downloadingContent = false;
		// Reloads the category the player is on now that downloadingContent is false, so the
		// bundle is read and its items are listed.
		LoadItemsForCategory(currentCategory);
	}
	
	private void OnNoNewContent() {
		storeManager.dialog.Hide();
		downloadingContent = false;
		
		if (contentDownloader!= null) {
			// With nothing new the downloader is no longer needed. The field is nulled so the
			// disposed instance is not touched again.
			contentDownloader.Dispose();
			contentDownloader = null;
		}
	}
	
	private void OnContentFailed(string error) {
		Debug.Log("DLC content failed, hide loading dialog");
		storeManager.dialog.Hide();
		downloadingContent = false;
		
		Debug.Log("DLC content failed, add local buttons to list");
		
		Debug.Log("DLC content failed, dispose contentDownloder if exists");
		if (contentDownloader != null) {
			Debug.Log("DLC content failed, dispose contentDownloder");
			contentDownloader.Dispose();
			contentDownloader = null;
		}
		
	}
}
