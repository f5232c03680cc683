// Unity's part: what the editor's scenes and prefabs hold. Helpers that make objects, prefabs and
// the generic inspector filling used by every scene and prefab builder.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

static class Make
{
	static readonly Assembly GameAssembly = typeof(GameData).Assembly;

	// A child object named name under parent (a plain object when parent is null). Unless told
	// otherwise a child stands a unit in front of its parent, as screen content stands in front of
	// the camera that shows it.
	public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = float.NaN)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, float.IsNaN(z) ? (parent != null ? 1f : 0f) : z);
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component
	{
		T c = go.GetComponent<T>();
		return c != null ? c : (T)AddDrawn(go, typeof(T));
	}

	// EZ GUI sprites and texts come with their mesh renderer, controls with the collider they
	// are touched through, as in the editor.
	static Component AddDrawn(GameObject go, Type type)
	{
		if ((typeof(SpriteRoot).IsAssignableFrom(type) || typeof(SpriteText).IsAssignableFrom(type)) && go.GetComponent<Renderer>() == null)
			Renderer(go);
		if (typeof(AutoSpriteControlBase).IsAssignableFrom(type) && go.GetComponent<Collider>() == null)
			Box(go, new Vector3(1f, 1f, 0.1f), default(Vector3), true);
		return go.AddComponent(type);
	}

	// A child carrying component T, its inspector fields filled.
	public static T Child<T>(GameObject parent, string name, float x = 0, float y = 0, float z = float.NaN) where T : Component
	{
		return Fill(Add<T>(Obj(name, parent, x, y, z)));
	}

	// A prefab asset (no lifecycle) registered under a Resources path when one is given.
	public static GameObject Prefab(string name, string path = null)
	{
		GameObject go = EngineHost.NewPrefab(name);
		if (path != null)
			EngineHost.RegisterResource(path, go);
		return go;
	}

	// A scene object made from a prefab the way a loaded scene makes it: everything set, then Awake.
	public static GameObject Spawn(GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.name = prefab.name;
		return go;
	}

	// An EZ GUI button child named name.
	public static UIButton Button(GameObject parent, string name, float x = 0, float y = 0)
	{
		return Child<UIButton>(parent, name, x, y);
	}

	public static SpriteText Text(GameObject parent, string name, float x = 0, float y = 0)
	{
		return Child<SpriteText>(parent, name, x, y);
	}

	// A renderer with a blank material of its own, as a mesh in the editor has.
	public static Renderer Renderer(GameObject go)
	{
		Renderer r = go.AddComponent<Renderer>();
		r.sharedMaterial = new Material { name = go.name };
		return r;
	}

	public static BoxCollider Box(GameObject go, Vector3 size, Vector3 center = default(Vector3), bool trigger = false)
	{
		BoxCollider b = go.AddComponent<BoxCollider>();
		b.size = size;
		b.center = center;
		b.isTrigger = trigger;
		return b;
	}

	// Fills every null serialized field of c whose type is a GameObject or a Component with an object
	// named after the field, carrying a component of that type (itself filled, to depth levels).
	// Fields whose name says "prefab" get a separate prefab asset, as an inspector reference to a
	// prefab would be; Camera fields take the object's own camera when it has one; art and sound
	// fields get the blank placeholder of that name. Fields named in skip stay as they are.
	public static T Fill<T>(T c, params string[] skip) where T : Component
	{
		FillTo(c, 3, skip);
		return c;
	}

	static void FillTo(Component c, int depth, string[] skip)
	{
		if (depth <= 0)
			return;
		for (Type t = c.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!Serialized(f) || Array.IndexOf(skip, f.Name) >= 0)
					continue;
				object value = f.GetValue(c);
				if (value is Object && (Object)value != null)
					continue;
				Object made = Made(c, f.Name, f.FieldType, depth);
				if (made != null)
					f.SetValue(c, made);
			}
		}
	}

	static bool Serialized(FieldInfo f)
	{
		if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(HideInInspector), false))
			return false;
		return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
	}

	static Object Made(Component owner, string name, Type type, int depth)
	{
		if (typeof(Texture).IsAssignableFrom(type) || typeof(Material).IsAssignableFrom(type) || typeof(AudioClip).IsAssignableFrom(type))
			return Resources.Load(name, type);
		if (type == typeof(Camera) && owner.GetComponent<Camera>() != null)
			return owner.GetComponent<Camera>();
		bool isGameObject = type == typeof(GameObject);
		if (!isGameObject && (!typeof(Component).IsAssignableFrom(type) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)))
			return null;
		Type concrete = isGameObject ? null : Concrete(type);
		if (!isGameObject && concrete == null)
			return null;
		GameObject go = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 ? Prefab(name) : Obj(name, owner.gameObject);
		if (isGameObject)
			return go;
		if (concrete == typeof(Transform))
			return go.transform;
		if (concrete == typeof(Renderer))
			return Renderer(go);
		Component made = AddDrawn(go, concrete);
		FillTo(made, depth - 1, new string[0]);
		return made;
	}

	static Type Concrete(Type type)
	{
		if (type == typeof(Collider))
			return typeof(BoxCollider);
		if (!type.IsAbstract)
			return type;
		foreach (Type t in type.Assembly.GetTypes())
			if (!t.IsAbstract && type.IsAssignableFrom(t))
				return t;
		return null;
	}
}
