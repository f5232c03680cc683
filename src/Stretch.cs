/*
 * Stretches the object's x scale to the camera's pixel width divided by divBy, then shifts it left
 * by half that amount.
 */
using UnityEngine;

public class Stretch : MonoBehaviour 
{
	public Camera cam;
	public float divBy = 62.5f;//62.5 is the magic number
	private Vector3 scale;
	private Vector3 localPos;
	
	void Start ()
	{
		//scale the sprite
		scale = transform.localScale;
		localPos = transform.localPosition;
		
		scale.x = cam.pixelRect.width / divBy;
		// Example: 1000 pixels / 62.5 = 16 scale, so x = -8.
		localPos.x = -scale.x / 2;
		
		transform.localScale = scale;
		transform.localPosition = localPos;
	}
}
