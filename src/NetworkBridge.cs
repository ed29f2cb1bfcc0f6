using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Old-generation network identity of an object (Google Play Games real-time): an address made of
/// the owner's participant id and a local number. The owner announces create/enable/disable/destroy
/// through NetBridge packets; RPC sends a NetMessage that the copies receive as SendMessage.
/// Without a ready network nothing is sent.
/// </summary>
public class NetworkBridge : MonoBehaviour
{
    public struct Address
    {
        public ushort localId;
        public string senderId;
    }

    public ushort guid;

    private static readonly Dictionary<string, NetworkBridge> _bridges = new Dictionary<string, NetworkBridge>();
    private static ushort _nextLocalId;
    private Address _address;
    private bool _isRemote;
    private bool _isRegistered;

    public Address netAddress { get { return _address; } }
    public LevelNetworkManager net { get { return Reference.network; } }

    static string _Key(Address a)
    {
        return a.senderId + "/" + a.localId;
    }

    void Awake()
    {
        if (!_isRemote && !_isRegistered)
        {
            LevelNetworkManager n = net;
            _Register(new Address { localId = ++_nextLocalId, senderId = (n != null && n.isReadyNetwork) ? n.GetSelfId() : string.Empty });
            if (_IsReady())
            {
                n.Send(new NetBridge(NetBridge.TypeEvent.CREATE, guid, _address, transform.localPosition, transform.localRotation));
            }
        }
    }

    /// <summary>
    /// Makes this object the copy of a remote object.
    /// </summary>
    public void CreateNetwork(Address address)
    {
        if (_isRegistered)
        {
            _bridges.Remove(_Key(_address));
        }
        _isRemote = true;
        _Register(address);
    }

    void _Register(Address address)
    {
        _address = address;
        _bridges[_Key(address)] = this;
        _isRegistered = true;
    }

    bool _IsReady()
    {
        LevelNetworkManager n = net;
        return !_isRemote && n != null && n.isReadyNetwork;
    }

    void OnEnable()
    {
        if (_IsReady())
        {
            net.Send(new NetBridge(NetBridge.TypeEvent.ENABLE, guid, _address));
        }
    }

    void OnDisable()
    {
        if (_IsReady())
        {
            net.Send(new NetBridge(NetBridge.TypeEvent.DISABLE, guid, _address));
        }
    }

    void OnDestroy()
    {
        if (_IsReady())
        {
            net.Send(new NetBridge(NetBridge.TypeEvent.DESTROY, guid, _address));
        }
        NetworkBridge b;
        if (_bridges.TryGetValue(_Key(_address), out b) && b == this)
        {
            _bridges.Remove(_Key(_address));
        }
    }

    /// <summary>
    /// Calls method(object[] paramz) on the copies of this object.
    /// </summary>
    public void RPC(string method, params object[] paramz)
    {
        if (_IsReady())
        {
            NetMessage m = new NetMessage(method, paramz);
            m.address = _address;
            net.Send(m);
        }
    }

    /// <summary>
    /// Delivers a received NetMessage to its object.
    /// </summary>
    public static void Receive(NetMessage message)
    {
        NetworkBridge b = GetByAdress(message.address);
        if (b != null)
        {
            b.SendMessage(message.method, message.paramz, SendMessageOptions.DontRequireReceiver);
        }
    }

    public static NetworkBridge GetByAdress(Address address)
    {
        NetworkBridge b;
        return _bridges.TryGetValue(_Key(address), out b) && b != null ? b : null;
    }

    public static void Enable(Address address)
    {
        NetworkBridge b = GetByAdress(address);
        if (b != null)
        {
            b.gameObject.SetActive(true);
        }
    }

    public static void Disable(Address address)
    {
        NetworkBridge b = GetByAdress(address);
        if (b != null)
        {
            b.gameObject.SetActive(false);
        }
    }

    public static void Remove(Address address)
    {
        NetworkBridge b = GetByAdress(address);
        if (b != null)
        {
            _bridges.Remove(_Key(address));
            Destroy(b.gameObject);
        }
    }

    /// <summary>
    /// Destroys every copy owned by a participant who left.
    /// </summary>
    public static void RemovePlayer(string senderId)
    {
        foreach (NetworkBridge b in _bridges.Values.Where(p => p != null && p._isRemote && p._address.senderId == senderId).ToArray())
        {
            Remove(b._address);
        }
    }
}
