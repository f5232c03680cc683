/*
 * Shows a dismissable tutorial popup through one static pooled instance. The first MakeTutorial
 * call loads and instantiates the prefab, and later calls reuse the instance while it is idle.
 * Each shown popup starts a 7.5-second timer that destroys its root, and pressing dismiss destroys
 * it at once. On destruction the arrow is hidden, a highlighted element's layer is restored and
 * the destroy delegate runs.
 */
using UnityEngine;
using System.Collections;

public class HudTutorial : MonoBehaviour {

	public SpriteText mainText;
	public GameObject arrowSprite;
	
	public delegate void TutorialDestroyDelegate();
	public TutorialDestroyDelegate destroyDelegate;
	
	public GameObject blueBg;
	public GameObject arrowHolder;
	public string tutorialKey;
	
	private GameObject tutorialElement;
	private int originalLayerOfElement;
	
	public UIButton dismiss;
	private HUDPopup hud;
	private bool inUse;
	/// <summary>
	/// The single shared popup, with inUse telling whether it is currently showing.
	/// </summary>
	static HudTutorial pooledTutorial;
	
	private bool usingBackground = true;
	
	void Start() {
		hud = HUDPopup.GetInstance;
		if (hud) {
			dismiss.RenderCamera = hud.camera;
		}
		dismiss.AddInputDelegate(DismissButtonDelegate);
	}
	
	/// <summary>
	/// Only the press event acts, and destroying the object triggers OnDestroy's cleanup.
	/// </summary>
	void DismissButtonDelegate(ref POINTER_INFO pointer) {
		if (pointer.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Moves the background, text, arrow holder and button by the same local offset, so an offset
	/// of (0,10,0) raises each by 10 units and keeps their spacing.
	/// </summary>
	public void AdjustPosition(Vector3 offset) {
		blueBg.transform.localPosition = blueBg.transform.localPosition + offset;
		mainText.transform.localPosition = mainText.transform.localPosition + offset;
		arrowHolder.transform.localPosition = arrowHolder.transform.localPosition + offset;
		dismiss.transform.localPosition = dismiss.transform.localPosition + offset;
	}
	
	/// <summary>
	/// A null arrow only clears the reference, so OnDestroy has nothing to hide.
	/// </summary>
	public void SetArrow(TutorialArrow arrow) {
		if (arrow == null) {
			arrowSprite = null;
			return;
		}
		arrowSprite = arrow.gameObject;
		
		arrowSprite.active = true;
	}
	
	void OnDestroy() {
		if (arrowSprite != null) {
			arrowSprite.active = false;
			arrowSprite = null;
		}
		if (tutorialElement != null) {
			// Puts the highlighted element and its children back on the layer it had before
			// joining this popup's layer.
			SetLayerRecursively(tutorialElement,originalLayerOfElement);
		}
		if (destroyDelegate != null) {
			destroyDelegate();
		}
	}
	
	public void SetBody(string s) {
		// The text is shown upper-cased, so "tap here" displays as "TAP HERE".
		mainText.Text = s.ToUpper();	
	}
	
	void InitArrow() {
		tutorialElement = null;
		if (hud) {
			if (hud.TUTORIAL_OBJECTS.ContainsKey(tutorialKey)) {
				tutorialElement = hud.TUTORIAL_OBJECTS[tutorialKey];
				if (tutorialElement != null) {
					originalLayerOfElement = tutorialElement.layer;
					SetLayerRecursively(tutorialElement,gameObject.layer);
				}
			}
			gameObject.transform.parent = hud.transform;
			gameObject.transform.localPosition = new Vector3(0,0,-1);
			gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
		} else {
			GameObject storePopup = GameObject.Find("StorePopup");
			if (storePopup != null) {
				gameObject.transform.parent = storePopup.transform;
				gameObject.transform.localPosition = new Vector3(0,0,-1);
				gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
			} else {
				GameObject trophyPopup = GameObject.Find("TrophyPopup");
				if (trophyPopup != null) {
					gameObject.transform.parent = trophyPopup.transform;
					gameObject.transform.localPosition = new Vector3(0,0,-1);
					gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
				}
			}
		}
		if (arrowSprite !=null && usingBackground) {
			arrowSprite.gameObject.layer = gameObject.layer;
		}
	}
	
	
	void SetLayerRecursively(GameObject obj, int newLayer) {
		obj.layer = newLayer;
		foreach (Transform child in obj.transform) {
			SetLayerRecursively(child.gameObject,newLayer);	
		}
	}
	
	public void CloseTutorial() {
		inUse = false;
		pooledTutorial.gameObject.SetActiveRecursively(false);
	
	}
	
	public void DisableButton() {
		dismiss.controlIsEnabled = false;
	}
	
	public void EnableButton() {
		dismiss.controlIsEnabled = true;
	}
	
	/// <summary>
	/// Does nothing when no pooled popup exists or when it is already idle.
	/// </summary>
	public static void HideExistingTutorial() {
		if (pooledTutorial != null && pooledTutorial.inUse) {
			pooledTutorial.CloseTutorial();
		}
	}
	
	public static HudTutorial MakeTutorial(string text, Vector3 pos) {
	
		
		if (pooledTutorial != null && !pooledTutorial.inUse) {
			pooledTutorial.inUse = true;
			pooledTutorial.SetBody(text);
			pooledTutorial.gameObject.SetActiveRecursively(true);
			pooledTutorial.EnableButton();
			pooledTutorial.StartCoroutine(pooledTutorial.ToolTipTimeout(pooledTutorial));
			return pooledTutorial;
		}
		
		
		// The position is applied only on creation, so a reused popup keeps its earlier position.
		if (pooledTutorial == null) {
			GameObject prefab = Resources.Load("Popups/HudTutorial") as GameObject;
			GameObject obj = (GameObject)Instantiate(prefab);
			HudTutorial tutorial = obj.GetComponent<HudTutorial>();
			tutorial.SetBody(text);
			tutorial.inUse = true;
			tutorial.transform.position = pos;
			pooledTutorial = tutorial;
			pooledTutorial.EnableButton();
			pooledTutorial.StartCoroutine(pooledTutorial.ToolTipTimeout(pooledTutorial));
			return pooledTutorial;
		}
		// Reached while the pooled popup is still in use, so callers can receive null.
		return null;
	}
	
	private IEnumerator ToolTipTimeout(HudTutorial toHide) {
		// Destroys the whole root hierarchy, not only this object.
		yield return new WaitForSeconds(7.5f);
		Destroy(gameObject.transform.root.gameObject);
	
	}
}
