// Stand-in for Photon PUN's small types (targets, options, players, rooms, lobbies, states, causes): plain data for the offline stand-in.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum ReceiverGroup : byte { Others = 0, All = 1, MasterClient = 2 }

public enum EventCaching : byte { DoNotCache = 0, MergeCache = 1, ReplaceCache = 2, RemoveCache = 3, AddToRoomCache = 4, AddToRoomCacheGlobal = 5, RemoveFromRoomCache = 6, RemoveFromRoomCacheForActorsLeft = 7 }

public enum LobbyType : byte { Default = 0, SqlLobby = 2, AsyncRandomLobby = 3 }

public enum ClientState
{
	Uninitialized, PeerCreated, Queued, Authenticated, JoinedLobby, DisconnectingFromMasterserver,
	ConnectingToGameserver, ConnectedToGameserver, Joining, Joined, Leaving, DisconnectingFromGameserver,
	ConnectingToMasterserver, QueuedComingFromGameserver, Disconnecting, Disconnected, ConnectedToMaster,
	ConnectingToNameServer, ConnectedToNameServer, DisconnectingFromNameServer, Authenticating
}

public enum DisconnectCause
{
	ExceptionOnConnect, SecurityExceptionOnConnect, TimeoutDisconnect, InternalReceiveException,
	DisconnectByServer, DisconnectByServerLogic, DisconnectByServerUserLimit, Exception,
	InvalidRegion, MaxCcuReached, InvalidAuthentication, AuthenticationTicketExpired, DisconnectByClientTimeout
}

/// <summary>Marks a method that PhotonView.RPC may call by name.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class RaiseEventOptions
{
	public static readonly RaiseEventOptions Default = new RaiseEventOptions();

	public EventCaching CachingOption;
	public byte InterestGroup;
	public int[] TargetActors;
	public ReceiverGroup Receivers;
	public byte SequenceChannel;
	public bool ForwardToWebhook;
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();

	public string name;
	public LobbyType type;

	public TypedLobby() { name = string.Empty; type = LobbyType.Default; }

	public TypedLobby(string name, LobbyType type) { this.name = name; this.type = type; }

	public bool IsDefault { get { return string.IsNullOrEmpty(name) && type == LobbyType.Default; } }

	public override string ToString() { return string.Format("lobby '{0}'[{1}]", name, type); }
}

public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	public byte maxPlayers;
	public bool cleanupCacheOnLeave = true;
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

	public string userId { get; internal set; }

	public bool isInactive { get { return false; } }

	public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }

	public Hashtable customProperties { get; internal set; }

	public Hashtable allProperties
	{
		get
		{
			var all = (Hashtable)customProperties.Clone();
			all[(byte)255] = name;
			return all;
		}
	}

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

	public PhotonPlayer Get(int id) { return PhotonNetwork._FindPlayer(id); }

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

	public bool removedFromList { get; internal set; }

	public Hashtable customProperties { get { return customPropertiesField; } }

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

	public int maxPlayers
	{
		get { return maxPlayersField; }
		set { maxPlayersField = (byte)value; }
	}

	public override int playerCount
	{
		get { return PhotonNetwork.playerList.Length; }
		set { }
	}

	public string[] propertiesListedInLobby { get; set; }

	public int masterClientId { get { return PhotonNetwork.masterClient != null ? PhotonNetwork.masterClient.ID : 0; } }

	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null) return;
		if (expectedValues != null)
		{
			foreach (var pair in expectedValues)
			{
				if (!Equals(customPropertiesField[pair.Key], pair.Value)) return;
			}
		}
		var changed = new Hashtable();
		foreach (var pair in propertiesToSet)
		{
			if (!(pair.Key is string)) continue;
			if (pair.Value == null) customPropertiesField.Remove(pair.Key);
			else customPropertiesField[pair.Key] = pair.Value;
			changed[pair.Key] = pair.Value;
		}
		if (changed.Count > 0)
		{
			PhotonNetwork._SendToAllLater("OnPhotonCustomRoomPropertiesChanged", changed);
		}
	}

	public void SetPropertiesListedInLobby(string[] propsListedInLobby) { propertiesListedInLobby = propsListedInLobby ?? new string[0]; }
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

/// <summary>Values written by the owner of a view and read by the others; offline nothing is sent, but a stream can be filled and read back.</summary>
public class PhotonStream
{
	readonly bool _write;
	readonly Queue<object> _data = new Queue<object>();

	public PhotonStream(bool write, object[] incomingData)
	{
		_write = write;
		if (incomingData != null) foreach (var o in incomingData) _data.Enqueue(o);
	}

	public bool isWriting { get { return _write; } }

	public bool isReading { get { return !_write; } }

	public int Count { get { return _data.Count; } }

	public void SendNext(object obj)
	{
		if (_write) _data.Enqueue(obj);
	}

	public object ReceiveNext()
	{
		if (_write || _data.Count == 0) return null;
		return _data.Dequeue();
	}

	public object[] ToArray() { return _data.ToArray(); }
}
