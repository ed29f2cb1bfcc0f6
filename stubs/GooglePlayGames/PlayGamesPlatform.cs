// Stand-in for Google Play Games' PlayGamesPlatform and PlayGamesLocalUser: the social platform of Unity's stand-in (a sign-in succeeds while the device has internet; reports kept in memory, loads answer from them) under Play Games' name, with its real-time client.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames
{
	/// <summary>The Play Games social platform (Social.Active once activated).</summary>
	public class PlayGamesPlatform : StandInSocialPlatform
	{
		static PlayGamesPlatform _instance;

		readonly IRealTimeMultiplayerClient _realTime = new OfflineRealTimeClient();

		PlayGamesPlatform()
		{
			m_user = new PlayGamesLocalUser();
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (_instance == null) _instance = new PlayGamesPlatform();
				return _instance;
			}
		}

		/// <summary>Makes Play Games the active social platform (Social.Active).</summary>
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public IRealTimeMultiplayerClient RealTime { get { return _realTime; } }
	}

	public class PlayGamesLocalUser : LocalUser
	{
		/// <summary>Player statistics are not kept here: the callback gets SignInRequired and empty stats.</summary>
		public void GetStats(Action<CommonStatusCodes, PlayerStats> callback)
		{
			if (callback != null) OurUtils.PlayGamesHelperObject.RunOnGameThread(() => callback(CommonStatusCodes.SignInRequired, new PlayerStats()));
		}
	}

	class OfflineRealTimeClient : IRealTimeMultiplayerClient
	{
		public Participant GetSelf() { return null; }

		public Participant GetParticipant(string participantId) { return null; }
	}
}
