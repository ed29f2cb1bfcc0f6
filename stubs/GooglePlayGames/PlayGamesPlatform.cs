// Stand-in for Google Play Games' PlayGamesPlatform and PlayGamesLocalUser: the player is never signed in, so every request answers with nothing found.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames
{
	/// <summary>The Play Games social platform (Social.Active once activated): nobody is signed in, so loads find nothing and reports are refused, on the next frame.</summary>
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform _instance;
		static PlayGamesClientConfiguration _configuration = PlayGamesClientConfiguration.DefaultConfiguration;

		readonly PlayGamesLocalUser _localUser;
		readonly IRealTimeMultiplayerClient _realTime = new OfflineRealTimeClient();

		PlayGamesPlatform()
		{
			_localUser = new PlayGamesLocalUser(this);
		}

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (_instance == null) _instance = new PlayGamesPlatform();
				return _instance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			_configuration = configuration ?? PlayGamesClientConfiguration.DefaultConfiguration;
		}

		/// <summary>Makes Play Games the active social platform (Social.Active).</summary>
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public PlayGamesClientConfiguration Configuration { get { return _configuration; } }

		public IRealTimeMultiplayerClient RealTime { get { return _realTime; } }

		public ILocalUser localUser { get { return _localUser; } }

		public bool IsAuthenticated() { return false; }

		/// <summary>Sign-in never succeeds here: the callback gets false.</summary>
		public void Authenticate(Action<bool> callback, bool silent = false)
		{
			if (callback != null) OurUtils.PlayGamesHelperObject.RunOnGameThread(() => callback(false));
		}

		public void SignOut() { }

		public string GetUserId() { return "0"; }

		public string GetUserDisplayName() { return string.Empty; }

		static void _Later(Action action)
		{
			OurUtils.PlayGamesHelperObject.RunOnGameThread(action);
		}

		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { if (callback != null) _Later(() => callback(new IUserProfile[0])); }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) _Later(() => callback(false)); }

		public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { if (callback != null) _Later(() => callback(new IAchievementDescription[0])); }

		public void LoadAchievements(Action<IAchievement[]> callback) { if (callback != null) _Later(() => callback(new IAchievement[0])); }

		public IAchievement CreateAchievement() { return new UnityEngine.SocialPlatforms.Impl.Achievement(); }

		public void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) _Later(() => callback(false)); }

		public void LoadScores(string leaderboardID, Action<IScore[]> callback) { if (callback != null) _Later(() => callback(new IScore[0])); }

		public ILeaderboard CreateLeaderboard() { return new UnityEngine.SocialPlatforms.Impl.Leaderboard(); }

		public void ShowAchievementsUI() { Debug.Log("[Play Games] ShowAchievementsUI: not signed in"); }

		public void ShowLeaderboardUI() { Debug.Log("[Play Games] ShowLeaderboardUI: not signed in"); }

		public void Authenticate(ILocalUser user, Action<bool> callback) { Authenticate(callback, false); }

		public void Authenticate(ILocalUser user, Action<bool, string> callback) { if (callback != null) _Later(() => callback(false, "Not signed in")); }

		public void LoadFriends(ILocalUser user, Action<bool> callback) { if (callback != null) _Later(() => callback(false)); }

		public void LoadScores(ILeaderboard board, Action<bool> callback) { if (callback != null) _Later(() => callback(false)); }

		public bool GetLoading(ILeaderboard board) { return false; }
	}

	public class PlayGamesLocalUser : ILocalUser
	{
		readonly PlayGamesPlatform _platform;

		internal PlayGamesLocalUser(PlayGamesPlatform platform)
		{
			_platform = platform;
		}

		public bool authenticated { get { return _platform.IsAuthenticated(); } }

		public string id { get { return string.Empty; } }

		public string userName { get { return string.Empty; } }

		public bool underage { get { return true; } }

		public bool isFriend { get { return false; } }

		public UserState state { get { return UserState.Offline; } }

		public Texture2D image { get { return null; } }

		public IUserProfile[] friends { get { return new IUserProfile[0]; } }

		public void Authenticate(Action<bool> callback) { _platform.Authenticate(callback, false); }

		public void Authenticate(Action<bool, string> callback) { _platform.Authenticate(this, callback); }

		public void LoadFriends(Action<bool> callback) { _platform.LoadFriends(this, callback); }

		/// <summary>Player statistics need a signed-in player: the callback gets SignInRequired and empty stats.</summary>
		public void GetStats(Action<CommonStatusCodes, PlayerStats> callback)
		{
			if (callback != null) OurUtils.PlayGamesHelperObject.RunOnGameThread(() => callback(CommonStatusCodes.SignInRequired, new PlayerStats()));
		}
	}

	public class PlayGamesClientConfiguration
	{
		public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

		public bool EnableSavedGames { get; private set; }

		public class Builder
		{
			bool _savedGames;

			public Builder EnableSavedGames()
			{
				_savedGames = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration { EnableSavedGames = _savedGames };
			}
		}
	}

	class OfflineRealTimeClient : IRealTimeMultiplayerClient
	{
		public bool IsRoomConnected() { return false; }

		public Participant GetSelf() { return null; }

		public Participant GetParticipant(string participantId) { return null; }

		public System.Collections.Generic.List<Participant> GetConnectedParticipants() { return new System.Collections.Generic.List<Participant>(); }

		public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
		{
			if (listener != null) OurUtils.PlayGamesHelperObject.RunOnGameThread(() => listener.OnRoomConnected(false));
		}

		public void AcceptFromInbox(RealTimeMultiplayerListener listener)
		{
			if (listener != null) OurUtils.PlayGamesHelperObject.RunOnGameThread(() => listener.OnRoomConnected(false));
		}

		public void SendMessageToAll(bool reliable, byte[] data) { }

		public void SendMessage(bool reliable, string participantId, byte[] data) { }

		public void LeaveRoom() { }
	}
}
