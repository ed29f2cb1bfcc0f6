using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game scene's old-generation network manager (Reference.network) on the Google Play Games
/// real-time base. Google Play Games is never signed in here, so the network is never activated:
/// the run is single-player, sends go nowhere and the speed bonus is 1.
/// </summary>
public class LevelNetworkManager : NetworkManager
{
    private bool _isActivated;

    protected override void Awake()
    {
        base.Awake();
        ListenReceived<NetMessage>((senderId, data) => NetworkBridge.Receive(data));
        ListenReceived<NetUseSkill>(_OnUseSkill);
    }

    public override void Activated()
    {
        // A room needs a signed-in player; without one the connect fails at once.
        _isActivated = false;
        _ReportFailConnect();
    }

    public override void Deactivated()
    {
        _isActivated = false;
    }

    public override bool isActivatedNetwork { get { return _isActivated; } }

    public override void SendAsPrimary(NetData netData)
    {
        if (isPrimary)
        {
            Send(netData);
        }
    }

    public override void SendTo(NetData netData, string id)
    {
        if (isActivatedNetwork)
        {
            _Log("[NET]: SEND " + netData.GetType().Name + " TO " + id);
        }
    }

    public override void Send(NetData netData)
    {
        if (isActivatedNetwork)
        {
            _Log("[NET]: SEND " + netData.GetType().Name);
        }
    }

    public override void SendToPrimary(NetData netData)
    {
        if (isReadyNetwork)
        {
            SendTo(netData, GetPrimaryId());
        }
    }

    public override string[] GetIds()
    {
        return isActivatedNetwork ? new string[] { GetSelfId() } : new string[0];
    }

    public override string GetSelfId()
    {
        return "self";
    }

    protected override NetSession _GetSelfNetSession()
    {
        return new NetSession(DateTime.UtcNow.Ticks, (ushort)Mathf.Clamp(Reference.storage != null ? Reference.storage.level : 0, 0, ushort.MaxValue));
    }

    /// <summary>
    /// Multiplier of a clone's speed; this manager gives no network bonus, so it is 1.
    /// </summary>
    public float GetSpeedBonus(Persona persona)
    {
        return 1f;
    }

    /// <summary>
    /// Tells the other players that an item was used from one clone to another.
    /// </summary>
    public void TryAltUseItem(string name, Transform from, Transform to)
    {
        if (isReadyNetwork && from != null && to != null)
        {
            NetworkBridge bFrom = from.GetComponent<NetworkBridge>();
            NetworkBridge bTo = to.GetComponent<NetworkBridge>();
            if (bFrom != null && bTo != null)
            {
                Send(new NetUseSkill(name, bFrom, bTo));
            }
        }
    }

    void _OnUseSkill(string senderId, NetUseSkill data)
    {
        NetworkBridge from = data.GetFrom();
        NetworkBridge to = data.GetTo();
        if (from != null && to != null && Reference.level != null)
        {
            Reference.level.TryAltUseItem(data.skillName, from.transform, to.transform);
        }
    }
}
