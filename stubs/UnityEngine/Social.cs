// Stand-in for Unity's UnityEngine.SocialPlatforms and Social (no game service here): a local platform that signs the player in while the device has internet (named after this machine's user) and keeps reported achievements and scores in memory; loads answer from them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public enum UserScope { Global }
	public enum TimeScope { Today }

	public interface IUserProfile { string userName { get; } string id { get; } Texture2D image { get; } }
	public interface ILocalUser : IUserProfile { void Authenticate(Action<bool> callback); }
	public interface IScore { long value { get; } string userID { get; } int rank { get; } }
	public interface ILeaderboard { IScore localUserScore { get; } }
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void Authenticate(ILocalUser user, Action<bool> callback);
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	/// <summary>The player of this device: signed in, the machine's user (the user name is also the id); else no name and no id.</summary>
	public class LocalUser : ILocalUser
	{
		public void Authenticate(Action<bool> callback) => Social.Active.Authenticate(this, callback);
		public string userName => authenticated ? Environment.UserName : "";
		public string id => authenticated ? Environment.UserName : "";
		public Texture2D image => null;
		public bool authenticated { get; internal set; }
	}
	public class Score : IScore
	{
		public Score(string userID, long value, int rank) { this.userID = userID; this.value = value; this.rank = rank; }
		public long value { get; }
		public string userID { get; }
		public int rank { get; }
	}
	public class Leaderboard : ILeaderboard
	{
		public Leaderboard(IScore localUserScore) { this.localUserScore = localUserScore; }
		public IScore localUserScore { get; }
	}
	/// <summary>The platform: a sign-in succeeds while the device has internet; while signed in, reports are kept (an achievement's
	/// highest progress, a leaderboard's best score) and loads answer the local player's own rows; callbacks come on the next frame.</summary>
	public class StandInSocialPlatform : ISocialPlatform
	{
		protected LocalUser m_user = new LocalUser();
		readonly Dictionary<string, double> m_achievements = new Dictionary<string, double>();
		readonly Dictionary<string, long> m_scores = new Dictionary<string, long>();
		public ILocalUser localUser => m_user;
		string Prefix => "[" + GetType().Name + "] ";
		static void Later(Action action) => StandInFrameQueue.Next(action);
		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			IUserProfile[] users = m_user.authenticated && userIDs.Contains(m_user.id) ? new IUserProfile[] { m_user } : new IUserProfile[0];
			Later(() => callback?.Invoke(users));
		}
		public void ReportProgress(string id, double progress, Action<bool> callback)
		{
			bool ok = m_user.authenticated;
			if (ok) m_achievements[id] = Math.Max(progress, m_achievements.GetValueOrDefault(id));
			Later(() => callback?.Invoke(ok));
		}
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = m_user.authenticated;
			if (ok && (!m_scores.TryGetValue(board, out long best) || score > best)) m_scores[board] = score;
			Later(() => callback?.Invoke(ok));
		}
		/// <summary>The leaderboard's rows: the local player's best score (rank 1, no other player is known here), or none.</summary>
		public void LoadScores(string leaderboardID, Action<IScore[]> callback)
		{
			IScore[] rows = m_user.authenticated && m_scores.TryGetValue(leaderboardID, out long best) ? new IScore[] { new Score(m_user.id, best, 1) } : new IScore[0];
			Later(() => callback?.Invoke(rows));
		}
		public void ShowAchievementsUI() => Show("achievements", m_achievements.Select(a => a.Key + " " + a.Value + "%"));
		public void ShowLeaderboardUI() => Show("leaderboards", m_scores.Select(s => s.Key + ": 1. " + m_user.userName + " " + s.Value));
		void Show(string title, IEnumerable<string> rows) => Debug.Log(Prefix + (!m_user.authenticated ? "not signed in" : title + ": " + (rows.Any() ? string.Join(", ", rows) : "none")));
		public void Authenticate(ILocalUser user, Action<bool> callback)
		{
			bool ok = m_user.authenticated = Application.internetReachability != NetworkReachability.NotReachable;
			Later(() => callback?.Invoke(ok));
		}
		public void SignOut() => m_user.authenticated = false;
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform s_active;
		public static ISocialPlatform Active { get { return s_active ?? (s_active = new SocialPlatforms.Impl.StandInSocialPlatform()); } set { s_active = value; } }
		public static ILocalUser localUser => Active.localUser;
		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) => Active.LoadUsers(userIDs, callback);
		public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
	}
}
