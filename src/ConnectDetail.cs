/*
 * Holds one real-time multiplayer participant's id, reported CPU time, level, ping and role, which
 * starts as UNKNOW. The participant object and the local player's identity are fetched again from
 * the Google Play Games real-time client on every call rather than stored.
 */
using UnityEngine;
using GooglePlayGames.BasicApi.Multiplayer;

public class ConnectDetail
{
	public enum GameVariant
	{
		RIVALRY_RAСE
	}
	
	public enum GameRole
	{
		UNKNOW,
		PRIMARY,
		SECONDARY
	}
	
	public string participantId;
	public long cpuTime;
	public GameRole role;
	public int level;
	public float ping;

	public ConnectDetail(string participantId, long cpuTime, int level)
	{
		this.participantId = participantId;
		this.cpuTime = cpuTime;
		this.level = level;
		this.role = GameRole.UNKNOW;
	}

	public Participant GetParticipant()
	{
		return GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetParticipant(participantId);
	}

	//Объект является мной(локально)
	public bool isSelf
	{
		get { return this.GetParticipant().ParticipantId == GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId; }
	}
}
