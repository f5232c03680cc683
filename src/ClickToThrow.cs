using UnityEngine;

public class ClickToThrow : MonoBehaviour {

    private ThrowArrow throwArrow;
    private Launcher launcher;

	// Use this for initialization
	void Start () {
        // FindObjectOfType returns only active objects, so this takes the first active ThrowArrow
        // and Launcher in the scene.
        throwArrow = FindObjectOfType(typeof(ThrowArrow)) as ThrowArrow;
        launcher = FindObjectOfType(typeof(Launcher)) as Launcher;
        gameObject.active = false; //turn off by default
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnMouseDown()
    {
        throwArrow.isPressing = true; // the arrow will take care of sizing
    }

    public void OnMouseUp()
    {
        if (throwArrow != null)
        {
            // Releasing resets the arrow's power to its minimum, so the strength is read once here
            // and passed on with the current angle.
            float storedStrength = throwArrow.ReleaseAndGetThrowStrength();
            launcher.Launch(throwArrow.GetThrowAngle(), storedStrength);
        }
    }
}
