// Plain stand-in for the Unity 4 player loop: the host registers scene builders, loads the first scene and steps frames.
// Lifecycle messages by reflection, Invoke, coroutines (Unity 4 rules), Destroy and LoadLevel at the end of the frame,
// and one printed line for each thing a player would see or hear.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Host {
		class Invocation { public MonoBehaviour target; public string method; public float due, repeat; }

		static List<GameObject> objects = new List<GameObject>();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Invocation> invocations = new List<Invocation>();
		static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static List<MonoBehaviour> pendingAwake;
		static string sceneToLoad;
		public static string loadedScene;
		public static readonly List<string> output = new List<string>();
		public static bool echo = true;
		public static float frameDuration = 0.02f;
		public static Action<string> onLoad;

		// What a player sees or hears, one line each.
		public static void Print(string line) {
			output.Add(line);
			if (echo) Console.WriteLine(line);
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		// Runs the action as a scene's contents: Awake and OnEnable come after everything is built, as they do on a load.
		public static void Build(Action build) {
			List<MonoBehaviour> outer = pendingAwake;
			pendingAwake = new List<MonoBehaviour>();
			try { build(); }
			finally {
				List<MonoBehaviour> built = pendingAwake;
				pendingAwake = outer;
				foreach (MonoBehaviour b in built) Awaken(b);
			}
		}
		// Makes the object an asset: out of the scene, no messages, kept across loads; Instantiate makes live copies.
		public static GameObject Prefab(GameObject go) {
			go.prefab = true;
			return go;
		}
		public static void LoadLevel(string name) { sceneToLoad = name; }
		public static void Start(string scene) { sceneToLoad = scene; EndOfFrame(); }

		// Empties the world: for tests that start over.
		public static void Reset() {
			foreach (GameObject go in objects.ToArray()) DestroyNow(go);
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invocations.Clear(); destroyQueue.Clear();
			output.Clear(); sceneToLoad = null; loadedScene = null;
			Time.Reset(); Input.Reset(); Physics.Reset(); Animator.Reset();
		}

		public static void Run(float seconds) {
			float end = Time.realtimeSinceStartup + seconds - frameDuration / 2;
			while (Time.realtimeSinceStartup < end) Step();
		}
		public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }
		public static void Step() {
			Time.Advance(frameDuration);
			Input.BeginFrame();
			foreach (MonoBehaviour b in Live()) if (!b.started && b.isActiveAndEnabled) { b.started = true; Message(b, "Start", null); }
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f) {
				Time.inFixed = true;
				Time.fixedTime += Time.fixedDeltaTime;
				foreach (MonoBehaviour b in Live()) if (b.started && b.isActiveAndEnabled) Message(b, "FixedUpdate", null);
				Physics.Simulate(Time.fixedDeltaTime);
				Time.inFixed = false;
			}
			foreach (MonoBehaviour b in Live()) if (b.started && b.isActiveAndEnabled) Message(b, "Update", null);
			Animator.SendEvents();
			foreach (Invocation inv in invocations.ToArray()) {
				if (!invocations.Contains(inv) || inv.due > Time.time + 1e-5f) continue;
				if (inv.repeat > 0) inv.due += inv.repeat; else invocations.Remove(inv);
				if (!inv.target) { invocations.Remove(inv); continue; }
				MethodInfo m = FindMethod(inv.target.GetType(), inv.method, null);
				if (m == null) Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
				else Call(inv.target, m, null);
			}
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done || co.resumeFrame > Time.frameCount || co.waitUntil > Time.time + 1e-5f) continue;
				Resume(co);
			}
			coroutines.RemoveAll(c => c.done);
			foreach (MonoBehaviour b in Live()) if (b.started && b.isActiveAndEnabled) Message(b, "LateUpdate", null);
			Input.EndFrame();
			EndOfFrame();
		}

		static void EndOfFrame() {
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
				if (d.Value <= Time.time + 1e-5f) { destroyQueue.Remove(d); DestroyNow(d.Key); }
			if (sceneToLoad == null) return;
			string name = sceneToLoad;
			sceneToLoad = null;
			Action build;
			if (!scenes.TryGetValue(name, out build)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && !go.prefab && !go.keep && go.transform.parent == null) DestroyNow(go);
			loadedScene = name;
			Print("[scene] " + name);
			Build(build);
			if (onLoad != null) onLoad(name);
		}

		internal static IEnumerable<GameObject> Objects() { return objects.ToArray(); }
		static MonoBehaviour[] Live() { return behaviours.ToArray(); }
		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void ComponentAdded(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			behaviours.Add(b);
			if (pendingAwake != null) pendingAwake.Add(b);
			else Awaken(b);
		}
		static void Awaken(MonoBehaviour b) {
			if (b.destroyed || b.awoken || !b.go.activeInHierarchy) return;
			b.awoken = true;
			Message(b, "Awake", null);
			if (b.enabledValue && !b.destroyed && b.go.activeInHierarchy) Message(b, "OnEnable", null);
		}

		// Behaviours under go that are awake, active and enabled: compared before and after an activation change.
		internal static List<Behaviour> LiveBehaviours(GameObject go) {
			List<Behaviour> live = new List<Behaviour>();
			foreach (Component c in go.GetComponentsInChildren(typeof(Behaviour), true))
				if (((Behaviour)c).isActiveAndEnabled) live.Add((Behaviour)c);
			return live;
		}
		internal static void ActivationChanged(GameObject go, List<Behaviour> before) {
			if (go.prefab || go.destroyed) return;
			List<Behaviour> after = LiveBehaviours(go);
			foreach (Behaviour b in before)
				if (!after.Contains(b)) {
					MonoBehaviour m = b as MonoBehaviour;
					if (m == null) continue;
					if (m.awoken) Message(m, "OnDisable", null);
					if (!m.go.activeInHierarchy) StopCoroutines(m);
				}
			foreach (Component c in go.GetComponentsInChildren(typeof(MonoBehaviour), true)) {
				MonoBehaviour m = (MonoBehaviour)c;
				if (pendingAwake != null && pendingAwake.Contains(m)) continue;
				if (!m.awoken) Awaken(m);
				else if (after.Contains(m) && !before.Contains(m)) Message(m, "OnEnable", null);
			}
		}

		internal static Object Clone(Object original, Vector3 position, Quaternion rotation) {
			if (original is Component) return Clone(((Component)original).gameObject, position, rotation) is GameObject g ? g.GetComponent(original.GetType()) : null;
			// Unity's Instantiate copies any object it is given, but here anything other than a
			// GameObject or a Component, such as a material or a clip, is returned as it is, so a
			// change made to the result also changes the original.
			if (!(original is GameObject)) return original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<MonoBehaviour> outer = pendingAwake;
			pendingAwake = new List<MonoBehaviour>();
			GameObject copy;
			try {
				copy = CloneTree((GameObject)original, null, map);
				copy.name = original.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				copy.transform.position = position; copy.transform.rotation = rotation;
			}
			finally {
				List<MonoBehaviour> made = pendingAwake;
				pendingAwake = outer;
				if (outer != null) outer.AddRange(made);
				else foreach (MonoBehaviour b in made) Awaken(b);
			}
			return copy;
		}
		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.name);
			go.tag = source.tag; go.layer = source.layer; go.activeSelfValue = source.activeSelfValue;
			map[source] = go;
			Transform t = go.transform, st = source.transform;
			map[st] = t;
			if (parent != null) { t.parentValue = parent; parent.children.Add(t); }
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			foreach (Component c in source.components)
				if (!(c is Transform) && !c.destroyed) {
					Component n = (Component)Activator.CreateInstance(c.GetType(), true);
					n.go = go;
					go.components.Add(n);
					map[c] = n;
				}
			foreach (Transform child in st.children) CloneTree(child.gameObject, t, map);
			foreach (Component c in go.components) ComponentAdded(c);
			return go;
		}
		// Copies what Unity serializes: public fields of scripts, all fields of engine components.
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f, from is MonoBehaviour)) f.SetValue(to, CopyValue(f.GetValue(from), map));
			if (from is Behaviour) ((Behaviour)to).enabledValue = ((Behaviour)from).enabledValue;
		}
		static bool Serialized(FieldInfo f, bool script) {
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || f.DeclaringType == typeof(Behaviour)) return false;
			// Only public fields of a script are copied here, while Unity also serializes private
			// script fields marked with SerializeField, so on a clone such a field keeps the value
			// its initializer gives it.
			return !script || f.IsPublic;
		}
		static object CopyValue(object v, Dictionary<Object, Object> map) {
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object) { Object mapped; return map.TryGetValue((Object)v, out mapped) ? mapped : v; }
			if (v is Array) {
				Array a = (Array)v;
				// Unity does not serialize multidimensional arrays, so in Unity a clone keeps the
				// field's initial value, but here the clone gets a shallow copy of the original's
				// array.
				if (a.Rank != 1) return a.Clone();
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList && v.GetType().IsGenericType) {
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object o in (IList)v) n.Add(CopyValue(o, map));
				return n;
			}
			if (v.GetType().IsSerializable && !(v is Delegate)) {
				object n = Activator.CreateInstance(v.GetType(), true);
				foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (Serialized(f, true)) f.SetValue(n, CopyValue(f.GetValue(v), map));
				return n;
			}
			return v;
		}

		internal static void ScheduleDestroy(Object obj, float delay) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }
		internal static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go == null) {
				Component c = (Component)obj;
				if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
				if (c is MonoBehaviour && ((MonoBehaviour)c).isActiveAndEnabled && ((MonoBehaviour)c).awoken) Message((MonoBehaviour)c, "OnDisable", null);
				if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) Message((MonoBehaviour)c, "OnDestroy", null);
				Forget(c);
				return;
			}
			List<Behaviour> live = LiveBehaviours(go);
			foreach (Behaviour b in live) if (b is MonoBehaviour && ((MonoBehaviour)b).awoken) Message((MonoBehaviour)b, "OnDisable", null);
			foreach (Component c in go.GetComponentsInChildren(typeof(MonoBehaviour), true))
				if (((MonoBehaviour)c).awoken) Message((MonoBehaviour)c, "OnDestroy", null);
			if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
			Erase(go);
		}
		static void Erase(GameObject go) {
			foreach (Transform child in go.transform.children.ToArray()) Erase(child.gameObject);
			foreach (Component c in go.components.ToArray()) Forget(c);
			go.destroyed = true;
			objects.Remove(go);
		}
		static void Forget(Component c) {
			c.destroyed = true;
			c.go.components.Remove(c);
			if (c is MonoBehaviour) { behaviours.Remove((MonoBehaviour)c); StopCoroutines((MonoBehaviour)c); }
			if (c is Collider || c is Rigidbody) Physics.Forget(c);
		}

		// A method by name, private or inherited; with a value, the one-parameter form is preferred.
		internal static MethodInfo FindMethod(Type type, string name, object value) {
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length == 1)) found = m;
			methods[key] = found;
			return found;
		}
		// Calls a script method as the engine would: an exception is logged and the frame goes on; an IEnumerator starts as a coroutine.
		internal static object Call(MonoBehaviour target, MethodInfo m, object[] args) {
			try {
				object result = m.Invoke(target, args);
				if (result is IEnumerator) StartCoroutine(target, (IEnumerator)result);
				return result;
			}
			catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
				return null;
			}
		}
		internal static void Message(MonoBehaviour b, string name, object arg) {
			MethodInfo m = FindMethod(b.GetType(), name, arg);
			if (m == null) return;
			ParameterInfo[] ps = m.GetParameters();
			Call(b, m, ps.Length == 0 ? null : new object[] { arg });
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat) {
			invocations.Add(new Invocation { target = target, method = method, due = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour target, string method) {
			invocations.RemoveAll(i => i.target == (Object)target && i.method == method);
		}

		// Runs the routine to its first yield now; it goes on in later frames.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			if (!owner.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			coroutines.Add(co);
			Resume(co);
			return co;
		}
		static void Resume(Coroutine co) {
			if (!co.owner || !co.owner.go.activeInHierarchy) { co.done = true; return; }
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) {
				Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
				more = false;
			}
			if (!more) { co.done = true; return; }
			// Unity 4: WaitForSeconds waits in scaled time; anything else, a yielded IEnumerator too, waits one frame.
			WaitForSeconds wait = co.routine.Current as WaitForSeconds;
			co.waitUntil = wait != null ? Time.time + wait.seconds : 0f;
			co.resumeFrame = Time.frameCount + 1;
		}
		internal static void StopCoroutines(MonoBehaviour owner) {
			foreach (Coroutine co in coroutines) if (co.owner == (Object)owner) co.done = true;
		}
	}
}
