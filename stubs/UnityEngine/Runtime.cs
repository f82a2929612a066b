// Plain stand-in for Unity 4's Time, Debug, Application, PlayerPrefs, Resources, Screen, Input and Camera.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Time {
		static float scaledDelta;
		internal static bool inFixed;
		/// <summary>
		/// Inside a fixed step only deltaTime switches to fixedDeltaTime; time keeps the frame's
		/// value here, unlike Unity, where time returns fixedTime during FixedUpdate.
		/// </summary>
		public static float time, fixedTime, realtimeSinceStartup;
		public static float timeScale = 1f, fixedDeltaTime = 0.02f;
		public static int frameCount;
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : scaledDelta; } }
		internal static void Advance(float real) {
			frameCount++;
			realtimeSinceStartup += real;
			scaledDelta = real * timeScale;
			time += scaledDelta;
		}
		internal static void Reset() { time = fixedTime = realtimeSinceStartup = scaledDelta = 0; timeScale = 1; frameCount = 0; }
	}

	public static class Debug {
		public static void Log(object message) { Host.Print("[log] " + message); }
		public static void LogWarning(object message) { Host.Print("[warning] " + message); }
		public static void LogError(object message) { Host.Print("[error] " + message); }
		/// <summary>
		/// Both DrawRay overloads do nothing in this stub, unlike Unity, which draws the line in
		/// the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public static class Gizmos {
		public static void DrawIcon(Vector3 center, string name) { }
	}

	public static class Application {
		public static int targetFrameRate = -1;
		public static bool quit;
		public static string loadedLevelName { get { return Host.loadedScene; } }
		public static void LoadLevel(string name) { Host.LoadLevel(name); }
		public static AsyncOperation LoadLevelAsync(string name) { Host.LoadLevel(name); return new AsyncOperation(); }
		/// <summary>
		/// Quit here only sets the flag and prints, unlike a Unity player, which closes the
		/// application.
		/// </summary>
		public static void Quit() { quit = true; Host.Print("[quit]"); }
	}

	// Keeps its values in a plain file between runs (one "key\ttype\tvalue" line each).
	public static class PlayerPrefs {
		public static string path = Path.Combine(Path.GetTempPath(), "unity-playerprefs.txt");
		static Dictionary<string, string> values;
		static Dictionary<string, string> Values() {
			if (values != null) return values;
			values = new Dictionary<string, string>();
			if (File.Exists(path))
				foreach (string line in File.ReadAllLines(path)) {
					string[] kv = line.Split('\t');
					if (kv.Length == 2) values[kv[0]] = kv[1];
				}
			return values;
		}
		/// <summary>
		/// Every set writes the whole file at once, unlike Unity, which keeps changes in memory
		/// until Save or quit.
		/// </summary>
		static void Set(string key, string value) { Values()[key] = value; Save(); }
		public static void Save() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in Values()) lines.Add(kv.Key + "\t" + kv.Value);
			File.WriteAllLines(path, lines);
		}
		public static bool HasKey(string key) { return Values().ContainsKey(key); }
		public static void DeleteAll() { Values().Clear(); Save(); }
		public static void Reload() { values = null; }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return HasKey(key) && int.TryParse(Values()[key], out v) ? v : defaultValue; }
	}

	// Finds the blank placeholders the game ships in its Resources folder: sounds ("sfx_...") load as clips, the rest as empty objects.
	public static class Resources {
		public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		public static Object Load(string path) {
			Object found;
			if (loaded.TryGetValue(path, out found) && found) return found;
			if (!Directory.Exists(folder) || Directory.GetFiles(folder, path + ".*").Length == 0) return null;
			if (path.StartsWith("sfx_")) found = new AudioClip { name = path };
			else found = Host.Prefab(new GameObject(path));
			loaded[path] = found;
			return found;
		}
	}

	public static class Screen {
		/// <summary>
		/// Screen size stays 1024 by 768 unless assigned, unlike Unity, which reports the real
		/// window size; Camera.pixelRect and aspect are built from these values.
		/// </summary>
		public static int width = 1024, height = 768;
		public static bool lockCursor;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode { Escape = 27, End = 279, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306 }

	// Input state is set by the host between frames; Down and Up last the one frame that follows a change.
	public static class Input {
		static HashSet<string> held = new HashSet<string>(), frame = new HashSet<string>(), frameBefore = new HashSet<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static SortedDictionary<int, Vector2> fingers = new SortedDictionary<int, Vector2>();
		static Dictionary<int, Vector2> lastFingers = new Dictionary<int, Vector2>();
		static List<Touch> frameTouches = new List<Touch>();
		public static Vector3 mousePosition;

		public static void SetMouseButton(int button, bool down) { Set("mouse" + button, down); }
		public static void SetKey(KeyCode key, bool down) { Set("key" + key, down); }
		public static void SetButton(string name, bool down) { Set("button" + name, down); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetTouch(int fingerId, Vector2 position) { fingers[fingerId] = position; }
		public static void EndTouch(int fingerId) { fingers.Remove(fingerId); }
		static void Set(string name, bool down) { if (down) held.Add(name); else held.Remove(name); }

		internal static void BeginFrame() {
			frame = new HashSet<string>(held);
			frameTouches.Clear();
			foreach (KeyValuePair<int, Vector2> f in fingers) {
				Vector2 last;
				bool had = lastFingers.TryGetValue(f.Key, out last);
				frameTouches.Add(new Touch { fingerId = f.Key, position = f.Value, phase = !had ? TouchPhase.Began : (f.Value - last).sqrMagnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary });
			}
			foreach (KeyValuePair<int, Vector2> f in lastFingers)
				if (!fingers.ContainsKey(f.Key)) frameTouches.Add(new Touch { fingerId = f.Key, position = f.Value, phase = TouchPhase.Ended });
		}
		internal static void EndFrame() {
			frameBefore = frame;
			lastFingers = new Dictionary<int, Vector2>(fingers);
		}
		internal static void Reset() {
			held.Clear(); frame.Clear(); frameBefore.Clear(); axes.Clear(); fingers.Clear(); lastFingers.Clear(); frameTouches.Clear();
			mousePosition = Vector3.zero;
		}
		static bool Now(string n) { return frame.Contains(n); }
		static bool Down(string n) { return frame.Contains(n) && !frameBefore.Contains(n); }
		static bool Up(string n) { return !frame.Contains(n) && frameBefore.Contains(n); }

		public static bool GetMouseButtonDown(int button) { return Down("mouse" + button); }
		public static bool GetMouseButtonUp(int button) { return Up("mouse" + button); }
		public static bool GetKey(KeyCode key) { return Now("key" + key); }
		public static bool GetKeyDown(KeyCode key) { return Down("key" + key); }
		public static bool GetButtonDown(string name) { return Down("button" + name); }
		/// <summary>
		/// An axis never set gives 0 in this stub, unlike Unity, which throws for an axis not
		/// defined in the input manager.
		/// </summary>
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		public static int touchCount { get { return frameTouches.Count; } }
		public static Touch[] touches { get { return frameTouches.ToArray(); } }
		public static Touch GetTouch(int index) { return frameTouches[index]; }
	}

	// Plain perspective maths over the camera's pose, field of view and pixel rect; nothing is drawn.
	public class Camera : Behaviour {
		public float fieldOfView = 60f, depth;
		public Rect rect = new Rect(0, 0, 1, 1);
		public static Camera main {
			get {
				foreach (Object o in FindObjectsOfType(typeof(Camera))) if (((Camera)o).enabled && ((Camera)o).CompareTag("MainCamera")) return (Camera)o;
				return null;
			}
		}
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		public float aspect { get { return pixelRect.width / pixelRect.height; } }

		public Ray ViewportPointToRay(Vector3 v) {
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 dir = transform.rotation * new Vector3((2 * v.x - 1) * h * aspect, (2 * v.y - 1) * h, 1f);
			return new Ray(transform.position, dir.normalized);
		}
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		// z is the distance along the camera's forward axis.
		public Vector3 ViewportToWorldPoint(Vector3 v) {
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return transform.position + transform.rotation * new Vector3((2 * v.x - 1) * h * aspect * v.z, (2 * v.y - 1) * h * v.z, v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 w) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (Mathf.Abs(local.z) < 1e-6f) local.z = 1e-6f;
			return new Vector3((local.x / (local.z * h * aspect) + 1) / 2, (local.y / (local.z * h) + 1) / 2, local.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
	}
}
