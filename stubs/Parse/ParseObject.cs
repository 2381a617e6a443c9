// Stand-in for the Parse SDK's ParseObject and ParseException, written for this project's callers: objects
// of a class with keyed values, saved to and fetched from the local store (ParseStore). Each call
// returns a real Task, already finished, as the Parse SDK's tasks finish once the server answered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseException : Exception
	{
		public ParseException(string message) : base(message) { }
	}

	public class ParseObject
	{
		static readonly string[] ServerKeys = { "objectId", "createdAt", "updatedAt" };

		internal readonly string className;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		readonly HashSet<string> changedKeys = new HashSet<string>();
		readonly Dictionary<string, List<object>> addedToLists = new Dictionary<string, List<object>>();

		public ParseObject(string className)
		{
			this.className = className;
			IsDataAvailable = true;
		}

		public string ObjectId { get; private set; }

		/// <summary>False for an object made by CreateWithoutData: it stands for a stored object whose values were not fetched.</summary>
		public bool IsDataAvailable { get; private set; }

		/// <summary>A missing key throws KeyNotFoundException, as Parse does.</summary>
		public object this[string key]
		{
			get
			{
				return values[key];
			}
			set
			{
				values[key] = value;
				changedKeys.Add(key);
				addedToLists.Remove(key);
			}
		}

		public bool ContainsKey(string key)
		{
			return values.ContainsKey(key);
		}

		/// <summary>
		/// The value as T: numbers convert between number types (the server hands back long and
		/// double), lists to List&lt;object&gt;; false when the key is missing or the value is not a T.
		/// </summary>
		public bool TryGetValue<T>(string key, out T result)
		{
			result = default(T);
			object value;
			if (!values.TryGetValue(key, out value)) return false;
			if (value == null) return !typeof(T).IsValueType;
			if (value is T)
			{
				result = (T)value;
				return true;
			}
			var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (IsNumber(value) && IsNumber(target))
			{
				try
				{
					result = (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
					return true;
				}
				catch (OverflowException)
				{
					return false;
				}
			}
			if (typeof(T) == typeof(List<object>) && value is IList)
			{
				result = (T)(object)((IList)value).Cast<object>().ToList();
				return true;
			}
			return false;
		}

		static bool IsNumber(object value)
		{
			return IsNumber(value.GetType());
		}

		static bool IsNumber(Type type)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
				case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
				case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
					return true;
				default:
					return false;
			}
		}

		/// <summary>Adds the value at the end of the key's list; saving adds it to the stored list as it is then.</summary>
		public void AddToList(string key, object value)
		{
			object current;
			var list = values.TryGetValue(key, out current) && current is IList ? ((IList)current).Cast<object>().ToList() : new List<object>();
			list.Add(value);
			values[key] = list;
			if (changedKeys.Contains(key)) return;
			List<object> added;
			if (!addedToLists.TryGetValue(key, out added)) addedToLists[key] = added = new List<object>();
			added.Add(value);
		}

		/// <summary>Writes the changed values to the store (a new object gets its ObjectId).</summary>
		public Task SaveAsync()
		{
			try
			{
				ParseStore.Update(className, objects =>
				{
					var now = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
					var stored = ObjectId == null ? null : objects.FirstOrDefault(o => Equals(o["objectId"], ObjectId));
					if (stored == null)
					{
						stored = new Dictionary<string, object> { { "objectId", ObjectId ?? ParseStore.NewObjectId() }, { "createdAt", now } };
						objects.Add(stored);
					}
					foreach (var key in changedKeys) stored[key] = values[key];
					foreach (var pair in addedToLists)
					{
						object current;
						var list = stored.TryGetValue(pair.Key, out current) && current is IList ? ((IList)current).Cast<object>().ToList() : new List<object>();
						list.AddRange(pair.Value);
						stored[pair.Key] = list;
						values[pair.Key] = list.ToList();
					}
					stored["updatedAt"] = now;
					ObjectId = (string)stored["objectId"];
				});
			}
			catch (Exception e)
			{
				return Task.FromException(new ParseException("Save failed: " + e.Message));
			}
			changedKeys.Clear();
			addedToLists.Clear();
			return Task.CompletedTask;
		}

		public static ParseObject CreateWithoutData(string className, string objectId)
		{
			var obj = new ParseObject(className);
			obj.ObjectId = objectId;
			obj.IsDataAvailable = false;
			return obj;
		}

		public static ParseQuery<ParseObject> GetQuery(string className)
		{
			return new ParseQuery<ParseObject>(className);
		}

		/// <summary>The object as the store holds it.</summary>
		internal static ParseObject FromStored(string className, Dictionary<string, object> stored)
		{
			var obj = new ParseObject(className);
			obj.ObjectId = (string)stored["objectId"];
			foreach (var pair in stored)
				if (!ServerKeys.Contains(pair.Key)) obj.values[pair.Key] = pair.Value;
			return obj;
		}

		internal bool TryGetStored(string key, out object value)
		{
			return values.TryGetValue(key, out value);
		}
	}
}
