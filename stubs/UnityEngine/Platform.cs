// Stand-in for the Unity engine's device bridges (AndroidJavaClass / AndroidJavaObject), Social and the
// immediate-mode GUI, written for this project's callers. The device, the OS and drawing are not
// rebuilt: Java calls are logged and answer a default value, Social signs in a local user and keeps reported scores,
// GUI draws nothing and no GUI button is ever pressed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		static T Default<T>(string what)
		{
			if (typeof(T) == typeof(string)) return (T)(object)"";
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(what);
			return default(T);
		}

		/// <summary>A call the device would carry out: logged with its arguments.</summary>
		static void Log(string what, object[] args) { Debug.Log("Android " + what + "(" + string.Join(", ", args) + ")"); }

		public void Call(string methodName, params object[] args) { Log(className + "." + methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return Default<T>(className + "." + methodName); }
		public void CallStatic(string methodName, params object[] args) { Log(className + "." + methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Default<T>(className + "." + methodName); }
		public T Get<T>(string fieldName) { return Default<T>(className + "." + fieldName); }
		public T GetStatic<T>(string fieldName) { return Default<T>(className + "." + fieldName); }
		/// <summary>
		/// Set and SetStatic drop the value here, so a later Get answers the default; Unity writes
		/// the Java field.
		/// </summary>
		public void Set<T>(string fieldName, T value) { }
		public void SetStatic<T>(string fieldName, T value) { }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class Social
	{
		static SocialPlatforms.ISocialPlatform platform = new SocialPlatforms.LocalPlatform();

		public static SocialPlatforms.ISocialPlatform Active { get { return platform; } set { platform = value; } }
		public static SocialPlatforms.ILocalUser localUser { get { return platform.localUser; } }
		public static void ReportScore(long score, string board, Action<bool> callback) { platform.ReportScore(score, board, callback); }
		public static void ShowLeaderboardUI() { platform.ShowLeaderboardUI(); }
	}

	public enum FocusType { Native, Keyboard, Passive }
	public enum EventType { MouseDown, MouseUp, MouseDrag, KeyDown, KeyUp, Repaint = 7, Layout = 8 }

	public class Event
	{
		public static Event current { get; set; } = new Event();
		public EventType type { get; set; } = EventType.Repaint;
		public Vector2 mousePosition { get; set; }
		public KeyCode keyCode { get; set; }
		/// <summary>
		/// Use leaves type as it was in this stub; Unity's Event.Use sets it to EventType.Used.
		/// </summary>
		public void Use() { }
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		public static void Label(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return false; }
		public static string TextField(Rect position, string text) { return text; }
		public static string TextField(Rect position, string text, int maxLength) { return text; }
		public static void Box(Rect position, string text) { }
		public static void DrawTexture(Rect position, Texture image) { }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowLeaderboardUI();
	}

	/// <summary>The device's own player: signs in at once and keeps each board's best reported score.</summary>
	public class LocalPlatform : ISocialPlatform, ILocalUser
	{
		public readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		bool signedIn;

		public ILocalUser localUser { get { return this; } }
		public string userName { get { return "Player"; } }
		public string id { get { return signedIn ? "local-" + SystemInfo.deviceUniqueIdentifier : "0"; } }
		public bool authenticated { get { return signedIn; } }
		public void Authenticate(Action<bool> callback)
		{
			signedIn = true;
			if (callback != null) callback(true);
		}
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			long best;
			if (!scores.TryGetValue(board, out best) || score > best) scores[board] = score;
			Debug.Log("Social.ReportScore " + board + ": " + score);
			if (callback != null) callback(signedIn);
		}
		public void ShowLeaderboardUI() { Debug.Log("Social.ShowLeaderboardUI"); }
	}
}
