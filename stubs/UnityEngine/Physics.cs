// Stand-in for Unity's physics: rigid bodies stepped at the fixed step, sphere/box colliders, contacts with a plain stop-and-slide response, raycasts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public struct Ray
	{
		Vector3 dir;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
		public Vector3 origin { get; set; }
		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
	}

	// What one side is told about the other.
	public class Collision
	{
		public Collider collider { get; internal set; }
	}

	public sealed class Rigidbody : Component
	{
		internal Vector3 accel;   // Force/Acceleration added since the last step, as an acceleration
		public float mass { get; set; } = 1f;
		public bool useGravity { get; set; } = true;
		bool kinematic;
		// Becoming kinematic stops the body (PhysX keeps no velocity for it).
		public bool isKinematic { get { return kinematic; } set { kinematic = value; if (value) { velocity = Vector3.zero; angularVelocity = Vector3.zero; } } }
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }

		public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: accel += force / mass; break;
				case ForceMode.Acceleration: accel += force; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
		}
	}

	public class ConstantForce : Behaviour
	{
		public Vector3 force { get; set; }
		public Vector3 torque { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		// The Rigidbody on this object or the nearest parent.
		public Rigidbody attachedRigidbody
		{
			get { for (var t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r) return r; } return null; }
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public sealed class SphereCollider : Collider
	{
	}

	public sealed class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		/// <summary>
		/// Gravity is fixed in this stub. Unity's Physics.gravity can be set, with this value as
		/// its default.
		/// </summary>
		static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		const float Friction = 0.6f, MaxAngularVelocity = 7f, Skin = 0.005f, AngularDrag = 0.05f, SphereRadius = 0.5f;

		static readonly HashSet<long> ignored = new HashSet<long>();
		static Dictionary<long, Pair> touching = new Dictionary<long, Pair>();

		static long Key(Collider a, Collider b)
		{
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x << 32) ^ (uint)y : (y << 32) ^ (uint)x;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (ignore) ignored.Add(Key(collider1, collider2)); else ignored.Remove(Key(collider1, collider2));
		}

		// Called by EngineHost.Reset.
		internal static void Reset() { ignored.Clear(); touching.Clear(); }

		// ---- shapes in world space ----

		internal struct Shape
		{
			public bool sphere;
			public Vector3 c;                 // center
			public float r;                   // sphere radius
			public Vector3 ax, ay, az, h;     // box axes and half extents

			public static Shape Of(Collider col)
			{
				var t = col.transform;
				var sc = t.lossyScale;
				sc = new Vector3(Math.Abs(sc.x), Math.Abs(sc.y), Math.Abs(sc.z));
				var s = new Shape();
				var sp = col as SphereCollider;
				// A SphereCollider always has radius 0.5 times the largest absolute scale axis and
				// is centred on the transform's position. Unity's SphereCollider has a settable
				// radius and center, which default to these values.
				if (sp != null) { s.sphere = true; s.c = t.position; s.r = SphereRadius * Math.Max(sc.x, Math.Max(sc.y, sc.z)); return s; }
				var bx = col as BoxCollider;
				var rot = t.rotation;
				s.c = t.TransformPoint(bx != null ? bx.center : Vector3.zero);
				s.ax = rot * Vector3.right; s.ay = rot * Vector3.up; s.az = rot * Vector3.forward;
				s.h = Vector3.Scale(bx != null ? bx.size : Vector3.one, sc) * 0.5f;
				return s;
			}

			// Half length of the shape projected on a unit axis.
			public float Ext(Vector3 n) { return sphere ? r : Math.Abs(Vector3.Dot(ax, n)) * h.x + Math.Abs(Vector3.Dot(ay, n)) * h.y + Math.Abs(Vector3.Dot(az, n)) * h.z; }
			public float Smallest { get { return sphere ? r : Math.Min(h.x, Math.Min(h.y, h.z)); } }

			public Vector3 Closest(Vector3 p)
			{
				if (sphere) { var d = p - c; float m = d.magnitude; return m <= r ? p : c + d * (r / m); }
				var q = p - c;
				return c + ax * Mathf.Clamp(Vector3.Dot(q, ax), -h.x, h.x) + ay * Mathf.Clamp(Vector3.Dot(q, ay), -h.y, h.y) + az * Mathf.Clamp(Vector3.Dot(q, az), -h.z, h.z);
			}
		}

		// Overlap of a and b: the unit normal that pushes a out of b, and the depth (negative = a gap, up to the skin).
		static bool Overlap(Shape a, Shape b, float skin, out Vector3 n, out float depth)
		{
			n = Vector3.up; depth = 0f;
			// Bounding spheres apart: no overlap (spares the full test for most pairs).
			float reach = (a.sphere ? a.r : a.h.magnitude) + (b.sphere ? b.r : b.h.magnitude) + skin;
			if ((a.c - b.c).sqrMagnitude > reach * reach) return false;
			if (a.sphere && b.sphere)
			{
				var d = a.c - b.c; float m = d.magnitude;
				depth = a.r + b.r - m;
				if (m > 1e-6f) n = d / m;
				return depth > -skin;
			}
			if (a.sphere || b.sphere)
			{
				bool flip = b.sphere;
				Shape s = flip ? b : a, box = flip ? a : b;
				var q = s.c - box.c;
				float x = Vector3.Dot(q, box.ax), y = Vector3.Dot(q, box.ay), z = Vector3.Dot(q, box.az);
				if (Math.Abs(x) <= box.h.x && Math.Abs(y) <= box.h.y && Math.Abs(z) <= box.h.z)
				{
					// center inside: out through the nearest face
					float dx = box.h.x - Math.Abs(x), dy = box.h.y - Math.Abs(y), dz = box.h.z - Math.Abs(z);
					if (dx <= dy && dx <= dz) { n = box.ax * Math.Sign(x == 0 ? 1 : x); depth = dx + s.r; }
					else if (dy <= dz) { n = box.ay * Math.Sign(y == 0 ? 1 : y); depth = dy + s.r; }
					else { n = box.az * Math.Sign(z == 0 ? 1 : z); depth = dz + s.r; }
				}
				else
				{
					var p = box.Closest(s.c); var d = s.c - p; float m = d.magnitude;
					depth = s.r - m; n = m > 1e-6f ? d / m : Vector3.up;
				}
				if (flip) n = -n;
				return depth > -skin;
			}
			// box/box: separating axes
			var t = a.c - b.c;
			var axes = new[] { a.ax, a.ay, a.az, b.ax, b.ay, b.az,
				Vector3.Cross(a.ax, b.ax), Vector3.Cross(a.ax, b.ay), Vector3.Cross(a.ax, b.az),
				Vector3.Cross(a.ay, b.ax), Vector3.Cross(a.ay, b.ay), Vector3.Cross(a.ay, b.az),
				Vector3.Cross(a.az, b.ax), Vector3.Cross(a.az, b.ay), Vector3.Cross(a.az, b.az) };
			depth = float.MaxValue;
			for (int i = 0; i < axes.Length; i++)
			{
				var l = axes[i]; float m = l.magnitude;
				if (m < 1e-4f) continue;
				l = l / m;
				float dist = Vector3.Dot(t, l), over = a.Ext(l) + b.Ext(l) - Math.Abs(dist);
				if (over <= -skin) return false;
				if (over < depth - 1e-5f) { depth = over; n = dist < 0f ? -l : l; }
			}
			return true;
		}

		// ---- stepping ----

		struct Pair { public Collider a, b; public bool trigger; }

		struct Hit { public Collider self, other; }

		// Runs one fixed step: integrate, move with sub-steps against the other colliders, then tell both sides of each new contact.
		internal static void Simulate(float step)
		{
			var cols = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				var c = (Collider)o;
				if (c.enabled && c.gameObject.activeInHierarchy) cols.Add(c);
			}
			var bodyOf = new Dictionary<Collider, Rigidbody>();
			foreach (var c in cols) bodyOf[c] = c.attachedRigidbody;
			// Each collider's place, kept up to date as the bodies move.
			var shapes = new Dictionary<Collider, Shape>();
			foreach (var c in cols) shapes[c] = Shape.Of(c);

			var movers = new List<Rigidbody>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				var rb = (Rigidbody)o;
				if (!rb.gameObject.activeInHierarchy || rb.isKinematic) { rb.accel = Vector3.zero; continue; }
				var v = rb.velocity + rb.accel * step;
				rb.accel = Vector3.zero;
				if (rb.useGravity) v += gravity * step;
				var cf = rb.GetComponent<ConstantForce>();
				var w = rb.angularVelocity;
				if (cf && cf.enabled)
				{
					// Torque is divided by mass here. Unity turns torque into angular acceleration
					// through the body's inertia tensor.
					v += cf.force * (step / rb.mass);
					w += cf.torque * (step / rb.mass);
				}
				w *= Math.Max(0f, 1f - AngularDrag * step);
				if (w.magnitude > MaxAngularVelocity) w = w.normalized * MaxAngularVelocity;
				rb.velocity = v; rb.angularVelocity = w;
				movers.Add(rb);
			}

			var now = new Dictionary<long, Pair>();
			var hits = new List<Hit>();
			foreach (var rb in movers)
			{
				var own = cols.FindAll(c => bodyOf[c] == rb);
				float smallest = float.MaxValue;
				foreach (var c in own) smallest = Math.Min(smallest, Shape.Of(c).Smallest);
				// Sub-steps no longer than the body's smallest half-size, so a fast throw cannot pass through a thin collider.
				int n = own.Count == 0 ? 1 : Math.Min(200, Math.Max(1, (int)Math.Ceiling(rb.velocity.magnitude * step / Math.Max(0.01f, smallest))));
				float dt = step / n;
				var t = rb.transform;
				for (int i = 0; i < n; i++)
				{
					t.position += rb.velocity * dt;
					var w = rb.angularVelocity;
					if (w.sqrMagnitude > 1e-8f) t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * t.rotation;
					foreach (var c in own)
					{
						var sc = Shape.Of(c);
						foreach (var o in cols)
						{
							if (bodyOf[o] == rb || ignored.Contains(Key(c, o))) continue;
							var ob = bodyOf[o];
							Vector3 nrm; float depth;
							if (!Overlap(sc, shapes[o], Skin, out nrm, out depth)) continue;
							bool trigger = c.isTrigger || o.isTrigger;
							if (trigger && depth <= 0f) continue;
							now[Key(c, o)] = new Pair { a = c, b = o, trigger = trigger };
							if (trigger || depth <= 0f) continue;
							// Plain response: out of the other collider, no speed into it, sliding friction.
							var ov = ob != null && !ob.isKinematic ? ob.velocity : Vector3.zero;
							var rel = rb.velocity - ov;
							float vn = Vector3.Dot(rel, nrm);
							t.position += nrm * depth;
							sc = Shape.Of(c);
							if (vn < 0f)
							{
								bool both = ob != null && !ob.isKinematic && ob != rb;
								float share = both ? ob.mass / (rb.mass + ob.mass) : 1f;
								var tan = rel - nrm * vn;
								float tm = tan.magnitude, cut = Math.Min(tm, Friction * -vn);
								var dv = -nrm * vn - (tm > 1e-6f ? tan / tm * cut : Vector3.zero);
								if (!hits.Exists(h => h.self == c && h.other == o))
									hits.Add(new Hit { self = c, other = o });
								rb.velocity += dv * share;
								if (both) ob.velocity -= dv * (1f - share);
								rb.angularVelocity *= 0.9f;
							}
						}
					}
				}
				foreach (var c in own) shapes[c] = Shape.Of(c);
			}

			// Trigger overlaps (kinematic bodies included) and resting contacts at the final places.
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					Rigidbody ra = bodyOf[a], rbb = bodyOf[b];
					if (ra == rbb || (ra == null && rbb == null)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !((ra != null && !ra.isKinematic) || (rbb != null && !rbb.isKinematic))) continue;
					long k = Key(a, b);
					if (now.ContainsKey(k) || ignored.Contains(k)) continue;
					Vector3 nrm; float depth;
					if (Overlap(shapes[a], shapes[b], trigger ? 0f : Skin * 2f, out nrm, out depth) && (!trigger || depth > 0f))
						now[k] = new Pair { a = a, b = b, trigger = trigger };
				}

			var before = touching;
			touching = now;
			// Only OnCollisionEnter, OnTriggerEnter and OnTriggerExit are sent in this stub. Unity
			// also sends OnCollisionStay, OnCollisionExit and OnTriggerStay.
			foreach (var kv in now)
			{
				if (before.ContainsKey(kv.Key)) continue;
				var p = kv.Value;
				if (p.trigger) { Tell(p.a, "OnTriggerEnter", p.b); Tell(p.b, "OnTriggerEnter", p.a); continue; }
				// Collisions need a moving (non-kinematic) body on one side.
				Rigidbody ra = bodyOf[p.a], rbb = bodyOf[p.b];
				if (!((ra != null && !ra.isKinematic) || (rbb != null && !rbb.isKinematic))) continue;
				var h = hits.Find(x => (x.self == p.a && x.other == p.b) || (x.self == p.b && x.other == p.a));
				if (h.self == null) h = new Hit { self = p.a, other = p.b };
				Tell(h.self, "OnCollisionEnter", new Collision { collider = h.other });
				Tell(h.other, "OnCollisionEnter", new Collision { collider = h.self });
			}
			foreach (var kv in before)
			{
				if (now.ContainsKey(kv.Key) || !kv.Value.trigger) continue;
				Collider a = kv.Value.a, b = kv.Value.b;
				// Unity says nothing when a collider was disabled, deactivated or destroyed.
				if (!a || !b || !a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
				Tell(a, "OnTriggerExit", b); Tell(b, "OnTriggerExit", a);
			}
		}

		// The message goes to the collider's object and, when it sits elsewhere, to its rigidbody's object.
		static void Tell(Collider self, string message, object arg)
		{
			if (!self) return;
			var rb = self.attachedRigidbody;
			self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (rb && rb.gameObject != self.gameObject && self) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		// ---- queries ----

		static bool RayHit(Shape s, Vector3 o, Vector3 d, out float dist)
		{
			dist = 0f;
			if (s.sphere)
			{
				var m = o - s.c; float b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - s.r * s.r;
				if (c <= 0f) return false;      // starts inside: not hit, as in Unity
				float disc = b * b - c;
				if (b > 0f || disc < 0f) return false;
				dist = -b - (float)Math.Sqrt(disc);
				return true;
			}
			var q = o - s.c;
			Vector3[] ax = { s.ax, s.ay, s.az };
			float[] h = { s.h.x, s.h.y, s.h.z };
			float tmin = float.MinValue, tmax = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float e = Vector3.Dot(q, ax[i]), f = Vector3.Dot(d, ax[i]);
				if (Math.Abs(f) < 1e-9f) { if (Math.Abs(e) > h[i]) return false; continue; }
				float t1 = (-h[i] - e) / f, t2 = (h[i] - e) / f;
				if (t1 > t2) { var x = t1; t1 = t2; t2 = x; }
				if (t1 > tmin) tmin = t1;
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (tmin < 0f) return false;        // starts inside or behind
			dist = tmin;
			return true;
		}

		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			var found = new List<RaycastHit>();
			var d = direction.normalized;
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				var c = (Collider)o;
				if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float t;
				if (RayHit(Shape.Of(c), origin, d, out t) && t <= distance)
					found.Add(new RaycastHit { collider = c, distance = t });
			}
			found.Sort((a, b) => a.distance.CompareTo(b.distance));
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, DefaultRaycastLayers);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			var l = Cast(ray.origin, ray.direction, distance, layerMask);
			hitInfo = l.Count > 0 ? l[0] : default(RaycastHit);
			return l.Count > 0;
		}
		/// <summary>
		/// Hits come sorted nearest first in this stub. Unity's RaycastAll returns them in no set
		/// order.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray) { return Cast(ray.origin, ray.direction, float.PositiveInfinity, DefaultRaycastLayers).ToArray(); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) { return Cast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers).ToArray(); }
	}
}
