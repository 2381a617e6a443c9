// Stand-in for the Unity engine's static services (Time, Debug, Application, Screen, Input, PlayerPrefs,
// SystemInfo, Handheld) and script attributes, written for this project's callers. Time is simulated:
// each frame of the host advances it by a fixed step.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		public static float timeSinceLevelLoad { get { return time; } }
		public static float unscaledTime { get { return realtimeSinceStartup; } }

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		/// <summary>Every line logged, for whoever drives the engine (the host prints them).</summary>
		public static event Action<string> onLog;

		static void Write(string kind, object message)
		{
			var line = kind + (message == null ? "Null" : message.ToString());
			Console.WriteLine(line);
			if (onLog != null) onLog(line);
		}
		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
		public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void Break() { }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return true; } }
		public static string version { get { return "1.0"; } }
		public static string bundleIdentifier { get { return "com.example.game"; } }
		public static int targetFrameRate { get; set; } = 60;
		public static bool runInBackground { get; set; }
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get { return "Main"; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string dataPath { get { return Path.GetDirectoryName(Resources.RootDirectory); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static string temporaryCachePath { get { return persistentDataPath; } }

		/// <summary>GAME_DATA_DIR, default ./GameData: what the device keeps.</summary>
		public static string persistentDataPath { get { return DataFolder.Of("GAME_DATA_DIR", "GameData"); } }

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void LoadLevel(int index) { loadedLevel = index; Engine.LoadLevel(index); }
		/// <summary>
		/// The name is ignored here: level 0 always loads and loadedLevel is left unchanged, unlike
		/// Unity, which loads the named scene.
		/// </summary>
		public static void LoadLevel(string name) { Engine.LoadLevel(0); }
		/// <summary>
		/// Only prints here and the process goes on, unlike a Unity player, which quits.
		/// </summary>
		public static void Quit() { Console.WriteLine("Application.Quit"); }
		public static void CaptureScreenshot(string filename)
		{
			var path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
			File.WriteAllBytes(path, new byte[0]);
			Console.WriteLine("CaptureScreenshot: " + filename);
		}
	}

	/// <summary>The data folders the settings name (not Unity's): made when missing, relative ones under the working folder.</summary>
	public static class DataFolder
	{
		/// <summary>STUBS_DATA_DIR, default ./StubsData: what the stand-in servers keep, shared by every device on this machine.</summary>
		public static string Stubs { get { return Of("STUBS_DATA_DIR", "StubsData"); } }

		public static string Of(string variable, string fallback)
		{
			var dir = Environment.GetEnvironmentVariable(variable);
			if (string.IsNullOrEmpty(dir)) dir = fallback;
			dir = Path.GetFullPath(dir);
			Directory.CreateDirectory(dir);
			return dir;
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public static class Screen
	{
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
		public static float dpi { get { return 320f; } }
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, A = 97, Mouse0 = 323, Mouse1 = 324 }

	/// <summary>The device's input: the host feeds the finger position and state here.</summary>
	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out var v) ? v : 0f; }
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		/// <summary>
		/// The button number is ignored here: every button reads the one mouse state the host feeds
		/// in.
		/// </summary>
		public static bool GetMouseButton(int button) { return mouseDown; }
		public static bool GetMouseButtonDown(int button) { return mouseDown && pressFrame == Time.frameCount; }
		public static bool GetMouseButtonUp(int button) { return !mouseDown && releaseFrame == Time.frameCount; }
		/// <summary>
		/// Keyboard queries always give false here.
		/// </summary>
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetKeyDown(string key) { return false; }
		public static bool GetButtonDown(string name) { return false; }

		static bool mouseDown;
		static int pressFrame = -1, releaseFrame = -1;
		public static void SetMouse(bool down)
		{
			mouseDown = down;
			if (down) pressFrame = Time.frameCount + 1; else releaseFrame = Time.frameCount + 1;
		}
	}

	/// <summary>PlayerPrefs kept in a file under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				var path = FilePath;
				if (values == null || loadedFrom != path)
				{
					loadedFrom = path;
					values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : new Dictionary<string, object>();
				}
				return values;
			}
		}

		/// <summary>
		/// Every change is written to the file at once here, whereas Unity writes on Save or when
		/// quitting.
		/// </summary>
		static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}

		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented)); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && !(v is string) ? Convert.ToInt32(v) : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { object v; return Values.TryGetValue(key, out v) && !(v is string) ? Convert.ToSingle(v) : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
	}

	public static class SystemInfo
	{
		/// <summary>The same for a device folder on every run (string.GetHashCode is not: it changes with each process).</summary>
		public static string deviceUniqueIdentifier { get { return "device-" + Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Application.persistentDataPath)), 0, 4).ToLowerInvariant(); } }
		public static string deviceModel { get { return "Stand-in Device"; } }
		public static string deviceName { get { return "Stand-in"; } }
		public static string operatingSystem { get { return "Android OS 4.4"; } }
		public static int systemMemorySize { get { return 2048; } }
	}

	public static class Handheld
	{
		public static void Vibrate() { }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.All)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type[] Types;
		public RequireComponent(Type type) { Types = new[] { type }; }
		public RequireComponent(Type type, Type type2) { Types = new[] { type, type2 }; }
	}
}
