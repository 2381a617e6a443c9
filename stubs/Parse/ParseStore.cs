// Stand-in for Parse's server, written for this project's Parse stand-in: every class's objects kept in
// <STUBS_DATA_DIR>/parse.json, shared by every device on this machine. Values go to the file as JSON
// (dates as Parse writes them, { "__type": "Date", "iso": ... }) and come back as Parse hands them
// over: whole numbers as long, other numbers as double, lists as List<object>, objects as
// Dictionary<string, object>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Parse
{
	internal static class ParseStore
	{
		static readonly object fileLock = new object();
		static readonly Random random = new Random();
		const string IdChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

		/// <summary>In STUBS_DATA_DIR (default ./StubsData): what the servers keep.</summary>
		static string FilePath { get { return Path.Combine(UnityEngine.DataFolder.Stubs, "parse.json"); } }

		/// <summary>The class's stored objects, in the order they were first saved.</summary>
		public static List<Dictionary<string, object>> Objects(string className)
		{
			lock (fileLock)
			{
				List<Dictionary<string, object>> objects;
				return Load().TryGetValue(className, out objects) ? objects : new List<Dictionary<string, object>>();
			}
		}

		/// <summary>Reads the file, lets change alter one class's objects, writes the file back.</summary>
		public static void Update(string className, Action<List<Dictionary<string, object>>> change)
		{
			lock (fileLock)
			{
				var all = Load();
				List<Dictionary<string, object>> objects;
				if (!all.TryGetValue(className, out objects)) all[className] = objects = new List<Dictionary<string, object>>();
				change(objects);
				var file = all.ToDictionary(c => c.Key, c => (object)c.Value.Select(o => Encode(o)).ToList());
				File.WriteAllText(FilePath, JsonSerializer.Serialize(file, new JsonSerializerOptions { WriteIndented = true }));
			}
		}

		public static string NewObjectId()
		{
			lock (random) return new string(Enumerable.Range(0, 10).Select(i => IdChars[random.Next(IdChars.Length)]).ToArray());
		}

		static Dictionary<string, List<Dictionary<string, object>>> Load()
		{
			var all = new Dictionary<string, List<Dictionary<string, object>>>();
			var path = FilePath;
			if (!File.Exists(path)) return all;
			using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
			{
				foreach (var c in doc.RootElement.EnumerateObject())
					all[c.Name] = c.Value.EnumerateArray().Select(o => (Dictionary<string, object>)Decode(o)).ToList();
			}
			return all;
		}

		static object Decode(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JsonElement type, iso;
					if (e.TryGetProperty("__type", out type) && type.ValueKind == JsonValueKind.String && type.GetString() == "Date" && e.TryGetProperty("iso", out iso))
						return DateTime.Parse(iso.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
					return e.EnumerateObject().ToDictionary(p => p.Name, p => Decode(p.Value));
				case JsonValueKind.Array:
					return e.EnumerateArray().Select(Decode).ToList();
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long l;
					if (e.TryGetInt64(out l)) return l;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		static object Encode(object value)
		{
			if (value is DateTime)
				return new Dictionary<string, object> { { "__type", "Date" }, { "iso", ((DateTime)value).ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture) } };
			var dict = value as IDictionary;
			if (dict != null)
			{
				var copy = new Dictionary<string, object>();
				foreach (DictionaryEntry entry in dict) copy[entry.Key.ToString()] = Encode(entry.Value);
				return copy;
			}
			if (value is IList) return ((IList)value).Cast<object>().Select(Encode).ToList();
			return value;
		}
	}
}
