// The game's scene, built in code (there is no scene file): the objects the scene holds, with the
// components and the references the code reads, and the tables the scene holds read from
// Resources/Data/Scene/<Component>.fields.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalnoVik.Menu.Opening;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Host
{
	public static partial class Scene
	{
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly HashSet<GameObject> inactive = new HashSet<GameObject>();
		static readonly List<Action> links = new List<Action>();

		// Each part of the scene is built in its own file (Scene.<Part>.cs).
		static partial void Opening();
		static partial void Play();
		static partial void Cut();
		static partial void World();
		static partial void Shop();
		static partial void Menus();
		static partial void Social();
		static partial void Tools();

		public static void Build()
		{
			roots.Clear();
			inactive.Clear();
			links.Clear();

			Opening();
			Play();
			Cut();
			World();
			Shop();
			Menus();
			Social();
			Tools();

			Finish();
		}

		/// <summary>A reference to set once every part is built (it may name another part's object).</summary>
		static void Link(Action action)
		{
			links.Add(action);
		}

		/// <summary>An object of the scene being built, by its path from a root.</summary>
		static GameObject Find(string path)
		{
			var parts = path.Split(new[] { '/' }, 2);
			var root = roots.First(r => r.name == parts[0]);
			return parts.Length == 1 ? root : root.transform.Find(parts[1]).gameObject;
		}

		/// <summary>A view or asset the scene names, loaded from Resources/.</summary>
		static T Asset<T>(string path) where T : UnityEngine.Object
		{
			var asset = Resources.Load(path, typeof(T)) as T;
			if (asset == null) throw new ArgumentException("no resource " + path);
			return asset;
		}

		/// <summary>A view prefab placed in the scene under the parent's path.</summary>
		static GameObject View(string resourcePath, string parentPath)
		{
			var go = (GameObject)Engine.InstantiateUnder(Asset<GameObject>(resourcePath), Obj(parentPath).transform);
			go.name = resourcePath.Split('/').Last();
			return go;
		}

		/// <summary>The object at the path, made with its parents when missing; a new root stays inactive until Finish.</summary>
		static GameObject Obj(string path)
		{
			var parts = path.Split('/');
			var root = roots.FirstOrDefault(r => r.name == parts[0]);
			if (root == null)
			{
				root = new GameObject(parts[0]);
				root.SetActive(false);
				roots.Add(root);
			}
			var t = root.transform;
			foreach (var part in parts.Skip(1))
			{
				var child = t.Find(part);
				if (child == null)
				{
					child = new GameObject(part).transform;
					child.SetParent(t, false);
				}
				t = child;
			}
			return t.gameObject;
		}

		static T Add<T>(string path) where T : Component
		{
			var go = Obj(path);
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		/// <summary>A button whose click list calls the method, with the collider a finger needs.</summary>
		static UIButton Button(string path, MonoBehaviour target, string method)
		{
			Add<BoxCollider>(path);
			var button = Add<UIButton>(path);
			button.onClick.Add(new EventDelegate(target, method));
			return button;
		}

		/// <summary>A label, localised by the text id when one is given.</summary>
		static UILabel Label(string path, string textId = null)
		{
			if (textId != null) Add<LocalizedText>(path).TextID = textId;
			return Add<UILabel>(path);
		}

		/// <summary>Marks an object the scene holds inactive.</summary>
		static GameObject Off(string path)
		{
			var go = Obj(path);
			inactive.Add(go);
			return go;
		}

		/// <summary>Sets a serialized field, public or private, as the scene file would.</summary>
		static void Set(Component target, string field, object value)
		{
			var f = Serialization.Fields(target.GetType()).First(x => x.Name == field);
			f.SetValue(target, value);
		}

		/// <summary>
		/// The generic step: each serialized reference to a component that the scene leaves empty gets
		/// the scene's one object of that type; then the tables the scene holds are read; then the
		/// roots become active, which wakes their scripts.
		/// </summary>
		static void Finish()
		{
			foreach (var link in links) link();
			var all = roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).ToList();
			foreach (var c in all.Where(c => c.GetType().Assembly == typeof(PauseManager).Assembly))
				foreach (var f in Serialization.Fields(c.GetType()))
				{
					if (!typeof(Component).IsAssignableFrom(f.FieldType) || (UnityEngine.Object)f.GetValue(c) != null) continue;
					var candidates = all.Where(x => f.FieldType.IsInstanceOfType(x)).ToList();
					if (candidates.Count == 1) f.SetValue(c, candidates[0]);
				}
			foreach (var c in all)
			{
				var file = Path.Combine(Resources.RootDirectory, "Data", "Scene", c.GetType().Name + ".fields.json");
				if (File.Exists(file)) Serialization.Populate(c, JObject.Parse(File.ReadAllText(file)), c.transform.root.gameObject);
			}
			foreach (var go in inactive) go.SetActive(false);
			foreach (var root in roots) if (!inactive.Contains(root)) root.SetActive(true);
		}
	}
}
