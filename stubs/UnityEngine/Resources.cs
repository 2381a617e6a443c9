// Stand-in for the Unity engine's Resources and asset types, written for this project's callers:
// Resources.Load reads the project's Resources/ folder (prefab files, blank placeholder art and sound,
// animator controller placeholders, text).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; } = 4;
		public virtual int height { get; set; } = 4;
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) { Resize(width, height); }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Resize(width, height); }
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		public bool Resize(int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color[Math.Max(0, w * h)];
			return true;
		}
		/// <summary>
		/// An x or y outside the texture throws or reads another row here; Unity clamps or repeats
		/// it by wrapMode.
		/// </summary>
		public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
		public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		public void Apply() { }
		/// <summary>
		/// Encoding gives an empty array here, not PNG or JPG bytes as in Unity.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }
		public byte[] EncodeToJPG() { return new byte[0]; }
		/// <summary>
		/// LoadImage keeps size and pixels here and succeeds for any non-null data; Unity decodes
		/// the image and resizes the texture.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null; }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		}
	}

	public sealed class AudioClip : Object
	{
		public float length { get; internal set; } = 1f;
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text ?? ""); } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static string root;

		/// <summary>The project's Resources folder: GAME_RESOURCES_DIR, else the nearest Resources/ above the program.</summary>
		public static string RootDirectory
		{
			get
			{
				if (root != null) return root;
				var env = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
				if (!string.IsNullOrEmpty(env)) return root = env;
				foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
						if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && File.Exists(Path.Combine(d.FullName, "Game.sln")))
							return root = Path.Combine(d.FullName, "Resources");
				return root = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
			}
		}

		internal static void Clear() { }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			var key = path + "|" + type.FullName;
			Object found;
			if (cache.TryGetValue(key, out found) && found != null) return found;
			found = Find(path, type);
			if (found != null) cache[key] = found;
			return found;
		}

		static Object Find(string path, Type type)
		{
			var file = Path.Combine(RootDirectory, path);
			string name = Path.GetFileName(path);
			bool any = type == typeof(Object);
			if ((any || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) && File.Exists(file + ".prefab.json"))
			{
				var go = Serialization.Build(JObject.Parse(File.ReadAllText(file + ".prefab.json")), true);
				if (type == typeof(GameObject) || any) return go;
				return go.GetComponent(type);
			}
			if ((any || typeof(RuntimeAnimatorController).IsAssignableFrom(type)) && File.Exists(file + ".controller.json"))
				return new RuntimeAnimatorController(JObject.Parse(File.ReadAllText(file + ".controller.json"))) { name = name };
			if (File.Exists(file + ".png"))
			{
				// Blank art of the size its PNG header gives (width and height at bytes 16 and 20), imported
				// at one unit a pixel.
				var png = File.ReadAllBytes(file + ".png");
				var tex = new Texture2D(BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20))) { name = name };
				if (type == typeof(Sprite)) return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f), 1f);
				if (any || type.IsAssignableFrom(typeof(Texture2D))) return tex;
			}
			foreach (var ext in new[] { ".wav", ".ogg", ".mp3" })
				if (File.Exists(file + ext) && (any || type == typeof(AudioClip))) return new AudioClip { name = name };
			foreach (var ext in new[] { ".txt", ".json", ".bytes" })
				if (File.Exists(file + ext) && (any || type == typeof(TextAsset))) return new TextAsset { name = name, text = File.ReadAllText(file + ext) };
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
		public static void UnloadAsset(Object asset) { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}
}
