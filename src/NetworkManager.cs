/*
 * Keeps track of who is in the session for an abstract network transport. Each frame it compares
 * the transport's list of ids with the list from the previous frame to detect joins and leaves.
 * Subclasses provide the transport itself: activation, sending, the id lists and the local
 * NetSession. Incoming bytes enter through _MessageReceived, are decoded into a NetData, and are
 * passed to the typed listeners registered with ListenReceived. Awake registers the built-in
 * handlers: a session message adds a ConnectDetail, and whichever connection has the lowest
 * cpuTime becomes PRIMARY. Pings are sent every pingTimeSend seconds, echoed back, and halved to
 * estimate each connection's latency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#region NETWORK MANAGER
public abstract class NetworkManager : MonoBehaviour
{
	public NetworkBridge[] netObjects;

	/// <summary>
	/// Maps a NetData type to a combined Action&lt;string, T&gt; delegate; it is stored untyped and
	/// later called through DynamicInvoke.
	/// </summary>
	private Dictionary<Type, MulticastDelegate> _listens = new Dictionary<Type, MulticastDelegate>();
	private List<ConnectDetail> _connects = new List<ConnectDetail>();
	/// <summary>
	/// Ids seen in the previous active frame; because it starts empty, the first active frame
	/// reports every id as a join.
	/// </summary>
	private string[] _storageIds = new string[0];
	/// <summary>
	/// Cached local id; it is cleared on self-disconnect so the next active frame fetches it again.
	/// </summary>
	private string _selfId = null;
	private float _pingTimer;

	public int opponentsMin = 1;
	public int opponentsMax = 3;
	public float pingTimeSend = 3;

	public List<string> _logs = new List<string>();

	public event Action onFailConnect;
	public event Action<string> onSelfConnect;
	public event Action<string> onSelfDisconnect;
	public event Action<string> onOtherConnect;
	public event Action<string> onOtherDisconnect;
	public event Action<string> onSessionConnect;
	public event Action<string> onSessionDisconnect;

	#region ABSTRACT

	public abstract void Activated();

	public abstract void Deactivated();

	public abstract void SendAsPrimary(NetData netData);

	public abstract void SendTo(NetData netData, string id);

	public abstract void Send(NetData netData);

	public abstract void SendToPrimary(NetData netData);

	public abstract bool isActivatedNetwork { get; }

	public abstract string[] GetIds();

	public abstract string GetSelfId();

	protected abstract NetSession _GetSelfNetSession();

	#endregion

	#region UNITY

	protected virtual void Awake()
	{
		ListenReceived<NetSession>(_OnSessionConnect);
		ListenReceived<NetBridge>(_OnBridge);
		ListenReceived<NetPing>(_OnPing);
	}

	protected virtual void Update()
	{
		if (isActivatedNetwork)
		{
			if (_selfId == null)
			{
				_selfId = GetSelfId();
			}

			var ids = GetIds();
			// Two-way difference, for example stored [a,b] and current [b,c] give addIds [c] and
			// remIds [a].
			var addIds = SubtractParticipants(ids, _storageIds);
			var remIds = SubtractParticipants(_storageIds, ids);
			if (addIds.Length > 0)
			{
				foreach (var addId in addIds)
				{
					if (addId == _selfId)
					{
						OnSelfConnect(addId);
						if (onSelfConnect != null)
							onSelfConnect(addId);
					}
					else
					{
						OnOtherConnect(addId);
						if (onOtherConnect != null)
							onOtherConnect(addId);
					}
				}
			}

			if (remIds.Length > 0)
			{
				foreach (var remId in remIds)
				{
					if (remId == _selfId)
					{
						OnSelfDisconnect(remId);
						if (onSelfDisconnect != null)
							onSelfDisconnect(remId);
						
						_selfId = null;
					}
					else
					{
						OnOtherDisconnect(remId);
						if (onOtherDisconnect != null)
							onOtherDisconnect(remId);
					}
				}
			}
			// Saved only after both loops, so the next frame's difference is measured against this
			// frame.
			_storageIds = ids;
			_CheckPing();
		}
		else if (_storageIds.Length > 0)
		{
			// When the network stops being active, every stored id, including self, is reported as
			// disconnected and the state resets.
			foreach (var remId in _storageIds)
			{
				if (remId == _selfId)
				{
					OnSelfDisconnect(remId);
					if (onSelfDisconnect != null)
						onSelfDisconnect(remId);
				}
				else
				{
					OnOtherDisconnect(remId);
					if (onOtherDisconnect != null)
						onOtherDisconnect(remId);
				}
			}
			_storageIds = new string[0];
			_selfId = null;
		}
	}

	#endregion

	#region PING

	void _CheckPing()
	{
		_pingTimer += Time.deltaTime;
		// The comparison is strict and the timer resets to zero, so with pingTimeSend 3 a ping
		// goes out on the first frame after more than 3 seconds and any overshoot is dropped.
		if (_pingTimer > pingTimeSend)
		{
			_pingTimer = 0f;
			Send(new NetPing(false, Time.timeSinceLevelLoad));
		}
	}

	#endregion

	#region LISTENERS

	public void ListenReceived<T>(Action<string, T> callback) where T : NetData
	{
		Type type = typeof(T);
		MulticastDelegate existingDelegate;
		if (_listens.TryGetValue(type, out existingDelegate))
		{
			// Appends to the invocation list, so registering the same callback twice makes it run
			// twice per message.
			_listens[type] = Delegate.Combine(existingDelegate, callback) as MulticastDelegate;
		}
		else
		{
			_listens.Add(type, callback);
		}
	}

	public void RemoveReceived<T>(Action<string, T> callback) where T : NetData
	{
		Type type = typeof(T);
		MulticastDelegate existingDelegate;
		if (_listens.TryGetValue(type, out existingDelegate))
		{
			// Removes every copy of the callback; when none are left the key is dropped, so
			// _DynInvoke finds no entry.
			Delegate[] newList = existingDelegate.GetInvocationList().Where(p => p != callback).ToArray();
			if (newList.Length == 0)
			{
				_listens.Remove(type);
			}
			else
			{
				_listens[type] = Delegate.Combine(newList) as MulticastDelegate;
			}
		}
	}


	#endregion

	#region NETWORK

	public virtual void OnSelfConnect(string id)
	{
		_Log("[NET]: ADD SELF:" + id);
		var netSession = _GetSelfNetSession();
		// Self is entered with its own cpuTime so it takes part in the role election; the session
		// is then broadcast so other peers add it too.
		_AddConnection(new ConnectDetail(id, netSession.cpuTime, netSession.levelClone));

		Send(netSession);
	}

	public virtual void OnSelfDisconnect(string id)
	{
		_Log("[NET]: REM SELF:" + id);
		// Iterates over a copy because _RemoveConnection removes items from _connects.
		foreach (var connectDetail in _connects.ToArray())
			_RemoveConnection(connectDetail.participantId);
		_connects.Clear();
	}

	public virtual void OnOtherConnect(string id)
	{
		_Log("[NET]: ADD OTHER:" + id);
		// Sends our session straight to the newcomer, so each side ends up with an entry for the
		// other.
		SendTo(_GetSelfNetSession(), id);
	}

	public virtual void OnOtherDisconnect(string id)
	{
		_Log("[NET]: REM OTHER:" + id);
		_RemoveConnection(id);
	}

	public virtual void OnSessionConnect(string id)
	{
	}

	public virtual void OnSessionDisconnect(string id)
	{
	}

	public virtual void ShowConnectDefaultScreen()
	{
	}

	public virtual void ShowQuickConnectDefaultScreen()
	{
	}

	public string GetPrimaryId()
	{
		// First throws if no PRIMARY entry exists, for example while _connects is empty.
		return _connects.First(p => p.role == ConnectDetail.GameRole.PRIMARY).participantId;
	}

	public bool isReadyNetwork { get { return isActivatedNetwork && _connects.Count >= 1; } }

	/// <summary>
	/// Returns true while the network is not ready, so an offline or lone instance acts as primary.
	/// </summary>
	public bool isPrimary { get { return !isReadyNetwork || _connects.First(p => p.isSelf).role == ConnectDetail.GameRole.PRIMARY; } }

	public ConnectDetail[] connects { get { return _connects.ToArray(); } }

	public ConnectDetail GetConnect(string id)
	{
		return _connects.FirstOrDefault(p => p.participantId == id);
	}

	public ConnectDetail GetSelfConnect()
	{
		return _connects.FirstOrDefault(p => p.participantId == GetSelfId());
	}

	public float pingMiddle
	{
		get
		{
			// The sum covers every ping, but the divisor counts only positive ones, so unmeasured
			// zeros are left out: pings 0.04, 0.06, 0 give 0.10 / 2 = 0.05.
			return (_connects.Count > 0) ? _connects.Sum(p => p.ping) / _connects.Count(p => p.ping > 0) : 0;
		}
	}

	#endregion

	#region STYLE

	/// <summary>
	/// Static, so it is shared by all instances; both properties below read and write this one
	/// field.
	/// </summary>
	private static bool _isSelectNetwork;

	public bool isSelectNetwork
	{
		get { return _isSelectNetwork; }
		set { _isSelectNetwork = value; }
	}

	public static bool isStaticSelectNetwork
	{
		get { return _isSelectNetwork; }
		set { _isSelectNetwork = value;}
	}

	private static NetworkManager _instance;

	public static NetworkManager instance
	{
		get
		{
			// Looks the object up once in the scene and caches it; it looks again only while the
			// cache compares equal to null.
			if (_instance == null)
				_instance = FindObjectOfType<NetworkManager>();
			return _instance;
		}
	}

	#endregion

	#region INTERNAL

	public void _Log(string name)
	{
		Debug.Log(name);
		_logs.Add(name);
	}

	protected void _ReportFailConnect()
	{
		if (onFailConnect != null)
			onFailConnect();
	}

	protected void _MessageReceived(string senderId, byte[] data)
	{
		_Invoke(senderId, NetData.CreateFrom(data));
	}

	private void _Invoke(string senderId, NetData data)
	{
		// Listeners for the exact type run first, then listeners for up to two abstract ancestors.
		// With C : B : A, where B and A are abstract, the listeners for C, B and A all run; the
		// walk stops at the first concrete base.
		_DynInvoke(senderId, data.GetType(), data);

		var type = data.GetType();
		var deep = 0;
		while (type != typeof(object) && ++deep <= 2)
		{
			type = type.BaseType;
			if (type.IsAbstract)
			{
				_DynInvoke(senderId, type, data);
			}
			else
				break;
		}
	}

	private void _DynInvoke(string senderId, Type type, NetData data)
	{
		MulticastDelegate multicastDelegate;
		if (_listens.TryGetValue(type, out multicastDelegate))
		{
			multicastDelegate.DynamicInvoke(senderId, data);
		}
	}
	#endregion

	#region CONNECTION

	private void _OnSessionConnect(string senderId, NetSession data)
	{
		// _AddConnection ignores ids it already holds, so a repeated session message adds nothing
		// new.
		_AddConnection(new ConnectDetail(senderId, data.cpuTime, data.levelClone));
		_RefreshConnectRole();
	}

	private void _OnBridge(string senderId, NetBridge data)
	{
		switch (data.type)
		{
			case NetBridge.TypeEvent.CREATE:
				// The prefab is chosen by guid from netObjects; First throws if none matches.
				// Position and rotation are applied after CreateNetwork.
				var go = Instantiate(
					netObjects.First(p => p.guid == data.guid).gameObject
					) as GameObject;
				
				go.GetComponent<NetworkBridge>().CreateNetwork(data.address);
				
				go.transform.localPosition = data.position;
				go.transform.localRotation = data.rotate;
				break;
			case NetBridge.TypeEvent.ENABLE:
				NetworkBridge.Enable(data.address);
				break;
			case NetBridge.TypeEvent.DISABLE:
				NetworkBridge.Disable(data.address);
				break;
			case NetBridge.TypeEvent.DESTROY:
				NetworkBridge.Remove(data.address);
				break;
		}
	}

	private void _OnPing(string senderId, NetPing data)
	{
		if (data.isBack)
		{
			var detail = GetConnect(senderId);
			if (detail != null)
			{
				// The echoed time comes from this peer's own clock, so the round trip is measured
				// locally: sent at 10.00 and returned at 10.08 gives 0.04. The clamp stops the
				// value going negative if the clock has reset.
				detail.ping = Mathf.Clamp(Time.timeSinceLevelLoad - data.time, 0, float.MaxValue)/2f;
			}
		}
		else
			SendTo(new NetPing(true, data.time), senderId);
	}

	/// <summary>
	/// Returns a minus b; each entry of b removes at most one matching occurrence from a.
	/// </summary>
	private string[] SubtractParticipants(string[] a, string[] b)
	{
		List<string> result = new List<string>(a);
		if (b != null)
		{
			foreach (var s in b)
			{
				if (result.Contains(s))
					result.Remove(s);
			}
		}
		return result.ToArray();
	}

	private void _AddConnection(ConnectDetail connectDetail)
	{
		// Duplicate ids are ignored, so repeated session messages trigger no events or pings.
		if (!_connects.Any(p => p.participantId == connectDetail.participantId))
		{
			_connects.Add(connectDetail);
			_RefreshConnectRole();
			Send(new NetPing(false, Time.timeSinceLevelLoad));
			OnSessionConnect(connectDetail.participantId);
			if (onSessionConnect != null)
				onSessionConnect(connectDetail.participantId);
		}
	}

	private void _RemoveConnection(string participantId)
	{
		var removeCount = _connects.RemoveAll(p => p.participantId == participantId);
		if (removeCount > 0)
		{
			_RefreshConnectRole();
			OnSessionDisconnect(participantId);
			if (onSessionDisconnect != null)
				onSessionDisconnect(participantId);
			
			// Runs after the role refresh and the disconnect callbacks.
			NetworkBridge.RemovePlayer(participantId);
		}
	}

	private void _RefreshConnectRole()
	{
		// The lowest cpuTime becomes PRIMARY; OrderBy is stable, so on a tie the entry added first
		// wins.
		var connectMin = _connects.OrderBy(p => p.cpuTime).FirstOrDefault();
		if (connectMin == null)
			return;
		foreach (var connectDetail in _connects)
			connectDetail.role = (connectMin.participantId == connectDetail.participantId) ? ConnectDetail.GameRole.PRIMARY : ConnectDetail.GameRole.SECONDARY;
	}

	#endregion

	#region GUI

	public void OnGUI()
	{
		// Shows the average ping in milliseconds, but only when a connection with the local id
		// exists; clicking it does nothing.
		if (GetSelfConnect() != null)
			if (GUI.Button(new Rect(Screen.width - 100, 0, 100, 30), (pingMiddle * 1000).ToString("0") + "ms"))
			{
			}
	}

	#endregion
}
#endregion

#region POOL
/// <summary>
/// Pairs a GameObject with a time value; Serializable lets Unity save it as part of a component.
/// </summary>
[Serializable]
public class PoolTimeObject
{
	public GameObject instance;
	public float time;
}
#endregion

#region ATTRIBUTE
/// <summary>
/// Carries the default value object passed to its constructor.
/// </summary>
public class StorageAttribute : Attribute
{
	public object defaultValue;

	public StorageAttribute(object defaultValue)
	{
		this.defaultValue = defaultValue;
	}
}

public class SharedAttribute : Attribute
{
	public object defaultValue;

	public SharedAttribute(object defaultValue)
	{
		this.defaultValue = defaultValue;
	}
}
#endregion
