/*
 * Tappable HUD object that opens the offers popup. Start turns off the collider of the HUD's
 * cereal box button and asks InternetStatus to call EnableCollider. Until that call, Update
 * ignores all input. After it, a touch or click released over a collider with this object's name
 * opens the offers popup, unless a cashplay connection is active.
 */
using UnityEngine;

public class CerealBox : MonoBehaviour 
{

    /// <summary>
    /// This private field, not the component's built-in enabled flag, is what gates Update.
    /// </summary>
    bool enabled = false;
    Ray ray;

    void Start()
    {
        if (HUDPopup.GetInstance == null)
            return;

        HUDPopup.GetInstance.cerealBoxButton.collider.enabled = false;
        StartCoroutine( InternetStatus.SetButtonStateIfConnected(gameObject, OffersAndVideoAvailability.ShouldShowOffersAndVideosButton, EnableCollider) );
    }

    public void EnableCollider(){
        if( OffersAndVideoAvailability.ShouldShowOffersAndVideosButton )
            enabled = true;
    }


	void Update(){
        if( enabled == false )
            return;

		if((Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Ended)  || Input.GetMouseButtonUp(0)) {
			Vector2 pos = Input.touchCount == 1 ? Input.touches[0].position: new Vector2(Input.mousePosition.x,Input.mousePosition.y);			
			ray = Camera.main.ScreenPointToRay(pos);
		
			RaycastHit[] hits;
			hits = Physics.RaycastAll(ray.origin,ray.direction);
			foreach(RaycastHit hit in hits) {
				// The hit is matched by object name, so any collider with the same name also
				// triggers the popup.
				if(hit.collider.name == gameObject.name){
                    if( GameHandler.GetInstance != null && GameHandler.GetInstance.cashplayConnected){
                        return;
                    }
					HUDPopup.GetInstance.PopupOffers();
				}
			}
		}

		
	}

}
