/*
 * Popup that initializes on Start and, before animating, sets the kitchen and city toggles from
 * the level name stored in gameData.
 */
using UnityEngine;

public class LevelSelectPopup : PopupBase {

	public UIStateToggleBtn kitchen;
	public UIStateToggleBtn city;
	public ProbablilityProperties kitchenProb;
	public ProbablilityProperties cityProb;
	public GameObject lockedCityIcon;
	public UnlockItem cityUnlockItem;

	void Start () {
		Initialize();
	}
	
	void PreAnimate() {

		// The named level's toggle gets state 1 and the other gets state 2, and any other name
		// leaves both unchanged.
		if (gameData.levelNameToLoad == "Kitchen") {
			kitchen.SetToggleState(1);
			city.SetToggleState(2);
		} else if (gameData.levelNameToLoad == "City") {
			kitchen.SetToggleState(2);
			city.SetToggleState(1);	
		}
	}
}
