// The host's command loop: builds the scene and carries out one input command a line (see README).
// Tests drive the game through this class as the host's standard input does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Host
{
	public class Session
	{
		/// <summary>The member service and the purchase validation service the game's URLs name.</summary>
		public static readonly string[] ServiceHosts = { "service.dorraria.com", "validation.example" };

		readonly Action<string> output;

		public Session(Action<string> output)
		{
			this.output = output;
		}

		/// <summary>SERVICES_URL (default http://127.0.0.1:5080): where the services stand-in answers.</summary>
		public static string ServicesUrl
		{
			get
			{
				var url = Environment.GetEnvironmentVariable("SERVICES_URL");
				return string.IsNullOrEmpty(url) ? "http://127.0.0.1:5080" : url;
			}
		}

		public void Start()
		{
			Engine.Reset();
			foreach (var host in ServiceHosts) WWW.Redirects[host] = ServicesUrl;
			Engine.SceneBuilder = level => Scene.Build();
			Scene.Build();
			Engine.Step();
		}

		/// <summary>Carries out one command; false once the program quits.</summary>
		public bool Execute(string line)
		{
			var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) return true;
			bool running = true;
			MainThread.Run(() => running = Execute(words));
			return running;
		}

		/// <summary>Runs as the main thread's work, so what the command starts continues there (MainThread).</summary>
		bool Execute(string[] words)
		{
			try
			{
				switch (words[0])
				{
					case "wait":
						Engine.Run(Number(words[1]));
						return true;
					case "tap":
						Finger.Tap(Find(words[1]));
						break;
					case "press":
						Finger.Press(Find(words[1]));
						break;
					case "release":
						Finger.Release(Find(words[1]));
						break;
					case "drag":
						Finger.Drag(Find(words[1]), new Vector2(Number(words[2]), Number(words[3])));
						break;
					case "swipe":
						Finger.Swipe(new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[3]), Number(words[4])));
						break;
					case "pinch":
						Finger.Pinch(Number(words[1]));
						break;
					case "type":
						Finger.Type(Find(words[1]), string.Join(" ", words.Skip(2)));
						break;
					case "show":
						Show(words.Length > 1 ? Find(words[1]) : null);
						return true;
					case "set":
						Set(Find(words[1]), words[2], words[3], string.Join(" ", words.Skip(4)));
						break;
					case "pause":
						Engine.SendToAll("OnApplicationPause", true);
						break;
					case "resume":
						Engine.SendToAll("OnApplicationPause", false);
						break;
					case "quit":
						Engine.SendToAll("OnApplicationQuit");
						output("quit");
						return false;
					default:
						output("unknown command: " + words[0]);
						return true;
				}
				Engine.Step();
			}
			catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
			{
				output("error: " + e.Message);
			}
			return true;
		}

		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		/// <summary>The object at PATH, the path from a scene root (Root/Child/Child), active or not.</summary>
		public static GameObject Find(string path)
		{
			var parts = path.Split(new[] { '/' }, 2);
			foreach (var root in Engine.Roots().Where(r => r.name == parts[0]))
			{
				var t = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
				if (t != null) return t.gameObject;
			}
			throw new ArgumentException("no object at " + path);
		}

		static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		/// <summary>Each active, enabled label with its text, and each active object a finger can touch.</summary>
		void Show(GameObject under)
		{
			var roots = under != null ? new[] { under } : Engine.Roots().ToArray();
			foreach (var root in roots)
				foreach (var go in root.GetComponentsInChildren<Transform>().Select(t => t.gameObject))
				{
					var label = go.GetComponents<Component>().FirstOrDefault(c => c is TextMesh || c.GetType().Name == "UILabel");
					if (label != null && (label as Behaviour)?.enabled != false) // a disabled label is not drawn
					{
						var text = label.GetType().GetProperty("text")?.GetValue(label) ?? label.GetType().GetField("text")?.GetValue(label);
						if (!string.IsNullOrEmpty(text as string)) output(PathOf(go.transform) + ": " + text);
					}
					if (Finger.Touchable(go)) output("[" + PathOf(go.transform) + "]");
				}
		}

		/// <summary>What the editor's inspector does: sets a component's field or property.</summary>
		void Set(GameObject go, string componentName, string fieldName, string value)
		{
			var component = go.GetComponent(componentName);
			if (component == null) throw new ArgumentException(go.name + " has no " + componentName);
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
			var field = component.GetType().GetField(fieldName, flags);
			var property = field == null ? component.GetType().GetProperty(fieldName, flags) : null;
			var type = field != null ? field.FieldType : property != null ? property.PropertyType : null;
			if (type == null) throw new ArgumentException(componentName + " has no " + fieldName);
			JToken token;
			try { token = JToken.Parse(value); } catch (Newtonsoft.Json.JsonReaderException) { token = new JValue(value); }
			object converted = typeof(UnityEngine.Object).IsAssignableFrom(type)
				? (object)Find(value).GetComponent(type) ?? Find(value)
				: Serialization.Read(token, type, go);
			if (field != null) field.SetValue(component, converted);
			else property.SetValue(component, converted);
		}
	}
}
