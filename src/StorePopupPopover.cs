/*
 * Routes taps on an optional accept button and cancel button to actions supplied by the caller,
 * each receiving this popover. Actions can be chained with the Add methods or replaced with the
 * Override methods. The abort action runs only when Abort is called. Button listeners are attached
 * in Start, so actions registered any time before a press still run.
 */
using UnityEngine;

public class StorePopupPopover : MonoBehaviour {
    
    public delegate void ButtonAction(StorePopupPopover popover);
    
    public UIButton acceptButton;
    public UIButton cancelButton;
    
    private ButtonAction acceptButtonAction;
    private ButtonAction cancelButtonAction;
    private ButtonAction abortAction;

    // Use this for initialization
    void Start () {
        // Either button may be unassigned, in which case that side is never wired.
        if(acceptButton != null) {
            acceptButton.AddInputDelegate(AcceptButtonDelegate);
        }
        
        if(cancelButton != null) {
            cancelButton.AddInputDelegate(CancelButtonDelegate);
        }
        
    }
    
    
    public void Abort() {
        if(abortAction != null) {
            abortAction(this);
        }
    }
    
    public void AddAcceptButtonAction(ButtonAction action) {
        acceptButtonAction += action;
    }
    
    public void OverrideAcceptButtonAction(ButtonAction action) {
        // Replaces every previously added accept action; passing null leaves the button doing
        // nothing.
        acceptButtonAction = action;
    }

    public void AddCancelButtonAction(ButtonAction action) {
        cancelButtonAction += action;
    }
    
    public void OverrideCancelButtonAction(ButtonAction action) {
        cancelButtonAction = action;
    }
    
    public void AddAbortAction(ButtonAction action) {
        abortAction += action;
    }
    
    void AcceptButtonDelegate(ref POINTER_INFO pointer) {
        if(pointer.evt == GameValues.buttonPressedType) {
            if(acceptButtonAction != null) {
                acceptButtonAction(this);
            }
        }
    }
    
    void CancelButtonDelegate(ref POINTER_INFO pointer) {
        if(pointer.evt == GameValues.buttonPressedType) {
            if(cancelButtonAction != null) {
                cancelButtonAction(this);
            }
        }
    }
}
