/*
 * Shows the two-character picker, gives both portraits the theme of the level already chosen, and
 * on a pick writes the chosen model and outfit into the shared GameData. Initialize must run
 * first: it registers the button handlers, fetches GameData and stores the scene flag that both
 * the portrait choice and SwitchOutfit read. A handled character tap, or skipStraightToDefault,
 * sets plumberClicked and then runs SwitchOutfit, Kill and the caller's delegate in that order.
 * Only the first pick after each Initialize goes through. Cancel only hides the popup and never
 * calls the delegate.
 */
using UnityEngine;

public class ChoosePlumberPopup : MonoBehaviour {

	public UIButton normButton = null;
	public UIButton bettyButton = null;
	
	public UIButton cancelButton = null;
	
	public SimpleSprite femaleSprite;
	public SimpleSprite maleSprite;
	
	private GameData gameData;
	
	/// <summary>
	/// Resources paths for the female portrait: one regular and one per themed level. Initialize
	/// loads one of them based on levelNameToLoad.
	/// </summary>
	public string femaleReg = "Textures/ChooseChar/female";
	public string femaleIT = "Textures/ChooseChar/female_it";
	public string femaleSanta = "Textures/ChooseChar/female_santa"; 
	public string femaleBeach = "Textures/ChooseChar/female_beach";
	public string femaleGarden = "Textures/ChooseChar/female_gardener";
	public string femaleGolf = "Textures/ChooseChar/female_golf"; 
	
	public string maleReg = "Textures/ChooseChar/male";
	public string maleIT = "Textures/ChooseChar/outfit_it";
	public string maleSanta = "Textures/ChooseChar/outfit_santa";
	public string maleBeach = "Textures/ChooseChar/male_beach";
	public string maleGarden = "Textures/ChooseChar/male_gardener";
	public string maleGolf = "Textures/ChooseChar/male_golf"; 
	
	public string femaleHalloween = "Textures/ChooseChar/female_halloween";

	public string maleHalloween = "Textures/ChooseChar/male_halloween";
	
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Callback run after a character is picked and the popup is already hidden. The cancel button
	/// does not run it.
	/// </summary>
	public delegate void PlumberPickedAction();
	public PlumberPickedAction plumberPickedDelegate;
	
	/// <summary>
	/// True when the player chose the level before this popup. When false, every theme check fails,
	/// so the regular portraits and the saved or default outfits are used.
	/// </summary>
	private bool sceneAlreadyPicked;
	
	/// <summary>
	/// Allows only one pick per Initialize. It is reset to false there and set by the first handled
	/// pick.
	/// </summary>
	private bool plumberClicked;
	
	/// <summary>
	/// Example: with sceneAlreadyPicked true and levelNameToLoad equal to GameValues.beachLevel,
	/// the femaleBeach and maleBeach textures are loaded. With sceneAlreadyPicked false, the final
	/// branch loads femaleReg and maleReg whatever the level is.
	/// </summary>
	public void Initialize(bool sceneAlreadyPicked, PlumberPickedAction del, bool skipStraightToDefault = false)
	{
		plumberPickedDelegate = del;
		plumberClicked = false;
		
		this.sceneAlreadyPicked = sceneAlreadyPicked;
		// Reactivates the popup, which Kill and MainMenu.Awake deactivate, before its buttons and
		// sprites are used.
		gameObject.SetActiveRecursively(true);
		name = GetType().ToString();
		
		normButton.AddInputDelegate(NormButtonDelegate);
		bettyButton.AddInputDelegate(BettyButtonDelegate);
		cancelButton.AddInputDelegate(CancelButtonDelegate);
		
		gameData = GameData.GetInstance;
		
		// PlayerCustomization must sit on this same GameObject. It receives GameData here, before
		// SwitchOutfit later calls SwitchSavedOutfit on it.
		PlayerCustomization pc = GetComponent<PlayerCustomization>();			//Switch to saved Characters
		pc.SetGameData(gameData);
		
		Debug.Log ("Scene already picked: " + sceneAlreadyPicked + ", scene to load: " + gameData.levelNameToLoad);
		
		if (sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.xmasLevel) {
			femaleSprite.SetTexture((Texture2D)Resources.Load(femaleSanta));
			maleSprite.SetTexture((Texture2D)Resources.Load(maleSanta));
		} else if (sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.officeLevel) {
			femaleSprite.SetTexture((Texture2D)Resources.Load(femaleIT));
			maleSprite.SetTexture((Texture2D)Resources.Load(maleIT));
		} else if (sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.beachLevel) {
			femaleSprite.SetTexture((Texture2D)Resources.Load(femaleBeach));
			maleSprite.SetTexture((Texture2D)Resources.Load(maleBeach));
		} else if (sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.gardenLevel) {
			femaleSprite.SetTexture((Texture2D)Resources.Load(femaleGarden));
			maleSprite.SetTexture((Texture2D)Resources.Load(maleGarden));
		} else if (sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.golfLevel) {
			femaleSprite.SetTexture((Texture2D)Resources.Load(femaleGolf));
			maleSprite.SetTexture((Texture2D)Resources.Load(maleGolf));
		} else if(sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.halloweenLevel) {
			femaleSprite.SetTexture((Texture2D)Resources.Load(femaleHalloween));
			maleSprite.SetTexture((Texture2D)Resources.Load(maleHalloween));

		} else {
			femaleSprite.SetTexture((Texture2D)Resources.Load(femaleReg));
			maleSprite.SetTexture((Texture2D)Resources.Load(maleReg));
		}
		
		// Picks the male character without waiting for input, using the same steps as
		// NormButtonDelegate.
		if(skipStraightToDefault)
		{
			if(plumberClicked)
			{
				return;
			}
			
			plumberClicked = true;
			
			Debug.Log("ChoosePlumberPopup: skipping straight to default");
			gameData.preselectStorePage = StoreCustomizationButton.ItemType.Outfits;
			SwitchOutfit(Outfit.CharacterModel.MalePlumber);
			// Kill runs before the delegate, so the popup is already hidden when the caller begins
			// loading the level.
			Kill();
			if (plumberPickedDelegate != null)
 			{
				Debug.Log("ChoosePlumberPopup: call plumberPickedDelegate delegate");
				plumberPickedDelegate();
 			}
		}
	}
	
	/// <summary>
	/// Acts only on TAP events. The male pick also preselects the Outfits page of the store.
	/// </summary>
	void NormButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if(plumberClicked)
			{
				return;
			}
			
			plumberClicked = true;
			
			Debug.Log("ChoosePlumberPopup: male clicked");
			
			
			gameData.preselectStorePage = StoreCustomizationButton.ItemType.Outfits;
			SwitchOutfit(Outfit.CharacterModel.MalePlumber);
			Kill();
			if (plumberPickedDelegate != null)
 			{
				Debug.Log("ChoosePlumberPopup: call plumberPickedDelegate delegate");
				plumberPickedDelegate();
 			}
		}
	}
	
	void BettyButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if(plumberClicked)
			{
				return;
			}
			
			plumberClicked = true;
			
			Debug.Log("ChoosePlumberPopup: female clicked");
			// The female pick preselects the female outfits page of the store instead of the male
			// one.
			gameData.preselectStorePage = StoreCustomizationButton.ItemType.OutfitsFemale;
			SwitchOutfit(Outfit.CharacterModel.FemalePlumber);
			Kill();
			if (plumberPickedDelegate != null)
 			{
				Debug.Log("ChoosePlumberPopup: call plumberPickedDelegate delegate");
				plumberPickedDelegate();
 			}
		}
	}
	
	/// <summary>
	/// Finds the outfit item for the chosen model and applies it. The name is the themed default
	/// when the level was picked first; otherwise it is the name saved in PlayerPrefs, or the
	/// model's default. Example: male, no scene picked and no saved key loads "StoreItems/Outfits/"
	/// plus GameValues.defaultOutfit.
	/// </summary>
	void SwitchOutfit (Outfit.CharacterModel model)
	{
		
		gameData.currentModel = model;
		// Folder for male items. The female branch replaces it further down, after the name has
		// been chosen.
		string path = "StoreItems/Outfits/";
		
		string storeButtonName = null;
		
		Debug.Log ("Switching outfit");
		if (model == Outfit.CharacterModel.MalePlumber) {
			gameData.currentStoreModel = Outfit.CharacterModel.MalePlumber;
			
			if (sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.officeLevel)
			{
				storeButtonName = GameValues.defaultITTMaleOutfit;
			}
			else if(sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.xmasLevel)
			{
				storeButtonName = GameValues.defaultXmasMaleOutfit;
			}
			else if(sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.beachLevel)
			{
				storeButtonName = GameValues.defaultBeachMaleOutfit;
			}
			else if(sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.gardenLevel)
			{
				storeButtonName = GameValues.defaultGardenMaleOutfit;
			}
			else if(sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.golfLevel)
			{
				storeButtonName = GameValues.defaultGolferMaleOutfit;
			} else if (sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.halloweenLevel) {
				storeButtonName = GameValues.defaultHalloweenMaleOutfit;
			}
			else
			{
				storeButtonName = GameValues.defaultOutfit;
				// A saved outfit name overrides the default only outside the themed levels.
				if(PlayerPrefs.HasKey(GameValues.nameOutfit))
				{
					
					storeButtonName = PlayerPrefs.GetString(GameValues.nameOutfit);
				
				}
				
			}
		} else {
			gameData.currentStoreModel = Outfit.CharacterModel.FemalePlumber;
			
			if (sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.officeLevel)
			{
				storeButtonName = GameValues.defaultITTFemaleOutfit;
			}
			else if(sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.xmasLevel)
			{
				storeButtonName = GameValues.defaultXmasFemaleOutfit;
			}
			else if(sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.beachLevel)
			{
				storeButtonName = GameValues.defaultBeachFemaleOutfit;
			}
			else if(sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.gardenLevel)
			{
				storeButtonName = GameValues.defaultGardenFemaleOutfit;
			}
			else if(sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.golfLevel)
			{
				storeButtonName = GameValues.defaultGolferFemaleOutfit;
			} 
			else if (sceneAlreadyPicked && gameData.levelNameToLoad == GameValues.halloweenLevel)
			{
				storeButtonName = GameValues.defaultHalloweenFemaleOutfit;
			}
			else
			{
				storeButtonName = GameValues.defaultOutfitFemale;
				if(PlayerPrefs.HasKey(GameValues.nameOutfitFemale))
				{
					
					storeButtonName = PlayerPrefs.GetString(GameValues.nameOutfitFemale);
				
				}
				
			}
			
			path = "StoreItems/OutfitsFemale/";
		}
		
		
		
		Debug.Log (" outfit switched to: " + storeButtonName);
		
		// If no asset matches the name, for example a saved name with no matching item, it falls
		// back to the model's default in the same folder.
		OutfitItem storeButton = (OutfitItem)Resources.Load (path + storeButtonName, typeof(OutfitItem));
		
		if (storeButton == null)
		{
			if(model == Outfit.CharacterModel.MalePlumber)
			{
				storeButton = (OutfitItem)Resources.Load (path + GameValues.defaultOutfit, typeof(OutfitItem));
			}
			else
			{
				storeButton = (OutfitItem)Resources.Load (path + GameValues.defaultOutfitFemale, typeof(OutfitItem));
			}
		}
		
		Debug.LogError (" After storebutton load, storebutton null?: " + (storeButton == null) + ", path was: " + path + GameValues.defaultOutfit);
		
		// Stops before touching PlayerCustomization or the selected store button if neither the
		// item nor its outfit loaded. currentModel and currentStoreModel have already been written
		// by this point.
		if (storeButton == null || storeButton.GetOutfit () == null) {
			Debug.LogError ("ChoosePlumberPopup: switch saved outfit was null!!");
			return;
		}
		
		// An existing playerSavedOutfit is kept. Only when none exists is the newly loaded outfit
		// stored, and that stored outfit supplies the tattoo textures below.
		if (gameData.playerSavedOutfit == null) {
			gameData.playerSavedOutfit = storeButton.GetOutfit();
		}
			
		Debug.LogError ("ChoosePlumberPopup: switch saved outfit");
		
		if(gameData.playerSavedOutfit == null)
		{
			Debug.Log("gameData.playerSavedOutfit null");
		}
		
		if(gameData.playerSavedOutfit == null)
		{
			Debug.Log("gameData.playerSavedOutfit null");
		}
		
		
		PlayerCustomization pc = GetComponent<PlayerCustomization>();
		
	
		if(storeButton.GetOutfit() == null)
		{
			Debug.Log("storeButton.GetOutfit null");
		}
	
		// The tattoo textures come from playerSavedOutfit, which can be a different outfit from
		// the one being applied. The conditionals pass null when there is no saved outfit.
		pc.SwitchSavedOutfit (storeButton.GetOutfit (), gameData.playerSavedOutfit == null ? null: 
			gameData.playerSavedOutfit.tattooTexture, gameData.playerSavedOutfit == null ? null : 
			gameData.playerSavedOutfit.femaleTattooTexture, true);
		
		// Records the loaded asset's name. After a fallback, this is the default outfit's name,
		// not the requested one.
		gameData.selectedStoreButtons.outfitButton = storeButton.name;
		
		// Loads the outfit properties that match the chosen model.
		if (model == Outfit.CharacterModel.MalePlumber) {
			gameData.LoadOutfitProperties ();
		} else {
			gameData.LoadFemaleOutfitProperties ();
		}
	}
	
	/// <summary>
	/// Hides the popup without setting plumberClicked or calling the delegate, so no level load
	/// follows.
	/// </summary>
	void CancelButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Kill();
		}
	}
	
	void Kill()
	{
		gameObject.SetActiveRecursively(false);
	}
}
