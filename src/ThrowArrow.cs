/*
 * Drives the aiming arrow. Each frame it swings the arrow back and forth through zero degrees, and
 * while isPressing is true, which ClickToThrow sets on mouse down, it pulses the throw power
 * between its bounds and stretches the sprite to match. On mouse up, ClickToThrow reads
 * GetThrowAngle and ReleaseAndGetThrowStrength and passes both to Launcher.Launch.
 */
using UnityEngine;

public class ThrowArrow : MonoBehaviour {

    private SharedSheetSprite arrowSprite;

    //rotation

    public bool isPressing = false;
    /// <summary>
    /// The arrow sweeps between minAngle and maxAngle through zero, so it covers plus or minus 35
    /// degrees. At 60 fps each frame moves it 2.5 degrees.
    /// </summary>
    private float rotateAnglesPerSecond = 150;
    private float minAngle = 35;
    private float maxAngle = 325;

    //size
    private float powerPerSecond = 3000;
    /// <summary>
    /// While pressing, power ramps between 800 and 2500 at 3000 per second. The sprite height is
    /// power divided by 500, so it grows from 1.6 to 5.0.
    /// </summary>
    private float minPower = 800;
    private float maxPower = 2500;
    private float powerToSizeFactor = 500;
    private float currentPower = 800;

    private bool powerGoingUp = true;

    private bool clockWise = true;

	void Start () {
        Vector3 startRotation = transform.rotation.eulerAngles;
        startRotation.z = 10;
        transform.eulerAngles = startRotation;

        arrowSprite = GetComponent<SharedSheetSprite>();

        gameObject.active = false; //turn off by default
	}
	
	void Update () {

        // A frame longer than 0.1 s is skipped entirely, so neither rotation nor power advances on
        // that frame.
        if (Time.deltaTime > 0.1f)
        {
            return;
        }
        Vector3 currentRot = transform.rotation.eulerAngles;
        
        // Direction flips anywhere past each limit, on its own side of the circle, so a long frame
        // that steps past a limit still turns the arrow back.
        if(currentRot.z > minAngle && currentRot.z < 180)
        {
            clockWise = true;
        }
        else if (currentRot.z < maxAngle && currentRot.z > 180)
        {
            clockWise = false;
        }
        if (clockWise)
        {
            currentRot.z -= (rotateAnglesPerSecond * Time.deltaTime);
        }
        else
        {
            currentRot.z += (rotateAnglesPerSecond * Time.deltaTime);
        }

        transform.eulerAngles = currentRot;

        if (isPressing)//pressing
        {
            // The bound is tested before the step, so power can overshoot by one frame's step. At
            // 60 fps it can reach about 2550.
            if (currentPower > maxPower)
            {
                powerGoingUp = false;
            }
            else if (currentPower < minPower)
            {
                powerGoingUp = true;
            }

            if (powerGoingUp)
            {
                currentPower += (Time.deltaTime * powerPerSecond);
            }
            else
            {
                currentPower -= (Time.deltaTime * powerPerSecond);
            }
            arrowSprite.height = currentPower / powerToSizeFactor;
            arrowSprite.Refresh();
        }
	}

    /// <summary>
    /// Converts the Euler z angle into a signed angle. For example, z = 30 gives -30 and z = 340
    /// gives 20. z = 0 falls into the else branch and gives 360.
    /// </summary>
    public float GetThrowAngle()
    {
        Vector3 currentRot = transform.rotation.eulerAngles;
        float retVal = 0;
        if (currentRot.z > 0 && currentRot.z < 180)
        {
            retVal = -1 * currentRot.z;
        }
        else
        {
            retVal = 360 - currentRot.z;
        }
        return retVal;
    }

    //return power used
    public float ReleaseAndGetThrowStrength()
    {
        isPressing = false;
        arrowSprite.height = minPower / powerToSizeFactor;
        arrowSprite.Refresh();
        // Power is read before the reset to minPower, so each throw starts the next charge from
        // 800.
        float retVal = currentPower;
        currentPower = minPower;
        return retVal;
    }
}
