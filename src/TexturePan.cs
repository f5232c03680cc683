/*
 * Scrolls this renderer's material texture horizontally at scrollSpeed per second, starting from
 * startOffset.
 */
using UnityEngine;

public class TexturePan : MonoBehaviour
{
	public float scrollSpeed = 0.25f;
	public float startOffset = 0.3f;
	private Material myMat;
	
	private void Start()
	{
		this.myMat = this.renderer.material;
	}
	
	private void FixedUpdate()
	{
		this.myMat.mainTextureOffset = new Vector2(this.startOffset + Time.time * this.scrollSpeed, 0f);
	}
}
