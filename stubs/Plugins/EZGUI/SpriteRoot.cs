// Stand-in for SpriteManager 2 / EZ GUI sprite classes (SpriteRoot, SimpleSprite, AutoSpriteBase,
// PackedSprite, TextureAnim, CSpriteFrame, UVAnimation), written from the game's calls alone. Sprites
// hold size, anchor, state and visibility and put their texture on their renderer's material; a hidden
// sprite has its renderer disabled, so a sprite is on screen when its GameObject is active and its
// renderer enabled.
using UnityEngine;

[System.Serializable]
public class CSpriteFrame
{
	public void Copy(CSpriteFrame f)
	{
	}
}

// A named sprite animation (one per state).
[System.Serializable]
public class TextureAnim
{
	public string name;
	public CSpriteFrame[] spriteFrames = new CSpriteFrame[0];

	TextureAnim() { }

	public TextureAnim(string n)
	{
		name = n;
	}
}

// The run-time form of a TextureAnim.
public class UVAnimation
{
	public string name;
	readonly CSpriteFrame[] frames;

	public UVAnimation(TextureAnim anim)
	{
		name = anim.name;
		frames = anim.spriteFrames ?? new CSpriteFrame[0];
	}

	public int GetFrameCount() { return frames.Length; }
}

public class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD
	{
		UPPER_LEFT, UPPER_CENTER, UPPER_RIGHT,
		MIDDLE_LEFT, MIDDLE_CENTER, MIDDLE_RIGHT,
		BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT,
		TEXTURE_OFFSET
	}

	public float width;
	public float height;
	public ANCHOR_METHOD anchor = ANCHOR_METHOD.MIDDLE_CENTER;
	public bool managed;
	[HideInInspector] public bool deleted;

	protected bool m_started;
	[SerializeField] protected bool m_hidden;
	[SerializeField] protected CSpriteFrame frameInfo = new CSpriteFrame();
	[SerializeField] protected Vector2 pixelSize;

	public ANCHOR_METHOD Anchor
	{
		get { return anchor; }
		set { SetAnchor(value); }
	}

	public Vector2 PixelSize
	{
		get { return pixelSize; }
		set { pixelSize = value; SetSize(value.x, value.y); }
	}

	protected virtual void Awake()
	{
		if (renderer == null)
			gameObject.AddComponent<Renderer>().sharedMaterial = new Material();
	}

	public virtual void Start()
	{
		m_started = true;
		InitUVs();
		if (m_hidden)
			Hide(true);
	}

	protected virtual void OnEnable() { }
	protected virtual void OnDisable() { }

	protected virtual void OnDestroy()
	{
		deleted = true;
	}

	public virtual void InitUVs() { }

	public virtual void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}

	public void SetAnchor(ANCHOR_METHOD a)
	{
		anchor = a;
	}

	public virtual void SetColor(Color c)
	{
	}

	public void SetTexture(Texture2D tex)
	{
		if (renderer != null && renderer.material != null)
			renderer.material.mainTexture = tex;
	}

	public virtual void Hide(bool tf)
	{
		m_hidden = tf;
		if (renderer != null)
			renderer.enabled = !tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}

	// Re-applies the stored look (visibility) to the renderer.
	public void Refresh()
	{
		if (renderer != null)
			renderer.enabled = !m_hidden;
	}

	// A plain sprite has no states.
	public virtual int GetStateIndex(string stateName) { return -1; }
	public virtual void SetState(int index) { }
}

public class SimpleSprite : SpriteRoot
{
}

// A sprite with named states (TextureAnims), one shown at a time.
public class AutoSpriteBase : SpriteRoot
{
	[SerializeField] protected TextureAnim[] m_states = new TextureAnim[0];
	UVAnimation[] m_animations;
	TextureAnim[] m_animationsFrom;

	public virtual TextureAnim[] States
	{
		get { return m_states; }
		set { m_states = value; }
	}

	// One UVAnimation per state, (re)built from States when first needed or when States changes.
	protected UVAnimation[] animations
	{
		get
		{
			TextureAnim[] s = States ?? new TextureAnim[0];
			if (m_animations == null || m_animationsFrom != s || m_animations.Length != s.Length)
			{
				m_animationsFrom = s;
				m_animations = new UVAnimation[s.Length];
				for (int i = 0; i < s.Length; ++i)
					m_animations[i] = new UVAnimation(s[i] ?? new TextureAnim(""));
			}
			return m_animations;
		}
	}

	public override int GetStateIndex(string stateName)
	{
		UVAnimation[] a = animations;
		for (int i = 0; i < a.Length; ++i)
			if (string.Equals(a[i].name, stateName, System.StringComparison.OrdinalIgnoreCase))
				return i;
		return -1;
	}
}

public class PackedSprite : AutoSpriteBase
{
}
