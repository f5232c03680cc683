using UnityEngine;

/// <summary>
/// On the character model: the bones the outfit parts are attached to.
/// </summary>
public class PlumberBones : MonoBehaviour {

	/// <summary>
	/// Where a non-animated accessory goes. PANT has no bone here; the player's own bone is used.
	/// </summary>
	public enum PlumberBone { PANT, HEAD, LEFT_SHOE, RIGHT_SHOE, LEFT_HIP, RIGHT_HIP }

	public Transform hairBone;
	public Transform hairJoint;	// skinned hair, scaled to 0 to hide it; may be unset
	public Transform leftShoeBone;
	public Transform rightShoeBone;
	public Transform leftHipBone;
	public Transform rightHipBone;

	public Transform GetBoneFor(PlumberBone bone) {
		switch (bone) {
			case PlumberBone.HEAD: return hairBone;
			case PlumberBone.LEFT_SHOE: return leftShoeBone;
			case PlumberBone.RIGHT_SHOE: return rightShoeBone;
			case PlumberBone.LEFT_HIP: return leftHipBone;
			case PlumberBone.RIGHT_HIP: return rightHipBone;
		}
		return null;
	}
}
