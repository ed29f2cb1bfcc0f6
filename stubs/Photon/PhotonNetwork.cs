// Stand-in for Photon PUN's PhotonNetwork (and its NetworkingPeer): works offline; the local player is the master client of a room that only exists here, PUN's callbacks are sent as messages on the next frame. No connection is made while the device has no internet (Application.internetReachability). A player of another device joins the room only when the host's `partner` line brings one (JoinOtherPlayer); what is sent to Others reaches nobody.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Linq;
using UnityEngine;
using ExitGames.Client.Photon;

public class NetworkingPeer
{
	internal ClientState state = ClientState.PeerCreated;

	public ClientState State { get { StandInFrameQueue.CheckReset(); return state; } }
}

public static class PhotonNetwork
{
	public const int MAX_VIEW_IDS = 1000;

	public delegate void EventCallback(byte eventCode, object content, int senderId);

	/// <summary>Receives every event raised with RaiseEvent that reaches the local player.</summary>
	public static EventCallback OnEventCall;

	public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();

	static readonly PhotonPlayer _localPlayer = new PhotonPlayer(true, 1, string.Empty);
	static readonly Dictionary<int, PhotonView> _views = new Dictionary<int, PhotonView>();
	static readonly HashSet<int> _allocated = new HashSet<int>();
	static readonly Stopwatch _clock = Stopwatch.StartNew();
	static Room _room;
	static readonly List<PhotonPlayer> _others = new List<PhotonPlayer>();
	static bool _insideLobby;
	static bool _offlineMode;
	static int _lastAllocated;

	public static bool autoJoinLobby = true;
	public static bool autoCleanUpPlayerObjects = true;
	public static string gameVersion = string.Empty;

	static PhotonNetwork()
	{
		StandInFrameQueue.ResetDetected += _ResetState;
	}

	// The engine was reset (the app starts over): not connected, no room, no views, no listeners.
	static void _ResetState()
	{
		_room = null;
		_others.Clear();
		_insideLobby = false;
		_offlineMode = false;
		_views.Clear();
		_allocated.Clear();
		_lastAllocated = 0;
		OnEventCall = null;
		networkingPeer.state = ClientState.PeerCreated;
		_localPlayer.customProperties = new Hashtable();
	}

	public static PhotonPlayer player { get { return _localPlayer; } }

	public static PhotonPlayer masterClient { get { return inRoom ? _localPlayer : null; } }

	public static bool isMasterClient { get { StandInFrameQueue.CheckReset(); return _offlineMode || masterClient == _localPlayer; } }

	public static Room room { get { StandInFrameQueue.CheckReset(); return _room; } }

	public static bool inRoom { get { StandInFrameQueue.CheckReset(); return _room != null; } }

	public static bool insideLobby { get { StandInFrameQueue.CheckReset(); return _insideLobby; } }

	public static bool offlineMode
	{
		get { return _offlineMode; }
		set
		{
			StandInFrameQueue.CheckReset();
			if (value == _offlineMode) return;
			_offlineMode = value;
			if (value)
			{
				networkingPeer.state = ClientState.ConnectedToMaster;
				_SendToAllLater("OnConnectedToMaster");
			}
			else
			{
				_LeaveRoomNow();
				networkingPeer.state = ClientState.PeerCreated;
			}
		}
	}

	public static bool connected
	{
		get
		{
			StandInFrameQueue.CheckReset();
			if (_offlineMode) return true;
			var s = networkingPeer.state;
			return s != ClientState.PeerCreated && s != ClientState.Disconnected && s != ClientState.Uninitialized
				&& s != ClientState.ConnectingToNameServer && s != ClientState.ConnectingToMasterserver;
		}
	}

	public static bool connecting
	{
		get
		{
			var s = networkingPeer.state;
			return s == ClientState.ConnectingToNameServer || s == ClientState.ConnectingToMasterserver || s == ClientState.Authenticating;
		}
	}

	public static bool connectedAndReady
	{
		get
		{
			StandInFrameQueue.CheckReset();
			if (_offlineMode) return true;
			var s = networkingPeer.state;
			return s == ClientState.ConnectedToMaster || s == ClientState.JoinedLobby || s == ClientState.Joined;
		}
	}

	public static PhotonPlayer[] playerList { get { return inRoom ? new[] { _localPlayer }.Concat(_others).ToArray() : new PhotonPlayer[0]; } }

	/// <summary>Stand-in only: a player of another device joins the room (OnPhotonPlayerConnected on the next frame); null when not in a room.</summary>
	public static PhotonPlayer JoinOtherPlayer(string name)
	{
		if (!inRoom) return null;
		var player = new PhotonPlayer(false, _localPlayer.ID + 1 + _others.Count, name);
		_others.Add(player);
		_SendToAllLater("OnPhotonPlayerConnected", player);
		return player;
	}

	/// <summary>Stand-in only: the player of another device leaves the room (OnPhotonPlayerDisconnected on the next frame); false when it is not in it.</summary>
	public static bool LeaveOtherPlayer(PhotonPlayer player)
	{
		if (!_others.Remove(player)) return false;
		_SendToAllLater("OnPhotonPlayerDisconnected", player);
		return true;
	}

	public static int ServerTimestamp { get { return (int)_clock.ElapsedMilliseconds; } }

	/// <summary>Round-trip time in milliseconds: nothing travels, so 0.</summary>
	public static int GetPing() { return 0; }

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (!string.IsNullOrEmpty(gameVersion)) PhotonNetwork.gameVersion = gameVersion;
		return _Connect();
	}

	static bool _Connect()
	{
		StandInFrameQueue.CheckReset();
		if (_offlineMode) return false;
		var s = networkingPeer.state;
		if (s != ClientState.PeerCreated && s != ClientState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + s);
			return false;
		}
		networkingPeer.state = ClientState.ConnectingToMasterserver;
		_Later(() =>
		{
			if (networkingPeer.state != ClientState.ConnectingToMasterserver) return;
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				networkingPeer.state = ClientState.Disconnected;
				_SendToAll("OnFailedToConnectToPhoton");
				return;
			}
			networkingPeer.state = ClientState.ConnectedToMaster;
			_SendToAll("OnConnectedToPhoton");
			_OnMaster();
		});
		return true;
	}

	// On the master server: joins the lobby automatically when autoJoinLobby is set, as PUN does.
	static void _OnMaster()
	{
		if (autoJoinLobby)
		{
			_insideLobby = true;
			networkingPeer.state = ClientState.JoinedLobby;
			_SendToAll("OnJoinedLobby");
		}
		else
		{
			_SendToAll("OnConnectedToMaster");
		}
	}

	public static bool JoinLobby()
	{
		return JoinLobby(null);
	}

	public static bool JoinLobby(TypedLobby typedLobby)
	{
		StandInFrameQueue.CheckReset();
		if (!connected || inRoom) return false;
		_Later(() =>
		{
			if (!connected || inRoom) return;
			_insideLobby = true;
			networkingPeer.state = ClientState.JoinedLobby;
			_SendToAll("OnJoinedLobby");
		});
		return true;
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!_CanJoin("CreateRoom")) return false;
		_Later(() => _EnterRoom(roomName, roomOptions, true));
		return true;
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!_CanJoin("JoinOrCreateRoom")) return false;
		if (string.IsNullOrEmpty(roomName))
		{
			Debug.LogError("JoinOrCreateRoom failed. A roomname is required. If you don't know one, how will you join?");
			return false;
		}
		// No room of that name exists anywhere (other players' rooms can't be reached offline), so it is created.
		_Later(() => _EnterRoom(roomName, roomOptions, true));
		return true;
	}

	/// <summary>Joins a random open room. Offline mode makes a room at once; otherwise no other room can be found and OnPhotonRandomJoinFailed is sent.</summary>
	public static bool JoinRandomRoom()
	{
		return JoinRandomRoom(null, 0);
	}

	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		if (!_CanJoin("JoinRandomRoom")) return false;
		if (_offlineMode)
		{
			_Later(() => _EnterRoom("offline room", null, false));
			return true;
		}
		_Later(() => _SendToAll("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" }));
		return true;
	}

	static bool _CanJoin(string what)
	{
		StandInFrameQueue.CheckReset();
		if (inRoom)
		{
			Debug.LogError(what + " failed. Client is already in a room.");
			return false;
		}
		if (!connectedAndReady)
		{
			Debug.LogError(what + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
			return false;
		}
		return true;
	}

	static void _EnterRoom(string roomName, RoomOptions options, bool created)
	{
		if (inRoom || !connectedAndReady) return;
		_room = new Room(string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName, options);
		_insideLobby = false;
		networkingPeer.state = ClientState.Joined;
		if (created) _SendToAll("OnCreatedRoom");
		_SendToAll("OnJoinedRoom");
	}

	/// <summary>Leaves the room: OnLeftRoom on the next frame, then back on the master server (and lobby).</summary>
	public static bool LeaveRoom()
	{
		StandInFrameQueue.CheckReset();
		if (!inRoom)
		{
			Debug.LogWarning("PhotonNetwork.LeaveRoom() called, while not in a room.");
			return false;
		}
		networkingPeer.state = ClientState.Leaving;
		_Later(() =>
		{
			if (!inRoom) return;
			_LeaveRoomNow();
			_SendToAll("OnLeftRoom");
			if (_offlineMode) return;
			networkingPeer.state = ClientState.ConnectedToMaster;
			_OnMaster();
		});
		return true;
	}

	static void _LeaveRoomNow()
	{
		if (_room == null) return;
		if (autoCleanUpPlayerObjects)
		{
			foreach (var view in _views.Values.ToArray())
			{
				if (view != null && !view.isSceneView && view.instantiationId > 0) UnityEngine.Object.Destroy(view.gameObject);
			}
		}
		_room = null;
		_others.Clear();
	}

	public static void Disconnect()
	{
		StandInFrameQueue.CheckReset();
		if (_offlineMode)
		{
			_offlineMode = false;
			_LeaveRoomNow();
			networkingPeer.state = ClientState.Disconnected;
			_SendToAllLater("OnDisconnectedFromPhoton");
			return;
		}
		var s = networkingPeer.state;
		if (s == ClientState.PeerCreated || s == ClientState.Disconnected) return;
		networkingPeer.state = ClientState.Disconnecting;
		_Later(() =>
		{
			if (inRoom)
			{
				_LeaveRoomNow();
				_SendToAll("OnLeftRoom");
			}
			_insideLobby = false;
			networkingPeer.state = ClientState.Disconnected;
			_SendToAll("OnDisconnectedFromPhoton");
		});
	}

	/// <summary>Makes the prefab from Resources here, with a PhotonView owned by the local player and a new view id.</summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		return Instantiate(prefabName, position, rotation, group, null);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		StandInFrameQueue.CheckReset();
		var prefab = Resources.Load<GameObject>(prefabName);
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		var go = UnityEngine.Object.Instantiate(prefab, position, rotation) as GameObject;
		var views = go.GetComponentsInChildren<PhotonView>(true);
		if (views.Length == 0) views = new[] { go.AddComponent<PhotonView>() };
		int instantiationId = 0;
		foreach (var view in views)
		{
			view.viewID = 0;
			view.ownerId = _localPlayer.ID;
			view.viewID = AllocateViewID();
			if (instantiationId == 0) instantiationId = view.viewID;
			view.instantiationId = instantiationId;
		}
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(_localPlayer, ServerTimestamp, views[0]), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null) return;
		foreach (var view in targetGo.GetComponentsInChildren<PhotonView>(true))
		{
			if (view.viewID != 0) UnAllocateViewID(view.viewID);
			_UnregisterView(view);
		}
		UnityEngine.Object.Destroy(targetGo);
	}

	/// <summary>Reserves a view id of the local player (actor * MAX_VIEW_IDS + n).</summary>
	public static int AllocateViewID()
	{
		int first = _localPlayer.ID * MAX_VIEW_IDS;
		for (int n = 1; n < MAX_VIEW_IDS; n++)
		{
			int candidate = first + (_lastAllocated - 1 + n + (MAX_VIEW_IDS - 1)) % (MAX_VIEW_IDS - 1) + 1;
			if (!_allocated.Contains(candidate) && !_views.ContainsKey(candidate))
			{
				_allocated.Add(candidate);
				_lastAllocated = candidate - first;
				return candidate;
			}
		}
		throw new Exception(string.Format("AllocateViewID() failed. User {0} is out of viewIDs. It seems all available are in use.", _localPlayer.ID));
	}

	public static void UnAllocateViewID(int viewID)
	{
		_allocated.Remove(viewID);
		PhotonView view;
		if (_views.TryGetValue(viewID, out view) && view == null) _views.Remove(viewID);
	}

	/// <summary>Raises an event: it reaches OnEventCall here when the receivers include the local player (All, MasterClient, or target actors naming it); for Others it reaches nobody.</summary>
	public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
	{
		if (!inRoom || eventCode >= 200)
		{
			Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if your are in a Room and the eventCode must be less than 200 (0..199).");
			return false;
		}
		if (options == null) options = RaiseEventOptions.Default;
		bool toMe;
		if (options.TargetActors != null) toMe = options.TargetActors.Contains(_localPlayer.ID);
		else if (options.Receivers == ReceiverGroup.All) toMe = true;
		else if (options.Receivers == ReceiverGroup.MasterClient) toMe = isMasterClient;
		else toMe = false;
		if (toMe && OnEventCall != null)
		{
			OnEventCall(eventCode, eventContent, _localPlayer.ID);
		}
		return true;
	}

	public static void SetPlayerCustomProperties(Hashtable customProperties)
	{
		if (customProperties == null)
		{
			_localPlayer.customProperties = new Hashtable();
			return;
		}
		_localPlayer.SetCustomProperties(customProperties);
	}

	internal static void _RegisterView(PhotonView view)
	{
		_views[view.viewID] = view;
	}

	internal static void _UnregisterView(PhotonView view)
	{
		PhotonView known;
		if (view.viewID != 0 && _views.TryGetValue(view.viewID, out known) && ReferenceEquals(known, view)) _views.Remove(view.viewID);
	}

	internal static PhotonView _FindView(int viewID)
	{
		PhotonView view;
		if (_views.TryGetValue(viewID, out view))
		{
			if (view != null) return view;
			_views.Remove(viewID);
		}
		return null;
	}

	static void _Later(Action action)
	{
		StandInFrameQueue.Next(action);
	}

	internal static void _SendToAllLater(string methodName, object parameter = null)
	{
		_Later(() => _SendToAll(methodName, parameter));
	}

	/// <summary>Sends a PUN callback as a message to every active GameObject that has a MonoBehaviour, once per GameObject.</summary>
	internal static void _SendToAll(string methodName, object parameter = null)
	{
		var done = new HashSet<GameObject>();
		foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
		{
			if (behaviour == null) continue;
			var go = behaviour.gameObject;
			if (!done.Add(go)) continue;
			if (parameter == null) go.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
			else go.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}
	}
}
