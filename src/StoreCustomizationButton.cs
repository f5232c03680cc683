/*
 * Drives one store category button: it shows its sale badge when FetchPrices lists the category's
 * enum name as a sale section, and it maps selection to the toggle button's states 0, 1 and 2.
 * Projectiles can't be chosen, and show as disabled, when the previous scene name contains Game
 * and the mode is not Zen. Selecting Tattoos shows a tutorial message first.
 */
using UnityEngine;

public class StoreCustomizationButton : MonoBehaviour{
	
	private const int DESELECTED_STATE = 0;
	private const int SELECTED_STATE 	= 1;
	private const int DISABLED_STATE = 2;	
	
    public enum ItemType { Outfits = 0, OutfitsFemale, Tattoos, Projectiles, Powerups };
    public ItemType myType;

    public StorePopup storePopup;
    
    public SimpleSprite saleBadge;

    private UIStateToggleBtn toggleButton;
    private GameData gameData;

    public void Awake() {
        toggleButton = GetComponent<UIStateToggleBtn>();
        gameData = GameData.GetInstance;
    }
    
    public void Start() {
    	// The G format yields the member name, such as Projectiles, which must match a section
    	// line in the price file exactly.
    	saleBadge.renderer.enabled = FetchPrices.SectionHasSale(myType.ToString("G"));
    }
    
    public bool CanSelect()
    {
		if (myType == ItemType.Tattoos)
		{
			Tutorial.instance.ShowMessage(GameValues.TUT_TATTOO);
		}        
        
        // Blocks the change with an info popup; handleCustomState applies the same test to show
        // the button as disabled.
        if (myType == ItemType.Projectiles && gameData.sceneComingFrom.Contains("Game") && gameData.gameMode != GameHandler.GameMode.Zen)
        {
            PopupManager.GetInstance.InfoPopup("To purchase or select a different object,please quit your game and return to the main menu.", "Disabled");
            return false;
        }

        return true;
    }

    public void DidSelect()
    {
    }

    public void UpdateState(bool selected)
    {
    	saleBadge.renderer.enabled = FetchPrices.SectionHasSale(myType.ToString("G"));
        // The disabled state overrides both selected and deselected.
        if (handleCustomState(selected))return;
        
        if (selected)
        {
            toggleButton.SetState(SELECTED_STATE);
        }
        else
        {
            toggleButton.SetState(DESELECTED_STATE);
        }
    }
    
    private bool handleCustomState(bool selected)
    {
        if (myType == ItemType.Projectiles && gameData.sceneComingFrom.Contains("Game") && gameData.gameMode != GameHandler.GameMode.Zen)
        {
            toggleButton.SetState(DISABLED_STATE);
            return true;
        }
        return false;
    }

}
