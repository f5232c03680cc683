// Stand-in for Unity's Object: names, ids, Unity's "destroyed equals null", Instantiate, Destroy and the Find* lookups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal int id = ++nextId;
		internal static int NewId() { return ++nextId; }
		internal bool destroyed;
		string objName = "";

		public virtual string name { get { return objName; } set { objName = value ?? ""; } }
		public int GetInstanceID() { return id; }

		static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null) return !Alive(b);
			if ((object)b == null) return !Alive(a);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && !Alive(this); }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }

		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static void DestroyObject(Object obj) { Engine.Destroy(obj, 0f); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target) { Engine.DontDestroyOnLoad(target); }

		public static Object FindObjectOfType(Type type) { foreach (Object o in Engine.FindOfType(type)) return o; return null; }
		public static Object[] FindObjectsOfType(Type type) { return ToArray(Engine.FindOfType(type), type); }
		public static Object[] FindSceneObjectsOfType(Type type) { return ToArray(Engine.FindOfType(type), type); }

		// Typed so that "(PowerUp[])FindSceneObjectsOfType(typeof(PowerUp))" works, as in Unity.
		static Object[] ToArray(IEnumerable<Object> items, Type type)
		{
			List<Object> list = new List<Object>(items);
			Array a = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), list.Count);
			for (int i = 0; i < list.Count; i++) a.SetValue(list[i], i);
			return (Object[])a;
		}
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Only the constructor runs in this stub. Unity's CreateInstance also calls the new
		/// object's Awake and OnEnable.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { ScriptableObject s = (ScriptableObject)Activator.CreateInstance(type, true); return s; }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	public class TextAsset : Object
	{
		internal string textValue = "";
		public string text { get { return textValue; } }
	}
}

namespace UnityEngine
{
	// Instantiate: a deep clone that copies what Unity would serialize and points inner references at the clone.
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;

		internal static object Create(Type t)
		{
			object o;
			try { o = Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { o = RuntimeHelpers.GetUninitializedObject(t); if (o is Object u) u.id = Object.NewId(); }
			return o;
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (src == null)
			{
				Object copy = (Object)Create(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			List<GameObject> made = new List<GameObject>();
			GameObject root = CloneTree(src.tr, null, map, made);
			root.name = src.name + "(Clone)";
			root.tr.localPos = position ?? src.tr.position;
			root.tr.localRot = rotation ?? src.tr.rotation;
			foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
				if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
			foreach (GameObject g in made)
			{
				g.isAssetRoot = false;
				Engine.Register(g);
				foreach (Component c in g.components) Engine.Track(c);
			}
			Engine.RefreshActive(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(Transform src, Transform parent, Dictionary<object, object> map, List<GameObject> made)
		{
			GameObject s = src.go, g = new GameObject(s.name, true);
			made.Add(g);
			g.layer = s.layer;
			g.tag = s.tag;
			g.activeSelfValue = s.activeSelfValue;
			map[s] = g;
			map[src] = g.tr;
			g.tr.localPos = src.localPos;
			g.tr.localRot = src.localRot;
			g.tr.localScl = src.localScl;
			if (parent != null) { g.tr.parentTr = parent; parent.children.Add(g.tr); }
			foreach (Component c in s.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Create(c.GetType());
				n.go = g;
				if (c is Behaviour b) ((Behaviour)n).enabledValue = b.enabledValue;
				g.components.Add(n);
				map[c] = n;
			}
			foreach (Transform ch in src.children) CloneTree(ch, g.tr, map, made);
			return g;
		}

		// Engine types copy every field; the game's (and plug-ins') types copy the fields Unity serializes.
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject)) continue;
				bool all = t.Assembly == engine;
				foreach (FieldInfo f in t.GetFields(Fields))
					if (all || Serialized(f)) f.SetValue(dst, Copy(f.GetValue(src), all, map));
			}
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
			return SerializableType(f.FieldType, true);
		}

		static bool SerializableType(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && SerializableType(t.GetElementType(), false);
			if (t.IsGenericType) return allowCollection && t.GetGenericTypeDefinition() == typeof(List<>) && SerializableType(t.GetGenericArguments()[0], false);
			if (t.Assembly == engine) return t.IsValueType;
			if (t.Assembly == typeof(object).Assembly || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			return (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		static object Copy(object v, bool all, Dictionary<object, object> map)
		{
			// A null field of a serializable class type stays null in the clone. Unity's
			// serializer fills such a field with a new instance.
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object r) ? r : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || v is Type || v is Delegate) return v;
			// Two fields that point at the same plain serializable object still share one copy in
			// the clone. Unity's serializer copies such objects by value, so each field gets its
			// own copy.
			if (!t.IsValueType && map.TryGetValue(v, out object seen)) return seen;
			if (v is Array a)
			{
				if (a.Rank != 1) return all ? a.Clone() : v;
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = n;
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), all, map), i);
				return n;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || (all && v is IList)))
			{
				IList n = (IList)Activator.CreateInstance(t);
				map[v] = n;
				foreach (object x in (IList)v) n.Add(Copy(x, all, map));
				return n;
			}
			if (all && v is IDictionary d && t.IsGenericType)
			{
				IDictionary n = (IDictionary)Activator.CreateInstance(t);
				map[v] = n;
				foreach (DictionaryEntry e in d) n[Copy(e.Key, all, map)] = Copy(e.Value, all, map);
				return n;
			}
			bool deep = all ? t.Assembly == engine : SerializableType(t, false);
			if (!deep) return v;
			object c = t.IsValueType ? v : Create(t);
			if (!t.IsValueType) map[v] = c;
			for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(Fields))
					if (all || Serialized(f)) f.SetValue(c, Copy(f.GetValue(v), all, map));
			return c;
		}
	}
}
