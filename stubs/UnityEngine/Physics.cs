// Plain stand-in for Unity 4's physics: no gravity, no bounce. Colliders answer queries geometrically, rigidbodies move
// by their velocity each fixed step, spring joints pull their connected bodies, and overlaps starting, staying or ending
// send the collision and trigger messages.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Only Force and Impulse exist here; Unity also has Acceleration and VelocityChange.
	/// </summary>
	public enum ForceMode { Force = 0, Impulse = 1 }
	/// <summary>
	/// Only None is defined in this stub; Unity also has flags that freeze each position and
	/// rotation axis.
	/// </summary>
	public enum RigidbodyConstraints { None = 0 }

	public struct LayerMask {
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Map", "Player", "OnlyCollideMap", "Holes", "CannonBall", "PowerUp", "Hud", "Switch" };
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		public static int NameToLayer(string name) { return System.Array.IndexOf(names, name); }
	}

	public class PhysicMaterial : Object { }

	/// <summary>
	/// Only the point is kept here; Unity's ContactPoint also gives the contact normal and both
	/// colliders.
	/// </summary>
	public struct ContactPoint { public Vector3 point; }

	/// <summary>
	/// This stub's Collision has no relativeVelocity, unlike Unity's.
	/// </summary>
	public class Collision {
		public Collider collider;
		public ContactPoint[] contacts;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public abstract class Collider : Component {
		public bool enabled = true, isTrigger;
		public PhysicMaterial material;
		public Rigidbody attachedRigidbody {
			get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.gameObject.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
		}
		internal abstract Vector3 Closest(Vector3 p);
		internal abstract Vector3 Center();
		internal abstract float Reach();
		internal static float MaxScale(Transform t) { Vector3 s = t.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		internal override Vector3 Center() { return transform.TransformPoint(center); }
		internal override float Reach() { return radius * MaxScale(transform); }
		internal override Vector3 Closest(Vector3 p) {
			Vector3 c = Center(), d = p - c;
			float r = Reach();
			return d.magnitude <= r ? p : c + d.normalized * r;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
		internal override Vector3 Center() { return transform.TransformPoint(center); }
		internal override float Reach() { return Vector3.Scale(size, transform.lossyScale).magnitude / 2; }
		internal override Vector3 Closest(Vector3 p) {
			Vector3 l = transform.InverseTransformPoint(p) - center, h = size / 2;
			return transform.TransformPoint(center + new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z)));
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic;
		/// <summary>
		/// Stored but never read: bodies move and turn on every axis whatever this holds, unlike
		/// Unity, where constraint flags freeze axes.
		/// </summary>
		public RigidbodyConstraints constraints;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) velocity += Change(force, mode); }
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z)); }
		public void AddTorque(Vector3 torque, ForceMode mode) { if (!isKinematic) angularVelocity += Change(torque, mode); }
		// Pushes away from the explosion, weaker with distance; upwardsModifier lowers the explosion's centre.
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier) { AddExplosionForce(force, position, radius, upwardsModifier, ForceMode.Force); }
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier, ForceMode mode) {
			Vector3 from = position - Vector3.up * upwardsModifier, d = transform.position - from;
			float dist = d.magnitude;
			if (radius > 0 && dist > radius) return;
			float scale = radius > 0 ? 1 - dist / radius : 1;
			AddForce((dist > 0 ? d / dist : Vector3.up) * force * scale, mode);
		}
		Vector3 Change(Vector3 f, ForceMode mode) { return mode == ForceMode.Impulse ? f / mass : f / mass * Time.fixedDeltaTime; }
		// Bodies never sleep here.
		public void WakeUp() { }
		public bool IsSleeping() { return false; }
		internal void Move(float dt) {
			if (isKinematic) return;
			transform.position += velocity * dt;
			if (angularVelocity.sqrMagnitude > 0) transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * Mathf.Rad2Deg * dt, angularVelocity) * transform.rotation;
			velocity *= Mathf.Max(0, 1 - drag * dt);
			angularVelocity *= Mathf.Max(0, 1 - angularDrag * dt);
		}
	}

	public class SpringJoint : Component {
		public Rigidbody connectedBody;
		public Vector3 anchor, connectedAnchor;
		public float spring = 2f, damper = 0.2f, maxDistance;
		// Each fixed step the spring pulls the connected body toward the joint's anchor (and the joint's own body, if any,
		// the other way): spring times the stretch beyond maxDistance, less damper times the closing speed.
		internal void Pull() {
			// Without a connected body the joint does nothing in this stub, while Unity's joint
			// then ties its own body to a fixed point in world space.
			if (!connectedBody) return;
			Rigidbody own = GetComponent<Rigidbody>();
			Vector3 d = transform.TransformPoint(anchor) - connectedBody.transform.TransformPoint(connectedAnchor);
			float stretch = d.magnitude - maxDistance;
			if (stretch <= 0) return;
			Vector3 dir = d.normalized, closing = connectedBody.velocity - (own != null ? own.velocity : Vector3.zero);
			Vector3 force = dir * (spring * stretch - damper * Vector3.Dot(closing, dir));
			connectedBody.AddForce(force);
			if (own != null) own.AddForce(-force);
		}
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~4, AllLayers = ~0;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<long> ignoredLayers = new HashSet<long>();
		static Dictionary<long, KeyValuePair<Collider, Collider>> touching = new Dictionary<long, KeyValuePair<Collider, Collider>>();

		public static void IgnoreLayerCollision(int a, int b) { IgnoreLayerCollision(a, b, true); }
		public static void IgnoreLayerCollision(int a, int b, bool ignore) {
			if (ignore) { ignoredLayers.Add(a * 32 + b); ignoredLayers.Add(b * 32 + a); }
			else { ignoredLayers.Remove(a * 32 + b); ignoredLayers.Remove(b * 32 + a); }
		}
		internal static void Reset() { touching.Clear(); }
		internal static void Forget(Component c) {
			List<long> gone = new List<long>();
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> t in touching)
				if (t.Value.Key == (Object)c || t.Value.Value == (Object)c || (c is Rigidbody && (t.Value.Key.gameObject == c.gameObject || t.Value.Value.gameObject == c.gameObject))) gone.Add(t.Key);
			foreach (long k in gone) touching.Remove(k);
		}

		static List<Collider> Colliders() {
			List<Collider> all = new List<Collider>();
			foreach (GameObject go in Host.Objects())
				if (go.activeInHierarchy) foreach (Component c in go.components) if (c is Collider && ((Collider)c).enabled && !c.destroyed) all.Add((Collider)c);
			return all;
		}
		static bool InMask(Collider c, int mask) { return (mask & (1 << c.gameObject.layer)) != 0; }

		// Alternating closest points: meets inside both shapes if they overlap.
		static bool Overlap(Collider a, Collider b, out Vector3 point) {
			point = a.Center();
			if ((a.Center() - b.Center()).magnitude > a.Reach() + b.Reach() + 1e-3f) return false;
			Vector3 p = b.Center();
			for (int i = 0; i < 24; i++) {
				Vector3 pa = a.Closest(p), pb = b.Closest(pa);
				point = pa;
				if ((pa - pb).sqrMagnitude < 1e-6f) return true;
				if ((pb - p).sqrMagnitude < 1e-10f) return false;
				p = pb;
			}
			return false;
		}

		internal static void Simulate(float dt) {
			List<Collider> all = Colliders();
			foreach (GameObject go in Host.Objects())
				if (go.activeInHierarchy) foreach (Component c in go.components.ToArray()) if (c is SpringJoint && !c.destroyed) ((SpringJoint)c).Pull();
			foreach (GameObject go in Host.Objects())
				if (go.activeInHierarchy) { Rigidbody r = go.GetComponent<Rigidbody>(); if (r != null) r.Move(dt); }
			Dictionary<long, KeyValuePair<Collider, Collider>> now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
			Dictionary<long, Vector3> points = new Dictionary<long, Vector3>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++) {
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra == rb) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					bool moving = (ra != null && (trigger || !ra.isKinematic)) || (rb != null && (trigger || !rb.isKinematic));
					if (!moving || ignoredLayers.Contains(a.gameObject.layer * 32 + b.gameObject.layer)) continue;
					Vector3 point;
					if (!Overlap(a, b, out point)) continue;
					long key = a.id < b.id ? (long)a.id << 32 | (uint)b.id : (long)b.id << 32 | (uint)a.id;
					now[key] = new KeyValuePair<Collider, Collider>(a, b);
					points[key] = point;
				}
			Dictionary<long, KeyValuePair<Collider, Collider>> before = touching;
			touching = now;
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> t in now)
				Contact(t.Value.Key, t.Value.Value, points[t.Key], before.ContainsKey(t.Key) ? "Stay" : "Enter");
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> t in before)
				if (!now.ContainsKey(t.Key) && t.Value.Key && t.Value.Value) Contact(t.Value.Key, t.Value.Value, t.Value.Key.Center(), "Exit");
		}
		static void Contact(Collider a, Collider b, Vector3 point, string phase) {
			if (!a || !b) return;
			if (a.isTrigger || b.isTrigger) {
				Tell(a, "OnTrigger" + phase, b);
				if (a && b) Tell(b, "OnTrigger" + phase, a);
				return;
			}
			Tell(a, "OnCollision" + phase, new Collision { collider = b, contacts = new[] { new ContactPoint { point = point } } });
			if (a && b) Tell(b, "OnCollision" + phase, new Collision { collider = a, contacts = new[] { new ContactPoint { point = point } } });
		}
		// The collider's object hears it, and so does its rigidbody's object when that is another.
		static void Tell(Collider c, string message, object arg) {
			Rigidbody r = c.attachedRigidbody;
			c.gameObject.Deliver(message, arg);
			if (r != null && r.gameObject != c.gameObject) r.gameObject.Deliver(message, arg);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Colliders())
				if (InMask(c, layerMask) && (c.Closest(position) - position).magnitude <= radius) found.Add(c);
			return found.ToArray();
		}

		// Sphere tracing against each convex collider; a ray that starts inside a collider does not hit it.
		static bool Trace(Collider c, Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit) {
			hit = new RaycastHit();
			float t = 0;
			Vector3 p = origin;
			for (int i = 0; i < 200; i++) {
				float d = (c.Closest(p) - p).magnitude;
				if (d < 1e-4f) {
					if (i == 0) return false;
					Vector3 back = p - dir * 1e-2f;
					hit = new RaycastHit { point = p, distance = t, collider = c, normal = (back - c.Closest(back)).normalized };
					return true;
				}
				t += d;
				if (t > maxDistance) return false;
				p = origin + dir * t;
			}
			return false;
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) {
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			foreach (Collider c in Colliders()) {
				RaycastHit hit;
				if (InMask(c, layerMask) && Trace(c, origin, dir, distance, out hit)) hits.Add(hit);
			}
			return hits.ToArray();
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) {
			hitInfo = new RaycastHit();
			bool any = false;
			foreach (RaycastHit h in RaycastAll(origin, direction, distance, layerMask))
				if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
			return any;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, Mathf.Infinity); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { RaycastHit h; return Linecast(start, end, out h, layerMask); }
	}
}
