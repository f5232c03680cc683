/*
 * Positions a hip accessory when it starts. With g_override set and the object not on layer 12, it
 * uses the x, y and z offsets; otherwise it uses the store offsets, and also applies storeRotation
 * as world Euler angles when g_rot_override is set.
 */
using UnityEngine;

public class HipAccessoryInfo : MonoBehaviour {

	public bool g_override;
	public bool g_rot_override = false;
	public float xOffset;
	public float yOffset;
	public float zOffset;
	
	public float xOffsetStore;
	public float yOffsetStore;
	public float zOffsetStore;
	
	public Vector3 storeRotation = new Vector3(0.0f,0.0f,0.0f);
	
	public float xRotate;
	public float yRotate;
	public float zRotate;
	
	void Start () 
	{
		print(Application.loadedLevel);
		if(g_override == true && this.gameObject.layer != 12)
		{
			this.transform.localPosition =  new Vector3(xOffset,yOffset,zOffset);
		}
		else
		{
			this.transform.localPosition =  new Vector3(xOffsetStore,yOffsetStore,zOffsetStore);
			if(g_rot_override == true)
			{
				this.transform.eulerAngles = storeRotation;
			}
		}
	}
}
