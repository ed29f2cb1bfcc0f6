/*
 * A crab monster appears (SHOW) and then walks toward a nearby persona. It jumps onto a persona
 * and drains that persona's health while clinging to it, until touch or weapon damage brings its
 * life to zero. Movement, damage and the screen-leave check in Update run only on the owning
 * instance (_isMine); other clients are told about a jump through the _ST RPC. Each state change
 * goes through the state setter, which calls _SetState only on a real change to start animations
 * and sounds, and OnAnimationCompleted leads back out of the hit states. A static list of targeted
 * transforms stops two crabs from latching onto the same persona.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using System.Linq;
using Holoville.HOTween;
using Holoville.HOTween.Core;


public class Trap_23_Crab : Trap
{
	/// <summary>
	/// Margins beyond the camera's left (x) and bottom (y) edges; once the crab passes either one,
	/// OnScreenLeave fires once for this spawn.
	/// </summary>
	readonly Vector3 _SCREEN_LEAVE_BORDER		= new Vector3(500f, 700f, 0f);
	/// <summary>
	/// Offset from the target while clinging; _OFFSET_BACK is used when the sprite's x scale is not
	/// positive, which OnRunBackward sets.
	/// </summary>
	readonly Vector3 _OFFSET					= new Vector3(20f, 90f, 0f);
	readonly Vector3 _OFFSET_BACK				= new Vector3(60f, 90f, 0f);

	/// <summary>
	/// Velocity added when the crab dies on a persona's head, after its rigidbody stops being
	/// kinematic.
	/// </summary>
	readonly Vector2 _DEAD_FORCE				= new Vector2(-50f, 350f);

	/// <summary>
	/// Local z of the skeleton sprite: _BACK_Z on spawn, _FRONT_Z from the start of a jump.
	/// </summary>
	const float _BACK_Z							= 300f;
	const float _FRONT_Z						= -201f;

	/// <summary>
	/// Jump durations in seconds, because Update adds deltaTime divided by the duration to _tJump;
	/// the longer one applies when isUp.
	/// </summary>
	const float _TIME_JUMP						= 0.3f;
	const float _TIME_JUMP_UP					= 0.6f;
	const float _JUMP_HEIGHT					= 200f;
	const float _JUMP_DISTANCE					= 400f;
	const float _MOVE_SPEED						= 200f;

	public enum State
	{
		NONE,
		SHOW,
		WAIT,
		JUMP,
		ATTACK,
		MOVE,
		DAMAGE_GROUND,
		DAMAGE_HEAD,
		DEAD_GROUND,
		DEAD_HEAD,
	}
	
	public SpawnEffect effectTouch;
	public float damage;
	public bool isUp;
	public Trap_19_RunMonster.LevelSetting[] levelSetting;
	Trap_19_RunMonster.LevelSetting _setting;

	bool _isActiveEventOnScreenLeave = true;

	/// <summary>
	/// Shared by all crabs: personas some crab has already jumped at, so they cannot be chosen
	/// again until that crab dies or is disabled.
	/// </summary>
	static List<Transform> _targetPersona = new List<Transform>();
	/// <summary>
	/// Every enabled crab, added in OnEnable (without duplicates) and removed in OnDisable.
	/// </summary>
	static List<Trap_23_Crab> _instCounter = new List<Trap_23_Crab>();

	public static List<Trap_23_Crab> instCounter
	{
		get
		{
			return _instCounter;
		}
	}

	Transform _trSkeletonSprite, _transform;
	Rigidbody2D _rigidbody;

	/// <summary>
	/// Jump progress, from 0 at the start point to 1 on the target.
	/// </summary>
	float _tJump;
	/// <summary>
	/// Set while attacking or hit on a head; it chooses the head or ground variant of the hit and
	/// death states.
	/// </summary>
	bool _isOnHead;

	public State _state;

	/// <summary>
	/// value1 is the world position where the jump began, value2 is the persona being jumped at or
	/// clung to.
	/// </summary>
	Pair<Vector3, Transform> _targets;
	Transform _target;

	float _life;
	
	bool _isMove;

	protected override void Awake()
	{
		base.Awake();
		_transform = transform;
		_rigidbody = GetComponent<Rigidbody2D>();

		_trSkeletonSprite = _transform.Find("SkeletonSprite");
		SpriteSelect(_trSkeletonSprite.GetComponent<SkeletonAnimation>());
	}

	protected override void OnSpawn()
	{
		base.OnSpawn();
		if (_rigidbody != null)
		{
			_rigidbody.isKinematic = true;
		}

		_isActiveEventOnScreenLeave = true;
		_isMove = false;
		state = State.NONE;
		_isOnHead = false;
		_trSkeletonSprite.localPosition = _trSkeletonSprite.localPosition.SetZ(_BACK_Z);
		_target = null;
		// A crab with isUp is flipped upside down; entering JUMP restores y scale 1.
		_trSkeletonSprite.localScale = isUp ? new Vector3(1f, -1f, 1f) : new Vector3(1f, 1f, 1f);

		Reference.mess.Send(GameEvent.TUTORIAL_TRAP, new MessageEvent("transform", transform));
	}


	short _id;
	void OnSpawnData(object[] data)
	{
		_id = (short)data[0];
		float difficultFactor = (float)data[1];
		var setts = levelSetting.Where(p => difficultFactor >= p.difficultRequireMin && difficultFactor <= p.difficultRequireMax).ToArray();
		// Keeps only the settings whose difficulty range contains the factor, then picks one by
		// id: with 3 matches and _id 7 the index is 7 % 3 = 1; with no match the first setting is
		// used.
		_setting = setts.Length > 0 ? setts[_id % setts.Length] : levelSetting[0];

		var skeletonAnimation = _trSkeletonSprite.GetComponent<SkeletonAnimation>();
		skeletonAnimation.skeleton.SetSkin(_setting.armorSkin);
		skeletonAnimation.skeleton.SetToSetupPose();

		_life = _setting.life;

		NetworkProxy np = GetComponent<NetworkProxy>();
		if (np != null && np.type == PhotonNetworkType.MULTIPLAY)
		{
			// Only when the NetworkProxy is of type MULTIPLAY is the spawn data also passed to
			// _CreateNetworkShadow.
			_CreateNetworkShadow(data, null);
		}
	}

	void OnMutantAttack()
	{
		state = State.SHOW;
	}

	void OnRunBackward()
	{
		_trSkeletonSprite.localScale = _trSkeletonSprite.localScale.SetX(-1);
	}

	protected override void Update()
	{
		base.Update();
		// The crab's z is reset to 0 every frame; depth is carried only by the sprite's local z.
		transform.position = transform.position.ZeroZ();
		if (_isMine)
		{
			switch (state)
			{
				case State.ATTACK:
				case State.DAMAGE_HEAD:
					_isOnHead = true;
					if (_targets.value2 != null && _targets.value2.gameObject.activeSelf)
					{
						// The crab follows the target each frame, and damage is a per-second rate:
						// damage 30 at 60 fps removes 0.5 per frame.
						_transform.position = _targets.value2.position + (_trSkeletonSprite.localScale.x > 0f ? _OFFSET : _OFFSET_BACK);
						BridgeNetworkManager.Damage(_targets.value2, damage * Time.deltaTime, DamageZone.ArmorType.IGNORE, DamageZone.EffectType.DEPLETION, DamageZone.SpecialType.NONE);
					}
					else
					{
						// Losing the target, or the target becoming inactive, kills the crab even
						// at full life.
						OnDie();
					}
					break;
				case State.JUMP:
					// Example: at 60 fps without isUp, each frame adds 0.0167 / 0.3 ≈ 0.056, so
					// the jump takes about 18 frames.
					_tJump += Time.deltaTime / (isUp ? _TIME_JUMP_UP : _TIME_JUMP);
					if (_targets.value2 != null)
					{
						Vector3 pos = Vector3.Lerp(_targets.value1, _targets.value2.position + _OFFSET, _tJump);
						if (!isUp)
						{
							// The arc is added only without isUp. _PingPong turns progress into
							// 0→1→0 and the square root lifts it early: at _tJump 0.25, 0.5
							// becomes √0.5 ≈ 0.71, a lift of about 141 units.
							pos.y += _Curve(_PingPong(_tJump, 0.5f)) * _JUMP_HEIGHT;
						}
						_transform.position = pos;
					}
					// _tJump can pass 1 slightly; Vector3.Lerp clamps it, and the state switches
					// to ATTACK on that same frame.
					if (_tJump >= 1f)
					{
						state = State.ATTACK;
					}
					break;
				case State.MOVE:
					Transform persona = BridgeNetworkManager.GetInstByNearPosition(transform.position);
					if (persona != null)
					{
						Vector2 diff = persona.transform.position - _transform.position;
						// Within 400 units horizontally the crab tries to catch; otherwise it
						// steps 200 units per second along x toward the persona.
						if (Mathf.Abs(diff.x) < _JUMP_DISTANCE)
						{
							_Catch(persona);
						}
						else if (_isMine)
						{
							_transform.localPosition += new Vector3(Mathf.Sign(diff.x) * _MOVE_SPEED * Time.deltaTime, 0f, 0f);
						}
					}
					break;
				case State.NONE:
					// OnSpawn sets NONE, so the owner enters WAIT on its first Update, and WAIT's
					// animation starts through _SetState.
					state = State.WAIT;
					break;
			}

			if (_isActiveEventOnScreenLeave)
			{
				// Compared against the camera rect minus the margins: with xMin 1000, leaving
				// happens below x 500.
				if (transform.position.y < Reference.cameraFollow.rectWorldOffset.yMin - _SCREEN_LEAVE_BORDER.y || transform.position.x < Reference.cameraFollow.rectWorldOffset.xMin - _SCREEN_LEAVE_BORDER.x)
				{
					_isActiveEventOnScreenLeave = false;
					OnScreenLeave();
				}
			}
		}
	}

	private float _PingPong(float t, float centerT)
	{
		// Maps t linearly 0→1 over [0, centerT] and 1→0 over [centerT, 1]; with centerT 0.5, t
		// 0.75 gives 0.5.
		return Mathf.Clamp01(t < centerT ? t / centerT : 1f - Mathf.InverseLerp(centerT, 1f, t));
	}
	
	private float _Curve(float t)
	{
		return Mathf.Pow(t, 0.5f);
	}

	void OnScreenLeave()
	{
		// Only the master client removes the crab from the network.
		if (_isMaster)
		{
			BridgeNetworkManager.Destroy(gameObject);
		}
	}

	void OnDie()
	{
		// Sets the death state first, so _SetToDead zeroes life before the level and the message
		// system are told about the kill.
		state = _isOnHead ? State.DEAD_HEAD : State.DEAD_GROUND;

		Reference.level.DestroyMonster(transform.position, _id);
		Reference.level.TryMorphMonster(transform.position + new Vector3(0f, 200f, 0f));

		Reference.mess.Send(GameEvent.KILL_MONSTER, new MessageEvent("type", "Crab"));
	}

	public override void OnTouchBegin(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer)
	{

		if (_isAlive)
		{
			if (isThisPlayer && !Reference.level.isUseWeapon)
			{
				sounds.Play("HitRandom" + UnityEngine.Random.Range(1, 4));
				// The touch effect is spawned 10 units lower in z than the sprite.
				Vector3 pos							= ((Vector3)ti.position).SetZ(_trSkeletonSprite.position.z - 10f);
				effectTouch.Spawn(pos, Quaternion.identity);
			}

			OnDamage(false, isThisPlayer);
		}
	}

	public override void OnTouch(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer)
	{
		if (_isAlive)
		{
			OnDamage(true, isThisPlayer);
		}
	}

	public void OnDamage(bool isOnUpdate, bool isThisPlayer)
	{
		float damage						= Reference.level.GetWeaponDamage(isOnUpdate);
		if (damage > 0f)
		{
			// A continuous touch (OnTouch) scales the weapon's damage by frame time, while a touch
			// start applies it in one hit.
			OnDamage(isOnUpdate ? damage * Time.deltaTime : damage);
			if (isThisPlayer)
			{
				Reference.mess.Send(GameEvent.WEAPON_ATTACK, new MessageEvent("target", transform.position, "material", 0));
			}
		}
	}

	public void OnDamage(float power)
	{
		if (_isAlive)
		{
			_life -= power;

			if (_isAlive)
			{
                // A hit during JUMP only lowers life, so the jump is never cut short by a hit
                // animation.
                if (state != State.JUMP)
                {
                    state = _isOnHead ? State.DAMAGE_HEAD : State.DAMAGE_GROUND;
                }
			}
			else
			{
				OnDie();
			}
		}
	}

	void _Catch(Transform persona)
	{
		if (_isAlive)
		{
			// Catching is allowed only from WAIT, SHOW or MOVE, and never at a persona already in
			// the shared target list.
			if (state == State.WAIT || state == State.SHOW || state == State.MOVE)
			{
				if (persona != null && !_targetPersona.Contains(persona))
				{

					// The current position becomes the fixed start of the jump Lerp.
					_targets = new Pair<Vector3, Transform>(transform.position, persona.transform);
					_tJump = 0f;

					_trSkeletonSprite.localPosition = _trSkeletonSprite.localPosition.SetZ(_FRONT_Z);
					state = State.JUMP;

					_targetPersona.Add(persona);
					_target = persona;

					if (_isMine) {
						// The owner tells the other clients to show the jump.
						RPC("_ST");
					}
				}
			}
		}
	}

	[PunRPC]
	void _ST() {
		// Non-owner copies only set the flag and the state, which plays the jump animation and
		// sound; their Update does not move them.
		if (!_isMine) {
			_isOnHead = true;
			state = State.JUMP;
		}
	}

	void OnTriggerEnter2D (Collider2D col)
	{
		// In MOVE and SHOW, catching is left to the distance check in Update or is not possible,
		// so trigger contacts are ignored.
		if (_isMine && state != State.MOVE && state != State.SHOW)
		{
			Persona persona				= col.GetComponent<Persona>();
			PersonaNetworkProxy personaNetworkProxy = col.GetComponent<PersonaNetworkProxy>();
			if (persona != null || personaNetworkProxy != null)
			{
				_Catch(col.transform);
			}
		}
	}

	void _SetState(State lastSt, State st)
	{
		switch (st)
		{
			case State.WAIT:
				SpritePlay("wait", true);
				break;
			case State.MOVE:
				SpritePlay("walk", true);
				_isMove = true;
				break;
			case State.JUMP:
				if (isUp)
				{
					_trSkeletonSprite.transform.localScale = _trSkeletonSprite.transform.localScale.SetY(1f);
				}
				SpriteAddPlay("attack");
				sounds.Play("Attack", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
				break;
			case State.ATTACK:
				SpritePlay("damage", true);
				sounds.Play("Suck", AudioOption.LOOP | AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
				break;
			case State.DEAD_HEAD:
				SpritePlay("death_onhead");
				sounds.Play("Dead", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
				_SetToDead();
				if (_rigidbody != null)
				{
					_rigidbody.velocity += _DEAD_FORCE;
				}
				break;
			case State.DEAD_GROUND:
				SpritePlay("death_onground");
				sounds.Play("Dead", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
				_SetToDead();
				break;
			case State.DAMAGE_GROUND:
				SpritePlay("hit_onground");
				sounds.Play("Hit", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
				break;
			case State.DAMAGE_HEAD:
				SpritePlay("hit_onhead");
				sounds.Play("Hit", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
				break;
			case State.SHOW:
				SpritePlay("appear");
				SpriteAddPlay("wait", true);
				if (isUp)
				{
					// HOTween moves the crab by a relative offset over 1 s; when the tween
					// completes, _OnCompleteWait switches it to MOVE. isUp crabs descend 270
					// units.
					HOTween.To(transform, 1f, new TweenParms().Prop("localPosition", new Vector3(0f, -270f, 0f), true).OnComplete(_OnCompleteWait));
				}
				else
				{
					// A ground crab is first placed 120 units below the Jump/JumpClimb surface
					// found within one camera height below it, then rises 140 units.
					RaycastHit2D ray = Physics2D.Raycast(transform.position.To2(), new Vector2(0f, -1f), Reference.cameraFollow.size.y, LayerMask.GetMask("Jump", "JumpClimb"));
					if (ray.collider != null)
					{
						transform.position = transform.position.SetY(ray.point.y - 120f);
					}
					HOTween.To(transform, 1f, new TweenParms().Prop("localPosition", new Vector3(0f, 140f, 0f), true).OnComplete(_OnCompleteWait));
				}
				
				break;
		}
	}

	void _OnCompleteWait()
	{
		state = State.MOVE;
	}

	void _SetToDead()
	{
		// Life is forced to 0 so _isAlive is false even when death came from losing the target,
		// and the targeted persona is released for other crabs.
		_life = 0f;
		if (_rigidbody != null)
		{
			_rigidbody.isKinematic = false;
		}
		if (_target != null)
		{
			_targetPersona.Remove(_target);
			_target = null;
		}
	}

	protected override void OnAnimationCompleted()
	{
		switch (state)
		{
			case State.DAMAGE_GROUND:
				// After a ground hit the crab resumes walking if it had ever entered MOVE since
				// spawning, otherwise it waits; after a head hit it keeps draining.
				state = _isMove ? State.MOVE : State.WAIT;
				break;
			case State.DAMAGE_HEAD:
				state = State.ATTACK;
				break;
		}
	}

	void OnEnable()
	{
		if (!_instCounter.Contains(this))
		{
			_instCounter.Add(this);
		}
		Reference.mess.Listen(GameEvent.OVERFLOW_PREVENT, Overflow_Prevent_Event);
	}

	void OnDisable()
	{
		// Releasing the target and unsubscribing happen only while Reference.mess exists; removal
		// from _instCounter happens in every case.
		if (Reference.mess != null)
		{
			if (_target != null)
			{
				_targetPersona.Remove(_target);
				_target = null;
			}
			Reference.mess.Remove(GameEvent.OVERFLOW_PREVENT, Overflow_Prevent_Event);
		}
		_instCounter.Remove(this);
	}

	void Overflow_Prevent_Event(MessageEvent e)
	{
		Vector3 delta						= (Vector3)e["delta"];
		// Shifts the stored jump start by the event's delta, so a jump in progress keeps its Lerp
		// origin consistent.
		_targets.value1						+= delta;
	}

	bool _isAlive
	{
		get
		{
			return _life > 0f;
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

	public bool isDeath
	{
		get
		{
			// True only in the two death states; a crab with zero life is also in one of them,
			// since every path to zero life sets one.
			return _state == State.DEAD_GROUND || _state == State.DEAD_HEAD;
		}
	}
}
