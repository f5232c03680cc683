/*
 * Counts collisions and plays the animation on every fifth hit, then counts from zero again.
 */
using UnityEngine;

public class Birdhouse : MonoBehaviour {

	public int birdhouseHit = 0;
	
	public Animation anim;

	void OnCollisionEnter ( Collision collision ) {
		birdhouseHit++;
		
		if(birdhouseHit > 4){
			anim.Play();
			birdhouseHit = 0;
		}
	}

}
