/*
 * Bridges spawning, destruction and persona lookups between a networked mode and a local mode,
 * picking between them with _net.isSelectNetwork. OnAwake stores the GameNetworkManager, the
 * PhotonView and this instance in static fields, and every static method reads them, so it must
 * run first. A shadow spawn allocates a view ID, gives it to the local owner and sends _ION to
 * other clients, which build a "_Proxy" variant of the prefab under the same ID. Destroy mirrors
 * this with _DON. Prefabs load from Resources under "Network/" and are cached by path.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class BridgeNetworkManager : MonoBehaviourExtension {
	private static GameNetworkManager _net;
	private static BridgeNetworkManager _bridge;
	private static Dictionary<string, GameObject> _prefabCache = new Dictionary<string, GameObject>();

	private static PhotonView _view;

	#region EVENT
	/// <summary>
	/// A second instance would overwrite the shared static fields.
	/// </summary>
	private void OnAwake() {
		_net = GetComponent<GameNetworkManager>();
		_view = GetComponent<PhotonView>();
		_bridge = this;
	}

	[PunRPC]
	private void _ION(string prefabName, Vector3 position, Quaternion rotation, int id, object[] data) {
		// The proxy variant is tried first: for "Tank", "Network/Tank_Proxy" is loaded, then
		// "Network/Tank" if that is missing.
		var prefab = GetPrefab(prefabName + "_Proxy");
		if(prefab == null) {
			prefab = GetPrefab(prefabName);
		}
		var go = Instantiate(prefab, position, rotation) as GameObject;

		var photonView = go.GetComponent<PhotonView>();
		// Using the sender's allocated ID lets a later _DON with that ID find this copy.
		photonView.viewID = id;

		go.BroadcastMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);

		Reference.gen.SendMessageToCustomObject(go, data);
	}

	[PunRPC]
	private void _DON(int id) {
		// Find yields null for an object that is already gone, so a duplicate or late _DON does
		// nothing.
		var view = PhotonView.Find(id);

		if(view != null) {
			Object.Destroy(view.gameObject);
		}
	}
	#endregion

	#region STATIC
	/// <summary>
	/// Picks the largest local x. Ties keep the earlier one because the test is strict: for x
	/// values 2, 5, 5 the index is 1. An empty set gives null.
	/// </summary>
	public static Transform GetInstByFirstPosition() {
		var index = -1;
		var value = float.MinValue;

		var personaTransforms = GetTransformPersones();

		for(var n = 0; n < personaTransforms.Length; n++) {
			var currValue = personaTransforms[n].localPosition.x;
			if(currValue > value) {
				value = currValue;
				index = n;
			}
		}

		return (index == -1) ? (null) : (personaTransforms[index]);
	}

	public static Transform[] GetTransformPersones() {
		if(_net.isSelectNetwork) {
			return PersonaNetworkProxy.insts.Select(p => p.transform).ToArray();
		} else {
			return Persona.instCounter.Select(p => p.transform).ToArray();
		}
	}

	public static Transform GetInstByNearPosition(Vector2 pos) {
		if(_net.isSelectNetwork) {
			var personaTransforms = PersonaNetworkProxy.insts.Select(p => p.transform).ToArray();

			//Find closest to position:
			var index = -1;
			// Holds squared distances, which rank the same as real distances without a square
			// root.
			var sqrtDistance = float.MaxValue;

			for(var n = 0; n < personaTransforms.Length; n++) {
				var sqrtDistance2 = (personaTransforms[n].transform.position.To2() - pos).sqrMagnitude;

				if(sqrtDistance2 < sqrtDistance) {
					sqrtDistance = sqrtDistance2;
					index = n;
				}
			}

			return (index == -1) ? (null) : (personaTransforms[index]);
		} else {
			var persona = Persona.GetInstByNearPosition(pos);
			return (persona == null) ? (null) : (persona.transform);
		}
	}

	/// <summary>
	/// A Persona component is tried first, then a PersonaNetworkProxy. If neither is present,
	/// nothing happens.
	/// </summary>
	public static void Damage(Transform personaTransform, float power, DamageZone.ArmorType armorType, DamageZone.EffectType effectType, DamageZone.SpecialType specialType) {
		var persona = personaTransform.GetComponent<Persona>();
		if(persona != null) {
			persona.OnDamage(power, armorType, effectType, specialType);
		} else {
			var personaProxy = personaTransform.GetComponent<PersonaNetworkProxy>();
			if(personaProxy != null) {
				personaProxy.Damage(power, armorType, effectType, specialType);
			}
		}
	}

	public static void RestoreLife(Transform personaTransform) {
		var persona = personaTransform.GetComponent<Persona>();
		if(persona != null) {
			persona.RestoreLife();
		} else {
			var personaProxy = personaTransform.GetComponent<PersonaNetworkProxy>();
			if(personaProxy != null) {
				personaProxy.RestoreLife();
			}
		}
	}

	public static GameObject InstantiateProxy(string prefabName, Vector3 position) {
		return InstantiateProxy(prefabName, position, Quaternion.identity);
	}

	/// <summary>
	/// In networked mode the caller gets a local copy of the plain prefab, and other clients get a
	/// shadow. Otherwise InstantiateNet loads and instantiates the prefab directly.
	/// </summary>
	public static GameObject InstantiateProxy(string prefabName, Vector3 position, Quaternion rotation) {
		if(_net.isSelectNetwork) {
			var owner = Instantiate(GetPrefab(prefabName), position, rotation) as GameObject;
			InstantiateShadow(owner, prefabName, position, rotation);
			return owner;
		} else {
			return InstantiateNet(prefabName, position, rotation);
		}
	}

	public static int InstantiateShadow(GameObject owner, object[] data = null, string name = null) {
		var ownerTransform = owner.transform;
		return InstantiateShadow(owner, name ?? owner.name, ownerTransform.position, ownerTransform.rotation, data);
	}

	/// <summary>
	/// Returns -1 and sends nothing outside networked mode or when not in a room. The owner must
	/// carry a PhotonView.
	/// </summary>
	public static int InstantiateShadow(GameObject owner, string prefabName, Vector3 position, Quaternion rotation, object[] data = null) {
		if(_net.isSelectNetwork) {
			if(_net.isConnectToRoom) {
				// The ID is allocated before the RPC so that both sides use the same value.
				var id = PhotonNetwork.AllocateViewID();
				_view.RPC("_ION", PhotonTargets.Others, prefabName, position, rotation, id, data);
				var photonView = owner.GetComponent<PhotonView>();
				photonView.viewID = id;
				return id;
			}
		}

		return -1;
	}

	public static GameObject InstantiateNet(string prefabName, Vector3 position) {
		return InstantiateNet(prefabName, position, Quaternion.identity);
	}

	public static GameObject InstantiateNet(string prefabName, Vector3 position, Quaternion rotation) {
		if(_net.isSelectNetwork) {
			return GameNetworkManager.Instantiate("Network/" + prefabName, position, rotation);
		}

		return Instantiate(GetPrefab(prefabName), position, rotation) as GameObject;
	}

	public static GameObject GetPrefab(string prefabName) {
		var path = "Network/" + prefabName;
		GameObject prefab;

		// A null cache entry triggers a reload, so a missing asset is looked up again on each call
		// and returns null.
		if(!_prefabCache.TryGetValue(path, out prefab) || prefab == null) {
			prefab = Resources.Load<GameObject>(path);
			_prefabCache[path] = prefab;
		}

		return prefab;
	}

	public static int GetCurrentGroup() {
		var local = _net.local;
		// -1 when there is no local entry.
		return (local == null) ? (-1) : (local.Value.group);
	}

	public static void Destroy(GameObject go) {
		if(_net.isSelectNetwork && _net.isConnectToRoom) {
			var photonView = go.GetComponent<PhotonView>();

			// Objects with an instantiationId below 1, such as those given an ID by
			// InstantiateShadow, are removed through _DON and locally. Others go to
			// GameNetworkManager.Destroy.
			if(photonView.instantiationId < 1) {
				_view.RPC("_DON", PhotonTargets.Others, photonView.viewID);
				DestroyObject(go, photonView.viewID);
			} else {
				GameNetworkManager.Destroy(go);
			}
		} else {
			Object.Destroy(go);
		}
	}

	public static void DestroyObject(GameObject go, int viewID) {
		Reference.poolObject.TryEmulateDespawn(go);
		Object.Destroy(go);

		// Freeing the view ID is handed to GapInvoke rather than done directly in this step.
		_bridge.GapInvoke(() => {
			PhotonNetwork.UnAllocateViewID(viewID);
		});
	}

	public static void LoadNext(string sceneToLoadNext) {
		Reference.app.LoadNext(sceneToLoadNext);
		// The time scale stays at zero until other code resets it.
		Time.timeScale = 0f;
	}
	#endregion
}
