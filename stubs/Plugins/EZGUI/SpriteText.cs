// Stand-in for EZ GUI's SpriteText, SpriteFont and Rect3D, written from the game's calls alone.
// SpriteText holds its text, colour and sizes; the game hides text through its renderer or its
// GameObject, so a text is on screen when its GameObject is active and its renderer enabled.
using UnityEngine;

[System.Serializable]
public struct Rect3D
{
	public Rect3D(Vector3 tl, Vector3 tr, Vector3 bl)
	{
	}
}

// A bitmap font; the definition text is kept as given (the game shares fonts through its FontStore).
public class SpriteFont
{
	public TextAsset fontDef;

	public SpriteFont(TextAsset def)
	{
		fontDef = def;
	}
}

public class SpriteText : MonoBehaviour
{
	[SerializeField] protected string text = "";
	public Color color = Color.white;
	public float maxWidth;
	public float characterSize = 1f;
	[SerializeField] protected Rect3D clippingRect;

	protected virtual void Awake()
	{
		if (renderer == null)
			gameObject.AddComponent<Renderer>().sharedMaterial = new Material();
	}

	public string Text
	{
		get { return text; }
		set { text = value ?? ""; }
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public Rect3D ClippingRect
	{
		get { return clippingRect; }
		set { clippingRect = value; }
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}
}
