// Stand-in for the Unity engine's player loop, written for this project: the scene's objects, the
// lifecycle in Unity's order, frames on simulated time, Invoke, coroutines, Destroy, Instantiate and
// trigger physics. The host (host/) drives it with Engine.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameStep = 0.02f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static int levelToLoad = -1;

		/// <summary>Called by Application.LoadLevel to build the scene again (the host sets it).</summary>
		public static Action<int> SceneBuilder;

		/// <summary>Raised by Reset, a new run of the program: the outside libraries' stand-ins drop what the last run kept in memory (sessions, event handlers).</summary>
		public static event Action Resetting;

		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
			public float repeat;
		}

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed && !g.isAsset).ToList(); }
		public static IEnumerable<GameObject> Roots() { return SceneObjects().Where(g => g.transform.parent == null); }

		internal static Type FindType(string name)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				var t = asm.GetType(name);
				if (t != null) return t;
			}
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
				var t = types.FirstOrDefault(x => x.Name == name);
				if (t != null) return t;
			}
			return null;
		}

		// ---------------------------[LIFECYCLE]---------------------------

		static void Call(Component c, string method, object arg = null)
		{
			var key = (c.GetType(), method);
			MethodInfo m;
			if (!methods.TryGetValue(key, out m)) methods[key] = m = Messages.Find(c.GetType(), method);
			if (m != null) Messages.Call(c, m, arg);
		}

		internal static void Wake(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null || c.destroyed) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		internal static void Enable(Behaviour b)
		{
			var mb = b as MonoBehaviour;
			if (mb == null) return;
			if (!mb.awoken) Wake(mb);
			else Call(mb, "OnEnable");
		}

		internal static void Disable(Behaviour b)
		{
			if (b is MonoBehaviour) Call(b, "OnDisable");
		}

		static IEnumerable<GameObject> ActiveSubtree(GameObject go)
		{
			if (!go.activeSelfValue) yield break;
			yield return go;
			foreach (var c in go.transform.children.ToList())
				foreach (var d in ActiveSubtree(c.gameObject)) yield return d;
		}

		internal static void Activated(GameObject go)
		{
			foreach (var g in ActiveSubtree(go).ToList())
				foreach (var c in g.components.ToList())
					if (g.activeInHierarchy) Wake(c);
		}

		internal static void Deactivated(GameObject go)
		{
			var subtree = new List<GameObject> { go };
			foreach (var c in go.transform.children.ToList()) subtree.AddRange(ActiveSubtree(c.gameObject));
			foreach (var g in subtree)
			{
				foreach (var c in g.components.ToList())
					if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && ((MonoBehaviour)c).awoken) Call(c, "OnDisable");
				StopCoroutines(co => co.owner.gameObject == g);
			}
		}

		/// <summary>Sends a message to every script of every active object (OnApplicationPause, OnApplicationQuit).</summary>
		public static void SendToAll(string method, object arg = null)
		{
			foreach (var go in SceneObjects()) Messages.Send(go, method, arg);
		}

		// ---------------------------[FRAMES]---------------------------

		static List<MonoBehaviour> Running()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in objects.ToList())
			{
				if (go.destroyed || go.isAsset || !go.activeInHierarchy) continue;
				foreach (var c in go.components)
				{
					var mb = c as MonoBehaviour;
					if (mb != null && mb.enabled && !mb.destroyed && mb.awoken) list.Add(mb);
				}
			}
			return list;
		}

		static void ForEachRunning(string method)
		{
			foreach (var mb in Running())
				if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, method);
		}

		/// <summary>Runs one frame of FrameStep seconds of real time, as main-thread work (MainThread).</summary>
		public static void Step()
		{
			MainThread.Run(Frame);
		}

		static void Frame()
		{
			float dt = FrameStep;
			Time.unscaledDeltaTime = dt;
			Time.realtimeSinceStartup += dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.frameCount++;

			foreach (var mb in Running())
			{
				if (mb.started || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
				mb.started = true;
				Call(mb, "Start");
			}

			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				float frameDelta = Time.deltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				ForEachRunning("FixedUpdate");
				Physics.Step();
				RunCoroutines(co => co.waitingFor is WaitForFixedUpdate);
				Time.deltaTime = frameDelta;
			}

			ForEachRunning("Update");
			foreach (var animator in Object.FindObjectsOfType<Animator>().Where(a => a.enabled)) animator.Tick(Time.deltaTime);
			RunInvokes();
			RunCoroutines(co => !(co.waitingFor is WaitForFixedUpdate) && !(co.waitingFor is WaitForEndOfFrame));
			ForEachRunning("LateUpdate");
			RunCoroutines(co => co.waitingFor is WaitForEndOfFrame);
			RunDestroys();

			if (levelToLoad >= 0)
			{
				int level = levelToLoad;
				levelToLoad = -1;
				foreach (var root in Roots().Where(r => !r.keepOnLoad).ToList()) DestroyNow(root);
				if (SceneBuilder != null) SceneBuilder(level);
			}
		}

		/// <summary>Runs frames until that much real time has passed.</summary>
		public static void Run(float seconds)
		{
			int frames = Mathf.RoundToInt(seconds / FrameStep);
			for (int i = 0; i < frames; i++) Step();
		}

		internal static void LoadLevel(int level) { levelToLoad = level; }

		/// <summary>Forgets every object and timer, for a fresh start in the same process (tests).</summary>
		public static void Reset()
		{
			foreach (var go in objects.ToList())
			{
				go.destroyed = true;
				foreach (var c in go.components) c.destroyed = true;
			}
			objects.Clear();
			destroys.Clear();
			invokes.Clear();
			MainThread.Clear();
			coroutines.Clear();
			levelToLoad = -1;
			Time.Reset();
			Resources.Clear();
			Social.Active = new SocialPlatforms.LocalPlatform();
			if (Resetting != null) Resetting();
		}

		// ---------------------------[INVOKE AND COROUTINES]---------------------------

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		}

		static void RunInvokes()
		{
			foreach (var inv in invokes.Where(i => i.at <= Time.time + 1e-5f).OrderBy(i => i.at).ToList())
			{
				if (!invokes.Contains(inv)) continue;
				if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
				if (inv.repeat > 0f) inv.at += inv.repeat;
				else invokes.Remove(inv);
				// As in Unity, an Invoke still runs when its object has been deactivated meanwhile.
				var m = Messages.Find(inv.owner.GetType(), inv.method);
				if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
				else Messages.Call(inv.owner, m, null);
			}
		}

		internal static void StopCoroutines(Predicate<Coroutine> match)
		{
			foreach (var co in coroutines.Where(c => match(c)).ToList())
			{
				co.done = true;
				coroutines.Remove(co);
			}
		}

		static bool Ready(Coroutine co)
		{
			var w = co.waitingFor;
			if (w is WaitForSeconds) return Time.time + 1e-5f >= co.resumeAt;
			var www = w as WWW;
			if (www != null) return www.WaitDone();
			var other = w as Coroutine;
			if (other != null) return other.done;
			return true;
		}

		static void RunCoroutines(Func<Coroutine, bool> phase)
		{
			foreach (var co in coroutines.ToList())
			{
				if (co.done || !coroutines.Contains(co) || !phase(co) || !Ready(co)) continue;
				Resume(co);
			}
		}

		internal static void Resume(Coroutine co)
		{
			co.waitingFor = null;
			while (!co.done)
			{
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					co.done = true;
					coroutines.Remove(co);
					return;
				}
				var top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
					co.stack.Clear();
				}
				if (!more)
				{
					if (co.stack.Count > 0) co.stack.Pop();
					if (co.stack.Count == 0)
					{
						co.done = true;
						coroutines.Remove(co);
						return;
					}
					continue;
				}
				var current = top.Current;
				var nested = current as IEnumerator;
				if (nested != null)
				{
					co.stack.Push(nested);
					continue;
				}
				co.waitingFor = current;
				var wait = current as WaitForSeconds;
				if (wait != null) co.resumeAt = Time.time + wait.seconds;
				var other = current as Coroutine;
				if (other != null && other.done) continue;
				return;
			}
		}

		// ---------------------------[DESTROY]---------------------------

		internal static void ScheduleDestroy(Object obj, float t)
		{
			destroys.Add((obj, Time.time + t));
		}

		static void RunDestroys()
		{
			foreach (var d in destroys.Where(x => x.at <= Time.time + 1e-5f).ToList())
			{
				destroys.Remove(d);
				DestroyNow(d.obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			var go = obj as GameObject;
			if (go != null)
			{
				bool wasActive = go.activeInHierarchy;
				if (wasActive) Deactivated(go);
				foreach (var t in go.transform.SelfAndDescendants().Reverse().ToList())
				{
					foreach (var c in t.gameObject.components.ToList())
					{
						var mb = c as MonoBehaviour;
						if (mb != null && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
						c.destroyed = true;
					}
					t.gameObject.destroyed = true;
					StopCoroutines(co => co.owner.gameObject == t.gameObject);
					invokes.RemoveAll(i => i.owner.gameObject == t.gameObject);
					objects.Remove(t.gameObject);
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				return;
			}
			var comp = obj as Component;
			if (comp != null)
			{
				// Destroying a Transform is ignored here without a message, whereas Unity refuses
				// it and logs an error.
				if (comp is Transform) return;
				var mb = comp as MonoBehaviour;
				if (mb != null && mb.awoken && comp.gameObject.activeInHierarchy)
				{
					if (mb.enabled) Call(mb, "OnDisable");
					Call(mb, "OnDestroy");
				}
				comp.destroyed = true;
				comp.gameObject.components.Remove(comp);
				StopCoroutines(co => co.owner == comp);
				invokes.RemoveAll(i => i.owner == comp);
				return;
			}
			obj.destroyed = true;
		}

		// ---------------------------[INSTANTIATE]---------------------------

		/// <summary>Instantiate with the clone placed under the parent before it wakes (as a scene file holds it).</summary>
		public static Object InstantiateUnder(Object original, Transform parent)
		{
			return Clone(original, null, null, parent);
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			// Anything that is neither a GameObject nor a Component comes back as the same object,
			// not a copy. Unity's Instantiate clones such objects too, for instance a
			// ScriptableObject.
			if (sourceGo == null) return original;
			var map = new Dictionary<Object, Object>();
			var copy = CloneTree(sourceGo, map);
			copy.name = sourceGo.name + "(Clone)";
			foreach (var pair in map.ToList())
			{
				var src = pair.Key as Component;
				if (src == null || src is Transform) continue;
				Serialization.CopyFields(src, (Component)pair.Value, map);
			}
			if (parent != null) copy.transform.SetParent(parent, false);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			foreach (var t in copy.transform.SelfAndDescendants()) Register(t.gameObject);
			if (copy.activeInHierarchy) Activated(copy);
			return original is Component ? map[original] : copy;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false);
			go.layer = src.layer;
			go.tag = src.tag;
			go.activeSelfValue = src.activeSelfValue;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.Attach(go);
				go.components.Add(nc);
				map[c] = nc;
			}
			foreach (var child in src.transform.children)
			{
				var cc = CloneTree(child.gameObject, map);
				cc.transform.SetParentSilently(go.transform);
			}
			return go;
		}
	}
}
