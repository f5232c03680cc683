/*
 * Downloads an image from a URL with WWW and shows it as the texture of the sprite's material. The
 * texture setter destroys the texture it replaces and hides the renderer while no texture is set.
 * LoadImage stops earlier downloads first, so only the newest request sets the texture, and a null
 * URL just clears it. OnDestroy releases the last texture.
 */
using UnityEngine;
using System.Collections;

// A sprite that can download a facebook profile picture at runtime.
public class FBProfilePicSprite : MonoBehaviour
{
	SharedSheetSprite sprite;

	Texture2D _currentTexture;
	Texture2D currentTexture
	{
		get { return _currentTexture; }
		set {
			if (_currentTexture != null ) {
				// Each downloaded texture belongs to this component, so it is destroyed when
				// replaced.
				Destroy( _currentTexture );
			}
			_currentTexture = value;
			sprite.renderer.material.mainTexture = _currentTexture;
			sprite.renderer.enabled = _currentTexture != null;
 		}
	}

	protected void Awake ()
	{
		sprite = GetComponent<SharedSheetSprite>();
	}

	protected void OnDestroy ()
	{
		currentTexture = null;
	}

	public void LoadImage( string url )
	{
		// This also stops every other coroutine running on this component.
		StopAllCoroutines();
		if ( url == null ) {
			currentTexture = null;
		} else {
			StartCoroutine( LoadImageInternal( url ) );
		}
	}

	IEnumerator LoadImageInternal( string url )
	{
		Debug.Log( "Loading Image URL: "+url );

		WWW request = new WWW( url );
		yield return request;
		// On a failed download the sprite is cleared and hidden instead of keeping the old
		// picture.
		if ( request.error == null )
		{
			currentTexture = request.textureNonReadable;
		}
		else
		{
			Debug.Log( "Loading Image URL: "+request.error );
			currentTexture = null;
		}
	}
}
