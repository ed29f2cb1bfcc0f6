/*
 * Base behaviour that splits a networked object's logic into a source path and a receiver path.
 * Awake drops the component when no network is selected; otherwise it caches the network manager
 * and the transform view, then calls OnInit. Start turns AUTO into a fixed role from photonView
 * ownership. Each Unity callback then calls the matching virtual hook, and subclasses send RPCs
 * through the two Send methods.
 */
using UnityEngine;

/// <summary>
/// Older name of the proxy type of objects that make their network copy themselves.
/// </summary>
public static class PhotonNetworkType
{
	/// <summary>
	/// Maps the older name to BRIDGE, which, like every type other than SOURCE, takes the receiver
	/// hooks.
	/// </summary>
	public const NetworkProxy.Type MULTIPLAY = NetworkProxy.Type.BRIDGE;
}

public class NetworkProxy : Photon.MonoBehaviour
{
	//-----------------------------------
	// Defines
	//-----------------------------------
	public enum Type
	{
		SOURCE,
		RECEIVER,
		AUTO,
		BRIDGE,
		MONSTER,
	}

	//-----------------------------------
	// Members
	//-----------------------------------
	public Type type = Type.SOURCE;
	protected PhotonTransformView _photonTransformView = null;
	private GameNetworkManager _net = null;

	//-----------------------------------
	// MonoBehaviour Methods
	//-----------------------------------
	private void Awake()
	{
		// Destroy removes only this component, and _net is left unset on this path.
		if(Reference.net.isSelectNetwork == false) Destroy(this);
		else
		{
			_net = Reference.net;
			_photonTransformView = photonView.GetComponent<PhotonTransformView>();
			OnInit();
		}
	}

	private void Start()
	{
		// Resolved once here: the owner becomes SOURCE and every other client becomes RECEIVER.
		if(type == Type.AUTO) type = photonView.isMine? NetworkProxy.Type.SOURCE : NetworkProxy.Type.RECEIVER;
		OnStartAll();
		if(type == Type.SOURCE) OnStartSource();
		else OnStartReceiver();
	}

	private void Update()
	{
		if(type == Type.SOURCE) OnUpdateSource();
		else OnUpdateReceiver();
	}

	private void LateUpdate()
	{
		if(type == Type.SOURCE) OnLateUpdateSource();
		else OnLateUpdateReceiver();
	}

	private void OnEnable()
	{
		// On first enable this runs before Start, so an AUTO type still takes the receiver hooks
		// here.
		OnEnableAll();
		if(type == Type.SOURCE) OnEnableSource();
		else OnEnableReceiver();
	}

	private void OnDisable()
	{
		OnDisableAll();
		if(type == Type.SOURCE) OnDisableSource();
		else OnDisableReceiver();
	}

	//-----------------------------------
	// Network Methods
	//-----------------------------------
	protected void SendAsSource(string name, params object[] parameters)
	{
		// The RPC is dropped silently unless this object is SOURCE and in a room, and Others
		// leaves out the local client.
		if(type == Type.SOURCE && _net.isConnectToRoom)
			photonView.RPC(name, PhotonTargets.Others, parameters);
	}

	protected void SendAsReceiver(string name, params object[] parameters)
	{
		// Only RECEIVER sends here, so BRIDGE and MONSTER can send through neither method.
		if(type == Type.RECEIVER && _net.isConnectToRoom)
			photonView.RPC(name, PhotonTargets.Others, parameters);
	}

	//-----------------------------------
	// Virtual Methods
	//-----------------------------------
	protected virtual void OnInit() {}

	protected virtual void OnStartAll() {}
	protected virtual void OnStartSource() {}
	protected virtual void OnStartReceiver() {}

	protected virtual void OnUpdateSource() {}
	protected virtual void OnUpdateReceiver() {}

	protected virtual void OnLateUpdateSource() {}
	protected virtual void OnLateUpdateReceiver() {}

	protected virtual void OnEnableSource() {}
	protected virtual void OnDisableSource() {}

	protected virtual void OnEnableReceiver() {}
	protected virtual void OnDisableReceiver() {}

	protected virtual void OnEnableAll() {}
	protected virtual void OnDisableAll() {}

}
