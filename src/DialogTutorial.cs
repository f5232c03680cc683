using UnityEngine;

/// <summary>
/// Tutorial overlay that pulls the highlighted HUD object onto its own layer and puts it back on
/// destroy.
/// </summary>
public class DialogTutorial : PopupBase 
{
	public SpriteText mainText;
	
	#region tutorial stuff
	private GameObject tutorialElement;
	private int originalLayerOfElement;
	#endregion
	
	#region other
	public GameObject arrowSprite;
	#endregion
	
	#region delegates
	public TutorialDestroyDelegate destroyDelegate;
	#endregion
	
	#region delegate types
	public delegate void TutorialDestroyDelegate();
	#endregion

	public GameObject tutorialBg;
	public string tutorialKey;
	private bool usingBackground = true;
	
	// Use this for initialization
	void Start ()
	{
		Initialize();
		gameData = GameData.GetInstance;
		gameData.PlayDialogOK();
	}
	void PreAnimate()
	{
	}
	
	public void HideCancel()
	{
		cancelButton.gameObject.SetActiveRecursively(false);
	}
	
	public void ShowBackground(bool show)
	{
		usingBackground = show;
		background.SetActiveRecursively(show);
	}
	
	public void SetUserDismissable(bool userDismissable)
	{
		cancelButton.gameObject.SetActiveRecursively(userDismissable);
		// A popup the user can dismiss also pauses the game when it initialises.
		shouldPauseGameOnInit = userDismissable;
	}
	
	
	
	//very important to deposit tutorial arrows in here too... 
	//otherwise the PopupManager might still think a tutorial is up.
	public void SetArrow(TutorialArrow arrow) {
		
		//add support for null.
		if(arrow == null){
			arrowSprite = null;
		} else {
			arrowSprite = arrow.gameObject;
			arrowSprite.active = true;
		}
	}
	
	/// <summary>
	/// Clears the tutorialUp flag, hides the arrow and restores the element's layer whether the
	/// tutorial was closed or destroyed some other way.
	/// </summary>
	void OnDestroy(){
		PopupManager.tutorialUp = false; //allow another tutorial to startup now.
		if(arrowSprite != null){
			arrowSprite.active = false;
			arrowSprite = null; //so hud instantiates a new one next time
		}
		
		if ( tutorialElement != null )
		{
			SetLayerRecursively(tutorialElement, originalLayerOfElement);
		}
		
		if ( destroyDelegate != null )
			destroyDelegate();
	}
	
	public void SetBody(string s)
	{
		mainText.Text = s.ToUpper();
	}
	
	void Initialized(bool successful)
	{
		name = GetType().ToString();
		
		// no buttons to register
		
		// we didn't finish init'ing, we'll just die without animating
		// EDIT: well we can't just die without animating, we won't be able to tell
		// the difference between a blocking popup and a failed load based on if we're going to
		// command the hud to unblock when we die
		{
			if (successful)
		    {
		    }
			else
			{
				Log.W(name + " DID NOT INITIALIZE SUCCESSFULLY!");
				Kill();
			}
		}


		// Reset before the lookup so OnDestroy restores nothing when the key is not found.
		tutorialElement = null;
		if ( hud != null )
		{
			// Sets the tutorial BG layer to HudPopup
			tutorialBg.layer = LayerMask.NameToLayer("HudPopup");
			
			// increase the camera depth by one so we come above the HudPopup stuff
			Camera cam = GetComponent<Camera>();
			if (cam != null)
			{
				// One step of depth is enough to draw above the HudPopup layer.
				cam.depth++;
			}
			
			if (hud.TUTORIAL_OBJECTS.ContainsKey(tutorialKey))
			{
				tutorialElement = hud.TUTORIAL_OBJECTS[tutorialKey];
				
				if ( tutorialElement != null )
				{
					// The original layer is saved before the change so OnDestroy can put it back,
					// including on child objects.
					originalLayerOfElement = tutorialElement.layer;
					
					SetLayerRecursively(tutorialElement, gameObject.layer);
				}
			}
			


			// take step a backwards
			gameObject.transform.parent = hud.transform;
			// A local z of -1 puts the overlay just in front of its parent.
			gameObject.transform.localPosition = new Vector3(0, 0, -1);
			gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
			
		}
		else
		{
			// we're not in hud, we're probably in office store, a bit of a hack for now
			GameObject storePopup = GameObject.Find("StorePopup");
			if (storePopup != null)
			{
				gameObject.transform.parent = storePopup.transform;
				gameObject.transform.localPosition = new Vector3(0, 0, -1);
				gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
			}            
		}
		// The arrow is moved onto the popup layer only when the background is shown.
		if(arrowSprite != null && usingBackground){
			arrowSprite.gameObject.layer = gameObject.layer;
		}
	}

	/// <summary>
	/// Sets the layer on obj and every descendant, depth first.
	/// </summary>
	void SetLayerRecursively(GameObject obj, int newLayer)
	{
		obj.layer = newLayer;
		foreach (Transform child in obj.transform)
		{
			SetLayerRecursively(child.gameObject, newLayer);
		}
	}

	public void CloseTutorial ()
	{
		PopupManager.tutorialUp = false; //allow another tutorial to startup now.
		Kill();
	}
}
