using UnityEngine;

/// <summary>
/// Yes/No confirmation; tapping Yes closes this popup, and the linked one too if set, then runs
/// the delegate.
/// </summary>
public class DialogYesNo : PopupBase 
{
	public SpriteText mainText;
	public SpriteText titleText;
	public UIButton    yesButton;
	
	//raycastagainst dialog only
	public Camera dialogCamera;
	
	#region delegates
	public OnYesClicked yesClickDelegate;
	#endregion
	
	#region delegate types/wrapper functions
	public delegate void OnYesClicked();
	#endregion
	
	#region Unknown
	protected PopupBase additionalPopupToKill;
	public PopupBase AdditionalPopupToKill
	{
		set { additionalPopupToKill = value; }
		get { return additionalPopupToKill; }
	}
	#endregion
	
	/// <summary>
	/// Set in Awake, before Start, so the camera is sized before the first frame.
	/// </summary>
	void Awake(){
		//Force the new Otho dialog size
		dialogCamera.orthographicSize = 5.5f;
	}
	
	// Use this for initialization
	void Start ()
	{
		Initialize();
		gameData.PlayDialogYesNo();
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
	
	void Initialized(bool successful)
	{
		name = GetType().ToString();
		
		yesButton.AddInputDelegate(YesButtonDelegate);
		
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
	
	/// <summary>
	/// Only a tap counts; the message is sent before the kill, and the delegate runs after it.
	/// </summary>
	void YesButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// send the yes message
			popupManager.SendYesMessage();
			
			// also kill our additional popup if we have one
			if (additionalPopupToKill != null)
			{
				// Kill(PopupBase) closes this dialog and then the linked popup.
				Kill(additionalPopupToKill);
			}
			else
			{
				Kill();
			}
			
			// call our delegate
			if (yesClickDelegate != null)
				yesClickDelegate();
		}
	}
}
