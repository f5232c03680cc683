using UnityEngine;

/// <summary>
/// Shows an unlocked item at the UnlockDiagDest marker and closes on the first touch after 30
/// frames.
/// </summary>
public class DialogUnlock : PopupBase 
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
		
		GameObject go = GameObject.Find("UnlockDiagDest");
		if (go != null && unlockItem != null)
		{
			// The pre-kill hook is set only when the item was placed, so the item is killed with
			// the popup.
			myPreKillDelegate = PreKill;
			unlockItem.gameObject.transform.position = go.transform.position;
			// The scale is set to one and then straight away to 2, so only the 2 is kept.
			unlockItem.gameObject.transform.localScale = Vector3.one;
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
		// The Unity null check also skips an item that has already been destroyed.
		if (unlockItem)
			unlockItem.Kill();
	}
	
}
