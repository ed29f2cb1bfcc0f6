// Stand-in for the Parse SDK's ParseObject: a named bag of values with typed reads, as the cloud functions hand them back.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Parse
{
	public class ParseObject
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public ParseObject(string className)
		{
			ClassName = className;
			// A new object gets a random ObjectId and the current time for CreatedAt and UpdatedAt
			// at once. In the Parse SDK these stay null until the object is saved.
			CreatedAt = DateTime.UtcNow;
			UpdatedAt = CreatedAt;
			ObjectId = Guid.NewGuid().ToString("N").Substring(0, 10);
		}

		public string ClassName { get; private set; }

		public string ObjectId { get; set; }

		public DateTime? CreatedAt { get; internal set; }

		public DateTime? UpdatedAt { get; internal set; }

		public ICollection<string> Keys { get { return _values.Keys; } }

		public object this[string key]
		{
			get
			{
				object value;
				if (!_values.TryGetValue(key, out value)) throw new KeyNotFoundException("Key '" + key + "' not found in ParseObject '" + ClassName + "'.");
				return value;
			}
			set
			{
				_values[key] = value;
				UpdatedAt = DateTime.UtcNow;
			}
		}

		public bool ContainsKey(string key) { return _values.ContainsKey(key); }

		/// <summary>The value under key converted to T (numbers convert between numeric types); throws when the key is missing or does not convert.</summary>
		public T Get<T>(string key)
		{
			T result;
			object value = this[key];
			if (!ParseConvert.TryConvert(value, out result)) throw new InvalidCastException("Value of '" + key + "' is " + (value == null ? "null" : value.GetType().Name) + ", not " + typeof(T).Name);
			return result;
		}

		internal ParseObject Copy()
		{
			var copy = new ParseObject(ClassName) { ObjectId = ObjectId, CreatedAt = CreatedAt, UpdatedAt = UpdatedAt };
			foreach (var pair in _values) copy._values[pair.Key] = pair.Value;
			return copy;
		}

		public override string ToString()
		{
			var parts = new List<string>();
			foreach (var pair in _values) parts.Add(pair.Key + "=" + pair.Value);
			return ClassName + "{" + string.Join(", ", parts) + "}";
		}
	}

	internal static class ParseConvert
	{
		public static bool TryConvert<T>(object value, out T result)
		{
			if (value is T)
			{
				result = (T)value;
				return true;
			}
			result = default(T);
			if (value == null) return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
			var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			try
			{
				if (target == typeof(DateTime) && value is string)
				{
					result = (T)(object)DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
					return true;
				}
				if (value is IConvertible && (target.IsPrimitive || target == typeof(decimal) || target == typeof(string)))
				{
					result = (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}
	}
}
