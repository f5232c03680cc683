/*
 * Makes the physics engine ignore contacts between this object's collider and each listed
 * collider, enabling either one for the call if it is disabled and restoring it afterward.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class IgnoreCollisions : MonoBehaviour {

	public Collider[] collidersToIgnore;
	
	void Start () {
		foreach(Collider collider in collidersToIgnore) {
			if(!this.collider.enabled) {
				this.collider.enabled = true;
				CheckColliders(collider);
				this.collider.enabled = false;
			} else {
				CheckColliders(collider);
			}
		}
	}
	
	void CheckColliders(Collider other) {
		if(!other.enabled) {
			other.enabled = true;
			Physics.IgnoreCollision(this.collider, other);
			other.enabled = false;
		} else {
			Physics.IgnoreCollision(this.collider, other);
		}
	}
}
