/*
 * Connects the child pause button so that the configured press event toggles the pause menu
 * through the GameHandler on the same object.
 */
using UnityEngine;

public class MainCameraButtons : MonoBehaviour 
{
	public UIButton pauseButton;
	
	private GameHandler gameHandler;
	
	void Start() 
	{
		// The GameHandler must be on this same object, because the delegate uses it on every
		// press.
		gameHandler = GetComponent<GameHandler>();
		
		// Get pause button from scene
		pauseButton = GetComponentInChildren<UIButton>();
		
		// Add delegates for toggle behavior
		pauseButton.AddInputDelegate(PauseButtonDelegate);
	}
	
	private void PauseButtonDelegate(ref POINTER_INFO pointer)
	{
    	if (pointer.evt == GameValues.buttonPressedType)
    	{
    		gameHandler.GetPopupManager.TogglePauseMenu(gameHandler);
   		}
    }
}
