// Stand-in for Unity's UnityEngine.SocialPlatforms and Social (no game service here): a local platform that is never authenticated; callbacks answer false or nothing.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }
	public enum UserScope { Global, FriendsOnly }
	public enum TimeScope { Today, Week, AllTime }
	public struct Range { public int from; public int count; public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; } }

	public interface IUserProfile { string userName { get; } string id { get; } bool isFriend { get; } UserState state { get; } Texture2D image { get; } }
	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		void Authenticate(Action<bool, string> callback);
		void LoadFriends(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
		bool underage { get; }
	}
	public interface IScore
	{
		void ReportScore(Action<bool> callback);
		string leaderboardID { get; set; }
		long value { get; set; }
		DateTime date { get; }
		string formattedValue { get; }
		string userID { get; }
		int rank { get; }
	}
	public interface IAchievement
	{
		void ReportProgress(Action<bool> callback);
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		bool hidden { get; }
		DateTime lastReportedDate { get; }
	}
	public interface IAchievementDescription
	{
		string id { get; set; }
		string title { get; }
		Texture2D image { get; }
		string achievedDescription { get; }
		string unachievedDescription { get; }
		bool hidden { get; }
		int points { get; }
	}
	public interface ILeaderboard
	{
		void SetUserFilter(string[] userIDs);
		void LoadScores(Action<bool> callback);
		bool loading { get; }
		string id { get; set; }
		UserScope userScope { get; set; }
		Range range { get; set; }
		TimeScope timeScope { get; set; }
		IScore localUserScore { get; }
		uint maxRange { get; }
		IScore[] scores { get; }
		string title { get; }
	}
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		IAchievement CreateAchievement();
		void ReportScore(long score, string board, Action<bool> callback);
		void LoadScores(string leaderboardID, Action<IScore[]> callback);
		ILeaderboard CreateLeaderboard();
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
		void Authenticate(ILocalUser user, Action<bool> callback);
		void Authenticate(ILocalUser user, Action<bool, string> callback);
		void LoadFriends(ILocalUser user, Action<bool> callback);
		void LoadScores(ILeaderboard board, Action<bool> callback);
		bool GetLoading(ILeaderboard board);
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	public class UserProfile : IUserProfile
	{
		public UserProfile() { userName = "Uninitialized"; id = "0"; state = UserState.Offline; }
		public UserProfile(string name, string id, bool friend, UserState state, Texture2D image) { userName = name; this.id = id; isFriend = friend; this.state = state; this.image = image; }
		public string userName { get; protected set; }
		public string id { get; protected set; }
		public bool isFriend { get; protected set; }
		public UserState state { get; protected set; }
		public Texture2D image { get; protected set; }
		public override string ToString() => id + " - " + userName;
	}
	public class LocalUser : UserProfile, ILocalUser
	{
		public void Authenticate(Action<bool> callback) => Social.Active.Authenticate(this, callback);
		public void Authenticate(Action<bool, string> callback) => Social.Active.Authenticate(this, callback);
		public void LoadFriends(Action<bool> callback) => Social.Active.LoadFriends(this, callback);
		public IUserProfile[] friends { get; protected set; } = new IUserProfile[0];
		public bool authenticated { get; protected set; }
		public bool underage { get; protected set; }
	}
	public class Score : IScore
	{
		public Score() : this("unknown", -1L) { }
		public Score(string leaderboardID, long value) { this.leaderboardID = leaderboardID; this.value = value; userID = "0"; date = DateTime.Now; formattedValue = value.ToString(); }
		public void ReportScore(Action<bool> callback) => Social.Active.ReportScore(value, leaderboardID, callback);
		public string leaderboardID { get; set; }
		public long value { get; set; }
		public DateTime date { get; protected set; }
		public string formattedValue { get; protected set; }
		public string userID { get; protected set; }
		public int rank { get; protected set; }
	}
	public class Achievement : IAchievement
	{
		public void ReportProgress(Action<bool> callback) => Social.Active.ReportProgress(id, percentCompleted, callback);
		public string id { get; set; } = "";
		public double percentCompleted { get; set; }
		public bool completed { get; protected set; }
		public bool hidden { get; protected set; }
		public DateTime lastReportedDate { get; protected set; }
	}
	public class Leaderboard : ILeaderboard
	{
		public void SetUserFilter(string[] userIDs) { }
		public void LoadScores(Action<bool> callback) => Social.Active.LoadScores(this, callback);
		public bool loading => false;
		public string id { get; set; } = "";
		public UserScope userScope { get; set; }
		public Range range { get; set; } = new Range(1, 10);
		public TimeScope timeScope { get; set; } = TimeScope.AllTime;
		public IScore localUserScore { get; protected set; } = new Score();
		public uint maxRange { get; protected set; }
		public IScore[] scores { get; protected set; } = new IScore[0];
		public string title { get; protected set; } = "";
	}
	public class StandInSocialPlatform : ISocialPlatform
	{
		readonly LocalUser m_user = new LocalUser();
		public ILocalUser localUser => m_user;
		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) => callback?.Invoke(new IUserProfile[0]);
		public void ReportProgress(string id, double progress, Action<bool> callback) => callback?.Invoke(false);
		public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) => callback?.Invoke(new IAchievementDescription[0]);
		public void LoadAchievements(Action<IAchievement[]> callback) => callback?.Invoke(new IAchievement[0]);
		public IAchievement CreateAchievement() => new Achievement();
		public void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
		public void LoadScores(string leaderboardID, Action<IScore[]> callback) => callback?.Invoke(new IScore[0]);
		public ILeaderboard CreateLeaderboard() => new Leaderboard();
		public void ShowAchievementsUI() { Debug.Log("Social: not signed in"); }
		public void ShowLeaderboardUI() { Debug.Log("Social: not signed in"); }
		public void Authenticate(ILocalUser user, Action<bool> callback) => callback?.Invoke(false);
		public void Authenticate(ILocalUser user, Action<bool, string> callback) => callback?.Invoke(false, "Not available");
		public void LoadFriends(ILocalUser user, Action<bool> callback) => callback?.Invoke(false);
		public void LoadScores(ILeaderboard board, Action<bool> callback) => callback?.Invoke(false);
		public bool GetLoading(ILeaderboard board) => false;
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
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
		public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) => Active.LoadAchievementDescriptions(callback);
		public static void LoadAchievements(Action<IAchievement[]> callback) => Active.LoadAchievements(callback);
		public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
		public static void LoadScores(string leaderboardID, Action<IScore[]> callback) => Active.LoadScores(leaderboardID, callback);
		public static IUserProfile[] friends => localUser.friends;
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
		public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
		public static IAchievement CreateAchievement() => Active.CreateAchievement();
		public static ILeaderboard CreateLeaderboard() => Active.CreateLeaderboard();
	}
}
