using UnityEngine;

/// <summary>
/// Shows trophyGO at the DiagTrophyDest marker and closes on the first touch after a short delay.
/// </summary>
public class DialogTrophy : PopupBase 
{
	public GameObject trophyGO;
	
	//count frames and trigger the next area down
	private int count;
	
	
	private Vector3 inGameScale = new Vector3(1.5f, 1.5f, 1.5f);
	private Vector3 buckInGameScale = Vector3.one;
	
	// Use this for initialization
	void Start ()
	{
		Initialize();
		if (gameData != null)
		{
			gameData.PlayDialogOK();
		}
	}
	
	void PreAnimate()
	{
		
	}
	
	/// <summary>
	/// Counts frames, not seconds: 30 frames is 0.5 s only at 60 fps, and at 30 fps it takes a full
	/// second.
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
		
		// If the marker or the trophy is missing, the trophy is left where it is but the popup
		// still opens.
		GameObject go = GameObject.Find("DiagTrophyDest");
		if (go != null && trophyGO != null)
		{
			trophyGO.transform.position = go.transform.position;
			trophyGO.layer =  LayerMask.NameToLayer("CollectionPopup");
			// Trophies named DollarTrophy keep scale 1; all others are drawn at 1.5.
			if (trophyGO.name.StartsWith("DollarTrophy"))
				trophyGO.transform.localScale = buckInGameScale;
			else
				trophyGO.transform.localScale = inGameScale;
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
		// Moves the trophy back to Default so it stops drawing on the popup layer after close.
		trophyGO.layer =  LayerMask.NameToLayer("Default");
	}
}
