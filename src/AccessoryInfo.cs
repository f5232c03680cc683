/*
 * Holds per-accessory data: the bone to attach to, a texture, a renderer, and separate position
 * offsets and rotation angles for each axis.
 */
using UnityEngine;

public class AccessoryInfo : MonoBehaviour {

	public PlumberBones.PlumberBone boneToAttachTo;
	public Texture2D accessoryTexture;
	public Renderer objectRenderer;
	public float xOffset;
	public float yOffset;
	public float zOffset;
	public float xRotate;
	public float yRotate;
	public float zRotate;
}
