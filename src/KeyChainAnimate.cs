using UnityEngine;

public class KeyChainAnimate : MonoBehaviour {
	public GameObject rotatePoint;
	
	// Use this for initialization
	void Start () {
	}
	int framesSinceLast = 0;
	// Update is called once per frame
	void Update () {
		framesSinceLast++;
		float rotateWeight = 0;
		// Maps the parent's pitch to a swing weight from 0 to 1. At 315 degrees it is (360 - 315)
		// / 90 = 0.5, which gives 30 degrees per second clockwise about z.
		if(rotatePoint.transform.rotation.eulerAngles.x > 270 && rotatePoint.transform.rotation.eulerAngles.x < 360){
			// The link only swings away from upright while its own z is within 90 degrees of it, so
			// the swing stops near horizontal; a swing back toward upright is always allowed.
			if((transform.localRotation.eulerAngles.z >= 0 && transform.localRotation.eulerAngles.z < 180) || 
				   (transform.localRotation.eulerAngles.z > 270 && transform.localRotation.eulerAngles.z < 360)){
				rotateWeight = (360 - rotatePoint.transform.rotation.eulerAngles.x)/90;
				transform.RotateAround(rotatePoint.transform.position, new Vector3(0, 0, -1), rotateWeight * 60 * Time.deltaTime);
			}
		}else if (rotatePoint.transform.rotation.eulerAngles.x > 0 && rotatePoint.transform.rotation.eulerAngles.x < 90){
			if((transform.localRotation.eulerAngles.z >= 0 && transform.localRotation.eulerAngles.z < 90) || 
				   (transform.localRotation.eulerAngles.z > 180 && transform.localRotation.eulerAngles.z < 360)){
				rotateWeight = (rotatePoint.transform.rotation.eulerAngles.x)/90;
				transform.RotateAround(rotatePoint.transform.position, new Vector3(0, 0, 1), rotateWeight * 60 * Time.deltaTime);
			}
		}
		// Logs the angles about every 100 frames instead of every frame.
		if (framesSinceLast > 100){
			Debug.Log(" LOCAL angles chain link = " + transform.localRotation.eulerAngles + 
					  ", WORLD angles parent link = " + rotatePoint.transform.rotation.eulerAngles +
					  ", rotateWeight = " + rotateWeight);
			framesSinceLast = 0;
		}
	}
}
