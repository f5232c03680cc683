/*
 * On awake, it loads the main menu scene when no PopupManager object is found; otherwise it keeps
 * the found manager in a field.
 */
using UnityEngine;

public class StoreHelper : MonoBehaviour {
    private PopupManager popupManger;

    private void Awake()
    {
        popupManger = FindObjectOfType(typeof(PopupManager)) as PopupManager;
        if (!popupManger)
        {
            Application.LoadLevel(GameValues.mainMenuScene);
        }
    }
}
