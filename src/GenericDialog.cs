/*
 * Shows a dialog with a title, a body and up to two buttons, and passes button taps to callbacks
 * supplied by the caller. A Show method sets the uppercased texts, stores the callbacks in fields
 * and activates the whole object tree. A tap on either button hides the dialog and then invokes
 * the stored callback. Awake hides the object at load, and Start hooks up the button delegates.
 */
using UnityEngine;

public class GenericDialog : MonoBehaviour {
    
    public UIButton yesButton;
    public UIButton noButton;
    public SpriteText titleText;
    public SpriteText bodyText;
    public SpriteText yesLabel;
    public SpriteText noLabel;
    
    public delegate void OnYesClicked();
    public delegate void OnNoClicked();
    
    /// <summary>
    /// These hold the callbacks from the latest Show call; when one is null, a tap only hides the
    /// dialog.
    /// </summary>
    private OnYesClicked yesClickDelegate;
    private OnNoClicked noClickDelegate;
    
    private void Awake() {
        Hide();
    }
    
    private void Start() {
        // Start runs only once the object is first active, which here is the first Show call after
        // Awake hid it.
        yesButton.AddInputDelegate(YesDelegate);
        noButton.AddInputDelegate(NoDelegate);
    }
    
    public void ShowYesNo(string title, string body, string yes, string no, 
                            OnYesClicked yesDelegate,OnNoClicked noDelegate) {
        yesLabel.Text = yes.ToUpper();
        // Only noLabel is null-checked; the other labels and every string argument must be
        // non-null or ToUpper throws.
        if (noLabel != null) {
            noLabel.Text = no.ToUpper();
        }
        titleText.Text = title.ToUpper();
        bodyText.Text = body.ToUpper();
        
        yesClickDelegate = yesDelegate;
        noClickDelegate = noDelegate;
        
        // Activating recursively also re-enables any button that ShowOk or ShowNoButtons turned
        // off.
        this.gameObject.SetActiveRecursively(true);
        
        this.gameObject.SetActiveRecursively(true);
        
    }
    
    // overrides the no button functionality with an ok button
    public void ShowOk(string title,string body, string yes, OnYesClicked yesDelegate) {
        yesLabel.Text = yes.ToUpper();
        titleText.Text = title.ToUpper();
        bodyText.Text = body.ToUpper();
        
        yesClickDelegate = yesDelegate;
        
        this.gameObject.SetActiveRecursively(true);
        
        // disable the no button
        noButton.gameObject.SetActiveRecursively(false);
    }
    
    /// <summary>
    /// With both buttons off, the dialog closes only through an outside call to Hide.
    /// </summary>
    public void ShowNoButtons(string title, string body) {
        titleText.Text = title.ToUpper();
        bodyText.Text = body.ToUpper();
        
        this.gameObject.SetActiveRecursively(true);
        
        // disable the ok/no buttons
        yesButton.gameObject.SetActiveRecursively(false);
        noButton.gameObject.SetActiveRecursively(false);
    }
    
    // input delegate for the yes button
    private void YesDelegate(ref POINTER_INFO pointer) {
        // Only a TAP counts; every other pointer event is ignored.
        if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            // Hide runs before the callback, so a callback that reopens this dialog keeps it shown.
            this.Hide();
            
            if (yesClickDelegate != null) {
                yesClickDelegate();
            }
        }
    }
    
    // input delegate for the no button
    private void NoDelegate(ref POINTER_INFO pointer) {
        if (pointer.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            this.Hide();
            
            if (noClickDelegate != null) {
                noClickDelegate();
            }
        }
    }
    
    /// <summary>
    /// This deactivates the dialog and all its children, but the stored callbacks are kept.
    /// </summary>
    public void Hide() {
        this.gameObject.SetActiveRecursively(false);
    }
}
