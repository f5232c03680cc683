/*
 * Base class for modal popups. Initialize stops the coin sound and can pause time. It takes over
 * UIManager so the popup camera alone receives input and registers the popup in
 * PopupManager.ActivePopups with a depth from that list's size. It can show the HUD above the
 * popup and scale it in before sending the Initialized message that subclasses handle. CleanKill
 * is the cancel path and calls Kill, which restores the saved cameras, removes the popup from the
 * active list, resumes time only when no popup remains, restores the HUD, then destroys the object
 * and can load the previous scene.
 */
using UnityEngine;

public class PopupBase : MonoBehaviour
{
    public delegate void OnCancelClicked();
    public delegate void PreKillDelegate();
    public delegate void PostKillDelegate();

    public bool shouldAnimate = false;
    public bool shouldShowHud = false;
    public bool loadLevelOnCancel = false;
    public GameObject background;
    /// <summary>
    /// Color saved before the background fades to clear; EnableBackground fades back to it.
    /// </summary>
    Color backgroundColor;

    protected PopupManager popupManager;

    protected GameHandler gameHandler;
	
    public UIButton cancelButton;
    public OnCancelClicked cancelClickDelegate;
    public GameObject closePopupSound;
	
    protected UIManager uiManager;
    private EZCameraSettings[] originalCameraSettings;
    private Camera originalRayCam;
	
    protected GameData gameData;
    protected PlayerStats playerStats;

    protected HUDPopup hud;
    /// <summary>
    /// HUD camera depth saved when shouldShowHud raises it; Kill puts it back.
    /// </summary>
    private float origHudCameraDepth;

    public bool shouldPauseGameOnInit = true;
    public bool doesBackButtonWork = true;

	protected int howManyPopupsToKill = 1;
	
	/// <summary>
	/// When false, Kill restores cameras, time and HUD but leaves the object alive and skips the
	/// close sound and post-kill callback.
	/// </summary>
	protected bool destroyOnCancel = true;
	
	public PreKillDelegate myPreKillDelegate;
    public PostKillDelegate myPostKillDelegate;
	
    public PopupManager ThePopupManager { get { return popupManager; } set { popupManager = value; } }

    public GameData MyGameData { get { return gameData; } }
    public PlayerStats MyPlayerStats{ get { return playerStats; } }
	
	public int HowManyPopupsToKill { get { return howManyPopupsToKill; } set { howManyPopupsToKill = value; } }
	
	public bool DestroyOnCancel { get { return destroyOnCancel; } set { destroyOnCancel = value; } }
	
    /// <summary>
    /// Initializes the properties of the popup.
    /// </summary>
    protected void Initialize()
    {
		if(CoinSoundControl.instance != null)
		{
			CoinSoundControl.instance.ForceStop();
		}
		
		// Real time is recorded because the time scale may be 0 while the popup is open; CleanKill
		// measures against it.
		timeOpened = Time.realtimeSinceStartup;
		
        if (shouldPauseGameOnInit)
            Time.timeScale = 0;

		// Subclasses receive PreInitialized and Initialized by method name; neither message
		// requires a receiver.
		SendMessage("PreInitialized", SendMessageOptions.DontRequireReceiver);
		
        if (shouldAnimate)
        {
            // When animating, the background color is saved, faded to clear, and scale set to 0 so
            // EnableBackground can restore both. A popup without a background only scales.
            if (background)
            {
                backgroundColor = background.renderer.material.color;
                FadeMaterial.Do(background.renderer.material, EZAnimation.ANIM_MODE.To, Color.clear, 
                    EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0, 0);
            }
            transform.localScale = new Vector3(0f, 0f, 0f);
        }
        
        uiManager = UIManager.instance;
		// Without a UIManager the pause is undone and the popup stays uninitialized: no
		// Initialized message is sent.
		if (uiManager == null)
		{
			Time.timeScale = 1;
			return;
		}
		hud = FindObjectOfType(typeof(HUDPopup)) as HUDPopup;
		if(uiManager)
		{
			Camera popupCamera = GetComponent<Camera>();
			
			originalCameraSettings = uiManager.uiCameras;
			// Removing from the last index down keeps lower indices valid; afterwards only the
			// popup camera, with unlimited ray depth, handles UI input.
			for(int i = uiManager.uiCameras.Length - 1; i >= 0; --i)
			{
				uiManager.RemoveCamera(i);
			}
			
			uiManager.AddCamera(popupCamera, popupCamera.cullingMask, float.PositiveInfinity, 0);
			originalRayCam = uiManager.rayCamera;
			uiManager.rayCamera = popupCamera;
		}
		else
		{
			Kill();	
			return;
		}
		
		playerStats = PlayerStats.GetInstance;
		if (! playerStats)
        {
            Kill();
            return;
        }
        
		popupManager = PopupManager.GetInstance;
        if (! popupManager)
        {
			Kill();
            return;
        }

        gameData = GameData.GetInstance;
        if (! gameData)
        {
			Kill();
            return;
        }


        gameHandler = GameHandler.GetInstance;
		
		popupManager.ActivePopups.Add(gameObject);
        // Depth follows the number of active popups, so a later popup draws above earlier ones:
        // the first gets 2, the second 3.
        gameObject.GetComponent<Camera>().depth = popupManager.ActivePopups.Count + 1;

        if (shouldShowHud)
        {
            if (hud != null)
            {
                hud.HideGameplayElements();

                origHudCameraDepth = hud.camera.depth;
                // The HUD camera goes 0.01 above this popup, e.g. 2.01 over depth 2, and is added
                // at index 1 so it receives input alongside the popup.
                hud.camera.depth = gameObject.camera.depth + 0.01f;
                uiManager.AddCamera(hud.camera, hud.camera.cullingMask, float.PositiveInfinity, 1);
            }
        }
		
        if (shouldAnimate)
        {
            SendMessage("PreAnimate", SendMessageOptions.DontRequireReceiver);

            // Scales from 0 to 1 over 0.4, then EnableBackground finishes setup; without
            // animation, the same final steps run at once.
            AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.To, Vector3.one,
                EZAnimation.GetInterpolator(GameValues.defaultEasingType), 0.4f, 0, null, EnableBackground);
        }
        else
        {
            AddCancelButtonDelegate();
            SendMessage("Initialized", true, SendMessageOptions.DontRequireReceiver);
        }

        if (shouldPauseGameOnInit && gameHandler != null)
            BannerHandler.HideBanner();
    }
	
	private void EnableBackground(EZAnimation anim)
	{
		if (background)
		{
			// Fades back to the saved color over 0.1 before the cancel button is wired and
			// Initialized is sent.
			FadeMaterial.Do(background.renderer.material, EZAnimation.ANIM_MODE.To, backgroundColor,
                EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.1f, 0);
		}
        AddCancelButtonDelegate();
        SendMessage("Initialized", true, SendMessageOptions.DontRequireReceiver);
		
	}
	
	private void AddCancelButtonDelegate()
	{
        if (cancelButton)
        {
            cancelButton.AddInputDelegate(CancelButtonDelegate);
        }
	}
	
	private void CancelButtonDelegate(ref POINTER_INFO pointer)
	{
		// Responds to TAP, while subclass handlers compare with GameValues.buttonPressedType.
		if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			CleanKill();
		}
	}
	float timeOpened;
	public void CleanKill()
	{
		float timeNow = Time.realtimeSinceStartup;
		
		if (cancelClickDelegate != null)
			cancelClickDelegate();
		if( ! loadLevelOnCancel)
		{
            Kill();
		}
		else
		{
			// When a level load follows, the popup closes only once more than 1.3 seconds of real
			// time have passed since Initialize. Opened at 10.0 and tapped at 11.0 gives 1.0, so
			// it stays; a tap at 11.5 gives 1.5 and closes it.
			MyGameData.isLoading = true;
			
			// JUST A CHECK SO THE LOAD SCREEN IS DISPLAYED FOR SOME AMOUNT OF TIME
			if(timeNow - timeOpened > 1.3f)
			{
				Kill();
			}
		}
	}
    // You should NOT use this method - use CleanKill() instead.
    public void Kill()
    {
		if (myPreKillDelegate != null)
			myPreKillDelegate();
		
        if (uiManager)
		{
			// Removes the cameras Initialize added, last first: the HUD camera at index 1 if a HUD
			// was shown, then the popup camera; the saved cameras then return at their own
			// indices.
			uiManager.RemoveCamera(uiManager.uiCameras.Length - 1);
			
			if(shouldShowHud && hud != null)
				uiManager.RemoveCamera(uiManager.uiCameras.Length - 1);				
			
			for(int i = 0; i < originalCameraSettings.Length; ++i)
			{
				uiManager.AddCamera(originalCameraSettings[i].camera, originalCameraSettings[i].mask, originalCameraSettings[i].rayDepth, i);
			}
			uiManager.rayCamera = originalRayCam;
		}
		
		
		// Initialize can kill the popup before it has found the popup manager; the pause it set is
		// still undone.
		if (!popupManager)
			popupManager = PopupManager.GetInstance;
		if (popupManager)
		{
            popupManager.ActivePopups.Remove(gameObject);
            // Time resumes only when this was the last active popup; with popups stacked, the
            // remaining ones keep the game paused.
            if (popupManager.ActivePopups.Count <= 0)
            {
                Time.timeScale = 1;
                // The banner comes back only for popups that paused the game, and only with the
                // shrunk HUD.
                if (shouldPauseGameOnInit && gameHandler != null && gameHandler.usingShrunkHud)
                    BannerHandler.ShowBanner();
            }
		}
	
        if (shouldShowHud)
		{
			if (hud != null)
            {
                Camera hudCamera = hud.GetComponent<Camera>();
                hudCamera.depth = origHudCameraDepth;
            
                hud.UnHideGameplayElements();
			}
        }
		
		if (! destroyOnCancel)
			return;

        if (closePopupSound != null)
		{
			// The close sound is spawned at the main camera and destroyed after half a second.
			Destroy(Instantiate(closePopupSound, Camera.main.transform.position,Quaternion.identity),.5f);
		}
		
		if (myPostKillDelegate != null)
			myPostKillDelegate();
		
        // Destroy is deferred, so the code after it in both branches still runs this frame.
        if (loadLevelOnCancel == false)
        {
            Destroy(gameObject);
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }
        else
        {
            // THIS CALL WILL DESTROY gameObject, so instances of PopupBase will no longer be able to 
            // be used after this has been called
            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
                
			// Cancelling with loadLevelOnCancel returns to the scene recorded as sceneComingFrom,
			// through GameHandler when present or by loading the Load scene directly.
			gameData.nextSceneToLoad = gameData.sceneComingFrom;
            if (gameHandler != null)
            {
                gameHandler.LoadScene();
            }
            else
            {
                Application.LoadLevel("Load");
            }
        }
    }

    virtual protected void OnKill()
    {
    }

    protected void Kill(PopupBase additionalPopupToKill)
    {
        // OnKill runs first, then this popup and the extra one are killed in that order.
        OnKill();

        Kill();
        additionalPopupToKill.Kill();
    }

    /// <summary>
    /// Hides the popup without Kill, so cameras, the active list and the time scale stay as
    /// Initialize left them.
    /// </summary>
    public void Deactivate() { gameObject.SetActiveRecursively(false); }
}
