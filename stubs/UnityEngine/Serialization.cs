// Stand-in for the Unity engine's serialization, written for this project: which fields Unity keeps,
// their copy on Instantiate (references inside the original point at the clone's counterparts), and
// their values read from a prefab file (Resources/<path>.prefab.json, see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Serialization
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		/// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
		public static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> list;
			if (fieldCache.TryGetValue(type, out list)) return list;
			list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(Flags))
				{
					if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					// Unlike Unity, the field's type is not checked, so public fields of types
					// Unity skips (dictionaries, interfaces, classes without [Serializable]) are
					// kept and copied here too.
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
				}
			fieldCache[type] = list;
			return list;
		}

		static FieldInfo Field(Type type, string name)
		{
			return Fields(type).FirstOrDefault(f => f.Name == name);
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetElementType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
			return null;
		}

		/// <summary>Unity's serializer leaves no serialized field null: empty strings, lists, arrays and class instances.</summary>
		internal static void FillDefaults(object target, int depth = 0)
		{
			if (depth > 7) return;
			foreach (var f in Fields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				var t = f.FieldType;
				if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray && ElementType(t) != null) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (ElementType(t) != null) f.SetValue(target, Activator.CreateInstance(t));
				else if (IsSerializableClass(t) && !t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				{
					var value = Activator.CreateInstance(t, true);
					f.SetValue(target, value);
					FillDefaults(value, depth + 1);
				}
			}
		}

		internal static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			var b = src as Behaviour;
			if (b != null) ((Behaviour)dst).enabledValue = b.enabledValue;
			foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map));
		}

		static object Copy(object value, Type type, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			var obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			var element = ElementType(value.GetType());
			if (element != null)
			{
				var items = ((IEnumerable)value).Cast<object>().Select(x => Copy(x, element, map)).ToList();
				if (value.GetType().IsArray)
				{
					var array = Array.CreateInstance(element, items.Count);
					for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
					return array;
				}
				var list = (IList)Activator.CreateInstance(value.GetType());
				foreach (var x in items) list.Add(x);
				return list;
			}
			if (IsSerializableClass(value.GetType()))
			{
				var copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
				var ctor = value.GetType().GetConstructor(Type.EmptyTypes);
				if (ctor != null) copy = ctor.Invoke(null);
				foreach (var f in Fields(value.GetType())) f.SetValue(copy, Copy(f.GetValue(value), f.FieldType, map));
				return copy;
			}
			return value;
		}

		// ---------------------------[PREFAB FILES]---------------------------

		/// <summary>Sets the component's fields from a JSON object, resolving refs against the prefab's root.</summary>
		public static void Populate(object target, JObject fields, GameObject root)
		{
			foreach (var p in fields.Properties())
			{
				var f = Field(target.GetType(), p.Name);
				if (f == null)
				{
					var prop = target.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
					if (prop != null && prop.CanWrite) prop.SetValue(target, Read(p.Value, prop.PropertyType, root));
					else Debug.LogWarning("No serialized field " + target.GetType().Name + "." + p.Name);
					continue;
				}
				f.SetValue(target, Read(p.Value, f.FieldType, root));
			}
		}

		public static object Read(JToken token, Type type, GameObject root)
		{
			if (token == null || token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(Object).IsAssignableFrom(type))
			{
				var o = (JObject)token;
				if (o["asset"] != null) return Resources.Load((string)o["asset"], type);
				var path = (string)o["ref"];
				var t = string.IsNullOrEmpty(path) || path == "." ? root.transform : root.transform.Find(path);
				if (t == null)
				{
					Debug.LogWarning("Prefab " + root.name + " has no object at " + path);
					return null;
				}
				if (type == typeof(GameObject)) return t.gameObject;
				return t.gameObject.GetComponent(type);
			}
			var element = ElementType(type);
			if (element != null)
			{
				var items = ((JArray)token).Select(x => Read(x, element, root)).ToList();
				if (type.IsArray)
				{
					var array = Array.CreateInstance(element, items.Count);
					for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
					return array;
				}
				var list = (IList)Activator.CreateInstance(type);
				foreach (var x in items) list.Add(x);
				return list;
			}
			if (IsSerializableClass(type) && token is JObject)
			{
				var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				var value = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
				Populate(value, (JObject)token, root);
				return value;
			}
			if (token is JArray && (type == typeof(Vector3) || type == typeof(Vector2))) return ReadVector((JArray)token, type);
			return token.ToObject(type);
		}

		/// <summary>A vector written as a list of numbers ([x, y] or [x, y, z]).</summary>
		static object ReadVector(JArray a, Type type)
		{
			var v = new Vector3((float)a[0], (float)a[1], a.Count > 2 ? (float)a[2] : 0f);
			return type == typeof(Vector2) ? (object)new Vector2(v.x, v.y) : v;
		}

		/// <summary>Builds a GameObject tree from the prefab form: name, active, layer, position, scale, components, children.</summary>
		public static GameObject Build(JObject node, bool asset)
		{
			var pending = new List<(Component, JObject)>();
			var root = BuildNode(node, asset, pending);
			foreach (var p in pending) Populate(p.Item1, p.Item2, root);
			return root;
		}

		static GameObject BuildNode(JObject node, bool asset, List<(Component, JObject)> pending)
		{
			var go = new GameObject((string)node["name"] ?? "GameObject", !asset);
			go.isAsset = asset;
			if (node["active"] != null) go.activeSelfValue = (bool)node["active"];
			if (node["layer"] != null) go.layer = (int)node["layer"];
			if (node["tag"] != null) go.tag = (string)node["tag"];
			if (node["position"] != null) go.transform.localPosition = (Vector3)Read(node["position"], typeof(Vector3), go);
			if (node["scale"] != null) go.transform.localScale = (Vector3)Read(node["scale"], typeof(Vector3), go);
			if (node["rotation"] != null) go.transform.localEulerAngles = (Vector3)Read(node["rotation"], typeof(Vector3), go);
			foreach (JObject c in (JArray)node["components"] ?? new JArray())
			{
				var type = Engine.FindType((string)c["type"]);
				if (type == null)
				{
					Debug.LogError("Prefab " + go.name + ": no component type " + c["type"]);
					continue;
				}
				var comp = type == typeof(Transform) ? go.transform : (Component)Activator.CreateInstance(type);
				if (comp != go.transform)
				{
					FillDefaults(comp);
					comp.Attach(go);
					go.components.Add(comp);
				}
				if (c["enabled"] != null && comp is Behaviour) ((Behaviour)comp).enabledValue = (bool)c["enabled"];
				if (c["fields"] is JObject) pending.Add((comp, (JObject)c["fields"]));
			}
			foreach (JObject child in (JArray)node["children"] ?? new JArray())
				BuildNode(child, asset, pending).transform.SetParentSilently(go.transform);
			return go;
		}
	}
}
