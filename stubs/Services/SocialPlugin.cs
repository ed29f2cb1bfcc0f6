// Stand-in for the game platform's SocialPlugin plug-in (Google Play Games sign-in, leaderboards, achievements, saved games): it signs the player in through the Play Games stand-in while the device has internet, and reports and loads go there (kept in memory); no saved games.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using GooglePlayGames;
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

		/// <summary>True while the player is signed in.</summary>
		public static bool Init { get; private set; }

		/// <summary>Raised after each sign-in attempt with its result.</summary>
		public static event Action<bool> AuthenticationEvent;

		static PlayGamesPlatform Games { get { return PlayGamesPlatform.Instance; } }

		/// <summary>Activates Play Games as the social platform and signs the player in (it succeeds while the device has internet); on the next frame AuthenticationEvent gets the result.</summary>
		public void StartService(bool silent = false, bool enableSavedGames = false)
		{
			Debug.Log(LogPrefix + "StartService (silent = " + silent + ", savedGames = " + enableSavedGames + ")");
			PlayGamesPlatform.Activate().localUser.Authenticate(success =>
			{
				Init = success;
				Debug.Log(LogPrefix + (success ? "signed in as " + Games.localUser.userName : "not signed in: no internet"));
				if (AuthenticationEvent != null) AuthenticationEvent(success);
			});
		}

		public void StopService()
		{
			Debug.Log(LogPrefix + "StopService");
			Init = false;
			Games.SignOut();
		}

		public void ShowLeaderboardUI()
		{
			if (Init) Games.ShowLeaderboardUI();
			else Debug.Log(LogPrefix + "ShowLeaderboardUI skipped: not signed in");
		}

		public void ShowAchievementsUI()
		{
			if (Init) Games.ShowAchievementsUI();
			else Debug.Log(LogPrefix + "ShowAchievementsUI skipped: not signed in");
		}

		public void ShowSelectSavedGameUI(string title, int maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI)
		{
			Debug.Log(LogPrefix + "ShowSelectSavedGameUI '" + title + "' skipped: no saved games here");
		}

		/// <summary>Sends an achievement's progress to Play Games, which keeps it while the player is signed in.</summary>
		public void ReportProgress(string achievementId, double progress)
		{
			Games.ReportProgress(achievementId, progress, success => Debug.Log(LogPrefix + "ReportProgress " + achievementId + " = " + progress + ": " + (success ? "sent" : "not signed in")));
		}

		/// <summary>Loads the top scores of a leaderboard (the player's own row, when one was reported) on the next frame.</summary>
		public void LoadTopScores(string leaderboardId, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, int rowCount, Action<IScore[]> callback)
		{
			Games.LoadScores(leaderboardId, callback);
		}

		/// <summary>Loads the player's own score on the next frame: success and the leaderboard with it, or false and null when there is none.</summary>
		public void LoadLocalUserScore(string leaderboardId, UserScope userScope, TimeScope timeScope, Action<ILeaderboard, bool> callback)
		{
			Games.LoadScores(leaderboardId, scores => callback?.Invoke(scores.Length > 0 ? new Leaderboard(scores[0]) : null, scores.Length > 0));
		}

		/// <summary>The score of that user in the list, or null.</summary>
		public IScore FindScoreByUserID(IScore[] scores, string userId)
		{
			if (scores == null) return null;
			return scores.FirstOrDefault(s => s != null && s.userID == userId);
		}
	}
}
