using UnityEngine;

/// <summary>
/// Notice with no buttons; it only closes when something else calls Kill.
/// </summary>
public class DialogLoading : PopupBase 
{
	public SpriteText mainText;
	public Camera dialogOkCamera;
	
	// Use this for initialization
	void Start ()
	{
		Initialize();
	}
	
	void PreAnimate()
	{
		
	}
	
	public void SetBody(string s)
	{
		mainText.Text = s.ToUpper();
	}
	
	/// <summary>
	/// A failed init still goes through Kill so the HUD can unblock.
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
