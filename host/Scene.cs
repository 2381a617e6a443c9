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

		public static void Build()
		{
			roots.Clear();
			inactive.Clear();

			Add<OurGameController>("OurGameButton");
			Obj("OurGameButton").AddComponent<BoxCollider>();
			Add<PauseManager>("PauseManager");

			Finish();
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
