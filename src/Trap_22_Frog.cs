/*
 * A frog trap that waits with its catch area on, attacks whatever its CatchZone reports as caught,
 * and becomes a passable "bridge" once touched. In ATTACK the shared timer calls _DiePersona after
 * 0.5 s to kill the caught unit if it is still active. When the attack animation ends, the frog
 * goes back to WAIT. Every transition goes through the state setter, which calls _SetState only
 * when the value actually changes.
 */
using UnityEngine;
using Spine.Unity;


public class Trap_22_Frog : Trap
{
	Transform _trZone;
	Transform _trCatch;

	Transform _trSkeletonSprite;
	CatchZone _catchZone;

	public enum State
	{
		NONE,
		WAIT,
		ATTACK,
		DEAD,
	}

	State _state;


	protected override void Awake()
	{
		base.Awake();
		_trZone = transform.Find("_Zone");
		_trCatch = transform.Find("_Catch");
		_catchZone = _trCatch.GetComponent<CatchZone>();
		_catchZone.OnCatch += _Catch;
		_trSkeletonSprite = transform.Find("SkeletonSprite");
		SpriteSelect(_trSkeletonSprite.GetComponent<SkeletonAnimation>());
	}

	public override void OnTouchBegin(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer)
	{
		state = State.DEAD;
	}

	protected override void OnSpawn()
	{
		base.OnSpawn();
		// Cancels a _DiePersona call still pending from before this spawn, so a respawned frog
		// cannot kill a unit 0.5 s later.
		_timer.CancelInvoke();
		state = State.WAIT;
	}

	void _Catch()
	{
		// Once touched, the frog stays DEAD and ignores further catches.
		if (state != State.DEAD)
		{
			state = State.ATTACK;
		}
	}

	public State state
	{
		get
		{
			return _state;
		}
		set
		{
			if (_state != value)
			{
				State lastSt = _state;
				_state = value;
				_SetState(lastSt, _state);
			}
		}
	}

	void _SetState(State lastSt, State st)
	{
		switch (st)
		{
			case State.WAIT:
				_trCatch.gameObject.SetActive(true);
				_trZone.gameObject.SetActive(false);
				SpritePlay("wait", true);
				break;
			case State.ATTACK:
				_trCatch.gameObject.SetActive(false);
				_trZone.gameObject.SetActive(false);
				_timer.Invoke(_DiePersona, 0.5f);
				SpritePlay("attack");
				sounds.Play("Attack", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
				break;
			case State.DEAD:
				_trCatch.gameObject.SetActive(false);
				_trZone.gameObject.SetActive(true);
				// Releases any unit held by the catch zone, so touching the frog mid-attack frees
				// it.
				_catchZone.Drop();
				SpritePlay("bridge");
				sounds.Play("Hit", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
				break;
		}
	}

	protected override void OnAnimationCompleted()
	{
		// Only the attack animation leads back to WAIT; the looping wait and the bridge animations
		// change nothing here.
		if (state == State.ATTACK)
		{
			state = State.WAIT;
		}
	}

	void _DiePersona()
	{
		// The unit is killed only if it is still held and active when the 0.5 s timer fires.
		if (_catchZone.isCatch && _catchZone.unit != null && _catchZone.unit.gameObject.activeSelf)
		{
			_catchZone.unit.OnDie(DamageZone.EffectType.NONE);
		}
	}
}
