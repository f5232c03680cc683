using UnityEngine;

/// <summary>
/// OK notice; the OK text is set in upper case and the camera fixed at 5.5.
/// </summary>
public class DialogOK : PopupBase 
{
	public SpriteText mainText;
	public SpriteText titleText;
	public SpriteText buttonText;
	//raycastagainst dialog only
	public Camera dialogOkCamera;
	
	// Use this for initialization
	void Start ()
	{
		Initialize();
		gameData.PlayDialogOK();
		
		//Force the new Otho dialog size
		dialogOkCamera.orthographicSize = 5.5f;
	}
	
	void PreAnimate()
	{
		
	}
	
	public void SetTitle(string s)
	{
		titleText.Text = s.ToUpper();
	}
	
	public void SetBody(string s)
	{
		mainText.Text = s.ToUpper();
	}
	
	/// <summary>
	/// No input handlers are registered here, and a failed init still goes through Kill.
	/// </summary>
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
	}
}
