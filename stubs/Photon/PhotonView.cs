// Stand-in for Photon PUN's PhotonView and PhotonTransformView: network identity of a GameObject; RPCs for everybody run here by reflection, RPCs for others are dropped (offline).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
	int _viewID;
	int _ownerId;
	bool _ownerSet;

	public int instantiationId;
	public List<Component> ObservedComponents = new List<Component>();

	/// <summary>Setting the id registers the view so PhotonView.Find can return it; 0 means none.</summary>
	public int viewID
	{
		get { return _viewID; }
		set
		{
			if (_viewID != 0) PhotonNetwork._UnregisterView(this);
			_viewID = value;
			if (_viewID != 0) PhotonNetwork._RegisterView(this);
		}
	}

	/// <summary>Actor number of the owner; a view nobody instantiated (a scene view) belongs to the master client, here the local player.</summary>
	public int ownerId
	{
		get { return _ownerSet ? _ownerId : (PhotonNetwork.masterClient != null ? PhotonNetwork.masterClient.ID : PhotonNetwork.player.ID); }
		set { _ownerId = value; _ownerSet = true; }
	}

	public bool isSceneView { get { return !_ownerSet || _ownerId == 0; } }

	public bool isMine
	{
		get
		{
			if (PhotonNetwork.offlineMode) return true;
			if (isSceneView) return PhotonNetwork.isMasterClient || !PhotonNetwork.inRoom;
			return ownerId == PhotonNetwork.player.ID;
		}
	}

	public static PhotonView Get(Component component)
	{
		return component == null ? null : component.GetComponent<PhotonView>();
	}

	public static PhotonView Find(int viewID)
	{
		return PhotonNetwork._FindView(viewID);
	}

	/// <summary>Calls the [PunRPC] method "methodName" on this GameObject's components. AllViaServer and MasterClient (the local player is master) run here at once; Others and OthersBuffered have nobody to reach and are dropped.</summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		switch (target)
		{
			case PhotonTargets.Others:
			case PhotonTargets.OthersBuffered:
				return;
			case PhotonTargets.MasterClient:
				if (!PhotonNetwork.isMasterClient && PhotonNetwork.inRoom) return;
				break;
		}
		ExecuteRpc(methodName, parameters);
	}

	internal void ExecuteRpc(string methodName, object[] parameters)
	{
		if (this == null) return;
		if (parameters == null) parameters = new object[0];
		var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.ServerTimestamp, this);
		int called = 0;
		foreach (var behaviour in GetComponents<UnityEngine.MonoBehaviour>())
		{
			if (behaviour == null) continue;
			for (var type = behaviour.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
			{
				MethodInfo found = null;
				object[] args = null;
				foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name != methodName || !method.IsDefined(typeof(PunRPC), true)) continue;
					args = _MatchArguments(method.GetParameters(), parameters, info);
					if (args != null) { found = method; break; }
				}
				if (found != null)
				{
					found.Invoke(behaviour, args);
					called++;
					break;
				}
			}
		}
		if (called == 0)
		{
			Debug.LogError(string.Format("PhotonView with ID {0} has no method \"{1}\" marked with the [PunRPC] attribute that takes {2} argument(s).", viewID, methodName, parameters.Length));
		}
	}

	static object[] _MatchArguments(ParameterInfo[] pars, object[] given, PhotonMessageInfo info)
	{
		bool withInfo = pars.Length > 0 && pars[pars.Length - 1].ParameterType == typeof(PhotonMessageInfo);
		int count = withInfo ? pars.Length - 1 : pars.Length;
		object[] args;
		if (count == given.Length)
		{
			args = new object[pars.Length];
			for (int i = 0; i < count; i++)
			{
				var value = given[i];
				var type = pars[i].ParameterType;
				if (value == null)
				{
					if (type.IsValueType && Nullable.GetUnderlyingType(type) == null) return null;
				}
				else if (!type.IsInstanceOfType(value))
				{
					return null;
				}
				args[i] = value;
			}
		}
		else if (count == 1 && pars[0].ParameterType == typeof(object[]))
		{
			// A method taking object[] receives all parameters as one array.
			args = new object[pars.Length];
			args[0] = given;
		}
		else
		{
			return null;
		}
		if (withInfo) args[pars.Length - 1] = info;
		return args;
	}

	void OnDestroy()
	{
		PhotonNetwork._UnregisterView(this);
	}

	public override string ToString()
	{
		return string.Format("View ({0}) {1} (owner {2})", viewID, this != null ? gameObject.name : "GO==null", ownerId);
	}
}

/// <summary>Smooths a networked object's movement on the receiving side; offline there is no receiver, so it only keeps the values it is given.</summary>
public class PhotonTransformView : UnityEngine.MonoBehaviour
{
	public Vector3 synchronizedSpeed { get; private set; }

	public float synchronizedTurnSpeed { get; private set; }

	public void SetSynchronizedValues(Vector3 speed, float turnSpeed)
	{
		synchronizedSpeed = speed;
		synchronizedTurnSpeed = turnSpeed;
	}
}
