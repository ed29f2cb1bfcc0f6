// Stand-in for Photon PUN's small types (targets, options, players, rooms, lobbies, states): plain data for the offline stand-in.
using System;
using ExitGames.Client.Photon;

/// <summary>
/// Plain data types for the offline networking: a player's properties are merged locally and, in a
/// room, the change is announced a frame later, and a room's player count is always read from
/// PhotonNetwork.playerList.
/// </summary>
public enum PhotonTargets { Others, MasterClient, OthersBuffered, AllViaServer }

public enum ReceiverGroup : byte { Others = 0, All = 1, MasterClient = 2 }

public enum EventCaching : byte { DoNotCache = 0 }

public enum LobbyType : byte { Default = 0 }

public enum ClientState
{
	Uninitialized, PeerCreated, JoinedLobby,
	Joined, Leaving,
	ConnectingToMasterserver, Disconnecting, Disconnected, ConnectedToMaster,
	ConnectingToNameServer, Authenticating
}

/// <summary>Marks a method that PhotonView.RPC may call by name.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class RaiseEventOptions
{
	public static readonly RaiseEventOptions Default = new RaiseEventOptions();

	public EventCaching CachingOption;
	public int[] TargetActors;
	public ReceiverGroup Receivers;
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();

	public string name;
	public LobbyType type;

	public TypedLobby() { name = string.Empty; type = LobbyType.Default; }

	public override string ToString() { return string.Format("lobby '{0}'[{1}]", name, type); }
}

public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	public byte maxPlayers;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby = new string[0];
}

public class PhotonPlayer
{
	readonly int _id;
	readonly bool _isLocal;
	string _name = string.Empty;

	public PhotonPlayer(bool isLocal, int actorID, string name)
	{
		_isLocal = isLocal;
		_id = actorID;
		_name = name ?? string.Empty;
		customProperties = new Hashtable();
	}

	public int ID { get { return _id; } }

	public bool isLocal { get { return _isLocal; } }

	public string name
	{
		get { return _name; }
		set { _name = value ?? string.Empty; }
	}

	public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }

	public Hashtable customProperties { get; internal set; }

	/// <summary>Merges the given keys into the player's properties (a null value removes a key); in a room the change is announced with OnPhotonPlayerPropertiesChanged.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null) return;
		if (expectedValues != null)
		{
			foreach (var pair in expectedValues)
			{
				if (!Equals(customProperties[pair.Key], pair.Value)) return;
			}
		}
		var changed = new Hashtable();
		foreach (var pair in propertiesToSet)
		{
			if (!(pair.Key is string)) continue;
			if (pair.Value == null) customProperties.Remove(pair.Key);
			else customProperties[pair.Key] = pair.Value;
			changed[pair.Key] = pair.Value;
		}
		if (changed.Count > 0 && PhotonNetwork.inRoom)
		{
			PhotonNetwork._SendToAllLater("OnPhotonPlayerPropertiesChanged", new object[] { this, changed });
		}
	}

	public override string ToString() { return string.Format("#{0:00} '{1}'{2}", ID, name, isMasterClient ? "(master)" : ""); }
}

public class RoomInfo
{
	protected string nameField;
	protected byte maxPlayersField;
	protected bool openField = true;
	protected bool visibleField = true;
	protected Hashtable customPropertiesField = new Hashtable();

	public string name { get { return nameField; } }

	public virtual int playerCount { get; set; }

	public override string ToString() { return string.Format("Room: '{0}' {1}/{2} open: {3} visible: {4}", nameField, playerCount, maxPlayersField, openField, visibleField); }
}

public class Room : RoomInfo
{
	internal Room(string roomName, RoomOptions options)
	{
		nameField = roomName;
		if (options != null)
		{
			maxPlayersField = options.maxPlayers;
			openField = options.isOpen;
			visibleField = options.isVisible;
			if (options.customRoomProperties != null)
			{
				foreach (var pair in options.customRoomProperties) customPropertiesField[pair.Key] = pair.Value;
			}
			propertiesListedInLobby = options.customRoomPropertiesForLobby ?? new string[0];
		}
	}

	public bool open
	{
		get { return openField; }
		set { openField = value; }
	}

	public bool visible
	{
		get { return visibleField; }
		set { visibleField = value; }
	}

	public override int playerCount
	{
		get { return PhotonNetwork.playerList.Length; }
		set { }
	}

	public string[] propertiesListedInLobby { get; set; }
}

public struct PhotonMessageInfo
{
	readonly int _timeInt;
	public readonly PhotonPlayer sender;
	public readonly PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer player, int timestamp, PhotonView view)
	{
		sender = player;
		_timeInt = timestamp;
		photonView = view;
	}

	public double timestamp { get { return (uint)_timeInt / 1000.0; } }

	public override string ToString() { return string.Format("[PhotonMessageInfo: Sender='{0}' Senttime={1}]", sender, timestamp); }
}
