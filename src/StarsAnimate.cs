/*
 * Scrolls the renderer's texture downward by scrollSpeed per second, resetting the offset to zero
 * once it reaches the texture's pixel height.
 */
using UnityEngine;

public class StarsAnimate : MonoBehaviour {
	public float scrollSpeed;
	
	public float offset;
	private Material _material;
	public bool on=true;

	// Use this for initialization
	void Awake () {
		_material = renderer.material;
	}
	
	void Update(){
		float scrollAmount = scrollSpeed*Time.deltaTime;
		
		offset += scrollAmount;
		_material.mainTextureOffset = new Vector2(0,-offset);
		
		if(offset>=_material.mainTexture.height){
			offset = 0f;
		}
			
	}
	
}
