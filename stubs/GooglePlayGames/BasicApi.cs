// Stand-in for Google Play Games' GooglePlayGames.BasicApi and .Multiplayer types (status codes, leaderboard enums, player stats, participants, the real-time client).
namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes
	{
		Success = 0,
		SignInRequired = 4,
	}

	public enum LeaderboardCollection
	{
		Public = 1,
	}

	public enum LeaderboardTimeSpan
	{
		Daily = 1,
	}

	public class PlayerStats
	{
		public int NumberOfPurchases { get; internal set; }
		public float AvgSessonLength { get; internal set; }
		public int DaysSinceLastPlayed { get; internal set; }
		public int NumberOfSessions { get; internal set; }
		public float SessPercentile { get; internal set; }
		public float SpendPercentile { get; internal set; }
		public float ChurnProbability { get; internal set; }
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Participant
	{
		/// <summary>
		/// Both values stay null here because nothing sets them; the plugin's Participant takes
		/// them in its constructor.
		/// </summary>
		public string DisplayName { get; private set; }

		public string ParticipantId { get; private set; }
	}

	public interface IRealTimeMultiplayerClient
	{
		Participant GetSelf();
		Participant GetParticipant(string participantId);
	}
}
