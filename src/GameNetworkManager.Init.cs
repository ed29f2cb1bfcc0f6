/*
 * Holds the session state that the other parts share: the player list, the connect queue, the
 * handshake and pause flags, and the message handler table. Its properties derive the room level,
 * the master role and the local player from that list. Its overrides supply the room size and the
 * custom player properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class GameNetworkManager : PhotonNetworkManager
{
    public bool isSpectateMode;

    GameType _type;
    bool _isModeLocal;
    /// <summary>
    /// Every connected player, the local one included. OnAddPlayer and OnRemovePlayer maintain it,
    /// and Clear empties it.
    /// </summary>
    readonly List<PlayerInfo> _players = new List<PlayerInfo>();
    /// <summary>
    /// Players waiting for a connect event. OnUpdate drains the ones that are initialized.
    /// </summary>
    readonly List<PlayerInfo> _sendToConnect = new List<PlayerInfo>();
    PhotonView _view;
    bool _isReady;
    int _playerCount;
    bool _isTryBeginGame;
    bool _isTryRpcBeginGame;
    bool _isCallBeginGame;
    bool _isOtherPlayerPauseExists;
    bool _isOtherMessagePlayerPauseExists;
    bool _isOtherSendRecoveryPersona;
    /// <summary>
    /// Maps each message name to its combined handlers. Listen fills it and _RecieveMessage reads
    /// it.
    /// </summary>
    readonly Dictionary<string, Action<object[]>> _dictMess = new Dictionary<string, Action<object[]>>();
    System.Random _rand;
    bool _isError;
    bool _isForcePause;

    public List<PlayerInfo> players
    {
        get { return _players; }
    }

    public GameType type
    {
        get { return _type; }
    }

    public int level
    {
        get
        {
            // Level of the player marked as room creator. First throws if no player is marked.
            return this._players.First(p => p.isCreateRoom).level;
        }
    }

    public bool isReady
    {
        get { return _isReady; }
    }

    public bool isMaster
    {
        get
        {
            return isSelectNetwork ? PhotonNetwork.isMasterClient : true;
        }
    }

    public PlayerInfo? local
    {
        get
        {
            // Null when no network is selected or when the local Photon player is not yet in
            // _players.
            return isSelectNetwork && IsPlayer(PhotonNetwork.player.ID) ? GetPlayer(PhotonNetwork.player.ID) : (PlayerInfo?)null;
        }
    }

    void _RefreshGroup()
    {
        // Only the master assigns groups: each player still at -1 gets the lowest free one.
        if (PhotonNetwork.isMasterClient)
        {
            foreach (PlayerInfo p in _players)
            {
                if (p.group == -1)
                {
                    p.Set(nameof(p.group), _GetFreeGroup());
                }
            }
        }
    }

    /// <summary>
    /// Returns the smallest non-negative group no player holds. For groups 0, 2 and -1 it returns
    /// 1.
    /// </summary>
    int _GetFreeGroup()
    {
        int i = 0;

        while (true)
        {
            if (!_players.Any(delegate(PlayerInfo p) { return p.group == i; }))
            {
                return i;
            }

            i++;
        }
    }

    // Override.
    protected override RoomOptions GetRoomOptions()
    {
        // The byte cast wraps above 255; for example, 300 gives 44.
        return new RoomOptions() { maxPlayers = (byte)_playerCount };
    }

    protected override ExitGames.Client.Photon.Hashtable GetPlayerInfo()
    {
        var info = new ExitGames.Client.Photon.Hashtable();

        // The keys hold the level and stats, one ammo count per owned weapon keyed as
        // weapon:<name>, and the nickname. The avatar goes as raw bytes with its format and size
        // so the receiver can rebuild the texture.
        info.Add("actual", true);
        info.Add(nameof(level), Reference.storage.level);
        info.Add("life01", Reference.storage.life01);
        info.Add("agility01", Reference.storage.agility01);
        info.Add("stamina01", Reference.storage.stamina01);

        foreach (var item in Reference.storage.weapons)
        {
            if (Reference.storage.GetHaveWeapons(item.weapon))
            {
                info.Add(nameof(item.weapon) + ":" + item.weapon.ToString(), Reference.storage.GetWeaponAmmunition(item.weapon));
            }
        }

        if (Social.Active != null && Social.Active.localUser != null && !string.IsNullOrEmpty(Social.Active.localUser.userName))
        {
            info.Add("nickname", Social.Active.localUser.userName);

            Texture2D image = Social.Active.localUser.image;

            if (image != null)
            {
                info.Add("image", image.GetRawTextureData());
                info.Add("imageFormat", (int)image.format);
                info.Add("imageSizeX", image.width);
                info.Add("imageSizeY", image.height);
            }
        }
        else
        {
            info.Add("nickname", "Unknown");
        }

        return info;
    }

    public bool isModeLocal
    {
        get { return _isModeLocal; }
    }
}
