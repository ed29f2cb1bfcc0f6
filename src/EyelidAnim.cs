/*
 * Blinks an eyelid sprite. State 0 hides it with zero alpha, and any other state shows frame state
 * minus 1. The states step from 0 to stateMax minus 1, waiting timeWaitLong after returning to 0
 * and timeWait otherwise. OnMosterDie cancels the cycle and hides the lid. OnSpawn and
 * OnMosterUnDie restart it after a random delay of up to timeWait.
 */
using UnityEngine;

using System;





public class EyelidAnim : MonoBehaviourExtension
{

	public float timeWait;

	public float timeWaitLong;



	private tk2dAnimatedSprite _animatedSprite;

	private int _state;

	public int stateMax = 2;



	private Color _colorHide = new Color(1, 1, 1, 0);



	private void OnAwake()

	{

		_animatedSprite = this.GetComponent<tk2dAnimatedSprite>();

		OnSpawn();

	}



	private void OnSpawn()

	{

		_SetState(0);



		CancelInvoke();

		Invoke(_SetStateAnim, UnityEngine.Random.value * timeWait);

	}



	public void OnMosterUnDie()

	{

		OnSpawn();

	}



	public void OnMosterDie()

	{

		_SetState(0);



		CancelInvoke();

	}



	private void _SetStateAnim()

	{

		_SetState( (_state + 1) % stateMax );



		if(_state == 0) {

			Invoke(this._SetStateAnim, timeWaitLong);

		} else { 

			Invoke(this._SetStateAnim, timeWait);

		}

	}



	private void _SetState(int val)

	{

		if(_state != val) {

			_state = val;

			_animatedSprite.color = _state != 0 ? Color.white : _colorHide;

			if(_state != 0) {

				_animatedSprite.SetFrame(_state - 1);

			}

		}

	}

}
