/*
 * Settings screen with toggles for sound, notifications and tutorials plus a cancel button.
 * Activate reads each setting into its toggle, registers the handlers and hands UIManager's
 * cameras over to the popup's own camera. Deactivate must follow Activate, since it puts the saved
 * cameras and ray camera back before destroying the popup. Each toggle handler flips its state and
 * writes the new value straight to the sound manager or to stored preferences.
 */
using UnityEngine;

public class OptionsPopup : MonoBehaviour 
{
	
	public UIStateToggleBtn tutorialButton;
	public UIStateToggleBtn notifyButton;
	public UIStateToggleBtn soundButton;

	public UIButton optionsButton;
	public UIButton cancelButton;
	

	private GameObject myGameObject;
	
	GameData gameData;
	private UIManager uiManager;
	private EZCameraSettings[] originalCameraSettings;
	private Camera originalRayCam;
	
	/// <summary>
	/// Preference key: a stored 1 means notifications are off and 0 means on.
	/// </summary>
	public static string NOTIFY_OFF_PARAM = "NotificationOff";
	
	void Awake () 
	{
	
	}
	
	void Start () 
	{
		
	}
	
	void Update () 
	{
    }
	
	public void Activate () 
	{
		gameObject.SetActiveRecursively(true);
		
		gameData = GameData.GetInstance;
		
		// VERIFY MUSIC SETTING
		soundButton.AddInputDelegate(SoundButtonDelegate);
		// The state is set twice; the second call, from the sound setting, is the one that
		// remains.
		soundButton.SetToggleState( (gameData.soundManager.GetMusicOn()) ? "On" : "Off" );
		// VERIFY SOUND SETTING
		soundButton.SetToggleState( (gameData.soundManager.GetSoundOn()) ? "On" : "Off");
		
		soundButton.controlIsEnabled = true;
       

		notifyButton.AddInputDelegate(NotifyButtonDelegate);
		// A stored 0 shows On; any other value shows Off.
		notifyButton.SetToggleState( (GameValues.LoadIntPref(NOTIFY_OFF_PARAM) == 0) ? "On" : "Off" );
		notifyButton.controlIsEnabled = true;
			

		// The tutorial toggle shows On while any tutorial remains unseen.
		bool tutorialsOn = ! (GameValues.HasSeenAllTutorials());
		tutorialButton.AddInputDelegate(TutorialButtonDelegate);
		tutorialButton.SetToggleState(tutorialsOn ? "On" : "Off" );
		tutorialButton.controlIsEnabled = true;

		cancelButton.AddInputDelegate(CancelButtonDelegate);
		
		uiManager = UIManager.instance;
		if(uiManager)
		{
			Camera popupCamera = GetComponent<Camera>();
			
			originalCameraSettings = uiManager.uiCameras;
			// Cameras are removed from the last index down, so each removal leaves the lower
			// indices unchanged.
			for(int i = uiManager.uiCameras.Length - 1; i >= 0; --i)
			{
				uiManager.RemoveCamera(i);
			}
			
			// Only the popup camera remains, at index 0 with unlimited ray depth, and it also
			// becomes the ray camera, so input reaches only this popup.
			uiManager.AddCamera(popupCamera, popupCamera.cullingMask, float.PositiveInfinity, 0);
			originalRayCam = uiManager.rayCamera;
			uiManager.rayCamera = popupCamera;
		}

	}

	public void Deactivate () 
	{
		// Relies on Activate having found a UIManager, since uiManager and the saved settings are
		// set only there. The popup camera is the only one left, so removing it and re-adding each
		// saved camera at its own index restores the order Activate found.
		uiManager.RemoveCamera(uiManager.uiCameras.Length - 1);
		for(int i = 0; i < originalCameraSettings.Length; ++i)
		{
			
			uiManager.AddCamera(originalCameraSettings[i].camera, originalCameraSettings[i].mask, originalCameraSettings[i].rayDepth, i);
			
			
		}
		uiManager.rayCamera = originalRayCam;
		gameObject.SetActiveRecursively(false);
		Destroy(gameObject);
	}

	void TutorialButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{
			// ToggleState returns the new state index; here and in the other toggles, index 1 is
			// treated as Off, so Off marks all tutorials as seen.
			int index = tutorialButton.ToggleState();
			if (index == 1)
			{
				GameValues.SetHasSeenAllTutorials(true);
			}
			else
			{
				GameValues.SetHasSeenAllTutorials(false);
				
			}
			
		}
	}	
	
	void NotifyButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{
			int index = notifyButton.ToggleState();
			if (index == 1)
			{
                GameValues.SaveIntPref(NOTIFY_OFF_PARAM, 1);
			}
			else
			{
				GameValues.SaveIntPref(NOTIFY_OFF_PARAM, 0);
				
			}
			
			
			// The message matches the saved value: index 1 means notifications are now off.
			if (index == 1)
			{
				PopupManager.GetInstance.InfoPopup("You will no longer receive notifications when your bombs have refilled.", "Notifications");

			}
			else
			{
				PopupManager.GetInstance.InfoPopup("Notifications for when your bombs refill have been enabled.", "Notifications");

				
			}
			// Runs after every notify toggle, once the new preference is saved.
			gameData.UpdateLocalNotifications(false);
		}
	}
	
	void SoundButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{
			int index = soundButton.ToggleState();
			if (index == 1)
			{
                // Off silences both sound and music and pauses the current track; On turns both
                // back on and resumes the paused track.
                gameData.soundManager.SetSoundOn(false);
                gameData.soundManager.SetMusicOn(false);
				gameData.soundManager.PauseMusic();
			}
			else
			{
				gameData.soundManager.SetSoundOn(true);
				gameData.soundManager.SetMusicOn(true);
				gameData.soundManager.PlayPausedMusic();
			}
			
		}
	}
	
	void CancelButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{
			Deactivate();	
		}
	}
}
