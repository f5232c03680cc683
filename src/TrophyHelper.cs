using UnityEngine;

/**
 * This script make it convinient to work with Trophy popup level since it reserves only one manager
 * for it.
 */
public class TrophyHelper : MonoBehaviour {

    private PopupManager popupManger;

    void Awake()
    {
        Debug.Log("Trophy Helper, get popup manager");

        popupManger = (PopupManager) FindObjectOfType(typeof(PopupManager));

        // Without a PopupManager in the scene nothing can show the popup, so return to the main
        // menu.
        if (popupManger) {
            Debug.Log("Create trophy popup");
            popupManger.CreateTrophyPopup();
        } else {
            Application.LoadLevel(GameValues.mainMenuScene);
        }
    }
}
