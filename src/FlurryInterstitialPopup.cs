/*
 * Shows an app prompt with Yes and No buttons that takes over UIManager input while it is open.
 * Activate saves the UIManager's cameras and ray camera and swaps in this object's camera.
 * Deactivate puts the saved cameras back and destroys the object. Either button reports through
 * dismissEvent, if set, whether Yes was pressed.
 */
using UnityEngine;

public class FlurryInterstitialPopup : MonoBehaviour {

    public UIButton yesButton;
    public UIButton noButton;

    public SpriteText appName;
    public SpriteText appDescription;
	public SpriteText appIncentiveText;
    public FBProfilePicSprite appIcon2;
    GameObject myGameObject;
    const string IncentivizedString = "Download and launch this app for @ Bucks";
	public static string NOTIFY_OFF_PARAM = "NotificationOff";
	
	GameData gameData;
	
	UIManager uiManager;
	
	EZCameraSettings[] originalCameraSettings;
	Camera originalRayCam;
	
	[System.Serializable]
	public class BoundsTransformCorners 
	{
		public Transform topLeft;
		public Transform topRight;
		public Transform bottomLeft;
	}
	
	public BoundsTransformCorners descriptionBounds;
	
	DismissDelegate dismissEvent;
	public delegate void DismissDelegate(bool clickedYes);

	void Awake()
	{
		// The description text is clipped to the rectangle spanned by these three corner
		// transforms, so all three must be assigned before Awake.
		Rect3D descriptionBoundsRect = new Rect3D(descriptionBounds.topLeft.position, descriptionBounds.topRight.position, descriptionBounds.bottomLeft.position);
		appDescription.ClippingRect = descriptionBoundsRect;
	}

    void Start() {
    }

    void Update() {
    }

    public void Activate()
    {
        gameObject.SetActiveRecursively(true);

        gameData = GameData.GetInstance;
        if(noButton) noButton.AddInputDelegate(NoButtonDelegate);
		if(yesButton) yesButton.AddInputDelegate(YesButtonDelegate);
		
		uiManager = UIManager.instance;
		if(uiManager)
		{
			Camera cam = GetComponent<Camera>();
			
			// Clear out old cameras
			originalCameraSettings = uiManager.uiCameras;
			// Removing from the last index down keeps each index in range even if the array
			// shrinks.
			for(int i = uiManager.uiCameras.Length-1; i >= 0; i--)
			{
				uiManager.RemoveCamera(i);
			}
			
			// Add in new camera
			uiManager.AddCamera(cam, (LayerMask)cam.cullingMask, float.PositiveInfinity, 0);
			
			// Raycam stuff
			originalRayCam = uiManager.rayCamera;
			uiManager.rayCamera = cam;
		}
    }

    public void Deactivate()
    {
		// Relies on Activate having run with a UIManager present, since uiManager and
		// originalCameraSettings are set only there; saved cameras return at their original
		// indices.
		uiManager.RemoveCamera(uiManager.uiCameras.Length-1);
		for(int i = 0; i < originalCameraSettings.Length; i++)
		{
			uiManager.AddCamera(originalCameraSettings[i].camera, originalCameraSettings[i].mask, originalCameraSettings[i].rayDepth, i);
		}
		

		// return ray camera
		uiManager.rayCamera = originalRayCam;
		
        gameObject.SetActiveRecursively(false);
        Destroy(gameObject);
    }

    void NoButtonDelegate(ref POINTER_INFO pointer)
    {
        // Compares against GameValues.buttonPressedType, not a fixed TAP event; the callback runs
        // before Deactivate destroys the object.
        if (pointer.evt == GameValues.buttonPressedType)
		{
			if ( dismissEvent != null )
				dismissEvent(false);
				
            Deactivate();
		}
    }
	
	
	
	void YesButtonDelegate(ref POINTER_INFO pointer)
    {
        if (pointer.evt == GameValues.buttonPressedType)
		{
			if ( dismissEvent != null )
				dismissEvent(true);
				
             Deactivate();
		}
    }


}
