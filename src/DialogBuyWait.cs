using UnityEngine;

/// <summary>
/// Yes-only dialog; tapping Yes sends the yes message and closes this popup and, if set, the
/// linked one.
/// </summary>
public class DialogBuyWait : PopupBase 
{
	public SpriteText mainText;
	public SpriteText titleText;
	public UIButton    yesButton;
	
	//raycastagainst dialog only
	public Camera buyWaitCamera;
	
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
		// When set, Yes closes this popup as well as the dialog.
		set { additionalPopupToKill = value; }
		get { return additionalPopupToKill; }
	}
	#endregion
	
	// Use this for initialization
	void Start ()
	{
		Initialize();
		gameData.PlayDialogYesNo();
		
		//Force the new Otho dialog size
		buyWaitCamera.orthographicSize = 5.5f;
	}
	
	void PreAnimate()
	{
		
	}
	
	public void SetTitle(string s)
	{
		// Title and body are shown in upper case.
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
	
	void YesButtonDelegate(ref POINTER_INFO pointer)
	{
		if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// send the yes message
			popupManager.SendYesMessage();
			
			// also kill our additional popup if we have one
			if (additionalPopupToKill != null)
			{
				// Kill(PopupBase) closes this dialog and then the linked popup, so no separate
				// Kill follows.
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
