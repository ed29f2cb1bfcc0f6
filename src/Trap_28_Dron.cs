/*
 * Runs a networked enemy drone as a state machine: assigning `state` calls _SetState on every
 * change, which plays Spine animations and applies side effects, while Update calls _BehaviorUnit
 * each frame to choose the next state. On the owning client (_isMine) the drone scans for nearby
 * personas, turns its eye red, waits, and then fires through _Attack, which sends the "_ST" RPC so
 * other clients replay the shot. Jumps over obstacles bypass physics: _animationPositions holds a
 * start and an end point, and _UpdateCurveAnimationBySpeed writes an arced position along that
 * line each frame. Life comes from a LevelSetting picked by difficulty in OnSpawnData, and a
 * static list tracks every enabled drone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using ExitGames.Client.Photon;
using Spine;

public class Trap_28_Dron : Trap
{
	/// <summary>
	/// Enabled drones: OnEnable adds each one once, and OnDisable and OnDie remove it.
	/// </summary>
	public static List<Trap_28_Dron> instCounter{ get { return _instCounter; } }
	private static List<Trap_28_Dron> _instCounter = new List<Trap_28_Dron>();

	public enum EyeState
	{
		NONE,
		GREEN,
		RED
	}
	public enum Mode
	{
		STAND,
		RUNNER
	}
	public enum State
	{
		NONE,
		WAIT,
		SIT,
		RUN,
		LOCK_TARGET,
		WAIT_SHOOT,
		ATTACK,
		DEAD,
		DAMAGE,
		JUMP,
		JUMP_ANIMATION,
		JUMP_END,
		JUMP_ANIMATION_END,
		TO_HIDE,
		FALL,
		HIDE,
		SHOW,
		FROM_JUMP_RUN
	}
	
	/// <summary>
	/// Shared by all drones and cycling 0..99, so each spawn gets its own depth offset of up to
	/// 0.99 in _OnSpawn; for example, the third spawn after the counter reads 0 gets an offset of
	/// 0.03.
	/// </summary>
	private static int _unitZCounter = 0;

	public SpawnEffect effectTouch;
	public Trap_19_RunMonster.LevelSetting[] levelSetting;
	public State startState = State.NONE;
	public Mode mode = Mode.STAND;

	/// <summary>
	/// Set in OnSpawnData; the life setter reads _setting.life, so life can only be assigned after
	/// a setting is chosen.
	/// </summary>
	private Trap_19_RunMonster.LevelSetting _setting;
	private bool _isEnterToAttackZone = false;
	private float _unitZ;
	private float _unitZOffset;
	private tk2dClippedSprite _spriteLifeBar;
	private GameObject _spriteLifeBack;
	private Transform _trSkeletonSprite;
	private Transform _transform;
	private Transform _unit;
	private Transform _body;
	private CircleCollider2D _collider;
	private float _animationT;
	private short _id;
	private float _life;
	private State _state;
	private EyeState _eyeState;
	private Bone _gunBone;
	private Vector2 _weaponTarget;
	private StorageProperty.WeaponDetail _weapon;
	private Rigidbody2D _rigidbody2D;
	private float _speedNeed;
	private float _angleBone;
	private float _timeToAttack;
	private float _timeToAttack2;
	/// <summary>
	/// value1 is the jump start and value2 the jump end; Overflow_Prevent_Event moves both by the
	/// same delta.
	/// </summary>
	private Pair<Vector3, Vector3> _animationPositions;
	private float _jumpSpeedFactor;
	private float _jumpHeightFactor;
	private float _animationSpeed;
	private float _animationTime;
	/// <summary>
	/// While true, _BehaviorUnit zeroes velocity every frame; _RestoreParamRigidbody puts back the
	/// velocity saved in _tempRigidbodyVelocity.
	/// </summary>
	private bool _isKinematic = false;	
	private readonly float _START_PERSONA_SPEED_FOR_ANIMATION = 420.0f;
	private readonly float _ATTACK_DISTANCE = 956.25f;
	
	private CounterCollision _triggerFloor0;
	private CounterCollision _triggerFloor1;
	private CounterCollision _triggerSeeDown;
	
	private readonly float _JUMP_CURVE_HEIGHT_FACTOR = 0.5f;
	private readonly float _JUMP_HEIGHT_MAX = 130f;
	private readonly float _JUMP_SPEED_X_FACTOR = 0.9f;

	private readonly float _TIME_ATTACK = 0.5f;
	private readonly float _TIME_WAIT_TO_ATTACK = 1.5f;
	
	/// <summary>
	/// Up-and-right velocity given on a mutant attack; OnRunBackward uses it with x negated.
	/// </summary>
	private readonly Vector3 _PUSLE_ON_ATTACK_DRON = new Vector3(300f, 300f, 0f);
	/// <summary>
	/// Only y is read: the drone counts as off screen once it is more than 700 below the bottom of
	/// the camera rect.
	/// </summary>
	private readonly Vector3 _SCREEN_LEAVE_BORDER = new Vector3(500f, 700f, 0f);
	private bool _isActiveEventOnScreenLeave = true;
	
	private Vector2 _tempRigidbodyVelocity = Vector2.zero;
	
	private float _SPEED_DELTA = 150f;
	private readonly float _ACCELERATOR = 800f;
	/// <summary>
	/// The y value, 128, is both the height added to a jump landing point and the length of the
	/// upward obstacle raycast.
	/// </summary>
	private readonly Vector2 _CENTER_OFFSET = new Vector2(60f, 128f); //from bottom
	
	private bool _isAttackMutantInit;

	private int _castMask;
	
	protected override void Awake()
	{
		base.Awake();
		// The overlap check for other red drones looks only at the Decoration layer.
		_castMask = 1 << LayerMask.NameToLayer("Decoration");
		//cache
		_transform = transform;		
		_body = _transform.Find("Body");
		_unit = _body.Find("Unit");
		// Base depth; OnSpawn adds the per-spawn offset to this stored value, so offsets never
		// pile up across respawns.
		_unitZ = _unit.localPosition.z;
		_trSkeletonSprite = _unit.Find("SkeletonSprite");
		SpriteSelect(_trSkeletonSprite.GetComponent<Spine.Unity.SkeletonAnimation>());
		
		_spriteLifeBar = _body.Find("LifeBarFront").GetComponent<tk2dClippedSprite>();
		_spriteLifeBack = _body.Find("LifeBarBack").gameObject;
		_rigidbody2D = GetComponent<Rigidbody2D>();
		_gunBone = skeletonSprite.skeleton.FindBone("body");
		_triggerFloor0 = _body.Find("TriggerFloor0").GetComponent<CounterCollision>();
		_triggerFloor1 = _body.Find("TriggerFloor1").GetComponent<CounterCollision>();
		_triggerSeeDown = _body.Find("TriggerSeeDown").GetComponent<CounterCollision>();
		// Animation completions on tracks 0 and 1 end the DAMAGE, FROM_JUMP_RUN and ATTACK states.
		skeletonSprite.state.Complete += _OnAnimationComplete;
	}
	
	protected override void OnSpawn()
	{
		base.OnSpawn();
		_isEnterToAttackZone = false;
		_isActiveEventOnScreenLeave = true;
		_isKinematic = false;
		_tempRigidbodyVelocity = Vector2.zero;
		_isAttackMutantInit = false;
		_timeToAttack = 0f;
		// Resetting to NONE first lets the setter see a change, so _SetState still runs for
		// startState when a pooled drone was left in that same state.
		state = State.NONE;
		_unitZCounter = (_unitZCounter + 1) % 100;
		_unitZOffset = _unitZCounter / 100.0f;
		_unit.localPosition = _unit.localPosition.SetZ(_unitZ + _unitZOffset);
		_unit.localScale = Vector3.one;
		_weapon = Reference.storage.GetWeaponDetail(StorageProperty.WeaponDetail.Weapon.LASER);
		// Only the owner gives a runner its starting speed; a standing drone has its skeleton x
		// scale forced negative instead.
		if(mode == Mode.RUNNER)
		{
			if(_isMine)
			{
				_RefreshSpeedNeed();
				_rigidbody2D.velocity = new Vector2(_speedNeed, 0f);
			}
		}
		else
		{
			var vs = skeletonSprite.transform.localScale;
			vs.x = -Mathf.Abs(vs.x);
			skeletonSprite.transform.localScale = vs;
		}
		Reference.mess.Send(GameEvent.TUTORIAL_TRAP, new MessageEvent("transform", transform));
		Reference.mess.Send(GameEvent.TUTORIAL_DRON, new MessageEvent("transform", transform));
		state = startState;
		// The eye setter plays the green animation only when the stored eye state differs, and
		// OnSpawn does not reset it first.
		eye = EyeState.GREEN;
	}
	
	/// <summary>
	/// Expects data[0] to be a short id and data[1] a float difficulty; both casts throw if the
	/// types differ.
	/// </summary>
	private void OnSpawnData(object[] data)
	{
		short id = (short) data[0];
		float difficultFactor = (float) data[1];
		_id = id;
		// Keeps settings whose inclusive difficulty range holds the factor, then uses the id to
		// pick among them; with 3 matches and id 7 the index is 7 % 3 = 1. With no match it falls
		// back to the first setting.
		var b = levelSetting.Where(p => (difficultFactor >= p.difficultRequireMin) && (difficultFactor <= p.difficultRequireMax)).ToArray();
		_setting = b.Length > 0 ? b[id % b.Length] : levelSetting[0];
		var sb = _trSkeletonSprite.GetComponent<Spine.Unity.SkeletonAnimation>();
		sb.skeleton.SetSkin(_setting.armorSkin);
		// Resetting to the setup pose makes the new skin's attachments show at once.
		sb.skeleton.SetToSetupPose();
		// Setting life through the property also fills the life bar to full.
		life = _setting.life;

		var net = GetComponent<NetworkProxy>();
		if(net != null && net.type == NetworkProxy.Type.MONSTER)
		{
			_CreateNetworkShadow(data, "Trap_28_DronMonster");
		}
	}
	
	/// <summary>
	/// The impulse is applied only on the first call, or not at all after OnRunBackward. Entering
	/// SHOW overwrites velocity with (speedNeed, 0), so the velocity is saved before it and
	/// restored after. SHOW itself moves the state to NONE, and then the drone enters FALL.
	/// </summary>
	public void OnMutantAttack()
	{
		if(!_isAttackMutantInit)
			_rigidbody2D.velocity = _PUSLE_ON_ATTACK_DRON;
		var vel = _rigidbody2D.velocity;
		state = State.SHOW;
		_rigidbody2D.velocity = vel;
		_isAttackMutantInit = true;
		state = State.FALL;
	}
	
	/// <summary>
	/// Sends the drone back up and to the left, and marks the impulse as used so a later
	/// OnMutantAttack keeps this velocity.
	/// </summary>
	public void OnRunBackward()
	{
		_rigidbody2D.velocity = _PUSLE_ON_ATTACK_DRON.SetX(-_PUSLE_ON_ATTACK_DRON.x);
		_isAttackMutantInit = true;
	}
	
	/// <summary>
	/// Time scale of animation track 0; it reads as 1 when there is no state or no current entry,
	/// and in that case a set does nothing.
	/// </summary>
	public float runTimeScale
	{
		get
		{
			if(skeletonSprite.state != null)
			{
				TrackEntry trackEntry = skeletonSprite.state.GetCurrent(0);
				return (trackEntry != null) ? trackEntry.timeScale : 1f;
			}
			return 1f;
		}
		set
		{
			if(skeletonSprite.state != null)
			{
				TrackEntry trackEntry = skeletonSprite.state.GetCurrent(0);
				if(trackEntry != null)
				{
					trackEntry.timeScale = value;
				}
			}
		}
	}
	
	/// <summary>
	/// Hooked only while attacking; it overrides the body bone rotation on every skeleton update so
	/// the gun stays aimed at _weaponTarget.
	/// </summary>
	private void SkeletonSprite_UpdateLocal (ISkeletonAnimation skeletonRenderer)
	{
		_gunBone.rotation = _angleBone;
	}

	void OnEnable()
	{
		Reference.mess.Listen(GameEvent.OVERFLOW_PREVENT, Overflow_Prevent_Event);
		if(!_instCounter.Contains(this))
			_instCounter.Add(this);
	}

	void OnDisable()
	{
		if(Reference.mess != null)
			Reference.mess.Remove(GameEvent.OVERFLOW_PREVENT, Overflow_Prevent_Event);
		_instCounter.Remove(this);
	}

	/// <summary>
	/// Moves both jump endpoints by the reported delta, so a jump in progress keeps interpolating
	/// between points that moved with everything else.
	/// </summary>
	private void Overflow_Prevent_Event(MessageEvent e)
	{
		var t = (Vector3) e["delta"];
		_animationPositions.value1 += t;
		_animationPositions.value2 += t;
	}

	/// <summary>
	/// _EffectSpawn must run before the state changes to ATTACK, because _SetState reads
	/// _weaponTarget to aim and place the effects.
	/// </summary>
	private void _Attack(Transform target)
	{
		if(!isDeath && state != State.DAMAGE)
		{
			if(_isMine)
			{
				RPC("_ST", target.position.To2());
				BridgeNetworkManager.Damage(target, _weapon.damage, DamageZone.ArmorType.IGNORE, 
				                            DamageZone.EffectType.FIRE, DamageZone.SpecialType.DRON);	
			}
			_EffectSpawn(target.position.To2());
			state = State.ATTACK;
		}
	}
	
	private void _EffectSpawn(Vector2 effect)
	{
		_weaponTarget = effect;
	}
	
	/// <summary>
	/// Replays the owner's shot on other clients; the owner skips it because _Attack already
	/// handled it there.
	/// </summary>
	[PunRPC]
	private void _ST(Vector2 effect)
	{
		if(!isDeath && !_isMine)
		{
			state = State.ATTACK;
			_EffectSpawn(effect);
		}
	}
	
	protected override void Update()
	{
		base.Update();
		// Keeps the drone on the z = 0 plane whatever physics or jumps did to it.
		transform.position = transform.position.ZeroZ();
		// The flag makes OnScreenLeave fire at most once per spawn.
		if(_isActiveEventOnScreenLeave)
		{
			if(transform.position.y < Reference.cameraFollow.rectWorldOffset.yMin - _SCREEN_LEAVE_BORDER.y)
			{
				_isActiveEventOnScreenLeave = false;
				OnScreenLeave();
			}
		}
		if(!isDeath)
			_BehaviorUnit();
	}
	
	private State _GetStateWalkOrRun()
	{
		if(mode == Mode.STAND) return State.SIT;
		else return State.RUN;
	}
	
	private void _BehaviorUnit()
	{
		if(state != State.HIDE)
		{
			if(_isMine)	
			{
				// Cooldown between consecutive shots, counted up to _TIME_ATTACK.
				if(_timeToAttack2 < _TIME_ATTACK)
					_timeToAttack2 += Time.deltaTime;
				// Targeting runs only when the drone is grounded and not falling, hurt, attacking
				// or jumping.
				if(state != State.FALL && state != State.DAMAGE && state != State.ATTACK && !isJump &&
				   isContactFloor)
				{
					bool f = true;
					// Looks within radius 55 at a point 87 below the drone; if another living
					// drone there has a red eye, this drone does not target, so f stays true and
					// its eye turns green.
					var cols = Physics2D.OverlapCircleAll(transform.position.To2() + new Vector2(0f, -87f), 55f, _castMask);
					bool existsDronRed = cols.Any(p => {
						var d = p.GetComponent<Trap_28_Dron>();
						if(d != null && d != this)
							return d.isRedMode;
						return false;
					});
					if(!existsDronRed)
					{
						// Each persona in range clears f. Once the drone has waited more than 1.5
						// s and the 0.5 s cooldown has passed, it fires; otherwise the wait grows
						// and the scan stops. After a shot the cooldown is back at 0, so the next
						// persona in range takes the else branch and at most one shot happens per
						// frame.
						foreach(var p in BridgeNetworkManager.GetTransformPersones())
						{
							float dist = (p.position - transform.position).To2().magnitude;
							if(dist < _ATTACK_DISTANCE)
							{
								f = false;
								if(_timeToAttack > _TIME_WAIT_TO_ATTACK && _timeToAttack2 >= _TIME_ATTACK)
								{
									_timeToAttack2 = 0f;
									_Attack(p);
								}
								else
								{
									_timeToAttack += Time.deltaTime;
									break;
								}
							}
						}
					}
					// No target: the wait timer resets and any lock or wait-to-shoot state drops
					// back to NONE.
					if(f) 
					{
						eye = EyeState.GREEN;
						_timeToAttack = 0f;
						if(state == State.LOCK_TARGET || state == State.WAIT_SHOOT)
							state = State.NONE;
					}
					else
					{
						eye = EyeState.RED;
						if(!_isEnterToAttackZone && state != State.ATTACK)
							state = State.LOCK_TARGET;
					}
						
				}
			}
			//make jump if contain obstacle
			_triggerSeeDown.scale = Mathf.Sign(_speedNeed);
			if(_triggerSeeDown.isContact && !isJump)
			{
				if(_triggerSeeDown.IsContainsByLayer("JumpClimb") || _triggerSeeDown.IsContainsByLayer("Jump"))
				{
					// Jumps only onto obstacles whose top is at most _JUMP_HEIGHT_MAX (130) above
					// the drone, as measured by _GetFrontWallHeight.
					if(isContactFloor && _GetFrontWallHeight() <= _jumphHeightMax)
						state = State.JUMP;
				}
			}
		}
		if(_isKinematic)
			_rigidbody2D.velocity = Vector2.zero;
		if(state == State.RUN)
		{
			// Run animation speed follows movement speed; a speed of 840 plays it at 840 / 420 =
			// 2x.
			runTimeScale = Mathf.Abs(speedNeed) / _START_PERSONA_SPEED_FOR_ANIMATION;
		}
		switch(state)
		{
		case State.NONE:
			state = _GetStateWalkOrRun();
			break;
		case State.FALL:
			if(isContactFloor)
			{
				sounds.Play("JumpEnd");
				state = _GetStateWalkOrRun();
			}
			skeletonSprite.transform.localScale = new Vector3(Mathf.Sign(_speedNeed), 1f, 1f);
			break;
		case State.RUN:
			// Adds 800 units/s² toward the target direction until the horizontal speed reaches
			// |speedNeed|, and only while grounded.
			if(Mathf.Abs(_rigidbody2D.velocity.x) < Mathf.Abs(speedNeed) && isContactFloor)
			{
				_AddAccelerator(accelerator);
			}
			skeletonSprite.transform.localScale = new Vector3(Mathf.Sign(_speedNeed), 1f, 1f);
			break;
		case State.HIDE:
			// A hidden drone comes back once it is more than 80 left of the camera's left edge.
			if(_transform.position.x < Reference.cameraFollow.rectWorldOffset.xMin - 80f)
				state = State.SHOW;
			break;
		case State.TO_HIDE:
			state = State.HIDE;
			break;
		case State.JUMP_ANIMATION:
			// Jump speed only ever rises during a jump, following a faster speedNeed.
			if(Mathf.Abs(_speedNeed) > _animationSpeed)
				_animationSpeed = Mathf.Abs(_speedNeed);
			if(_UpdateCurveAnimationBySpeed(_animationSpeed))
			{
				state = State.JUMP_ANIMATION_END;
			}
			break;
		case State.JUMP_END:
			sounds.Play("JumpEnd");
			state = _GetStateWalkOrRun();
			break;
		}
		// Recomputed every frame, so RUN and FALL pick up the lead persona's current speed and
		// side.
		_RefreshSpeedNeed();
		// Unhooks the aiming callback as soon as the drone leaves ATTACK.
		if(_state != State.ATTACK)
			skeletonSprite.UpdateLocal -= SkeletonSprite_UpdateLocal;
	}

	private void OnScreenLeave()
	{
		// Only the master client destroys the networked object.
		if(_isMaster)
			BridgeNetworkManager.Destroy(gameObject);
	}
	
	/// <summary>
	/// Removed from the list before DEAD is set, so other code stops seeing this drone at once.
	/// </summary>
	private void OnDie()
	{
		_instCounter.Remove(this);
		state = State.DEAD;
		Reference.level.DestroyDron(transform.position, _id);	
		Reference.mess.Send(GameEvent.KILL_MONSTER, new MessageEvent("type", "Dron"));
	}
	
	public Vector2 weaponTarget{get{return _weaponTarget;}}

	/// <summary>
	/// Jumps to the target plus (70, 178), which is _CENTER_OFFSET plus (10, 50), at the base speed
	/// of 100.
	/// </summary>
	public void OnJump(Vector3 targetPosition)
	{
		if(!isDeath)
		{
			_animationSpeed = 100f;
			_animationTime = 0f;
			_jumpSpeedFactor = 1f;
			_jumpHeightFactor = 1f;
			_BehaviorJump(targetPosition + _CENTER_OFFSET.To3() + new Vector3(10f, 50f, 0f));
		}
	}

	/// <summary>
	/// Any collision during the jump arc ends the jump early.
	/// </summary>
	void OnCollisionEnter2D(Collision2D col)
	{
		switch(state)
		{
		case State.JUMP_ANIMATION:
			state = State.JUMP_ANIMATION_END;
			break;
		}
	}
	
	public override void OnTouchBegin(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer)
	{
		if(_isAlive)
		{		
			if(isThisPlayer && !Reference.level.isUseWeapon)
			{
				// Random.Range with ints excludes the upper bound, so this picks HitRandom1 to
				// HitRandom3.
				string soundDetect = "HitRandom" + UnityEngine.Random.Range(1, 4);
				sounds.Play(soundDetect);
				// The hit effect is placed 10 units in front of the skeleton in z.
				var pnt = ((Vector3) ti.position).SetZ(_trSkeletonSprite.position.z - 10f);
				effectTouch.Spawn(pnt, Quaternion.identity);
			}
			OnDamage(false, isThisPlayer);
		}
	}

	public override void OnTouch(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer)
	{
		if(_isAlive)
		{
			OnDamage(true, isThisPlayer);
		}
	}
	
	/// <summary>
	/// A hit that leaves life above zero enters DAMAGE, and the damage animation's completion
	/// returns the drone to SIT or RUN.
	/// </summary>
	public void OnDamage(float power)
	{
		if(!isDeath)
		{
			life -= power;
			if(!_isAlive) OnDie();
			else
				state = State.DAMAGE;
		}
	}
	
	public void OnDamage(bool isOnUpdate, bool isThisPlayer)
	{
		float dmg = Reference.level.GetWeaponDamage(isOnUpdate);
		if(dmg > 0f)
		{
			// Continuous touch damage is scaled by frame time, so GetWeaponDamage(true) acts as a
			// per-second rate.
			OnDamage(isOnUpdate ? dmg * Time.deltaTime : dmg);
			if(isThisPlayer)
			{
				Reference.mess.Send(GameEvent.WEAPON_ATTACK, new MessageEvent(
					"target", transform.position + new Vector3(0f, 100f), 
					"material", (int) Touchable.TouchMaterial.METALL
				));
			}
		}	
	}
	
	private void _BehaviorJump(Vector3 target)
	{
		// Jump from the current position to target; the arc height is computed later from this
		// pair.
		_animationPositions = new Pair<Vector3, Vector3>(_transform.position, target);
		_StartJumpAnim();
		state = State.JUMP_ANIMATION;
	}

	private void _StartJumpAnim()
	{
		SpritePlay("jump_dron_Start", false);
		SpriteAddPlay("jump_dron", true);
	}

	/// <summary>
	/// Height of the obstacle's near top corner plus 128, measured against the drone's own y.
	/// </summary>
	private float _GetFrontWallHeight()
	{
		if(_triggerSeeDown.isContact)
		{
			var pos = _GetMaxUpLeftPositionObject(_triggerSeeDown.GetCollisionDetail().collider);
			return pos.y + _CENTER_OFFSET.y - _transform.position.y;
		}
		return 0f;
	}
	
	/// <summary>
	/// Casts upward 128 from the obstacle's top corner; a solid collider found there (a stacked
	/// obstacle) replaces the corner. Only one level of stacking is checked.
	/// </summary>
	private Vector3 _GetMaxUpLeftPositionObject(Collider2D collider)
	{
		Vector3 start = _GetUpLeftOrRight(collider);
		var r = _Cast(start, Vector3.up * _CENTER_OFFSET.y, new string[]{"Default", "Jump", "JumpClimb"});
		if(r.collider != null && !r.collider.isTrigger)
			start = _GetUpLeftOrRight(r.collider);
		return start;
	}
	
	private Vector2 _GetUpLeftOrRight(Collider2D collider)
	{
		// When the trigger faces right it takes the near side, the left top corner; otherwise the
		// right top corner.
		if(_triggerSeeDown.scale > 0f)
			return new Vector2(collider.bounds.min.x, collider.bounds.max.y);
		else
			return new Vector2(collider.bounds.max.x, collider.bounds.max.y);
	}
	
	/// <summary>
	/// Builds a bitmask from the layer names and casts a ray along direction, limited to its
	/// length.
	/// </summary>
	private RaycastHit2D _Cast(Vector2 start, Vector2 direction, string[] layers)
	{
		int mask = 0;
		foreach(var layer in layers)
			mask |= 1 << (LayerMask.NameToLayer(layer) & 31);
		return Physics2D.Raycast(start, direction.normalized, direction.magnitude, mask);
	}
	
	private float _PingPong(float t, float centerT)
	{
		// Rises from 0 to 1 until centerT, then falls back to 0 at t = 1; with centerT 0.4, t =
		// 0.2 gives 0.5 and t = 0.7 gives 0.5.
		return Mathf.Clamp01((t < centerT) ? (t / centerT) : 1f - Mathf.InverseLerp(centerT, 1f, t));
	}
	
	private float _Curve(float t)
	{
		// The square root steepens the arc near its ends and flattens it near the top.
		return Mathf.Pow(t, 0.5f);
	}

	//inv: result => _animationTime > 1f
	private bool _UpdateCurveAnimationBySpeed(float speed)
	{	
		// x is the horizontal span of the jump and y its rise, with a drop clamped to 0.
		var size = new Vector2(Mathf.Abs(_animationPositions.value1.x - _animationPositions.value2.x), Mathf.Clamp(_animationPositions.value2.y - _animationPositions.value1.y, 0f, float.MaxValue));

		// Progress per second is speed / span * 0.9; with a span of 300 and speed 100 that is 0.3
		// per second, so the jump lasts about 3.3 s.
		_animationTime += speed / size.x * _JUMP_SPEED_X_FACTOR * _jumpSpeedFactor * Time.deltaTime;
		size.x-= _triggerSeeDown.direction.x;
		
		var pos = Vector3.Lerp(_animationPositions.value1, _animationPositions.value2, _animationTime);
		// The arc height is the curve times the length of (span, rise) times 0.5; at the 0.4 peak
		// with size (300, 100) that is about 158 above the straight line.
		pos.y += _Curve(_PingPong(_animationTime, 0.4f)) * size.magnitude * _JUMP_CURVE_HEIGHT_FACTOR * _jumpHeightFactor;
		_transform.position = pos;
		return _animationTime > 1f;
	}
	
	private void _SetEyeState(EyeState lastSt, EyeState st)
	{
		switch(st)
		{
		case EyeState.NONE:
			// Track 2 carries the eye color, separate from the body animation on track 0 and the
			// shot on track 1.
			SpriteClearTrack(2);
			break;
		case EyeState.GREEN:
			SpritePlayCustom("color_green", true, 2, 1f, true);
			break;
		case EyeState.RED:
			SpritePlayCustom("color_red", true, 2, 1f, false);
			sounds.Play("Detect" + UnityEngine.Random.Range(1, 4), AudioOption.ONLY_ONE);
			break;
		}
	}
	
	private void _SetState(State lastSt, State st)
	{
		// Any new state other than RUN returns the animation to normal speed.
		if(state != State.RUN) runTimeScale = 1f;
		switch(st)
		{
		case State.FROM_JUMP_RUN:
			SpritePlay("flip", false);
			break;			
		case State.FALL:
			SpritePlay("fall_dron", true);
			break;
		case State.RUN:
			// Landing into RUN while grounded plays the flip through FROM_JUMP_RUN, and the flip's
			// completion returns the drone to RUN.
			if(lastSt == State.JUMP_END || lastSt == State.FALL)
			{
				if(isContactFloor)
					state = State.FROM_JUMP_RUN;
				else
					SpritePlay("run_dron", true);
			}
			else SpritePlay("run_dron", true);
			break;
		case State.SIT:
			SpritePlay("wait_dron", true);
			break;
		case State.LOCK_TARGET:
			// A nearly stopped drone, under 30 horizontally, plays the landing pose before aiming;
			// a moving one flips first.
			if(Mathf.Abs(_rigidbody2D.velocity.x) < 30f)
			{
				SpritePlay("jump_dron_End", false);
				SpriteAddPlay("wait_shoot", true);
			}
			else
			{
				SpritePlay("flip", false);
				SpriteAddPlay("wait_shoot", true);
			}
			break;
		case State.WAIT_SHOOT:
			SpritePlay("wait_shoot", true);
			break;
		case State.ATTACK:
			// The +180 turns the target-to-drone vector into the drone-to-target direction. Angles
			// above 180 are mirrored and the sprite is flipped, so the bone rotation stays at or
			// under 180.
			_angleBone = ((transform.position.To2() - _weaponTarget).Angle2D() + 180f) % 360f;
			var spawnRot = Quaternion.Euler(new Vector3(0f, 0f, _angleBone - 90f));
			if(_angleBone > 180f)
			{
				_angleBone = 360f - _angleBone;
				var scale = skeletonSprite.transform.localScale;
				scale.x = -Mathf.Abs(scale.x);
				skeletonSprite.transform.localScale = scale;
			}
			else
			{
				var scale = skeletonSprite.transform.localScale;
				scale.x = Mathf.Abs(scale.x);
				skeletonSprite.transform.localScale = scale;
			}
			Bone boneGunPoint = skeletonSprite.skeleton.FindSlot("gunpoint").bone;
			// Gun point bone position plus the drone's position, lowered by 150.
			Vector3 spownWeaponPos = new Vector3(boneGunPoint.worldX, boneGunPoint.worldY) + transform.position + new Vector3(0f, -150f, 0f);
			if(_weapon.prefabEffectHit != null)
				Reference.poolObject.Spawn(_weapon.prefabEffectHit[0], _weaponTarget, spawnRot);
			if(_weapon.prefabEffectShoot != null)
				Reference.poolObject.Spawn(_weapon.prefabEffectShoot, spownWeaponPos, spawnRot);
			if(!_weapon.isAutomatic)
			{
				sounds.Play(_weapon.soundShoot);
				sounds.Play(_weapon.soundHit);
			}
			// Aiming loops on track 0 and the shot plays once on track 1; the shot's completion
			// moves the drone to WAIT_SHOOT.
			SpritePlayCustom("wait_shoot", true, 0, 1f, false);
			SpritePlayCustom("shoot_pistol", false, 1, 1f, false);
			// Removing before adding keeps the aiming callback from being attached twice.
			skeletonSprite.UpdateLocal -= SkeletonSprite_UpdateLocal;
			skeletonSprite.UpdateLocal += SkeletonSprite_UpdateLocal;
			break;
		case State.DEAD:
			SpritePlay("death_hit", false);
			sounds.Play("Dead", AudioOption.ONLY_ONE | AudioOption.OVERRIDE | AudioOption.PLAY_3D);
			this.gameObject.SendMessage("MarkerSetActive", false, SendMessageOptions.DontRequireReceiver);
			skeletonSprite.UpdateLocal -= SkeletonSprite_UpdateLocal;
			break;	
		case State.DAMAGE:
			SpritePlay("damage_hit_dron", false);
			break;
		case State.HIDE:
			// Hiding disables the visuals and circle colliders and freezes the rigidbody; SHOW
			// reverses each of these steps.
			_body.gameObject.SetActive(false);
			foreach(CircleCollider2D col in GetComponents<CircleCollider2D>())
						col.enabled = false;
			_rigidbody2D.isKinematic = true;
			_rigidbody2D.velocity = Vector2.zero;
			break;
		case State.SHOW:
			_body.gameObject.SetActive(true);
			foreach(CircleCollider2D col in GetComponents<CircleCollider2D>())
				col.enabled = true;
			_rigidbody2D.isKinematic = false;
			_rigidbody2D.velocity = new Vector3(speedNeed, 0f, 0f);
			// SHOW ends in NONE, so the next update picks SIT or RUN.
			state = State.NONE;
			break;
		case State.JUMP:
			if(_triggerSeeDown.isContact)
			{
				_animationSpeed = 100f;
				_animationTime = 0f;
				var pos = _GetMaxUpLeftPositionObject(_triggerSeeDown.GetCollisionDetail().collider);
				// The landing point is the obstacle's top corner raised by 128, at the drone's own
				// depth.
				_animationPositions = new Pair<Vector3, Vector3>(_transform.position, 
				         new Vector3(pos.x, pos.y + _CENTER_OFFSET.y, _transform.position.z));
				// If the rise is over 130, the landing point is lowered by the excess and pulled
				// back by 60; for a rise of 150 it drops by 20.
				float delta = _animationPositions.value2.y - _animationPositions.value1.y - _jumphHeightMax;
				if(delta > 0f)
				{
					var t = _animationPositions.value2;
					t.y -= delta;
					t.x -= _CENTER_OFFSET.x;
					_animationPositions.value2 = t;
				}
				_jumpSpeedFactor = 1f;
				_jumpHeightFactor = 1f;
				_StartJumpAnim();
				state = State.JUMP_ANIMATION;
				sounds.Play("JumpStart", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
			}
			break;
		case State.JUMP_ANIMATION_END:
			// Puts back the velocity saved before the jump, if one was saved.
			_RestoreParamRigidbody();
			state = State.JUMP_END;
			break;
		}
	}

	private void _RefreshSpeedNeed()
	{
		// Without personas, _speedNeed keeps its last value.
		if(Persona.instCounter.Count != 0)
		{
			Persona p = Persona.GetInstByFirstPosition();
			float ns = p.speedNeed;
			float sign = Mathf.Sign(p.transform.position.x - _rigidbody2D.position.x);
			// During a special attack the drone chases at the persona's speed + 300 toward it.
			// Otherwise, while left of the camera's right edge, it moves at the persona's speed ±
			// 150; for example 420 gives 570 when the persona is ahead and 270 when it is behind.
			// Past the right edge the speed is 0.
			if(Trap_SpecialAttack.isActiveAttack)
				_speedNeed = (ns + _SPEED_DELTA * 2f) * sign;
			else
				_speedNeed = transform.position.x < Reference.cameraFollow.rectWorldOffset.xMax ? ns + _SPEED_DELTA * sign : 0f;
		}
	}
	
	private void _RestoreParamRigidbody()
	{
		if(_isKinematic == true)
		{
			_rigidbody2D.velocity = _tempRigidbodyVelocity;
			_isKinematic = false;
		}
	}
	
	private void _SaveParamRigidbody()
	{
		if(_isKinematic == false)
		{
			_isKinematic = true;
			_tempRigidbodyVelocity = _rigidbody2D.velocity;
		}
	}
	
	/// <summary>
	/// Only the owner drives velocity; other clients get it through network sync.
	/// </summary>
	private void _AddAccelerator(Vector2 power)
	{
		if(_isMine && _rigidbody2D != null)
		{
			_rigidbody2D.velocity += power * Time.deltaTime;
		}
	}
	
	private void _OnAnimationComplete (Spine.AnimationState animState, int trackIndex, int loopCount)
	{
		// Track 0 ends the damage and flip animations; track 1 ends the shot.
		if(trackIndex == 0)
		{
			switch(state)
			{
			case State.DAMAGE:
				state = _GetStateWalkOrRun();
				break;
			case State.FROM_JUMP_RUN:
				state = _GetStateWalkOrRun();
				break;
			}
		}
		if(trackIndex == 1)
		{
			switch(state)
			{
			case State.ATTACK:
				state = State.WAIT_SHOOT;
				break;
			}
		}
	}

	protected override void OnDespawn()
	{
		base.OnDespawn();
		// Pooled drones start their next spawn with empty floor and obstacle contact counts.
		_triggerFloor0.Reset();
		_triggerFloor1.Reset();
		_triggerSeeDown.Reset();
	}
	
	private bool _isAlive{get{return _life > 0f;}}
	private float _jumphHeightMax{get{return _JUMP_HEIGHT_MAX;}}
	
	public State state
	{
		get
		{
			return _state;
		}
		// _SetState runs only on a real change, and it may set state again from inside, which
		// chains transitions such as SHOW to NONE.
		set 
		{
			if(_state != value)
			{
				State lastSt = _state;
				_state = value;
				_SetState(lastSt, _state);
			}
		}
	}

	public EyeState eye
	{
		get
		{
			return _eyeState;
		}
		set 
		{
			if(_eyeState != value)
			{
				EyeState lastSt = _eyeState;
				_eyeState = value;
				_SetEyeState(lastSt, _eyeState);
			}
		}
	}

	public bool isContactFloor
	{
		get
		{
			return _triggerFloor0.isContact || _triggerFloor1.isContact;
		}
	}

	public bool isDeath
	{
		get
		{
			return _state == State.DEAD;
		}
	}

	public bool isJump
	{
		get
		{
			// Every jump-related state counts, so jump checks and targeting are skipped until the
			// drone lands.
			return _state == State.JUMP || _state == State.JUMP_ANIMATION_END || 
				_state == State.JUMP_END || _state == State.JUMP_ANIMATION || 
					_state == State.FROM_JUMP_RUN;
		}
	}
	
	/// <summary>
	/// Read by other drones' overlap check so that nearby drones do not fire at the same time.
	/// </summary>
	public bool isRedMode{get{return _isAlive && eye == EyeState.RED;}}

	public float speedNeed
	{
		get
		{
			return _speedNeed;
		}
	}

	//acceleration
	public Vector3 accelerator
	{	
		get
		{
			return new Vector3(_ACCELERATOR * Mathf.Sign(speedNeed), 0f, 0f);
		}
	}

	public float life
	{
		get
		{
			return _life;
		}
		set
		{
			// Clamped to 0 through the setting's maximum; the bar is clipped to the remaining
			// fraction, so 30 of 60 shows half. The back bar is hidden at zero.
			_life = Mathf.Clamp(value, 0f, _setting.life);
			_spriteLifeBar.ClipRect = new Rect(0f, 0f, Mathf.InverseLerp(0f, _setting.life, _life), 1f);
			_spriteLifeBack.SetActive(_life > 0f);
		}
	}
	
	void OnDrawGizmos() 
	{
		// Draws the current jump line in the editor.
		Gizmos.DrawLine(_animationPositions.value1, _animationPositions.value2);
	}
}
