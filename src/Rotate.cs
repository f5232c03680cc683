using UnityEngine;

/// <summary>
/// Spins its object about one of its own axes, as the store previews do with the projectiles.
/// </summary>
public class Rotate : MonoBehaviour {

	public enum AxisToRotateOn { X, Y, Z }

	public AxisToRotateOn axisToRotateOn = AxisToRotateOn.Y;
	public float degreesPerSecond = 100f;

	void Update() {
		Vector3 axis = Vector3.forward;
		if (axisToRotateOn == AxisToRotateOn.X) axis = Vector3.right;
		else if (axisToRotateOn == AxisToRotateOn.Y) axis = Vector3.up;
		transform.Rotate(axis * degreesPerSecond * Time.deltaTime);
	}
}
