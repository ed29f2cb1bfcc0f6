/*
 * Runs a Photon co-op session frame by frame. Connect or PreLocalConnect set the mode, and the
 * lobby callback joins a room. Join and leave callbacks maintain _players and a queue of pending
 * connect notices, which OnUpdate turns into events while it tracks readiness and runs the
 * begin-game handshake. _UpdateGameLogic runs each online frame: it syncs control locks, asks
 * partners for clone recovery and holds time at zero while any player is paused. Clear resets all
 * session state.
 */
using System.Linq;
using UnityEngine;

// Методы работы с сетью, непосредственной относящиеся к игровой логике.
public partial class GameNetworkManager
{
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
    {
        return PhotonNetwork.Instantiate(prefabName, position, rotation, 0);
    }

    public static void Destroy(GameObject go)
    {
        PhotonNetwork.Destroy(go);
    }

    /// <summary>
    /// Online mode. A null room means OnJoinedLobby joins any open room, and _playerCount later
    /// caps the room size.
    /// </summary>
    public void Connect(GameType type, int player, string room = null)
    {
        _playerCount = player;
        _type = type;
        _isModeLocal = false;
        _isCallBeginGame = false;
        Connect(room);
        _ConnectInit();
    }

    /// <summary>
    /// Local mode joins a room named after the Wi-Fi access point, so devices on one network meet
    /// in the same room.
    /// </summary>
    public void PreLocalConnect(GameType type, int player)
    {
        _playerCount = player;
        _type = type;
        _isModeLocal = true;
        _isCallBeginGame = false;
        Connect(null);
        _ConnectInit();
    }

    public override void Disconnect()
    {
        base.Disconnect();
        Clear();
    }

    public override void DisconnectRoom()
    {
        base.DisconnectRoom();
        Clear();
    }

    public void BeginGame()
    {
        // Does nothing until OnUpdate marks the session ready. It closes the room to newcomers,
        // sets _isTryBeginGame to start the load handshake, and sets _isCallBeginGame so a later
        // partner-loss popup leads to a restart.
        if (_isReady)
        {
            Reference.storage.Save();
            Reference.app.LoadNetGameAndWait();
            CloseForNewPlayerRoom(true);
            _isTryBeginGame = true;
            _isCallBeginGame = true;

            if (Reference.mess != null)
            {
                // This check stops repeated BeginGame calls from adding the handler twice and
                // sending two death RPCs per clone.
                if (!Reference.mess.IsListen(GameEvent.CLONE_DIE, _CloneDie_Event))
                {
                    Reference.mess.Listen(GameEvent.CLONE_DIE, _CloneDie_Event);
                }
            }
        }
    }

    public void ShutDown()
    {
        _Error_ShutDown();
    }

    public ulong GetLongRandom()
    {
        // Eight random bytes cover the full ulong range, read in the platform's byte order.
        byte[] bytes = new byte[8];
        _rand.NextBytes(bytes);
        return System.BitConverter.ToUInt64(bytes, 0);
    }

    public string GetLocalRoomName()
    {
        // For example, a BSSID of 12:34:56:78:9a:bc gives the room name 123456789abc.
        return ZenmeNix.AndroidTools.GetWifiInfo().bssid.Replace(":", string.Empty);
    }

    public void Clear()
    {
        // Disconnect, DisconnectRoom and OnLeftRoom call this. It drops all players and pending
        // notices and returns every flag, _isError included, to its pre-connect value.
        Debug.Log(_PREFIX + nameof(Clear));
        _sendToConnect.Clear();
        _players.Clear();

        _isReady = false;
        _isTryBeginGame = false;
        _isTryRpcBeginGame = false;
        _isOtherPlayerPauseExists = false;
        _isOtherMessagePlayerPauseExists = false;
        _isOtherSendRecoveryPersona = false;
        _playerCount = 0;
        _isError = false;
        _isForcePause = false;
        _isModeLocal = false;

        isSpectateMode = false;

        Touchable.LockByPlayerAll();
    }

    // Override.
    public override void OnJoinedLobby()
    {
        base.OnJoinedLobby();

        // Local mode always joins or creates the Wi-Fi named room. Online mode joins a random room
        // when no name was given, and otherwise joins or creates the named one, sized by
        // GetRoomOptions.
        if (_isModeLocal)
        {
            Debug.Log(_PREFIX + "Start JoinOrCreateRoom: " + GetLocalRoomName());
            PhotonNetwork.JoinOrCreateRoom(GetLocalRoomName(), GetRoomOptions(), TypedLobby.Default);
        }
        else
        {
            if (_room == null)
            {
                PhotonNetwork.JoinRandomRoom();
            }
            else
            {
                PhotonNetwork.JoinOrCreateRoom(_room, GetRoomOptions(), TypedLobby.Default);
            }
        }
    }

    public override void OnLeftRoom()
    {
        base.OnLeftRoom();
        Clear();
    }

    public void CloseForNewPlayerRoom(bool isClose)
    {
        // Both flags change together: a hidden room drops out of random matchmaking, and a closed
        // room refuses joins.
        PhotonNetwork.room.visible = !isClose;
        PhotonNetwork.room.open = !isClose;
    }

    public override void OnAddPlayer(PhotonPlayer player)
    {
        // The new player is queued in _sendToConnect, and OnUpdate raises the connect event once
        // the player reports isInit. The master then gives the player the lowest free group.
        _players.Add(new PlayerInfo(this, player));
        _sendToConnect.Add(_players.First(p => p.photonPlayer == player));
        _RefreshGroup();
        Debug.Log(_PREFIX + string.Format("OnAddPlayer: {0}", player.ID));
    }

    public override void OnRemovePlayer(int id)
    {
        // The event fires before removal, so handlers still get the leaving player's info. While a
        // handler is attached, the id must be in _players, because First throws otherwise.
        if (_isModeLocal)
        {
            if (onLocalDisconnet != null)
            {
                onLocalDisconnet(_players.First(p => p.id == id));
            }
        }
        else
        {
            if (onDisconnect != null)
            {
                onDisconnect.Invoke(_players.First(p => p.id == id));
            }
        }

        _players.RemoveAll(p => p.id == id);
        Debug.Log(_PREFIX + string.Format("OnRemovePlayer: {0}", id));
    }

    public override void OnError(string code)
    {
        if (onError != null)
        {
            onError(code);
        }
    }

    public override void OnSwitchMaster(PhotonPlayer newMasterClient)
    {
        // In online mode a master change means the partner left. It is reported with the [MCD]
        // prefix, which _ERROR treats as partner loss.
        if (onError != null && !isModeLocal)
        {
            onError("[MCD] Master client disconnected");
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _view = this.GetComponent<PhotonView>();
        _rand = new System.Random();
        PhotonNetwork.OnEventCall += _OnEventCall;
        onError += _ERROR;
    }

    protected override void OnUpdate()
    {
        if (_isModeLocal)
        {
            if (_sendToConnect.Count > 0)
            {
                if (onLocalConnet != null)
                {
                    foreach (var p in _sendToConnect)
                    {
                        if (p.isInit)
                        {
                            onLocalConnet(p);
                        }
                    }
                }

                _sendToConnect.RemoveAll(p => p.isInit);
            }
        }
        else
        {
            if (!_isReady)
            {
                // Readiness needs at least two players, all initialized. Once set, it stays true
                // until Clear.
                if (_players.Count >= 2)
                {
                    _isReady = _players.All(p => p.isInit);

                    if (_isReady)
                    {
                        Debug.Log(_PREFIX + "Ready. Players: " + _players.Count);
                    }
                }
            }

            // After readiness, dropping below two players counts as partner loss and goes to
            // _ERROR.
            if (_isReady && _players.Count < 2 && !isModeLocal && onError != null)
            {
                onError("[APAD] All players are disconnected");
            }

            // Uninitialized players stay queued and are retried next frame. Initialized ones get
            // one notice and are removed.
            if (_sendToConnect.Count > 0)
            {
                if (onConnect != null)
                {
                    foreach (var p in _sendToConnect)
                    {
                        if (p.isInit)
                        {
                            onConnect(p);
                        }
                    }
                }

                _sendToConnect.RemoveAll(p => p.isInit);
            }

            // Phase one of the begin handshake. The local player is marked loaded once the Floor
            // generation stream has chunks. When every player has loaded, phase two starts: the
            // loader is pulsed and the local player is marked as waiting.
            if (_isTryBeginGame)
            {
                GenerationStream stream = Reference.gen.GetStream("Floor");

                if (stream != null && !stream.isChunkEmpty)
                {
                    PlayerInfo info = local.Value;

                    if (!info.isLoadedChunk)
                    {
                        info.isLoadedChunk = true;
                    }
                }

                if (_players.All(p => p.isLoadedChunk))
                {
                    var info = local.Value;
                    _isTryBeginGame = false;
                    _isTryRpcBeginGame = true;
                    Reference.app.PulseLoadNetGame();
                    info.isLoadedAndWaitOther = true;
                }
            }
            else if (isMaster && _isTryRpcBeginGame)
            {
                // Phase two runs on the master only, from the following frame. Once every player
                // waits, _BeginGame goes to all players through the server, the master included.
                if (_players.All(p => p.isLoadedAndWaitOther))
                {
                    _isTryRpcBeginGame = false;

                    if (isConnectToRoom)
                    {
                        photonView.RPC(nameof(_BeginGame), PhotonTargets.AllViaServer);
                    }
                }
            }

            _UpdateGameLogic();
        }
    }

    void _PopUpHide_Event(MessageEvent e)
    {
        // A restart follows only the partner-left popup, and only when _isErrorDisconnect holds.
        if (_isErrorDisconnect)
        {
            var data = e.GetData<PopupMessageData>();

            if (data.name == "Coop_Player2DisconnectedMessage")
            {
                _Error_ShutDown();
            }
        }
    }

    bool _isErrorDisconnect
    {
        get
        {
            // For example, while the finish screen is open this is false whatever else holds, so
            // closing the popup there does not restart.
            return !Reference.gui.IsActivatePage(GameState.FinishScreen.ToString()) && (_isCallBeginGame || Reference.gui.IsActivatePage(GameState.MultiplayerCoopScreen.ToString()));
        }
    }

    void _CloneDie_Event(MessageEvent e)
    {
        if (isConnectToRoom && !_isError)
        {
            photonView.RPC(nameof(_CloneDie), PhotonTargets.Others);
        }
    }

    void _UpdateGameLogic()
    {
        if (!_isError)
        {
            if (local != null)
            {
                // Лочим индикацию управления.

                if (isSpectateMode && Persona.instCounter.Count != 0)
                {
                    isSpectateMode = false;
                }

                // Local control is locked while spectating or while the shop page is open.
                // Touchable changes only when this differs from the stored lock state.
                bool isLock = isSpectateMode || (Reference.gui != null && Reference.gui.IsActivatePage(GameState.ShopScreen.ToString()));

                if (isLock != local.Value.isLockControl)
                {
                    var info = local.Value;
                    info.isLockControl = isLock;

                    if (isLock)
                    {
                        Touchable.LockAll();
                    }
                    else
                    {
                        Touchable.LockByPlayerAll();
                    }
                }

                if (!isLock)
                {
                    if (_players.Any(delegate(PlayerInfo p) { return local.Value.id != p.id && p.isLockControl; }))
                    {
                        Touchable.UnLockAll();
                    }
                    else
                    {
                        Touchable.LockByPlayerAll();
                    }
                }

                // Восстановления.

                if (_isOtherSendRecoveryPersona)
                {
                    if (Persona.instCounter.Count != 0)
                    {
                        _isOtherSendRecoveryPersona = false;
                    }
                }
                else
                {
                    // _isOtherSendRecoveryPersona latches each time the local persona count
                    // reaches zero, so help is requested at most once until a persona exists
                    // again. Help is asked only when the clone price exceeds the local biomassa.
                    // With a price of 50 and 30 biomassa the cost is sent; with 60 nothing is
                    // sent.
                    if (Persona.instCounter.Count == 0)
                    {
                        _isOtherSendRecoveryPersona = true;

                        if (Reference.level != null && Reference.level.isCanSpawnNewPersona)
                        {
                            int bio = Reference.storage.GetGameItemDetail("addClone").fullCost;

                            if (bio > Reference.storage.biomassa)
                            {
                                if (isConnectToRoom)
                                {
                                    photonView.RPC(nameof(_RecoveryHelp), PhotonTargets.Others, bio);
                                }
                            }
                        }
                    }
                }

                // Пауза привзяана к соединению !!!

                if (_isOtherPlayerPauseExists)
                {
                    // The wait ends when no player, the local one included, is paused. Time then
                    // resumes only after the delayed _RevertFromPause, and the final check keeps
                    // it frozen until then.
                    if (players.All(delegate(PlayerInfo p) { return !p.isPause; }))
                    {
                        _isOtherPlayerPauseExists = false;

                        _timer.TryCancelInvoke(_RevertFromPause);
                        _timer.Invoke(_RevertFromPause, 3f, false);// Задержка снятия с паузы связана с тем, что вибрация работает некорректно после снятия с паузы, поэтому мы ее вырубаем.

                        PopupMessagesManager.Create("Coop_Player2ConnectedBackMessage");

                        _SetPause(false);
                    }

                    // The waiting popup and the net pause overlay appear once per wait, and only
                    // when a player other than the local one is paused.
                    if (_isOtherMessagePlayerPauseExists)
                    {
                        if (_players.Any(delegate(PlayerInfo p) { return local.Value.id != p.id && p.isPause; }))
                        {
                            _isOtherMessagePlayerPauseExists = false;

                            PopupMessagesManager.Create("Coop_WaitingForPlayer2Message");

                            _SetPause(true);
                        }
                    }
                }
                else
                {
                    // Any paused player, the local one included, starts a wait and cancels a
                    // pending unpause.
                    foreach (PlayerInfo p in players)
                    {
                        if (p.isPause)// как только один из игроков ушел на паузу его ждем
                        {
                            _isOtherPlayerPauseExists = true;
                            _isOtherMessagePlayerPauseExists = true;

                            _timer.TryCancelInvoke(_RevertFromPause);
                            break;
                        }
                    }
                }
            }
        }

        // This runs each frame even after an error, so time stays frozen while paused by force,
        // failed, waiting or inside the unpause delay.
        if (_isForcePause || _isError || _isOtherPlayerPauseExists || _timer.IsInvoke(_RevertFromPause))
        {
            Time.timeScale = 0f;
        }
    }

    void _RevertFromPause()
    {
        if (!_isError)
        {
            Time.timeScale = 1f;
        }
    }

    void _SetPause(bool isOn)
    {
        GameScreen screen = Reference.gui.GetPage(GameState.GameScreen.ToString()) as GameScreen;

        if (screen != null)
        {
            screen.OnNetPause(isOn);
        }
    }

    [PunRPC]
    void _BeginGame()
    {
        // AllViaServer also delivers this to the master. A client still in phase one ignores it;
        // otherwise time resumes and the local handshake flags reset for the next BeginGame.
        if (!_isTryBeginGame)
        {
            Time.timeScale = 1f;
            if (local != null) // NRE. В случае случайного отключения.
            {
                var info = local.Value;
                info.isLoadedAndWaitOther = false;
                info.isLoadedChunk = false;
            }
        }
    }

    [PunRPC]
    void _RecoveryHelp(int cost)
    {
        // Lets local listeners offer help at the given cost, with the time window shortened by the
        // current ping.
        Reference.mess.Send(GameEvent.NET_RECOVERY_PLAYER_2, new MessageEvent("cost", cost, "time", LevelManager.FAIL_TIME - ping));
    }

    [PunRPC]
    void _RecoveryClick()
    {
        // Answers _RecoveryHelp on the asking side. A clone is added only if there is still no
        // persona.
        if (Persona.instCounter.Count == 0)
        {
            Reference.level.TryUseManualItem("addClone", true);
        }
    }

    [PunRPC]
    void _CloneDie()
    {
        if (!_isError)
        {
            PopupMessagesManager.Create("Coop_Player2KilledMessage");
        }
    }

    public void RecoveryPlayer2()
    {
        // Other players run _RecoveryClick and add a clone if they still have none.
        if (isConnectToRoom)
        {
            photonView.RPC(nameof(_RecoveryClick), PhotonTargets.Others);
        }
    }
}
