/*
 * In-game pause menu built on PopupBase. Start stops the coin sound, hides the two cross-promotion
 * buttons and calls Initialize, which sends the Initialized message once the popup is set up.
 * Initialized keeps the static instance, disables the launcher and wires the restart, quit, sound,
 * control and promotion buttons. When a HUD exists, it parents the menu to the HUD and raises its
 * camera one depth step. Restart resets the game in place, quit loads the main menu, and OnDestroy
 * sets the launcher by game mode and tells the HUD the menu closed.
 */
using UnityEngine;

public class PauseMenuPopup : PopupBase
{
    public UIButton restartButton;
    public UIButton quitButton;
	public UIButton controlButton;
	
	public UIStateToggleBtn soundButton;
	public UIButton soundButton2;
	
	public GameObject pauseBackground;
	Launcher launcher;
	CoinSoundControl soundCtrl;
	
	public UIButton circleJerkButton;
	public UIButton circleStreakerButton;
	public Transform restartButtonTopLevel;
	public Transform controlButtonTopLevel;
	public Transform menuButtonTopLevel;
	
	private const float zenModeVerticalAdjustment = 1.5f;
	
	public static PauseMenuPopup instance;
	

    void Awake()
    {
        launcher = Launcher.GetInstance;
    }
	
	
	// Use this for initialization
	void Start () 
	{

		soundCtrl = CoinSoundControl.instance;
		
		soundCtrl.ForceStop();
		
		circleJerkButton.gameObject.active = false;
		circleStreakerButton.gameObject.active = false;
		
        Initialize();
	}
	
    void PreKill()
    {
        // Kill runs this hook first, so instance stops pointing at a popup that is being
        // destroyed.
        instance = null;
    }


	
    /// <summary>
    /// Reached by name through SendMessage from PopupBase, either at once or after the opening
    /// animation.
    /// </summary>
    void Initialized(bool successful)
    {
		instance = this;
		
		myPreKillDelegate = PreKill;
		name = GetType().ToString();
		if(successful)
		{
            // The launcher stays off while the menu is open; OnDestroy later decides, by game
            // mode, whether it comes back on.
            launcher.enabled = false;

			restartButton.AddInputDelegate(RestartButtonDelegate);
        	quitButton.AddInputDelegate(QuitButtonDelegate);
			
			soundButton2.AddInputDelegate(SoundButtonDelegate);
			soundButton.AddInputDelegate(SoundButtonDelegate);
			controlButton.AddInputDelegate(ControlButtonDelegate);
			
			soundButton.SetToggleState((gameData.soundManager.GetSoundOn()) ? "On" : "Off" );
			
			// Zen mode has no restart, so that whole button group is hidden.
			if (gameData.gameMode == GameHandler.GameMode.Zen)
			{
				restartButtonTopLevel.gameObject.SetActiveRecursively(false);
			}
			
	
			if(HUDPopup.GetInstance != null)
			{
				HUDPopup hud = HUDPopup.GetInstance;
				
				// The background joins the HudPopup layer, and the camera goes one step above the
				// depth Initialize assigned from the active popup count.
				pauseBackground.layer = LayerMask.NameToLayer("HudPopup");
				
				Camera popupCamera = GetComponent<Camera>();
				if (popupCamera != null)
					popupCamera.depth += 1;
				
				hud.PauseMenuOpened(gameObject.layer);
				
				// Parented to the HUD at local (0,0,-1) with no rotation, so it sits just in front
				// of the HUD and moves with it.
				gameObject.transform.parent = hud.transform;
				
				gameObject.transform.localPosition = new Vector3(0,0,-1);
				gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
			}
			
        	circleJerkButton.AddInputDelegate(CircleJerkDelegate);
        	circleStreakerButton.AddInputDelegate(StreakerDelegate);

			// With both flags fixed at false, the first button depends only on the connection
			// check and the second also on GameValues.streakerButtonOn.
			bool circleJerkOn = false;
			bool streakerOn = false;
			
			StartCoroutine(InternetStatus.SetButtonStateIfConnected(circleJerkButton.gameObject, (!circleJerkOn)));
			StartCoroutine(InternetStatus.SetButtonStateIfConnected(circleStreakerButton.gameObject, (GameValues.streakerButtonOn) && (!streakerOn)));
		}
		else
		{
			Debug.LogWarning(name + " DID NOT INITIALIZE SUCCESSFULLY!");
			// On failure the menu removes itself at once.
			Kill();	
		}
			
	}
	
	public void Close()
	{
		Kill();	
	}
	
	
	void RestartButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{
			// Resets the object pool, game values and saved game, then cancels every PowerUp in
			// the scene before closing the menu.
			gameHandler.GetObjectPool.ResetGame();
			gameHandler.ResetGameValues(false);
			gameData.RestartGameSaveData();
			
			PowerUp[] powerups = (PowerUp[])FindSceneObjectsOfType(typeof(PowerUp));
			foreach (PowerUp powerup in powerups)
				powerup.CancelPowerUp();
			
			Kill();
            // Kill only schedules destruction, so this line still runs; OnDestroy later sets the
            // launcher again by game mode.
            launcher.enabled = true;
		}
	}
	
	void QuitButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{
			LoadScene(GameValues.mainMenuScene);
			Kill();
		}
	}
	
	void SoundButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{
			// Index 1 is treated as Off: sound and music both go off; any other index turns both
			// on.
			int index = soundButton.ToggleState();
			if (index == 1)
			{
                gameData.soundManager.SetSoundOn(false);
                gameData.soundManager.SetMusicOn(false);
			}
			else
			{
				gameData.soundManager.SetSoundOn(true);
				gameData.soundManager.SetMusicOn(true);
			}
			
		}
	}
	
	void ControlButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{
			// hud is the HUD found by Initialize; it is null when the scene has none.
			hud.SwitchControls();
			
		}
	}
	
	void LoadScene(string sceneToLoad)
	{
		// Records the requested scene as next and the current level as the one being left before
		// GameHandler loads it.
		gameData.nextSceneToLoad = sceneToLoad;
		gameData.sceneComingFrom = Application.loadedLevelName;
		
		gameHandler.LoadScene();
	}

    void OnDestroy() 
    {
        // The launcher is turned back on only in Arcade, SharpShooter, TimeAttack and Zen; any
        // other mode leaves it disabled.
        if (launcher != null)
		{
			// always turn ON launcher if game mode is not classic?
			if ((gameHandler.CurrentGameMode == GameHandler.GameMode.Arcade)
				|| (gameHandler.CurrentGameMode == GameHandler.GameMode.SharpShooter)
				|| (gameHandler.CurrentGameMode == GameHandler.GameMode.TimeAttack)
				|| (gameHandler.CurrentGameMode == GameHandler.GameMode.Zen))
			{
            	launcher.enabled = true;
			}
			else
			{
				launcher.enabled = false;
				
			}
		}
		if (hud != null)
		{ 
			// Pairs with the PauseMenuOpened call in Initialized.
			hud.PauseMenuClosed();
		}
	}
	
	void CircleJerkDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{
			// Asks for confirmation first; the store link opens only from the dialog's yes
			// callback.
			DialogYesNo dialog = popupManager.YesNoPopup("Would you like to check out Office Jerk, another great game by Brinerex?", "Meet the Jerk");
			dialog.yesClickDelegate = OfficeJerkStoreDelegate;
		}
	}
	
	void StreakerDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{
			DialogYesNo dialog = popupManager.YesNoPopup("Would you like to check out Streaker Run, another great game by Brinerex?", "Streaker Run");
			dialog.yesClickDelegate = StreakerStoreDelegate;
		}
	}
	
	public void OfficeJerkStoreDelegate ()
	{
		// The platform string picks between two store links: one for a single named platform and
		// one for all others.
		if("Amazon" != GameValues.app_platform)
		{
			Application.OpenURL("market://details?id=com.brinerex.OfficeJerkFree");
		}
		else
		{
			Application.OpenURL("http://www.amazon.com/gp/product/B0057J06HQ");
		}
	}
	
	public void StreakerStoreDelegate()
	{
		// Same platform check as above, choosing between the two store links kept in GameValues.
		if ("Amazon" == GameValues.app_platform)
		{
			Application.OpenURL(GameValues.streakerAmazonURL);
		}
		else
		{
			Application.OpenURL(GameValues.streakerGoogleURL);
		}
	}
}
