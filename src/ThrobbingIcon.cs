/*
 * Pulses the object's scale between startScale and startScale times throbScale for a set time,
 * then eases back to startScale. Throb sets the duration, speed and peak. Update moves currScale
 * linearly up and down each frame. Start can trigger an automatic throb after a delay.
 */
using UnityEngine;
using System.Collections;

public class ThrobbingIcon : MonoBehaviour {

	int oscillations;
	int currOscillation;
	float oscilDuration;
	
	public Vector3 startScale = new Vector3(1f,1f,1f);
	private Vector3 targetScale = new Vector3(1f,1f,1f);
	
	public float delayBeforeAutothrob =5f; //time before autothrob kicks in
	public float durationOfAutothrob = 5f; //time the autothrob will last
	public float autothrobSpeed = 1f; // how many times it pulses per second
	private float autothrobScale = 1.2f;
	
	bool throbbingUp = true; //determines current throb direction
	public bool isThrobbing = false;
	
	float currScale = 1f;
	float throbScale=1.2f;
	
	public string myTag;
	
	public bool autothrobAfterDelay = false;
	
	float throbRemaining = 0;
	float throbSpeed = 0;
	
	// Use this for initialization
	void Start (){
		// The scale is captured from the current transform, replacing any startScale set in the
		// inspector.
		gameObject.transform.tag = "THROB";
		startScale = transform.localScale;
		
		if (autothrobAfterDelay) {
			StartCoroutine("DelayThrobOnStart");
		}
		
	}
	
	IEnumerator DelayThrobOnStart() {
		yield return new WaitForSeconds(delayBeforeAutothrob);
		Throb(durationOfAutothrob, autothrobSpeed, autothrobScale);
	}
	
	public void Throb (float duration, float speed, float throbSize) {
		// Halving the speed gives the scale change per second. For example, speed 1 and size 1.2
		// give 0.5 per second, so rising from 1.0 to 1.2 takes 0.4 s and a full pulse takes 0.8 s.
		throbSpeed = speed/2;
		throbRemaining = duration;
		throbScale = throbSize;
	}
	
	// Update is called once per frame
	void Update () {
		if (throbRemaining > 0) {
			if (throbbingUp == true) {
					if(currScale < throbScale){	
						currScale += Time.deltaTime*throbSpeed;
					}else{
						throbbingUp = false;	
					}
				
			} else {
				if(currScale>1f){
					currScale -= Time.deltaTime*throbSpeed;
				}else{
					throbbingUp = true;	
				}
			}
			transform.localScale = startScale * currScale;
			throbRemaining -= Time.deltaTime;
		} else {
			// Once the duration runs out or StopThrob is called, the scale shrinks at the last
			// speed. throbbingUp is not reset, so the next throb may begin going down.
			if(currScale>1f){
				currScale -= Time.deltaTime*throbSpeed;
				transform.localScale = startScale * currScale;
			}
			else {
				transform.localScale = startScale;
			}
		}
	}
	
	public void StopThrob () {
		throbRemaining = 0;
	}
	
}
