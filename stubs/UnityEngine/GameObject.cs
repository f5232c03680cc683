// Stand-in for Unity's GameObject: components, activation, tags, layers and the name/tag lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool activeSelfValue = true;
		internal bool activeNotified;  // the activeInHierarchy last told to the components (OnEnable/OnDisable)
		internal bool isAssetRoot;
		internal bool keepOnLoad;
		internal bool registered;
		string tagValue = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asAsset)
		{
			this.name = name;
			isAssetRoot = asAsset;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			if (!asAsset) { Engine.Register(this); Engine.RefreshActive(this); }
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored as the layer here; Unity reports an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any non-empty string is accepted as a tag in this stub, and null or empty becomes
		/// "Untagged". Unity throws for a tag that is not defined in its tag list.
		/// </summary>
		public string tag { get { return tagValue; } set { tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
		/// <summary>
		/// An undefined tag simply compares unequal here, while Unity reports it as an error.
		/// </summary>
		public bool CompareTag(string tag) { return tagValue == tag; }

		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy { get { return activeSelfValue && (tr.parentTr == null || tr.parentTr.go.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		internal bool IsAsset { get { return tr.root.go.isAssetRoot; } }

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			activeSelfValue = value;
			Engine.RefreshActive(this);
		}
		public void SetActiveRecursively(bool state)
		{
			SetFlagRecursively(tr, state);
			Engine.RefreshActive(this);
		}
		static void SetFlagRecursively(Transform t, bool state) { t.go.activeSelfValue = state; foreach (Transform c in t.children) SetFlagRecursively(c, state); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { Type t = Engine.FindType(className); return t == null ? null : AddComponent(t); }
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return tr;
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0 == typeof(Collider) ? typeof(BoxCollider) : rc.m_Type0);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() { List<T> l = new List<T>(); foreach (Component c in components) if (!c.destroyed && c is T t) l.Add(t); return l.ToArray(); }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform ch in tr.children) { c = ch.go.GetComponentInChildren(type); if (c != null) return c; }
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> l = new List<T>();
			CollectInChildren(tr, includeInactive, l);
			return l.ToArray();
		}
		static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> l)
		{
			if (!includeInactive && !t.go.activeInHierarchy) return;
			foreach (Component c in t.go.components) if (!c.destroyed && c is T x) l.Add(x);
			foreach (Transform ch in t.children) CollectInChildren(ch, includeInactive, l);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, true, options); }
		public void SendMessageUpwards(string methodName) { Messages.Upwards(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { Messages.Upwards(this, methodName, value, true, options); }
		public void BroadcastMessage(string methodName) { Messages.Broadcast(this, methodName, null, false, SendMessageOptions.RequireReceiver); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ConstantForce constantForce { get { return GetComponent<ConstantForce>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public static GameObject Find(string name) { return Engine.FindByName(name); }
		/// <summary>
		/// A tag that no active object carries gives null in this stub, whether or not the tag
		/// exists. Unity throws for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { foreach (GameObject g in Engine.ActiveObjects()) if (g.tagValue == tag) return g; return null; }
	}
}
