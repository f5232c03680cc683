/*
 * Sends DisableForce to a Projectile-tagged collider entering this trigger, and to its children.
 */
using UnityEngine;

public class DisableForce : MonoBehaviour {

	void OnTriggerEnter(Collider collider) {
		if (collider.CompareTag("Projectile"))
			collider.BroadcastMessage("DisableForce");
	}

}
