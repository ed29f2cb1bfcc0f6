// Stand-in for Google Play Games' GooglePlayGames.OurUtils.PlayGamesHelperObject: runs actions handed over from other threads on the game thread, on the next frame.
using System;
using UnityEngine;

namespace GooglePlayGames.OurUtils
{
	public class PlayGamesHelperObject : MonoBehaviour
	{
		static PlayGamesHelperObject _instance;

		/// <summary>Makes the helper's GameObject (kept across scene loads) once.</summary>
		public static void CreateObject()
		{
			if (_instance != null) return;
			var go = new GameObject("PlayGames_QueueRunner");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<PlayGamesHelperObject>();
		}

		/// <summary>Queues the action for the game thread; it runs on the next frame. Safe to call from any thread.</summary>
		public static void RunOnGameThread(Action action)
		{
			if (action == null) throw new ArgumentNullException("action");
			StandInFrameQueue.Next(action);
		}

		void OnDestroy()
		{
			if (_instance == this) _instance = null;
		}
	}
}
