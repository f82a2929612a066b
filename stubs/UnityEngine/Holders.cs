// Plain stand-in for Unity 4's rendering, audio and animation components: no renderer, no mixer. They hold their state,
// and what a player would see or hear (text shown, a sound, an animation started) is printed as one line.
using System.Collections.Generic;

namespace UnityEngine {
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Texture : Object { public int width = 1, height = 1; }
	public class Texture2D : Texture { }
	public class Shader : Object { public static Shader Find(string name) { return new Shader { name = name }; } }
	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset, mainTextureScale = Vector2.one;
		public Shader shader;
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public Material() { }
		public Material(Material source) { color = source.color; mainTexture = source.mainTexture; name = source.name; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; if (propertyName == "_MainTex") mainTextureOffset = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetColor(string propertyName, Color c) { if (propertyName == "_Color") color = c; }
	}

	public class Renderer : Component {
		public bool enabled = true, castShadows, receiveShadows;
		public int lightmapIndex = -1;
		Material shared;
		bool instanced;
		public Material sharedMaterial { get { return shared; } set { shared = value; instanced = false; } }
		// Unity gives each renderer its own copy of the material the first time it is asked for.
		public Material material {
			get {
				if (!instanced) { shared = shared != null ? new Material(shared) : new Material(); instanced = true; }
				return shared;
			}
			set { shared = value; instanced = true; }
		}
		public Material[] materials { get { return new[] { material }; } set { material = value.Length > 0 ? value[0] : null; } }
		public Material[] sharedMaterials { get { return new[] { shared }; } set { sharedMaterial = value.Length > 0 ? value[0] : null; } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; }
		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
	}
	public class MeshFilter : Component { public Mesh mesh = new Mesh(), sharedMesh; }

	public class LineRenderer : Renderer {
		public Vector3[] positions = new Vector3[2];
		public bool useWorldSpace = true;
		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { }
		public void SetColors(Color start, Color end) { }
	}

	public class TextMesh : Component {
		string shown = "";
		public Color color = Color.white;
		public float characterSize = 1;
		public int fontSize;
		public TextAnchor anchor;
		public string text {
			get { return shown; }
			set { if (value != shown) { shown = value; Host.Print("[text] " + name + ": " + value); } }
		}
	}
	public class GUIElement : Behaviour { }
	public class GUIText : GUIElement {
		string shown = "";
		public Color color = Color.white;
		public Material material = new Material();
		public int fontSize;
		public Vector2 pixelOffset;
		public string text {
			get { return shown; }
			set { if (value != shown) { shown = value; Host.Print("[text] " + name + ": " + value); } }
		}
	}
	public class GUITexture : GUIElement {
		public Color color = Color.white;
		public Texture texture;
		public Rect pixelInset;
	}
	public class GUIStyle {
		public int fontSize;
		public TextAnchor alignment;
	}

	public class Light : Behaviour {
		public Color color = Color.white;
		public float intensity = 1, range = 10;
	}

	public class ParticleSystem : Component {
		public bool isPlaying, loop = true, playOnAwake = true;
		public float startSize = 1, startSpeed = 5, startLifetime = 5, emissionRate = 10, duration = 5, playbackSpeed = 1;
		public Color startColor = Color.white;
		public bool enableEmission = true;
		public int particleCount;
		public void Play() { isPlaying = true; Host.Print("[particles] " + name); }
		public void Stop() { isPlaying = false; }
		public void Emit(int count) { particleCount += count; }
		public void Clear() { particleCount = 0; }
	}

	// An event in a clip: at time seconds into the clip, functionName is sent to the animated object.
	public sealed class AnimationEvent { public float time; public string functionName, stringParameter; }
	public class AnimationClip : Object {
		public float length = 1;
		internal List<AnimationEvent> eventList = new List<AnimationEvent>();
		public AnimationEvent[] events { get { return eventList.ToArray(); } set { eventList = new List<AnimationEvent>(value); } }
		public void AddEvent(AnimationEvent e) { eventList.Add(e); }
	}
	// The controller asset of an Animator: here only its clips, one per state, named as the state.
	public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips = new AnimationClip[0]; }
	public class AnimationState {
		public string name;
		public float speed = 1, time, normalizedTime, weight;
		public bool enabled;
		public WrapMode wrapMode;
		public AnimationClip clip;
		public float length { get { return clip != null ? clip.length : 1; } }
	}
	// Plays named clips: the clip and its state are held and the start is printed.
	public class Animation : Behaviour, System.Collections.IEnumerable {
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public string playing;
		public AnimationState this[string name] { get { return State(name); } }
		AnimationState State(string name) {
			AnimationState s;
			if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name, clip = new AnimationClip { name = name } };
			return s;
		}
		public bool isPlaying { get { return playing != null; } }
		public bool IsPlaying(string name) { return playing == name; }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name) { playing = name; State(name).time = 0; Host.Print("[animation] " + this.name + ": " + name); return true; }
		public bool Play(string name, PlayMode mode) { return Play(name); }
		public bool Play(PlayMode mode) { return Play(); }
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void Blend(string name) { Blend(name, 1f, 0.3f); }
		public void Blend(string name, float targetWeight) { Blend(name, targetWeight, 0.3f); }
		public void Blend(string name, float targetWeight, float fadeLength) { State(name).weight = targetWeight; }
		public void Stop() { playing = null; }
		public void Stop(string name) { if (playing == name) playing = null; }
		public void Rewind() { }
		public void Sample() { }
		public System.Collections.IEnumerator GetEnumerator() { return states.Values.GetEnumerator(); }
	}

	// Plays named states; the events of the state's clip (runtimeAnimatorController) are sent to the object as the clip
	// passes them, in scaled time, until another state is played.
	public class Animator : Behaviour {
		public float speed = 1;
		public string state;
		public RuntimeAnimatorController runtimeAnimatorController;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		List<AnimationEvent> pending = new List<AnimationEvent>();
		float stateStart;
		static List<Animator> playing = new List<Animator>();
		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) {
			state = stateName;
			Host.Print("[animator] " + name + ": " + stateName);
			pending.Clear();
			stateStart = Time.time;
			if (runtimeAnimatorController != null)
				foreach (AnimationClip c in runtimeAnimatorController.animationClips)
					if (c.name == stateName) pending.AddRange(c.eventList);
			if (pending.Count > 0 && !playing.Contains(this)) playing.Add(this);
		}
		internal static void Reset() { playing.Clear(); }
		// Sends the events that are due (the host calls this once a frame, after Update).
		internal static void SendEvents() {
			foreach (Animator a in playing.ToArray()) {
				if (!a || a.pending.Count == 0) { playing.Remove(a); continue; }
				if (!a.isActiveAndEnabled) continue;
				foreach (AnimationEvent e in a.pending.ToArray()) {
					if (!a.pending.Contains(e) || a.stateStart + e.time / a.speed > Time.time + 1e-5f) continue;
					a.pending.Remove(e);
					a.gameObject.SendMessage(e.functionName, e.stringParameter);
				}
			}
		}
		public void SetTrigger(string name) { parameters[name] = true; Host.Print("[animator] " + this.name + ": " + name); }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
	}

	public class AudioClip : Object { public float length = 1; }
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1, minDistance = 1, maxDistance = 500, time;
		public bool loop, mute, playOnAwake = true, isPlaying;
		public AudioRolloffMode rolloffMode;
		public void Play() { if (clip == null) return; isPlaying = true; Host.Print("[sound] " + clip.name); }
		public void Play(ulong delay) { Play(); }
		public void Stop() { isPlaying = false; }
		public void Pause() { if (isPlaying) Host.Print("[sound paused] " + (clip != null ? clip.name : name)); isPlaying = false; }
		public void PlayOneShot(AudioClip c) { if (c != null) Host.Print("[sound] " + c.name); }
		public void PlayOneShot(AudioClip c, float volumeScale) { PlayOneShot(c); }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { if (c != null) Host.Print("[sound] " + c.name); }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { PlayClipAtPoint(c, position); }
	}
	public class AudioListener : Behaviour {
		public static float volume = 1;
		public static bool pause;
	}

	public class LightmapData { public Texture2D lightmapFar, lightmapNear; }
	public static class LightmapSettings { public static LightmapData[] lightmaps = new LightmapData[0]; }
	public static class RenderSettings {
		public static bool fog;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static Color fogColor, ambientLight;
		public static float fogDensity, fogStartDistance, fogEndDistance = 300;
	}
}
