/*
 * Optionally forces an accessory's local position and scale from inspector-set values when it
 * starts; the other fields only hold configuration.
 */
using UnityEngine;

public class Accessory : MonoBehaviour {

    public bool forceOffsets = false;
    public Transform accessoryFix;
    public Vector3 scales;
    public Vector3 accessoryLocalPosition;
    public Vector3 legObjectPointOffset = Vector3.zero;
    public Renderer accessoryMesh;

	void Start () {
        // Without forceOffsets the transform keeps whatever position and scale it already had.
        if (forceOffsets) {
            this.transform.localPosition = accessoryLocalPosition;
            this.transform.localScale = scales;
        }
	}
}
