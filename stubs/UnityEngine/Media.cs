// Stand-in for the Unity engine (UnityEngine): Camera, Animation, audio, renderers, materials, textures, particles, colliders.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, orthographicSize = 5f;
		public bool orthographic;
		public static Camera main
		{
			get
			{
				foreach (GameObject go in FrameLoop.objects)
					if (go.tag == "MainCamera" && go.activeInHierarchy)
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				return null;
			}
		}
		public static Camera mainCamera => main;
		public float aspect => Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;

		// Camera space: x right, y up, z forward; the screen is in pixels with (0,0) at bottom left.
		float HalfHeight(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(p.z);
			if (h == 0f) h = 1e-6f;
			return new Vector3((p.x / (h * aspect) * 0.5f + 0.5f) * Screen.width, (p.y / h * 0.5f + 0.5f) * Screen.height, p.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			var p = new Vector3((position.x / Screen.width - 0.5f) * 2f * h * aspect, (position.y / Screen.height - 0.5f) * 2f * h, position.z);
			return transform.position + transform.rotation * p;
		}
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
		public AnimationClip() { }
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float speed = 1f, time, weight;
		public bool enabled;
		public WrapMode wrapMode;
		internal float targetWeight, fadeRate;
		public float length => clip == null ? 0f : clip.length;
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
	}

	// A state plays for its clip's length, then stops (Once) or goes on (Loop, PingPong, ClampForever).
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		List<AnimationState> states = new List<AnimationState>();
		string queued;

		public AnimationState this[string name] => states.Find(s => s.name == name);
		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { clip = clip, name = newName, wrapMode = wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode });
			if (this.clip == null) this.clip = clip;
		}
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }
		public bool isPlaying => states.Exists(s => s.enabled);
		public bool Play() => clip != null && Play(clip.name);
		public bool Play(string animation) => Fade(animation, 0f) != null;
		public void CrossFade(string animation) => Fade(animation, 0.3f);
		public void CrossFade(string animation, float fadeLength) => Fade(animation, fadeLength);
		AnimationState Fade(string animation, float fadeLength)
		{
			AnimationState target = this[animation];
			if (target == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return null; }
			queued = null;
			foreach (AnimationState s in states)
			{
				if (!s.enabled && s != target) continue;
				s.targetWeight = s == target ? 1f : 0f;
				s.fadeRate = fadeLength > 0f ? 1f / fadeLength : 1e9f;
				if (fadeLength <= 0f) { s.weight = s.targetWeight; if (s != target) Stop(s); }
			}
			target.enabled = true;
			return target;
		}
		public AnimationState CrossFadeQueued(string animation) => CrossFadeQueued(animation, 0.3f);
		public AnimationState CrossFadeQueued(string animation, float fadeLength)
		{
			if (!isPlaying) return Fade(animation, fadeLength);
			queued = animation;
			return this[animation];
		}
		public void Stop() { foreach (AnimationState s in states) Stop(s); queued = null; }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) Stop(s); }
		static void Stop(AnimationState s) { s.enabled = false; s.time = 0f; s.weight = 0f; }

		internal override void Tick(float dt)
		{
			if (!enabled || !gameObject.activeInHierarchy) return;
			foreach (AnimationState s in states)
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				s.weight = Mathf.MoveTowards(s.weight, s.targetWeight, dt * s.fadeRate);
				if (s.targetWeight == 0f && s.weight == 0f) { Stop(s); continue; }
				WrapMode m = s.wrapMode == WrapMode.Default ? WrapMode.Once : s.wrapMode;
				if (s.time >= s.length && m == WrapMode.Once) Stop(s);
				else if (s.time >= s.length && m == WrapMode.ClampForever) s.time = s.length;
			}
			if (queued != null && !isPlaying) Fade(queued, 0f);
		}
		internal override void ActiveChanged(bool active) { if (active && playAutomatically && clip != null && !isPlaying) Play(); }
		internal override void Remap(Dictionary<object, object> map)
		{
			var copy = new List<AnimationState>();
			foreach (AnimationState s in states)
				copy.Add(new AnimationState { clip = s.clip, name = s.name, speed = s.speed, wrapMode = s.wrapMode });
			states = copy;
		}
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time)); }
		// Hermite interpolation between keys (flat tangents), clamped outside them.
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time > b.time) continue;
				float t = (time - a.time) / (b.time - a.time), t2 = t * t, t3 = t2 * t;
				return (2 * t3 - 3 * t2 + 1) * a.value + (-2 * t3 + 3 * t2) * b.value;
			}
			return keys[keys.Length - 1].value;
		}
	}

	public class AudioClip : Object
	{
		public float length;
		public AudioClip() { }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	// Plays for its clip's length (forever when looping) and then stops.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, time;
		public bool loop, mute, playOnAwake = true;
		bool playing;
		public bool isPlaying => playing;
		internal override void ActiveChanged(bool active) { if (active && playOnAwake && enabled) Play(); }
		public void Play() { if (clip != null) { playing = true; time = 0f; } }
		public void Stop() { playing = false; time = 0f; }
		/// <summary>
		/// This stub does nothing here: the clip is not played and isPlaying does not change,
		/// whereas Unity plays the clip once alongside whatever the source is already playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		internal override void Tick(float dt)
		{
			if (!playing) return;
			if (clip == null || !enabled || !gameObject.activeInHierarchy) { playing = false; return; }
			time += dt * pitch;
			if (time >= clip.length) { if (!loop) Stop(); else if (clip.length > 0f) time %= clip.length; }
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}
	public class Texture2D : Texture
	{
		public byte[] data;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		// Keeps the image's bytes.
		public bool LoadImage(byte[] bytes)
		{
			if (bytes == null || bytes.Length == 0) return false;
			// The bytes are kept without decoding, so width and height stay as constructed and any
			// non-empty array gives true; Unity decodes PNG or JPG data, resizes the texture to
			// the image and returns false for data it cannot decode.
			data = bytes;
			return true;
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		/// <summary>
		/// Here this is only enabled and active in the hierarchy; Unity's isVisible is true only
		/// while some camera actually renders the object.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
		}
		/// <summary>
		/// This returns the shared material itself, so a change through it reaches every renderer
		/// that shares it; Unity's getter first gives this renderer its own copy.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		/// <summary>
		/// Like material, this hands out the shared array instead of per-renderer copies, unlike
		/// Unity.
		/// </summary>
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
		internal override void Remap(Dictionary<object, object> map) => sharedMaterials = (Material[])sharedMaterials.Clone();
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
	}
	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
	}

	// Plays until stopped (or for its duration when not looping).
	public class ParticleSystem : Component
	{
		public float emissionRate = 10f, duration = 5f;
		public bool loop = true, playOnAwake = true;
		bool playing, awoke;
		float age;
		public bool isPlaying => playing;
		public void Play() { playing = true; age = 0f; }
		public void Stop() => playing = false;
		/// <summary>
		/// No particles are emitted here; the tick only tracks whether the system counts as
		/// playing.
		/// </summary>
		internal override void Tick(float dt)
		{
			if (!gameObject.activeInHierarchy) return;
			if (!awoke) { awoke = true; if (playOnAwake) Play(); }
			if (playing && !loop && (age += dt) >= duration) playing = false;
		}
	}

	public class TextAsset : Object
	{
		byte[] _bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) => _bytes = Encoding.UTF8.GetBytes(text);
		public TextAsset(byte[] bytes) => _bytes = bytes;
		public string text
		{
			get
			{
				int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
			}
		}
		public byte[] bytes => _bytes;
	}
}
