// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour),
// written for this project's callers: hierarchy, active state, components, lifecycle and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int nextId = 1;
		readonly int id = nextId++;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return id; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a)) return IsNull(b);
			return !IsNull(b) && ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored in this stub; Unity refuses to destroy an asset unless
		/// it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null, null); }

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		/// <summary>As Unity's, the array's element type is the type asked for (callers cast it: `as SpriteRenderer[]`).</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = type == typeof(GameObject) ? Engine.SceneObjects().Where(g => g.activeInHierarchy).Cast<Object>().ToArray()
				: Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components)
				.Where(c => type.IsInstanceOfType(c) && !c.destroyed).Cast<Object>().ToArray();
			var typed = Array.CreateInstance(type, found.Length);
			found.CopyTo(typed, 0);
			return (Object[])typed;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keepOnLoad;
		internal bool isAsset;
		internal bool awoken;
		Transform transformValue;

		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error
		/// otherwise.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted in this stub, while Unity throws for a tag that is not defined.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool isStatic { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] types) : this(name, true)
		{
			foreach (var t in types) AddComponent(t);
		}
		internal GameObject(string name, bool register)
		{
			this.name = name;
			transformValue = new Transform();
			transformValue.Attach(this);
			components.Add(transformValue);
			if (register) Engine.Register(this);
		}

		public Transform transform { get { return transformValue; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || isAsset) return false;
				for (var t = transformValue; t != null; t = t.parent)
					if (!t.gameObject.activeSelfValue) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			bool wasActive = activeInHierarchy;
			activeSelfValue = value;
			bool nowActive = activeInHierarchy;
			if (wasActive && !nowActive) Engine.Deactivated(this);
			else if (!wasActive && nowActive) Engine.Activated(this);
		}
		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in transform) child.gameObject.SetActiveRecursively(state);
			SetActive(state);
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Serialization.FillDefaults(c);
			c.Attach(this);
			components.Add(c);
			foreach (var required in type.GetCustomAttributes<RequireComponent>(true))
				foreach (var rt in required.Types)
					if (GetComponent(rt) == null) AddComponent(rt);
			if (activeInHierarchy) Engine.Wake(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }

		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (var c in components) if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public Component GetComponentInChildren(Type type) { return transform.ComponentsInChildren(type, false).FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return transform.ComponentsInChildren(type, includeInactive).ToArray(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.ComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component GetComponentInParent(Type type)
		{
			for (var t = transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				var c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		/// <summary>
		/// A tag that is not defined just compares false in this stub, unlike Unity, which throws.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (var go in transform.SelfAndDescendants().Select(t => t.gameObject).ToList())
				received |= Messages.Send(go, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (var t = transform; t != null; t = t.parent) received |= Messages.Send(t.gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
				{
					var t = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
	}

	public class Component : Object
	{
		GameObject owner;

		internal void Attach(GameObject go) { owner = go; }

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag(string t) { return owner.tag == t; }

		public Collider collider { get { return owner.collider; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Camera camera { get { return owner.camera; } }
		public AudioSource audio { get { return owner.audio; } }
		public Animation animation { get { return owner.animation; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public ParticleSystem particleSystem { get { return owner.particleSystem; } }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(string type) { return owner.GetComponent(type); }
		public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return owner.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public Component GetComponentInParent(Type type) { return owner.GetComponentInParent(type); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { owner.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { owner.BroadcastMessage(methodName, parameter, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.SendMessageUpwards(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (gameObject != null && gameObject.activeInHierarchy && !destroyed)
				{
					if (value) Engine.Enable(this); else Engine.Disable(this);
				}
			}
		}
		public bool isActiveAndEnabled { get { return enabledValue && gameObject.activeInHierarchy; } }
	}

	/// <summary>Finds and calls a message method on each script of an object, as Unity does.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static MethodInfo Find(Type type, string name)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				var m = t.GetMethods(Flags | BindingFlags.DeclaredOnly).Where(x => x.Name == name && x.GetParameters().Length <= 1)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				if (m != null) return m;
			}
			return null;
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			if (go == null || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (var c in go.components.ToList())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				var m = Find(c.GetType(), name);
				if (m == null) continue;
				received = true;
				Call(c, m, value);
			}
			return received;
		}

		internal static object Call(object target, MethodInfo m, object value)
		{
			var ps = m.GetParameters();
			object[] args = ps.Length == 0 ? new object[0] : new[] { Convert(value, ps[0].ParameterType) };
			try
			{
				var result = m.Invoke(target, args);
				var routine = result as IEnumerator;
				if (routine != null && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine(routine);
				return result;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		static object Convert(object value, Type type)
		{
			if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			return value;
		}
	}
}
