// Stand-in for the Unity engine's Animator, written for this project's callers. A controller
// placeholder (Resources/<path>.controller.json) names the states with their length, their animation
// events {time, function, parameter} and their transitions on a bool, a trigger or the end of the state:
// { "default": "Idle", "states": [ { "name": "Idle", "length": 1, "loop": true, "events": [...],
//   "transitions": [ { "to": "Open", "bool": "open", "value": true }, { "to": "Eat", "trigger": "eat" },
//   { "to": "Idle", "exit": true } ] } ], "any": [ ...transitions from any state... ] }
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		internal readonly JObject definition;
		internal RuntimeAnimatorController(JObject definition) { this.definition = definition; }

		internal JObject State(string name)
		{
			return ((JArray)definition["states"] ?? new JArray()).Cast<JObject>().FirstOrDefault(s => (string)s["name"] == name);
		}
		internal string DefaultState
		{
			get { return (string)definition["default"] ?? (string)((JArray)definition["states"])?.FirstOrDefault()?["name"]; }
		}
	}

	public struct AnimatorStateInfo
	{
		internal string stateName;
		public int nameHash { get; internal set; }
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public bool loop { get; internal set; }
		/// <summary>
		/// Tags are not kept here: tagHash is always 0 and IsTag is always false, unlike Unity,
		/// which reads the state's tag.
		/// </summary>
		public int tagHash { get { return 0; } }
		public bool IsName(string name) { return name == stateName || name == "Base Layer." + stateName; }
		public bool IsTag(string tag) { return false; }
	}

	public class Animator : Behaviour
	{
		[SerializeField] RuntimeAnimatorController controller;
		public float speed = 1f;
		public bool applyRootMotion;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly HashSet<string> triggers = new HashSet<string>();
		string state;
		float stateTime;

		public RuntimeAnimatorController runtimeAnimatorController { get { return controller; } set { controller = value; state = null; } }

		public static int StringToHash(string name)
		{
			unchecked
			{
				uint hash = 2166136261;
				foreach (char c in name) hash = (hash ^ c) * 16777619;
				return (int)hash;
			}
		}

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) ? Convert.ToSingle(v) : 0f; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) ? Convert.ToInt32(v) : 0; }
		public void SetTrigger(string name) { triggers.Add(name); }
		public void SetTrigger(int id) { SetTrigger(NameOf(id)); }
		public void ResetTrigger(string name) { triggers.Remove(name); }

		string NameOf(int id)
		{
			return parameters.Keys.Concat(triggers).FirstOrDefault(k => StringToHash(k) == id) ?? id.ToString();
		}

		JObject Current
		{
			get
			{
				if (controller == null) return null;
				if (state == null) Enter(controller.DefaultState);
				return controller.State(state);
			}
		}

		void Enter(string name)
		{
			state = name;
			stateTime = 0f;
			FireEvents(-1f, 0f);
		}

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (controller == null) return;
			var name = stateName.StartsWith("Base Layer.") ? stateName.Substring("Base Layer.".Length) : stateName;
			Enter(name);
			stateTime = normalizedTime * Length(Current);
		}
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
		{
			var s = ((JArray)controller?.definition["states"])?.Cast<JObject>().FirstOrDefault(x => StringToHash("Base Layer." + x["name"]) == stateNameHash || StringToHash((string)x["name"]) == stateNameHash);
			if (s != null) Play((string)s["name"], layer, normalizedTime);
		}
		/// <summary>
		/// The transition duration is ignored and the state changes at once, unlike Unity, which
		/// cross-fades over that time.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName); }

		static float Length(JObject s) { return s == null ? 1f : (float?)s["length"] ?? 1f; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var s = Current;
			if (s == null) return new AnimatorStateInfo();
			float len = Length(s);
			return new AnimatorStateInfo
			{
				stateName = state,
				nameHash = StringToHash("Base Layer." + state),
				normalizedTime = len > 0 ? stateTime / len : 1f,
				length = len,
				loop = (bool?)s["loop"] ?? false
			};
		}
		/// <summary>
		/// Always false here, since every state change is immediate, whereas Unity reports true
		/// while blending between states.
		/// </summary>
		public bool IsInTransition(int layerIndex) { return false; }

		/// <summary>Advances the current state, fires its events and takes the first transition whose condition holds.</summary>
		internal void Tick(float dt)
		{
			var s = Current;
			if (s == null) return;
			float len = Length(s);
			float before = stateTime;
			stateTime += dt * speed;
			bool loop = (bool?)s["loop"] ?? false;
			if (loop && len > 0 && stateTime >= len)
			{
				FireEvents(before, len);
				stateTime -= len;
				before = -1f;
			}
			FireEvents(before, stateTime);
			if (state == null || controller.State(state) != s) return;
			var transitions = ((JArray)controller.definition["any"] ?? new JArray()).Concat((JArray)s["transitions"] ?? new JArray());
			foreach (JObject t in transitions)
			{
				if ((string)t["to"] == state && t["exit"] == null && t["trigger"] == null) continue;
				if (t["bool"] != null && GetBool((string)t["bool"]) != ((bool?)t["value"] ?? true)) continue;
				if (t["trigger"] != null && !triggers.Remove((string)t["trigger"])) continue;
				if (t["exit"] != null && stateTime < len) continue;
				Enter((string)t["to"]);
				return;
			}
		}

		void FireEvents(float from, float to)
		{
			var s = controller?.State(state);
			if (s == null) return;
			foreach (JObject e in (JArray)s["events"] ?? new JArray())
			{
				float t = (float?)e["time"] ?? 0f;
				if (t > from && t <= to || (from < 0 && t <= 0 && to >= 0))
				{
					object arg = e["parameter"] == null ? null : ((JValue)e["parameter"]).Value;
					if (arg is long) arg = (int)(long)arg;
					if (arg is double) arg = (float)(double)arg;
					Messages.Send(gameObject, (string)e["function"], arg);
				}
			}
		}
	}
}
