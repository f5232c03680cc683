// Stand-in for Unity's rendering objects (Renderer, Material, Shader, textures, legacy ParticleEmitter, RenderSettings): values round-trip, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] mats = new Material[0];

		// Like Unity, material/materials give this renderer its own copies of the shared materials on first use.
		Material Own(int i)
		{
			var m = mats[i];
			if (m != null && m.owner != this) { m = new Material(m) { name = m.name + " (Instance)" }; m.owner = this; mats = (Material[])mats.Clone(); mats[i] = m; }
			return m;
		}

		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { if (mats.Length == 0) mats = new Material[1]; else mats = (Material[])mats.Clone(); mats[0] = value; } }
		// A renderer without a material gets a blank one, so logic that colours it can run.
		public Material material { get { if (mats.Length == 0) mats = new[] { new Material { name = "Default" } }; return Own(0); } set { sharedMaterial = value; } }
		public Material[] materials
		{
			get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); }
			set { mats = (Material[])value.Clone(); }
		}
	}

	public class Material : Object
	{
		internal Renderer owner;
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material() { }
		public Material(Material source)
		{
			name = source.name; shader = source.shader;
			textures = new Dictionary<string, Texture>(source.textures); offsets = new Dictionary<string, Vector2>(source.offsets);
			colors = new Dictionary<string, Color>(source.colors);
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		public Shader() { }
		// No shaders here: each name gets one placeholder.
		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s) || !s) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Texture : Object
	{
		public int height { get; set; }
	}


	public sealed class Texture2D : Texture
	{
		public Texture2D() { }
	}

	public class ParticleEmitter : Component
	{
		public bool enabled { get; set; } = true;
		public bool emit { get; set; } = true;
		/// <summary>
		/// Both methods do nothing here; Unity's legacy emitter spawns or removes particles.
		/// </summary>
		public void Emit(int count) { }
		public void ClearParticles() { }
	}

	public sealed class RenderSettings
	{
		public static Color ambientLight { get; set; }
	}
}
