// Stand-in for Unity's Transform: a real hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 localPos = Vector3.zero;
		internal Quaternion localRot = Quaternion.identity;
		internal Vector3 localScl = Vector3.one;
		internal Transform parentTr;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentTr == null ? localPos : parentTr.TransformPoint(localPos); }
			set { localPos = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTr == null ? localRot : parentTr.rotation * localRot; }
			set { localRot = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// This product ignores rotation: a child turned 90 degrees about z under a parent scaled
		/// (2,1,1) gets (2,1,1) here, while Unity, working from the world matrix, gives about
		/// (1,2,1).
		/// </summary>
		public Vector3 lossyScale { get { return parentTr == null ? localScl : Vector3.Scale(parentTr.lossyScale, localScl); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Transform parent { get { return parentTr; } set { SetParent(value, true); } }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this) return;
			for (Transform a = p; a != null; a = a.parentTr) if (a == this) return;
			Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
			if (parentTr != null) parentTr.children.Remove(this);
			parentTr = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				if (p != null) { Vector3 ps = p.lossyScale; localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z)); }
				else localScl = ws;
			}
			Engine.RefreshActive(go);
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Transform root { get { Transform t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
		/// <summary>
		/// Walks a copy, so children reparented during a foreach are all still visited; Unity
		/// indexes the live child list, which can skip some.
		/// </summary>
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children) if (c.go.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public Vector3 TransformPoint(Vector3 p) { p = localRot * Vector3.Scale(localScl, p) + localPos; return parentTr == null ? p : parentTr.TransformPoint(p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentTr != null) p = parentTr.InverseTransformPoint(p);
			p = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Div(p.x, localScl.x), Div(p.y, localScl.y), Div(p.z, localScl.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public void Translate(Vector3 translation) { position += TransformDirection(translation); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 eulerAngles) { localRot = localRot * Quaternion.Euler(eulerAngles); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}
}
