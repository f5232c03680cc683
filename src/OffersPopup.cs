/*
 * Shows a paused modal with offers, videos and cancel buttons. Start stores the static instance
 * and sets Time.timeScale to 0. Activate places the popup on a target object, lays out the offers
 * and video buttons from OffersAndVideoAvailability and registers the press handlers. Deactivate
 * destroys the popup and sets the time scale back to 1. An offers press blocks every button's
 * collider and turns them back on after one second of real time, while a video or cancel press
 * closes the popup.
 */
#define DEBUG_WARN

using UnityEngine;
using System.Collections;

public class OffersPopup : MonoBehaviour 
{
	
	public UIButton offersButton;
	public UIButton videosButton;
	public UIButton cancelButton;
	
	public SimpleSprite background;
	
	private bool isActive;
	
	private GameObject myGameObject;
	
	private static OffersPopup myInstance;
    public static OffersPopup GetInstance { get { return myInstance; } }
	
	void Awake () 
	{
	}
	
	void Start () 
	{
		myInstance = this;
		Time.timeScale = 0;	
	}
	
	public void Activate (GameObject objToCenterOn, int layer, float scale) 
	{
		Debug.Log("Activate offers");
		// Repeated calls while active are ignored; only Deactivate clears isActive.
		if (isActive) return;

        isActive = true;

        // Parenting to the target, setting the local position and then unparenting puts the popup
        // at the target's origin, one unit back along its local z, without leaving it attached.
        transform.parent = objToCenterOn.transform;
        transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
        transform.parent = null;

        // Scale is applied after unparenting, so it is not multiplied by the target's scale.
        transform.localScale = new Vector3(scale, scale, 1.0f);
        UtilScript.SetLayerRecursively(gameObject, layer);
        gameObject.SetActiveRecursively(true);
		
		// VIDEO BUTTON
		if(OffersAndVideoAvailability.VideoAvailable)
		{
			videosButton.gameObject.SetActiveRecursively(true);
			
			// OFFERS BUTTON
			if(OffersAndVideoAvailability.OffersAvailable)
			{
				offersButton.gameObject.SetActiveRecursively(true);
			}
			else
			{
				offersButton.gameObject.SetActiveRecursively(false);
			}
		}
		else
		{
			// OFFERS BUTTON REMAIN, and MOVE UP to take place of Video button
			if(OffersAndVideoAvailability.OffersAvailable)
			{
				// With no video, the offers button stays and is moved to y = 0.55, the slot the
				// video button otherwise uses.
				offersButton.gameObject.SetActiveRecursively(true);
				
				// Move Offer button up so it is where Video button would be
				
				offersButton.transform.localPosition = new Vector3(offersButton.transform.localPosition.x,
																	0.55f,
																	offersButton.transform.localPosition.z);
				
				
				videosButton.gameObject.SetActiveRecursively(false);
			}
			else
			{
				offersButton.gameObject.SetActiveRecursively(false);
				videosButton.gameObject.SetActiveRecursively(false);
			}
		}

        // Removing before adding keeps each handler registered once, so one press runs it once
        // even if the handler was registered before.
        offersButton.RemoveInputDelegate(OffersButtonDelegate);
        offersButton.AddInputDelegate(OffersButtonDelegate);
		
		videosButton.RemoveInputDelegate(VideosButtonDelegate);
        videosButton.AddInputDelegate(VideosButtonDelegate);
		
        cancelButton.RemoveInputDelegate(CancelButtonDelegate);
        cancelButton.AddInputDelegate(CancelButtonDelegate);
	}
	
	public void Deactivate () 
	{
        StopCoroutine("Test");

        gameObject.SetActive(false);

        // Destroy takes effect after the current frame, so the lines below still run.
        Destroy(gameObject);

        Time.timeScale = 1.0f;
        isActive = false;
	}
	
	// TURN OFF input when interfacing with other screens?
	public void BlockInput(bool enable)
	{
		// False disables all three colliders so no button can be pressed; true restores them.
		offersButton.collider.enabled = enable;
		videosButton.collider.enabled = enable;
		cancelButton.collider.enabled = enable;	
	}
	
	IEnumerator DelayReenable()
	{
		// Real time is used because the time scale is 0 while the popup is open, so scaled waits
		// would never advance.
		float startTime = Time.realtimeSinceStartup;
		
		while(Time.realtimeSinceStartup < startTime + 1.0f)
		{
			// WAIT FOR A SECOND TO REENABLE BUTTON 
			yield return null;
		}
	
		Debug.LogError("DelayReenable() - renable...");
		BlockInput(true);
	}
	
                    
	void OffersButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{
			// TRACKING
			Yerdy.LogFeatureUse ("Complete Offers");
			StatsTracking.logEvent("offersClicked");
			// IENUMERATOR ALLOWS FOR A SECOND FOR THE SCREEN TO BE PROPERLY SHOWN
			BlockInput(false);
			// The buttons stay blocked for one second of real time, then DelayReenable turns them
			// back on.
			StartCoroutine("DelayReenable");
			StartCoroutine("DelayEarn");
		}
	}
	
	IEnumerator DelayEarn()
	{
		// Waits one frame so the offer wall opens after the current input handler has returned.
		yield return null;
		BrinerexOfferwallManager.instance.ShowOffers();
	}
	
	
	void VideosButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{
			Debug.LogError("Video Offers - log Screen visit");
			Yerdy.LogFeatureUse ("Video Offers");
			StatsTracking.logEvent("videosClicked");
			BrinerexVideoManager.instance.ShowVideo();
			// Closes the popup right after asking for the video, which also sets the time scale
			// back to 1.
			Deactivate();
			
			// The HUD may be absent, so its instance is checked before use.
			if(HUDPopup.GetInstance != null)
			{
				HUDPopup.GetInstance.HideEarnBucksOnView();
			}
		}
	}
	
	void CancelButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == GameValues.buttonPressedType)
		{
			Debug.Log("OffersPopup cancel pressed");
			Deactivate();	
		}
	}
}
