/*
 * Shows a scene picker in which each tapped scene button writes a level name into the shared
 * GameData, closes the popup and then runs the caller's callback. Initialize must run before any
 * tap, because it stores the callback, activates the object, wires the button handlers and fetches
 * gameData. The featured button's visibility and texture follow GameValues.featuredScene. They are
 * refreshed in Start and again on each FetchProperties reload event until OnDestroy unsubscribes.
 */
using UnityEngine;

public class ChooseScenePopup : MonoBehaviour
{
	public UIButton kitchenButton;
	public UIButton officeButton;
	public UIButton golfCourseButton;
	public UIButton featuredSceneButton;
	
	public Renderer featuredSceneButtonRenderer;
	public Material featuredSceneMaterial;
	public Texture2D beachSceneTex;
	public Texture2D xmasSceneTex;
	public Texture2D gardenSceneTex;
	public Texture2D halloweenSceneTex;
	
	public SimpleSprite bgSprite;
	public UIButton cancelButton;
	
	/// <summary>
	/// Assigned only in Initialize; every scene handler writes through it.
	/// </summary>
	private GameData gameData;
	
	private Vector3 bgPosWithFeature = new Vector3(0, 0, 2);
	private float bgHeightWithFeature = 7;
	
	private Vector3 bgPosWOFeature = new Vector3(0, 0, 2);
	private float bgHeightWOFeature = 7;
	
	#region delegates
	public PlumberPickedAction plumberPickedDelegate;
	#endregion
	
	void Start()
	{
		UpdateFeaturedScene();
		
		// subscribe to new scene checker event
		FetchProperties.propertiesReloadedEvent += UpdateFeaturedScene;
	}
	
	void UpdateFeaturedScene()
	{
		// The value is lower-cased and trimmed, so " None " also hides the button.
		if (GameValues.featuredScene.ToLower().Trim() == "none")
		{
			Debug.LogError("No featured scene found, hide buttons and shrink popup");
			featuredSceneButton.enabled = false;
			featuredSceneButtonRenderer.enabled = false;
		}
		
		else
		{
			featuredSceneButton.enabled = true;
			featuredSceneButtonRenderer.enabled = true;
				
			// Only four values change the texture; any other value enables the button but leaves
			// whatever texture the material already had.
			string scene = GameValues.featuredScene.ToLower().Trim();
			if (scene == "halloween")
			{
				featuredSceneMaterial.mainTexture = halloweenSceneTex;
			}
			else if (scene == "easter")
			{
				featuredSceneMaterial.mainTexture = gardenSceneTex;
			}
			else if (scene == "summer")
			{
				featuredSceneMaterial.mainTexture = beachSceneTex;
			}
			else if (scene == "xmas")
			{
				featuredSceneMaterial.mainTexture = xmasSceneTex;
			}
		}
		bgSprite.Refresh();
	}
	
	void OnDestroy()
	{
		// unsubscribe
		FetchProperties.propertiesReloadedEvent -= UpdateFeaturedScene;
	}

	/// <summary>
	/// The tap handlers dereference gameData, which only this method sets, so it has to run before
	/// the popup takes input.
	/// </summary>
	public void Initialize(PlumberPickedAction del)
	{
		plumberPickedDelegate = del;
		// turn this on!
		gameObject.SetActiveRecursively(true);
		// The object is renamed to its type name, "ChooseScenePopup".
		name = GetType().ToString();
		
		// Removing before adding keeps each delegate registered once when the popup is reopened.
		kitchenButton.RemoveInputDelegate(KitchenButtonDelegate);
		kitchenButton.AddInputDelegate(KitchenButtonDelegate);
		officeButton.RemoveInputDelegate(OfficeButtonDelegate);
		officeButton.AddInputDelegate(OfficeButtonDelegate);
		golfCourseButton.RemoveInputDelegate(GolfCourseButtonDelegate);
		golfCourseButton.AddInputDelegate(GolfCourseButtonDelegate);
		featuredSceneButton.RemoveInputDelegate(FeaturedButtonDelegate);
		featuredSceneButton.AddInputDelegate(FeaturedButtonDelegate);
		cancelButton.RemoveInputDelegate(CancelButtonDelegate);
		cancelButton.AddInputDelegate(CancelButtonDelegate);
		
		gameData = GameData.GetInstance;

		// die when they want to, not when they get initialized
	}
	
	
	/// <summary>
	/// Each scene handler acts only on TAP: it stores the level name, deactivates the popup through
	/// Kill, then invokes the callback, so the callback runs with the popup already inactive.
	/// </summary>
	void KitchenButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Debug.Log("kitchen clicked");
			gameData.levelNameToLoad = GameValues.kitchenLevel;
			Kill();
			
			if (plumberPickedDelegate != null)
			{
				plumberPickedDelegate();
			}
		}
	}
	
	
	void OfficeButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Debug.Log("office clicked");
			gameData.levelNameToLoad = GameValues.officeLevel;
			Kill();
			
			if (plumberPickedDelegate != null)
			{
				plumberPickedDelegate();
			}
		}
	}
	
	void GolfCourseButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Debug.Log("halloween clicked");
			gameData.levelNameToLoad = GameValues.golfLevel;
			Kill();

			if (plumberPickedDelegate != null)
			{
				plumberPickedDelegate();
			}
		}
	}
	
	void FeaturedButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// With "none", levelNameToLoad keeps its previous value but the popup still closes and
			// calls back; any value other than "none", "halloween", "easter" and "summer" loads
			// xmasLevel.
			string scene = GameValues.featuredScene.ToLower().Trim();
			Debug.Log("featured clicked:" + scene);
			if (scene == "none")
			{
				// do nothing
			}
			else if (scene == "halloween")
			{
				gameData.levelNameToLoad = GameValues.halloweenLevel;
			}
			else if (scene == "easter")
			{
				gameData.levelNameToLoad = GameValues.gardenLevel;
			}
			else if (scene == "summer")
			{
				gameData.levelNameToLoad = GameValues.beachLevel;
			}
			else
			{
				gameData.levelNameToLoad = GameValues.xmasLevel;
			}
			Kill();

			if (plumberPickedDelegate != null)
			{
				plumberPickedDelegate();
			}
		}
	}
	
	/// <summary>
	/// Closes without setting a level or invoking the callback.
	/// </summary>
	void CancelButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Kill();
		}
	}
	
	/// <summary>
	/// Deactivates rather than destroys, so Initialize can show the same object again.
	/// </summary>
	void Kill()
	{
		// turn this off!
		gameObject.SetActiveRecursively(false);
	}

	#region delegate types
	/// <summary>
	/// Takes no arguments; the receiver reads the chosen level from GameData.levelNameToLoad.
	/// </summary>
	public delegate void PlumberPickedAction();
	#endregion
}
