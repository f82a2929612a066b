// Plain stand-in for Unity 4's object model (Object, GameObject, Component, Behaviour, MonoBehaviour):
// scene graph, components, Instantiate, Destroy at the end of the frame, messages. No engine behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int nextID;
		internal bool destroyed;
		internal int id = ++nextID;
		string objName;
		public virtual string name { get { return objName; } set { objName = value; } }

		public override string ToString() { return name; }
		public override bool Equals(object o) { return o is Object && (Object)o == this; }
		public override int GetHashCode() { return id; }
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) {
			bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Host.Clone(original, position, rotation); }
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj) Host.ScheduleDestroy(obj, t); }
		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
			if (go) go.transform.root.gameObject.keep = true;
		}
		public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static Object[] FindObjectsOfType(Type type) {
			List<Object> found = new List<Object>();
			foreach (GameObject go in Host.Objects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
			return found.ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	/// <summary>
	/// The tooltip text is dropped in this stub, unlike Unity's TooltipAttribute, which keeps it in
	/// a public tooltip field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool prefab;
		internal bool keep;
		/// <summary>
		/// Any string can be stored as a tag here, unlike Unity, which throws when a tag that is
		/// not defined in the tag manager is assigned.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) {
			this.name = name;
			AddComponent<Transform>();
			Host.Register(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy {
			get {
				if (destroyed || prefab || !activeSelfValue) return false;
				Transform p = transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		public void SetActive(bool value) {
			if (value == activeSelfValue) return;
			List<Behaviour> before = Host.LiveBehaviours(this);
			activeSelfValue = value;
			Host.ActivationChanged(this, before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			c.name = name;
			components.Add(c);
			Host.ComponentAdded(c);
			return c;
		}
		public Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type) {
			foreach (Component c in components) if (c.GetType().Name == type && !c.destroyed) return c;
			return null;
		}
		public Component[] GetComponents(Type type) { return components.FindAll(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
		public Component GetComponentInChildren(Type type) {
			if (!activeInHierarchy && !prefab) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in transform.children) {
				c = child.gameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) {
			List<Component> found = new List<Component>();
			Collect(type, includeInactive, found);
			return found.ToArray();
		}
		void Collect(Type type, bool includeInactive, List<Component> found) {
			if (!includeInactive && !activeSelfValue) return;
			found.AddRange(GetComponents(type));
			foreach (Transform child in transform.children) child.gameObject.Collect(type, includeInactive, found);
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) {
			if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string methodName, object value) {
			bool got = Deliver(methodName, value);
			foreach (Transform child in transform.children.ToArray()) got |= child.gameObject.Broadcast(methodName, value);
			return got;
		}
		// Calls the method on every MonoBehaviour of an active object; a method without a parameter is called even when a value is given.
		internal bool Deliver(string methodName, object value) {
			if (!activeInHierarchy) return false;
			bool got = false;
			foreach (Component c in components.ToArray()) {
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = Host.FindMethod(c.GetType(), methodName, value);
				if (m == null) continue;
				got = true;
				Host.Call((MonoBehaviour)c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			return got;
		}

		public static GameObject Find(string name) {
			if (name.Contains("/")) {
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in Host.Objects())
					if (go.activeInHierarchy && go.transform.parent == null && go.name == parts[0]) {
						Transform t = go.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject go in Host.Objects()) if (go.activeInHierarchy && go.name == name) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) { GameObject[] all = FindGameObjectsWithTag(tag); return all.Length > 0 ? all[0] : null; }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		/// <summary>
		/// A tag that is not defined just gives an empty array in this stub, unlike Unity, which
		/// throws for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Host.Objects()) if (go.activeInHierarchy && go.tag == tag) found.Add(go);
			return found.ToArray();
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		/// <summary>
		/// A tag that is not defined just compares false here, while Unity also logs an error for
		/// it.
		/// </summary>
		public bool CompareTag(string t) { return go.tag == t; }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Collider collider { get { return go.collider; } }
		public Renderer renderer { get { return go.renderer; } }
		public AudioSource audio { get { return go.audio; } }
		public Camera camera { get { return go.camera; } }
		public ParticleSystem particleSystem { get { return go.particleSystem; } }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
	}

	public class Behaviour : Component {
		internal bool enabledValue = true;
		public bool enabled {
			get { return enabledValue; }
			set {
				if (value == enabledValue) return;
				List<Behaviour> before = Host.LiveBehaviours(go);
				enabledValue = value;
				Host.ActivationChanged(go, before);
			}
		}
		public bool isActiveAndEnabled { get { return enabledValue && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke(string methodName) { Host.CancelInvoke(this, methodName); }
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) {
			MethodInfo m = Host.FindMethod(GetType(), methodName, null);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object result = m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { null });
			return result is IEnumerator ? Host.StartCoroutine(this, (IEnumerator)result) : null;
		}
	}

	/// <summary>
	/// Unlike Unity's Coroutine, this class derives from no YieldInstruction and only holds
	/// bookkeeping for the host.
	/// </summary>
	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float waitUntil;
		internal int resumeFrame;
		internal bool done;
	}
	public sealed class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	/// <summary>
	/// This stub's AsyncOperation has no members, unlike Unity's, which exposes isDone and
	/// progress.
	/// </summary>
	public sealed class AsyncOperation { }
}
