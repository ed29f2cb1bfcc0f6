/*
 * Connect records the room and sets a wait flag, then reaches the lobby by the shortest route: at
 * once when already inside it, by joining when connected, or by connecting first and joining from
 * OnConnectedToMaster. A failed random join creates a room with the subclass's GetRoomOptions. On
 * joining a room, the player's properties are reset to GetPlayerInfo and every player in it is
 * reported through OnAddPlayer. Each frame runs the base update, then the shared InvokeTimer, then
 * OnUpdate.
 */
using UnityEngine;

/// <summary>
/// Photon side of the network managers (the base GameNetworkManager is written for): connects to
/// the Photon lobby and a room, and turns Photon's callbacks into the overridable
/// OnJoinedLobby/OnLeftRoom/OnAddPlayer/OnRemovePlayer/OnSwitchMaster/OnError and a per-frame
/// OnUpdate. It stays a NetworkManager so isSelectNetwork is shared with the old generation; the
/// Google Play Games members answer "not activated".
/// </summary>
public abstract class PhotonNetworkManager : NetworkManager
{
    protected const string _PREFIX = "[PHOTON]: ";
    protected const string _VERSION = "1";
    protected string _room;
    protected InvokeTimer _timer = new InvokeTimer();
    private PhotonView _photonView;

    public PhotonView photonView
    {
        get
        {
            // The component is looked up on first use and cached; without a PhotonView this stays
            // null and the lookup repeats on each access.
            if (_photonView == null)
            {
                _photonView = GetComponent<PhotonView>();
            }
            return _photonView;
        }
    }

    public bool isConnectToRoom { get { return PhotonNetwork.inRoom; } }
    /// <summary>
    /// Also true after connecting while a Connect call is still waiting for its room, for example
    /// while sitting in the lobby.
    /// </summary>
    public bool isConnecting { get { return PhotonNetwork.connecting || (PhotonNetwork.connected && !PhotonNetwork.inRoom && _isWaitRoom); } }
    /// <summary>
    /// Round trip to the Photon server in seconds.
    /// </summary>
    public float ping { get { return PhotonNetwork.connected ? PhotonNetwork.GetPing() / 1000f : 0f; } }

    /// <summary>
    /// Set by Connect. Cleared by a joined room, Disconnect, DisconnectRoom and the
    /// connection-failure callbacks. OnConnectedToMaster and isConnecting read it.
    /// </summary>
    private bool _isWaitRoom;

    public virtual void Connect(string room)
    {
        _room = room;
        _isWaitRoom = true;
        // A null room is logged as "random".
        Debug.Log(_PREFIX + "Connect: " + (room ?? "random"));
        // Only the first branch calls OnJoinedLobby here; the others reach it later through
        // Photon's callbacks, or report an error when ConnectUsingSettings refuses to start.
        if (PhotonNetwork.insideLobby)
        {
            OnJoinedLobby();
        }
        else if (PhotonNetwork.connected)
        {
            PhotonNetwork.JoinLobby();
        }
        else if (!PhotonNetwork.ConnectUsingSettings(_VERSION))
        {
            OnError("[FTC] Connect failed");
        }
    }

    public virtual void Disconnect()
    {
        _isWaitRoom = false;
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }
    }

    public virtual void DisconnectRoom()
    {
        _isWaitRoom = false;
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
    }

    protected virtual RoomOptions GetRoomOptions()
    {
        return new RoomOptions();
    }

    protected virtual ExitGames.Client.Photon.Hashtable GetPlayerInfo()
    {
        return new ExitGames.Client.Photon.Hashtable();
    }

    protected override void Update()
    {
        base.Update();
        // The timer runs after the base update and before the subclass's OnUpdate, so OnUpdate
        // sees this frame's timer calls already done.
        _timer.Update();
        OnUpdate();
    }

    protected virtual void OnUpdate()
    {
    }

    #region Overridable callbacks
    public virtual void OnJoinedLobby()
    {
        Debug.Log(_PREFIX + "OnJoinedLobby");
    }

    public virtual void OnLeftRoom()
    {
        Debug.Log(_PREFIX + "OnLeftRoom");
    }

    public virtual void OnAddPlayer(PhotonPlayer player)
    {
    }

    public virtual void OnRemovePlayer(int id)
    {
    }

    public virtual void OnSwitchMaster(PhotonPlayer newMasterClient)
    {
    }

    public virtual void OnError(string code)
    {
        Debug.Log(_PREFIX + "Error: " + code);
    }
    #endregion

    #region Photon callbacks
    void OnConnectedToMaster()
    {
        // A plain reconnection without a pending Connect stays out of the lobby.
        if (_isWaitRoom && !PhotonNetwork.insideLobby)
        {
            PhotonNetwork.JoinLobby();
        }
    }

    void OnJoinedRoom()
    {
        _isWaitRoom = false;
        Debug.Log(_PREFIX + "OnJoinedRoom: " + PhotonNetwork.room.name);
        // A new room starts from this player's info alone: what an earlier room shared (ready,
        // loaded, paused) is dropped.
        PhotonNetwork.SetPlayerCustomProperties(null);
        // Set after the clearing call, so only this manager's player info remains.
        PhotonNetwork.SetPlayerCustomProperties(GetPlayerInfo());
        // The player list includes this player and those already in the room; later arrivals come
        // through OnPhotonPlayerConnected.
        foreach (PhotonPlayer p in PhotonNetwork.playerList)
        {
            OnAddPlayer(p);
        }
    }

    void OnPhotonRandomJoinFailed()
    {
        // A null name lets the Photon server name the new room.
        PhotonNetwork.CreateRoom(null, GetRoomOptions(), TypedLobby.Default);
    }

    void OnPhotonCreateRoomFailed()
    {
        OnError("[CRF] Create room failed");
    }

    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        OnAddPlayer(player);
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        // Only the ID is passed on.
        OnRemovePlayer(player.ID);
    }

    void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        OnSwitchMaster(newMasterClient);
    }

    void OnFailedToConnectToPhoton()
    {
        _isWaitRoom = false;
        OnError("[FTC] Failed to connect");
    }

    void OnConnectionFail()
    {
        _isWaitRoom = false;
        OnError("[CF] Connection failed");
    }
    #endregion

    #region Google Play Games members (never activated here)
    public override void Activated() { }
    public override void Deactivated() { }
    public override void SendAsPrimary(NetData netData) { }
    public override void SendTo(NetData netData, string id) { }
    public override void Send(NetData netData) { }
    public override void SendToPrimary(NetData netData) { }
    public override bool isActivatedNetwork { get { return false; } }
    public override string[] GetIds() { return new string[0]; }
    /// <summary>
    /// The Photon player ID as a string, so code that keys players by string ids works unchanged;
    /// it is empty without a local player.
    /// </summary>
    public override string GetSelfId() { return PhotonNetwork.player != null ? PhotonNetwork.player.ID.ToString() : string.Empty; }
    protected override NetSession _GetSelfNetSession() { return new NetSession(System.DateTime.UtcNow.Ticks, 0); }
    #endregion
}
