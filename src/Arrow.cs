/*
 * Enables or disables the first child renderer, optionally after rotating this object to the given
 * angle about its local Z axis.
 */
using UnityEngine;

public class Arrow : MonoBehaviour {

	bool showArrow = false;
	
	Renderer arrow;
	
	void Awake() {
        // GetComponentInChildren also searches this object itself, so the cached renderer may be
        // on this object rather than on a child.
        arrow = GetComponentInChildren<Renderer>();
	}
	
	public void ShowArrow(bool show) {
        arrow.enabled = show;
	}

    public void ShowArrow(bool show, float angle)
    {
        // Replaces the whole local rotation, so any earlier X or Y tilt is reset to zero.
        transform.localEulerAngles = new Vector3(0f, 0f, angle);
        arrow.enabled = show;
    }
}
