// Stand-in for the Parse SDK's ParseCloud: the game's cloud functions run against an in-memory store here; report/save/set functions store what they get, fetch/get functions return what was stored; the server date is this machine's date.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseCloud
	{
		static readonly object _lock = new object();
		// Daily scores: one entry per user and day, keeping the best value reported that day.
		static readonly List<ParseObject> _dailyScores = new List<ParseObject>();
		// Invitations by id: who sent them and who accepted them.
		static readonly Dictionary<string, ParseObject> _invitations = new Dictionary<string, ParseObject>();
		static readonly HashSet<string> _acceptedBy = new HashSet<string>();
		// Other functions: the parameters last given to report/save/set "X", by X.
		static readonly Dictionary<string, IDictionary<string, object>> _generic = new Dictionary<string, IDictionary<string, object>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Runs the cloud function "name" with the given parameters; the task fails when the function's parameters are wrong or its result is not a T.</summary>
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			try
			{
				object result;
				lock (_lock)
				{
					// The function runs in-process under one lock, so the task is already complete
					// when it is returned. The Parse SDK instead sends the call to the server and
					// completes the task when the answer arrives.
					result = _Call(name ?? string.Empty, parameters ?? new Dictionary<string, object>());
				}
				return Task.FromResult(_ToResult<T>(name, result));
			}
			catch (Exception e)
			{
				return Task.FromException<T>(new ParseException(ParseException.ErrorCode.ScriptFailed, e.Message, e));
			}
		}

		/// <summary>The server's clock (the machine's UTC time); a test may set it to report scores on another day.</summary>
		public static Func<DateTime> Clock = () => DateTime.UtcNow;

		static DateTime Today { get { return Clock().Date; } }

		static object _Call(string name, IDictionary<string, object> p)
		{
			switch (name)
			{
				case "fetchServerDate":
					return Clock();
				case "fetchDailyBonusDate":
					// The daily bonus runs per calendar day of the server.
					return Today;
				case "reportDailyScore":
					return _ReportDailyScore(_Get<int>(p, "value"), _Get<string>(p, "gpgsUserId", null));
				case "fetchTodaysTopScores":
					return _dailyScores.Where(s => s.Get<DateTime>("date") == Today).OrderByDescending(s => s.Get<int>("value")).Select(s => s.Copy()).ToList();
				case "fetchLatestDailyUserScores":
				{
					var user = _Get<string>(p, "gpgsUserId", null);
					var from = Today.AddDays(-_Get<int>(p, "numberOfDays"));
					return _dailyScores.Where(s => s.Get<string>("gpgsUserId") == user && s.Get<DateTime>("date") >= from)
						.OrderBy(s => s.Get<DateTime>("date")).Select(s => s.Copy()).ToList();
				}
				case "fetchLatestDailyTopScores":
				{
					var from = Today.AddDays(-_Get<int>(p, "numberOfDays"));
					return _dailyScores.Where(s => s.Get<DateTime>("date") >= from)
						.GroupBy(s => s.Get<DateTime>("date"))
						.Select(g => g.OrderByDescending(s => s.Get<int>("value")).First().Copy())
						.OrderBy(s => s.Get<DateTime>("date")).ToList();
				}
				case "reportInvitations":
					return _ReportInvitations(p);
				case "reportInvitationAcceptance":
					return _AcceptInvitation(_Get<string>(p, "id"), _Get<string>(p, "gpgsRecipientId", null));
				case "fetchInvitations":
				{
					var sender = _Get<string>(p, "gpgsSenderId", null);
					var list = _invitations.Values.Where(i => i.Get<string>("gpgsSenderId") == sender)
						.Select(i => string.Format("{{\"id\":\"{0}\",\"accepted\":{1}}}", _Json(i.Get<string>("id")), i.ContainsKey("gpgsRecipientId") ? "true" : "false"));
					return "[" + string.Join(",", list) + "]";
				}
			}
			return _Generic(name, p);
		}

		static string _ReportDailyScore(int value, string user)
		{
			var entry = _dailyScores.FirstOrDefault(s => s.Get<string>("gpgsUserId") == user && s.Get<DateTime>("date") == Today);
			if (entry == null)
			{
				entry = new ParseObject("DailyScore");
				entry["date"] = Today;
				entry["gpgsUserId"] = user;
				entry["value"] = value;
				_dailyScores.Add(entry);
				return "created";
			}
			if (value > entry.Get<int>("value"))
			{
				entry["value"] = value;
				return "updated";
			}
			return "unchanged";
		}

		static string _ReportInvitations(IDictionary<string, object> p)
		{
			var sender = _Get<string>(p, "gpgsSenderId", null);
			object raw;
			if (!p.TryGetValue("ids", out raw) || !(raw is IEnumerable) || raw is string) throw new ArgumentException("ids must be a list of invitation ids");
			int added = 0;
			foreach (var item in (IEnumerable)raw)
			{
				var id = item as string;
				if (string.IsNullOrEmpty(id) || _invitations.ContainsKey(id)) continue;
				var invitation = new ParseObject("Invitation");
				invitation["id"] = id;
				invitation["gpgsSenderId"] = sender;
				_invitations.Add(id, invitation);
				added++;
			}
			return string.Format("{{\"code\":0,\"message\":\"{0} invitation(s) saved\"}}", added);
		}

		// Codes the game reads: 1 first acceptance of the invitation, 4 invitation accepted before by somebody else,
		// 2 this user accepted an invitation before, 8 the user invited himself; 0 unknown invitation.
		static string _AcceptInvitation(string id, string recipient)
		{
			ParseObject invitation;
			int code;
			string message;
			if (!_invitations.TryGetValue(id ?? string.Empty, out invitation))
			{
				code = 0;
				message = "Invitation not found";
			}
			else if (recipient != null && recipient == invitation.Get<string>("gpgsSenderId"))
			{
				code = 8;
				message = "User invites himself";
			}
			else if (recipient != null && _acceptedBy.Contains(recipient))
			{
				code = 2;
				message = "User accepted an invitation previously";
			}
			else
			{
				code = invitation.ContainsKey("gpgsRecipientId") ? 4 : 1;
				message = code == 1 ? "Invitation accepted" : "Invitation accepted before by another user";
				if (code == 1) invitation["gpgsRecipientId"] = recipient;
				if (recipient != null) _acceptedBy.Add(recipient);
			}
			return string.Format("{{\"code\":{0},\"message\":\"{1}\"}}", code, message);
		}

		static readonly string[] _storePrefixes = { "report", "save", "set" };
		static readonly string[] _fetchPrefixes = { "fetch", "get" };

		static object _Generic(string name, IDictionary<string, object> p)
		{
			foreach (var prefix in _storePrefixes)
			{
				if (name.StartsWith(prefix, StringComparison.Ordinal) && name.Length > prefix.Length)
				{
					_generic[name.Substring(prefix.Length)] = new Dictionary<string, object>(p);
					return "OK";
				}
			}
			foreach (var prefix in _fetchPrefixes)
			{
				if (name.StartsWith(prefix, StringComparison.Ordinal) && name.Length > prefix.Length)
				{
					IDictionary<string, object> stored;
					if (_generic.TryGetValue(name.Substring(prefix.Length), out stored))
					{
						var obj = new ParseObject(name.Substring(prefix.Length));
						foreach (var pair in stored) obj[pair.Key] = pair.Value;
						return new List<ParseObject> { obj };
					}
					return new List<ParseObject>();
				}
			}
			throw new InvalidOperationException("Cloud function '" + name + "' is not defined");
		}

		static T _ToResult<T>(string name, object result)
		{
			if (result is T) return (T)result;
			var list = result as List<ParseObject>;
			if (list != null)
			{
				if (typeof(T) == typeof(string)) return (T)(object)string.Join(",", list.Select(o => o.ToString()));
				if (list.Count == 1)
				{
					T single;
					if (list[0].Keys.Count == 1 && ParseConvert.TryConvert(list[0][list[0].Keys.First()], out single)) return single;
				}
				if (list.Count == 0 && !typeof(T).IsValueType) return default(T);
			}
			T converted;
			if (ParseConvert.TryConvert(result, out converted)) return converted;
			throw new InvalidCastException("Result of cloud function '" + name + "' is not " + typeof(T).Name);
		}

		static T _Get<T>(IDictionary<string, object> p, string key)
		{
			object raw;
			T value;
			if (!p.TryGetValue(key, out raw)) throw new ArgumentException("Missing parameter '" + key + "'");
			if (!ParseConvert.TryConvert(raw, out value)) throw new ArgumentException("Parameter '" + key + "' is not " + typeof(T).Name);
			return value;
		}

		static T _Get<T>(IDictionary<string, object> p, string key, T def)
		{
			object raw;
			T value;
			if (p.TryGetValue(key, out raw) && ParseConvert.TryConvert(raw, out value)) return value;
			return def;
		}

		static string _Json(string s)
		{
			return (s ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
		}
	}

	public class ParseException : Exception
	{
		public enum ErrorCode
		{
			ScriptFailed = 141,
		}

		public ParseException(ErrorCode code, string message, Exception cause = null) : base(message, cause)
		{
			Code = code;
		}

		public ErrorCode Code { get; private set; }
	}
}
