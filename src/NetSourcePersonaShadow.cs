/*
 * Mirrors the local Persona onto the network. Each Update compares the skeleton's animation name
 * with the last one sent. On a change it sends a ChangeState RPC with that name, a loop flag of
 * true, the sprite time scale and the state as a ushort. onPrepareDespawn sends one more with the
 * name it receives.
 */
using UnityEngine;


using System.Collections.Generic;



public class NetSourcePersonaShadow : MonoBehaviour

{

	#region Static Instances Counter



	private static List<NetSourcePersonaShadow> _instCounter = new List<NetSourcePersonaShadow>();



	public static List<NetSourcePersonaShadow> instCounter {

		get {

			return _instCounter;

		}

	}



	/// <summary>
	/// Returns the instance with the largest local x, keeping the earlier one on ties, or null when
	/// the list is empty.
	/// </summary>
	public static NetSourcePersonaShadow GetInstByFirstPosition()

	{

		int resultIndex = -1;

		float lastValue = float.MinValue;

		for(int i = 0; i < _instCounter.Count; i++) {

			float val = _instCounter[i].transform.localPosition.x;

			if(val > lastValue) {

				lastValue = val;

				resultIndex = i;

			}

		}

		

		return resultIndex == -1 ? null : _instCounter[resultIndex];

	}



	public static NetSourcePersonaShadow GetInstByLastPosition()

	{

		if(_instCounter.Count == 1) {

			return _instCounter[0];

		}

		int resultIndex = -1;

		float lastValue = float.MaxValue;

		for(int i = 0; i < _instCounter.Count; i++) {

			float val = _instCounter[i].transform.localPosition.x;

			if(val < lastValue) {

				lastValue = val;

				resultIndex = i;

			}

		}

		

		return resultIndex == -1 ? null : _instCounter[resultIndex];

	}



	#endregion



	private NetworkBridge _networkBridge;



	private Persona _pesrona;



	private string _lastAnimationName;



	private void Awake()

	{

		_instCounter.Add(this);

	}



	private void Start()

	{

		_networkBridge = GetComponent<NetworkBridge>();

		_pesrona = GetComponent<Persona>();



		// Awake has already listed this component; destroying it here runs OnDestroy, which
		// unlists it.
		if(_networkBridge == null || !_networkBridge.net.isReadyNetwork) {

			Destroy(this);

			return;

		}



		_pesrona.onPrepareDespawn += (string p) => {

			this._SendNewState(p);

		};

	}



	private void Update()

	{

		if(_lastAnimationName != _pesrona.skeletonSprite.animationName) {

			_SendNewState(_pesrona.skeletonSprite.animationName);

		}

	}



	private void _SendNewState(string animationName)

	{

		this._lastAnimationName = animationName;



		if(Persona.IsDeathState(_pesrona.state)) {

			Reference.network._Log("SEND DIE: " + Persona.DeathStateToNameAnim(_pesrona.state) + " | " + _pesrona.state.ToString());

		}



		// The cast through int turns the enum into a ushort, the type the receiver unboxes.
		_networkBridge.RPC("ChangeState", animationName, true, _pesrona.spriteTimeScale, (ushort)(int)_pesrona.state);

	}



	private void OnDestroy()

	{

		_instCounter.Remove(this);

	}

}
