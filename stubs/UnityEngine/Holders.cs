// Plain stand-in for Unity 4's rendering, audio and animation components: no renderer, no mixer. They hold their state,
// and what a player would see or hear (text shown, a sound, an animation started) is printed as one line.
using System.Collections.Generic;

namespace UnityEngine {
	public enum FogMode { Linear = 1, ExponentialSquared = 3 }
	public enum PlayMode { StopAll = 4 }
	public enum AudioRolloffMode { Linear = 1 }

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public void SetTextureOffset(string propertyName, Vector2 offset) { if (propertyName == "_MainTex") mainTextureOffset = offset; }
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material own;
		// Each renderer has its own material, made the first time it is asked for.
		public Material material { get { if (own == null) own = new Material(); return own; } set { own = value; } }
	}
	public class MeshRenderer : Renderer { }

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
	}
	public class MeshFilter : Component { public Mesh mesh = new Mesh(); }

	public class LineRenderer : Renderer {
		public Vector3[] positions = new Vector3[2];
		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { }
		public void SetColors(Color start, Color end) { }
	}

	public class TextMesh : Component {
		string shown = "";
		public string text {
			get { return shown; }
			set { if (value != shown) { shown = value; Host.Print("[text] " + name + ": " + value); } }
		}
	}
	public class GUIText : Behaviour { }
	public class GUITexture : Behaviour { public Color color = Color.white; }
	public class GUIStyle { }

	public class Light : Behaviour { }

	public class ParticleSystem : Component { public bool enableEmission = true; }

	// An event in a clip: at time seconds into the clip, functionName is sent to the animated object.
	public sealed class AnimationEvent { public float time; public string functionName, stringParameter; }
	public class AnimationClip : Object {
		public float length = 1;
		internal List<AnimationEvent> eventList = new List<AnimationEvent>();
		public void AddEvent(AnimationEvent e) { eventList.Add(e); }
	}
	// The controller asset of an Animator: here only its clips, one per state, named as the state.
	public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips = new AnimationClip[0]; }
	// Plays named clips: the start is printed.
	public class Animation : Behaviour {
		public AnimationClip clip;
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name) { Host.Print("[animation] " + this.name + ": " + name); return true; }
		public bool Play(string name, PlayMode mode) { return Play(name); }
		public void Blend(string name, float targetWeight, float fadeLength) { }
		public void Stop() { }
	}

	// Plays named states; the events of the state's clip (runtimeAnimatorController) are sent to the object as the clip
	// passes them, in scaled time, until another state is played.
	public class Animator : Behaviour {
		public float speed = 1;
		public RuntimeAnimatorController runtimeAnimatorController;
		List<AnimationEvent> pending = new List<AnimationEvent>();
		float stateStart;
		static List<Animator> playing = new List<Animator>();
		public void Play(string stateName) {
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
		public void SetTrigger(string name) { Host.Print("[animator] " + this.name + ": " + name); }
	}

	public class AudioClip : Object { }
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1, minDistance = 1;
		public bool loop, isPlaying;
		public AudioRolloffMode rolloffMode;
		public void Play() { if (clip == null) return; isPlaying = true; Host.Print("[sound] " + clip.name); }
		public void Stop() { isPlaying = false; }
		public void Pause() { if (isPlaying) Host.Print("[sound paused] " + (clip != null ? clip.name : name)); isPlaying = false; }
		public void PlayOneShot(AudioClip c) { if (c != null) Host.Print("[sound] " + c.name); }
		public void PlayOneShot(AudioClip c, float volumeScale) { PlayOneShot(c); }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { if (c != null) Host.Print("[sound] " + c.name); }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { PlayClipAtPoint(c, position); }
	}
	public class AudioListener : Behaviour { public static float volume = 1; }

	public class LightmapData { public Texture2D lightmapFar; }
	public static class LightmapSettings { public static LightmapData[] lightmaps = new LightmapData[0]; }
	public static class RenderSettings {
		public static bool fog;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static Color fogColor;
		public static float fogStartDistance, fogEndDistance = 300;
	}
}
