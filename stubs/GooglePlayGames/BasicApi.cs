// Stand-in for Google Play Games' GooglePlayGames.BasicApi and .Multiplayer types (status codes, leaderboard enums, player stats, participants, the real-time client and listener).
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes
	{
		SuccessCached = -1,
		Success = 0,
		ServiceMissing = 1,
		ServiceVersionUpdateRequired = 2,
		ServiceDisabled = 3,
		SignInRequired = 4,
		InvalidAccount = 5,
		ResolutionRequired = 6,
		NetworkError = 7,
		InternalError = 8,
		ServiceInvalid = 9,
		DeveloperError = 10,
		LicenseCheckFailed = 11,
		Error = 13,
		Interrupted = 14,
		Timeout = 15,
		Canceled = 16,
		ApiNotConnected = 17,
		AuthApiInvalidCredentials = 3000,
		AuthApiAccessForbidden = 3001,
		AuthApiClientError = 3002,
		AuthApiServerError = 3003,
		AuthTokenError = 3004,
		AuthUrlResolution = 3005,
	}

	public enum LeaderboardCollection
	{
		Public = 1,
		Social = 2,
	}

	public enum LeaderboardTimeSpan
	{
		Daily = 1,
		Weekly = 2,
		AllTime = 3,
	}

	public class PlayerStats
	{
		public bool Valid { get; internal set; }
		public int NumberOfPurchases { get; internal set; }
		public float AvgSessonLength { get; internal set; }
		public int DaysSinceLastPlayed { get; internal set; }
		public int NumberOfSessions { get; internal set; }
		public float SessPercentile { get; internal set; }
		public float SpendPercentile { get; internal set; }
		public float SpendProbability { get; internal set; }
		public float ChurnProbability { get; internal set; }
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Participant
	{
		public enum ParticipantStatus { NotInvitedYet, Invited, Joined, Declined, Left, Finished, Unresponsive, Unknown }

		public Participant(string displayName, string participantId, ParticipantStatus status, bool connectedToRoom)
		{
			DisplayName = displayName;
			ParticipantId = participantId;
			Status = status;
			IsConnectedToRoom = connectedToRoom;
		}

		public string DisplayName { get; private set; }

		public string ParticipantId { get; private set; }

		public ParticipantStatus Status { get; private set; }

		public bool IsConnectedToRoom { get; private set; }

		public override string ToString() { return string.Format("[Participant: '{0}' (id {1}), status={2}, connected={3}]", DisplayName, ParticipantId, Status, IsConnectedToRoom); }
	}

	public interface RealTimeMultiplayerListener
	{
		void OnRoomSetupProgress(float percent);
		void OnRoomConnected(bool success);
		void OnLeftRoom();
		void OnParticipantLeft(Participant participant);
		void OnPeersConnected(string[] participantIds);
		void OnPeersDisconnected(string[] participantIds);
		void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
	}

	public interface IRealTimeMultiplayerClient
	{
		bool IsRoomConnected();
		Participant GetSelf();
		Participant GetParticipant(string participantId);
		List<Participant> GetConnectedParticipants();
		void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
		void AcceptFromInbox(RealTimeMultiplayerListener listener);
		void SendMessageToAll(bool reliable, byte[] data);
		void SendMessage(bool reliable, string participantId, byte[] data);
		void LeaveRoom();
	}
}
