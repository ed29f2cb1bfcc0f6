/*
 * Drives a remote player's shadow from ChangeState calls. Their parameters are the animation name,
 * a loop flag, a time scale and the state as a ushort, the layout NetSourcePersonaShadow sends. A
 * new animation name either plays on the skeleton or, for a death state, spawns a PersonaDie at
 * the shadow's position and hides the shadow. Every live instance is listed statically.
 */
using UnityEngine;

using pumpkin.tweener;


using System.Collections.Generic;



public class NetDestinationPersonaShadow : MonoBehaviour

{

	#region Static Instances Counter



	private static List<NetDestinationPersonaShadow> _instCounter = new List<NetDestinationPersonaShadow>();



	public static List<NetDestinationPersonaShadow> instCounter {

		get {

			return _instCounter;

		}

	}



	/// <summary>
	/// Returns the instance with the largest local x, keeping the earlier one on ties, or null when
	/// none exist.
	/// </summary>
	public static NetDestinationPersonaShadow GetInstByFirstPosition()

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



	/// <summary>
	/// Picks the smallest local x instead; a single instance is returned directly.
	/// </summary>
	public static NetDestinationPersonaShadow GetInstByLastPosition()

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



	public GameObject personaDie;



	private SkeletonAnimation _sprite;

	private Transform _transform;

	private string _anim;

	private Persona.State _state;



	private void Awake()

	{

		this._transform = transform;

		this._sprite = _transform.Find("SkeletonSprite").GetComponent<SkeletonAnimation>();

		if(!_instCounter.Contains(this)) {

			_instCounter.Add(this);

		}

	}



	private void OnDestroy()

	{

		_instCounter.Remove(this);

	}



	public void ChangeState(object[] paramz)

	{

		string animName = (string)paramz[0];

		// Calls that repeat the same name are ignored, so a state change without a new animation
		// name is not applied.
		if(_anim != animName) {

			_anim = animName;

			// Unboxing needs the boxed value to be exactly a ushort, which the sender provides.
			_state = (Persona.State)(ushort)paramz[3];



			if(Persona.IsDeathState(_state)) {

				string nameAnim = Persona.DeathStateToNameAnim(_state);

				Reference.network._Log("CREATE DIE: " + nameAnim);

				if(!string.IsNullOrEmpty(nameAnim)) {

					this.personaDie.GetComponent<PersonaDie>().Spawn(_transform.position.ZeroZ(), Quaternion.identity).SendMessage("SetAnimation", nameAnim);

				}

				gameObject.SetActive(false);

			} else {

				this._sprite.state.SetAnimation(0, _anim, (bool)paramz[1]);

				this._sprite.timeScale = (float)paramz[2];

			}

		}

	}

}
