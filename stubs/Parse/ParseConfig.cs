// Stand-in for the Parse SDK's ParseConfig: the app's remote settings; the "server" holds no keys until one is set (ParseConfig.SetServerValue, for tests and the host).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseConfig
	{
		static readonly object _lock = new object();
		static readonly Dictionary<string, object> _server = new Dictionary<string, object>();
		static ParseConfig _current = new ParseConfig(new Dictionary<string, object>());

		readonly Dictionary<string, object> _values;

		ParseConfig(Dictionary<string, object> values)
		{
			_values = values;
		}

		/// <summary>The config last fetched with GetAsync (empty before the first fetch).</summary>
		public static ParseConfig CurrentConfig
		{
			get { lock (_lock) return _current; }
		}

		/// <summary>Sets (or with null removes) a key on the stand-in's server; a later GetAsync fetches it.</summary>
		public static void SetServerValue(string key, object value)
		{
			lock (_lock)
			{
				if (value == null) _server.Remove(key);
				else _server[key] = value;
			}
		}

		/// <summary>Fetches the server's config (a copy of what is set there) and makes it the current one.</summary>
		public static Task<ParseConfig> GetAsync()
		{
			ParseConfig fetched;
			lock (_lock)
			{
				fetched = new ParseConfig(new Dictionary<string, object>(_server));
				_current = fetched;
			}
			return Task.FromResult(fetched);
		}

		public object this[string key] { get { return _values[key]; } }

		public bool TryGetValue<T>(string key, out T result)
		{
			object value;
			if (_values.TryGetValue(key, out value) && ParseConvert.TryConvert(value, out result)) return true;
			result = default(T);
			return false;
		}
	}
}
