// Stand-in for the Unity engine's built-in components (renderers, colliders and trigger physics,
// camera, audio, particles, text mesh, legacy animation), written for this project's callers. Nothing
// is drawn or heard: each keeps the state its callers set and read (an AudioSource prints what it plays).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
		public void SetColor(string propertyName, Color value) { color = value; }
		/// <summary>
		/// One color serves every property name here, while Unity keeps a separate value for each
		/// property.
		/// </summary>
		public Color GetColor(string propertyName) { return color; }
		/// <summary>
		/// Float properties are dropped here, unlike Unity, which stores them on the material.
		/// </summary>
		public void SetFloat(string propertyName, float value) { }
		public void SetTexture(string propertyName, Texture value) { mainTexture = value; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// A shader is returned for any name here, unlike Unity, which gives null when no shader of
		/// that name is found.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Renderer : Component
	{
		[SerializeField] bool rendererEnabled = true;
		[SerializeField] Material sharedMaterialValue;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public int sortingLayerID;

		public bool enabled { get { return rendererEnabled; } set { rendererEnabled = value; } }
		public bool isVisible { get { return rendererEnabled && gameObject.activeInHierarchy; } }
		public Material sharedMaterial { get { return sharedMaterialValue; } set { sharedMaterialValue = value; } }
		public Material material
		{
			get { return sharedMaterialValue ?? (sharedMaterialValue = new Material(Shader.Find("Sprites/Default"))); }
			set { sharedMaterialValue = value; }
		}
		public Material[] materials { get { return new[] { material }; } set { material = value.FirstOrDefault(); } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public class ParticleSystemRenderer : Renderer { }

	public class Collider : Component
	{
		[SerializeField] bool colliderEnabled = true;
		public bool isTrigger;

		public bool enabled { get { return colliderEnabled; } set { colliderEnabled = value; } }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				var s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		public override Bounds bounds
		{
			get
			{
				var d = radius * 2f * Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));
				return new Bounds(transform.TransformPoint(center), new Vector3(d, d, d));
			}
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public Vector3 velocity;
		/// <summary>
		/// The force is added straight to velocity here, with no mass or fixed time step, unlike
		/// Unity's default ForceMode.Force.
		/// </summary>
		public void AddForce(Vector3 force) { velocity += force; }
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
		/// <summary>
		/// Unknown names give 0 here, unlike Unity, which returns -1.
		/// </summary>
		public static int NameToLayer(string layerName) { return layerName == "UI" ? 5 : 0; }
		public static string LayerToName(int layer) { return layer == 5 ? "UI" : "Default"; }
	}

	/// <summary>Trigger physics: OnTriggerEnter / OnTriggerExit when collider boxes begin or stop overlapping.</summary>
	public static class Physics
	{
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static bool Live(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

		internal static void Step()
		{
			var colliders = Object.FindObjectsOfType<Collider>().Where(Live).ToList();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					var a = colliders[i];
					var b = colliders[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
					if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) continue;
					if (!a.bounds.Intersects(b.bounds)) continue;
					var pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
					now.Add(pair);
				}
			foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Report(pair, "OnTriggerEnter");
			foreach (var pair in touching.Where(p => !now.Contains(p) && Live(p.Item1) && Live(p.Item2)).ToList()) Report(pair, "OnTriggerExit");
			touching.Clear();
			touching.UnionWith(now);
		}

		static void Report((Collider, Collider) pair, string message)
		{
			Tell(pair.Item1, pair.Item2, message);
			if (Live(pair.Item1) && Live(pair.Item2)) Tell(pair.Item2, pair.Item1, message);
		}

		static void Tell(Collider self, Collider other, string message)
		{
			Messages.Send(self.gameObject, message, other);
			var body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject) Messages.Send(body.gameObject, message, other);
		}

		/// <summary>
		/// Only the ray origin's x and y are tested here, against the live collider with the lowest
		/// bounds center z. Direction and distance are ignored, unlike Unity, which casts along the
		/// ray up to the distance.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance = Mathf.Infinity)
		{
			hit = new RaycastHit();
			foreach (var c in Object.FindObjectsOfType<Collider>().Where(Live).OrderBy(c => c.bounds.center.z))
			{
				var b = c.bounds;
				if (ray.origin.x >= b.min.x && ray.origin.x <= b.max.x && ray.origin.y >= b.min.y && ray.origin.y <= b.max.y)
				{
					hit = new RaycastHit { collider = c, point = new Vector3(ray.origin.x, ray.origin.y, b.center.z), distance = Mathf.Abs(b.center.z - ray.origin.z) };
					return true;
				}
			}
			return false;
		}
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;
		public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
		public Rect rect = new Rect(0, 0, 1, 1);
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public RenderTexture targetTexture;

		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }
		public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

		/// <summary>
		/// Orthographic mapping only: camera rotation and perspective are ignored here, unlike
		/// Unity.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var local = position - transform.position;
			return new Vector3(local.x / UnitsPerPixel + Screen.width / 2f, local.y / UnitsPerPixel + Screen.height / 2f, local.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return transform.position + new Vector3((position.x - Screen.width / 2f) * UnitsPerPixel, (position.y - Screen.height / 2f) * UnitsPerPixel, position.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var s = WorldToScreenPoint(position);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position) { return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z)); }
		public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
		public Vector3 ViewportToScreenPoint(Vector3 position) { return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z); }
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(ScreenToWorldPoint(position) - Vector3.forward * 100f, Vector3.forward); }
		public void Render() { }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public bool Create() { return true; }
		public void Release() { }
		public static RenderTexture GetTemporary(int width, int height, int depth = 0) { return new RenderTexture(width, height, depth); }
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool mute;
		public bool loop;
		public bool playOnAwake = true;
		public bool ignoreListenerVolume;
		public float time;
		bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play()
		{
			playing = clip != null;
			if (playing) Debug.Log("Audio: " + gameObject.name + " plays " + clip.name + (mute ? " (muted)" : ""));
		}
		public void Play(ulong delay) { Play(); }
		/// <summary>
		/// Plays nothing here, and isPlaying stays unchanged.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { playing = false; time = 0f; }
		public void Pause() { playing = false; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public class ParticleSystem : Component
	{
		public float startSpeed = 5f;
		public float startSize = 1f;
		public float startLifetime = 1f;
		public Color startColor = Color.white;
		public float duration = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public float playbackSpeed = 1f;
		bool playing;
		float playedAt;

		public bool isPlaying { get { return playing && (loop || Time.time - playedAt < duration); } }
		public bool isStopped { get { return !isPlaying; } }
		public float time { get { return Time.time - playedAt; } }
		public int particleCount { get { return isPlaying ? 1 : 0; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			playing = true;
			playedAt = Time.time;
			if (withChildren) foreach (Transform c in transform) { var p = c.GetComponent<ParticleSystem>(); if (p != null) p.Play(true); }
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { playing = false; }
		public void Pause() { playing = false; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { }
		public void Emit(int count) { }
		public void Simulate(float t) { }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }

	public class Font : Object { }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
		public float characterSize = 1f;
		public TextAnchor anchor;
		public TextAlignment alignment;
		public Font font;
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		public string name;
		public float speed = 1f;
		public float time;
		public float length = 1f;
		public float normalizedTime { get { return length > 0 ? time / length : 1f; } set { time = value * length; } }
		public WrapMode wrapMode;
		public bool enabled;
	}

	/// <summary>Legacy animation: keeps which clip plays; a clip ends after its length.</summary>
	public class Animation : Behaviour, IEnumerable<AnimationState>
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playingName;
		float startedAt;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name };
				return s;
			}
		}
		public bool isPlaying { get { return playingName != null && (wrapMode == WrapMode.Loop || Time.time - startedAt < this[playingName].length); } }
		public bool IsPlaying(string name) { return playingName == name && isPlaying; }
		public bool Play() { return Play(clip != null ? clip.name : ""); }
		public bool Play(string animation) { playingName = animation; startedAt = Time.time; return true; }
		public void CrossFade(string animation) { Play(animation); }
		public void Stop() { playingName = null; }
		public void Stop(string name) { if (playingName == name) playingName = null; }
		public void Sample() { }
		public IEnumerator<AnimationState> GetEnumerator() { return states.Values.ToList().GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
