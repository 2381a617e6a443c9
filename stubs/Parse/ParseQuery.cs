// Stand-in for the Parse SDK's ParseQuery, written for this project's callers: each Where / OrderBy gives
// a new query; FindAsync and FirstAsync read the class's objects from the local store (ParseStore),
// filtered and ordered, and return real Tasks, already finished.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject
	{
		/// <summary>Parse answers at most this many objects when the query sets no limit.</summary>
		const int DefaultLimit = 100;

		readonly string className;
		readonly List<Func<ParseObject, bool>> filters;
		readonly string orderKey;

		internal ParseQuery(string className) : this(className, new List<Func<ParseObject, bool>>(), null) { }

		ParseQuery(string className, List<Func<ParseObject, bool>> filters, string orderKey)
		{
			this.className = className;
			this.filters = filters;
			this.orderKey = orderKey;
		}

		ParseQuery<T> Where(Func<ParseObject, bool> filter)
		{
			return new ParseQuery<T>(className, filters.Concat(new[] { filter }).ToList(), orderKey);
		}

		/// <summary>Objects whose value equals the given one (or, for a list value, holds it).</summary>
		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			return Where(o => Matches(o, key, v => Same(v, value)));
		}

		public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
		{
			var wanted = values.Cast<object>().ToList();
			return Where(o => Matches(o, key, v => wanted.Any(w => Same(v, w))));
		}

		/// <summary>Ascending by the key's value; objects without the key come first.</summary>
		public ParseQuery<T> OrderBy(string key)
		{
			return new ParseQuery<T>(className, filters, key);
		}

		public Task<IEnumerable<T>> FindAsync()
		{
			try
			{
				return Task.FromResult<IEnumerable<T>>(Find());
			}
			catch (Exception e)
			{
				return Task.FromException<IEnumerable<T>>(new ParseException("Query failed: " + e.Message));
			}
		}

		/// <summary>The first object found; the task faults with a ParseException when there is none, as Parse does.</summary>
		public Task<T> FirstAsync()
		{
			List<T> found;
			try
			{
				found = Find();
			}
			catch (Exception e)
			{
				return Task.FromException<T>(new ParseException("Query failed: " + e.Message));
			}
			if (found.Count == 0) return Task.FromException<T>(new ParseException("No results matched the query."));
			return Task.FromResult(found[0]);
		}

		List<T> Find()
		{
			IEnumerable<ParseObject> objects = ParseStore.Objects(className)
				.Select(stored => ParseObject.FromStored(className, stored))
				.Where(o => filters.All(f => f(o)));
			if (orderKey != null) objects = objects.OrderBy(o => Value(o, orderKey), Comparer<object>.Create(Compare));
			return objects.Take(DefaultLimit).Cast<T>().ToList();
		}

		static object Value(ParseObject o, string key)
		{
			object value;
			return o.TryGetStored(key, out value) ? value : null;
		}

		static bool Matches(ParseObject o, string key, Func<object, bool> test)
		{
			object value;
			if (!o.TryGetStored(key, out value)) return false;
			if (value is IList) return ((IList)value).Cast<object>().Any(test);
			return test(value);
		}

		static bool Same(object a, object b)
		{
			if (a == null || b == null) return a == b;
			if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a) == Convert.ToDouble(b);
			return a.Equals(b);
		}

		static int Compare(object a, object b)
		{
			if (a == null || b == null) return (a == null ? 0 : 1) - (b == null ? 0 : 1);
			if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			if (a is DateTime && b is DateTime) return ((DateTime)a).CompareTo((DateTime)b);
			return string.CompareOrdinal(a.ToString(), b.ToString());
		}

		static bool IsNumber(object value)
		{
			return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
				|| value is long || value is ulong || value is float || value is double || value is decimal;
		}
	}
}
