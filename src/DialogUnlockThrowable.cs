using UnityEngine;

/// <summary>
/// Same as the unlock dialog but placed at the UnlockThrowDiagDest marker.
/// </summary>
public class DialogUnlockThrowable : PopupBase 
{
	public UnlockItem unlockItem;
	
	//count frames and trigger the next area down
	private int count;
	
	
	private Vector3 inGameScale = new Vector3(2.0f, 2.0f, 2.0f);
	
	// Use this for initialization
	void Start ()
	{
		Initialize();
		gameData.PlayDialogOK();
	}
	
	void PreAnimate()
	{
		
	}
	
	/// <summary>
	/// 30 frames of delay so the touch that opened the popup does not close it at once.
	/// </summary>
	void Update()
	{
		count++;
		//its only been .5 seconds so check
		if (count > 30)
		{
			int nTouches = Input.touchCount;
			if (nTouches > 0)
			{
				//player touched the screen
				Kill();
			}
		}
	}
	
	void Initialized(bool successful)
	{
		name = GetType().ToString();
		
		GameObject go = GameObject.Find("UnlockThrowDiagDest");
		if (go != null && unlockItem != null)
		{
			// The hook kills the item when the popup closes; without the marker the item is never
			// killed.
			myPreKillDelegate = PreKill;
			unlockItem.gameObject.transform.position = go.transform.position;
			unlockItem.gameObject.layer =  LayerMask.NameToLayer("CollectionPopup");
			unlockItem.gameObject.transform.localScale = inGameScale;
		}
		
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
	}
	
	protected void PreKill()
	{
		if (unlockItem)
			unlockItem.Kill();
	}
	
}
