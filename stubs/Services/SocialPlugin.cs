// Stand-in for the game platform's SocialPlugin plug-in (Google Play Games sign-in, leaderboards, achievements, saved games): the player is never signed in; sign-in attempts raise AuthenticationEvent(false) and loads answer with nothing found.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace ZenmeNix
{
	public class SocialPlugin
	{
		const string LogPrefix = "[SocialPlugin] ";

		static SocialPlugin _instance;

		public static SocialPlugin Instance
		{
			get
			{
				if (_instance == null) _instance = new SocialPlugin();
				return _instance;
			}
		}

		/// <summary>True once the player is signed in: never, here.</summary>
		public static bool Init { get; private set; }

		/// <summary>Raised after each sign-in attempt with its result.</summary>
		public static event Action<bool> AuthenticationEvent;

		/// <summary>Activates Play Games as the social platform and tries to sign the player in; on the next frame AuthenticationEvent(false) is raised, as no account can be reached.</summary>
		public void StartService(bool silent = false, bool enableSavedGames = false)
		{
			Debug.Log(LogPrefix + "StartService (silent = " + silent + ", savedGames = " + enableSavedGames + "): no Play Games account, not signed in");
			GooglePlayGames.PlayGamesPlatform.Activate();
			StandInFrameQueue.Next(() =>
			{
				Init = false;
				if (AuthenticationEvent != null) AuthenticationEvent(false);
			});
		}

		public void StopService()
		{
			Debug.Log(LogPrefix + "StopService");
			Init = false;
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log(LogPrefix + "ShowLeaderboardUI skipped: not signed in");
		}

		public void ShowAchievementsUI()
		{
			Debug.Log(LogPrefix + "ShowAchievementsUI skipped: not signed in");
		}

		public void ShowSelectSavedGameUI(string title, int maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI)
		{
			Debug.Log(LogPrefix + "ShowSelectSavedGameUI '" + title + "' skipped: not signed in");
		}

		/// <summary>Achievement progress needs a signed-in player: it is not recorded.</summary>
		public void ReportProgress(string achievementId, double progress)
		{
			Debug.Log(LogPrefix + "ReportProgress " + achievementId + " = " + progress + " skipped: not signed in");
		}

		/// <summary>Loads the top scores of a leaderboard: none can be loaded, the callback gets an empty list on the next frame.</summary>
		public void LoadTopScores(string leaderboardId, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, int rowCount, Action<IScore[]> callback)
		{
			Debug.Log(LogPrefix + "LoadTopScores " + leaderboardId + ": not signed in, no scores");
			if (callback != null) StandInFrameQueue.Next(() => callback(new IScore[0]));
		}

		/// <summary>Loads the player's own score: fails (success false, no leaderboard) on the next frame.</summary>
		public void LoadLocalUserScore(string leaderboardId, UserScope userScope, TimeScope timeScope, Action<ILeaderboard, bool> callback)
		{
			Debug.Log(LogPrefix + "LoadLocalUserScore " + leaderboardId + ": not signed in");
			if (callback != null) StandInFrameQueue.Next(() => callback(null, false));
		}

		/// <summary>The score of that user in the list, or null.</summary>
		public IScore FindScoreByUserID(IScore[] scores, string userId)
		{
			if (scores == null) return null;
			return scores.FirstOrDefault(s => s != null && s.userID == userId);
		}
	}
}
