/*
 * A ceiling monster that, when a persona enters its trigger, moves its Monster child toward a
 * point and back over one animation cycle. Its CatchZone drives the attack and wait animations
 * through OnCatch and OnLost. Life comes from a level setting chosen by difficulty and id. Touch,
 * weapon and gun damage reduce it; at zero the catch zone is disabled, any caught unit is dropped
 * and the kill is reported.
 */
using UnityEngine;
using System.Linq;
using Spine.Unity;


public class Trap_26_CeilingPlant : Trap
{
	public SpawnEffect effectTouch;
	public Trap_19_RunMonster.LevelSetting[] levelSetting;
	Trap_19_RunMonster.LevelSetting _setting;

	Vector3 _startPos, _endPos;

	float _t;
	bool _isInit, _isAnim;

	public float speed					= 2f;

	Transform _trMove, _trSkeletonSprite;
	CatchZone _catchZone;

	float _life;

	protected override void Awake()
	{
		base.Awake();
		_trMove							= transform.Find("Monster");
		_catchZone						= _trMove.Find("CatchZone").GetComponent<CatchZone>();
		_trSkeletonSprite				= _trMove.Find("SkeletonSprite");
		SpriteSelect(_trSkeletonSprite.GetComponent<SkeletonAnimation>());
	}

	protected override void Start()
	{
		base.Start();
		_isInit							= true;
		// AnimState does nothing until this runs, because _startPos is recorded only here.
		_startPos						= _trMove.localPosition;
		_catchZone.OnCatch += OnCatch;
		_catchZone.OnLost += OnLost;
	}

	protected override void OnSpawn()
	{
		base.OnSpawn();
		_isAnim							= false;

		_t								= 0f;
		AnimState(_t);
		_catchZone.enabled				= true;
		SpritePlay("wait", true);
		sounds.Play("Wait", AudioOption.LOOP | AudioOption.ONLY_ONE | AudioOption.OVERRIDE | AudioOption.PLAY_3D);
		Reference.mess.Send(GameEvent.TUTORIAL_TRAP, new MessageEvent("transform", transform));
	}


	short _id;
	void OnSpawnData(object[] data)
	{
		_id = (short)data[0];
		float difficultFactor = (float)data[1];
		var setts = levelSetting.Where(p => difficultFactor >= p.difficultRequireMin && difficultFactor <= p.difficultRequireMax).ToArray();
		// Chosen as in the crab: settings matching the difficulty are indexed by id modulo their
		// count, and the first setting is used when none match.
		_setting = setts.Length > 0 ? setts[_id % setts.Length] : levelSetting[0];

		var skeletonAnimation = _trSkeletonSprite.GetComponent<SkeletonAnimation>();
		skeletonAnimation.skeleton.SetSkin(_setting.armorSkin);
		skeletonAnimation.skeleton.SetToSetupPose();

		_life = _setting.life;
	}

	protected override void Update()
	{
		base.Update();
		if (_isAnim)
		{
			// With speed 2 the out-and-back move takes 0.5 s, after which _t resets so a new
			// trigger can start again.
			_t							+= speed * Time.deltaTime;
			AnimState(_t);
			if (_t >= 1f)
			{
				_t						= 0f;
				_isAnim					= false;
			}
		}
	}

	public override void OnTouchBegin(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer)
	{
		if (_isAlive)
		{
			if (isThisPlayer && !Reference.level.isUseWeapon)
			{
				sounds.Play("Hit");
				sounds.Play("HitRandom" + UnityEngine.Random.Range(1, 4));
				Vector3 pos							= ((Vector3)ti.position).SetZ(_trSkeletonSprite.position.z - 10f);
				effectTouch.Spawn(pos, Quaternion.identity);
			}

			OnDamage(false);
		}
	}

	public override void OnTouch(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer)
	{
		if (_isAlive)
		{
			OnDamage(true);
		}
	}

	public void OnDamageGun(float power)
	{
		// Gun damage ignores power and kills outright through OnBombDamage.
		OnBombDamage();
	}

	public void OnDamage(bool isOnUpdate)
	{
		float damage						= Reference.level.GetWeaponDamage(isOnUpdate);
		if (damage > 0f)
		{
			OnDamage(isOnUpdate ? damage * Time.deltaTime : damage);
			Reference.mess.Send(GameEvent.WEAPON_ATTACK, new MessageEvent("target", transform.position, "material", 0));
		}
	}

	public void OnDamageTick()
	{
		float damage						= Reference.level.GetWeaponDamage(true);
		if (damage > 0f)
		{
			OnDamage(damage * Time.deltaTime);
			Reference.mess.Send(GameEvent.WEAPON_ATTACK, new MessageEvent("target", transform.position, "material", 0));
		}
	}

	public void OnDamage(float power)
	{
		// Life is not checked here: OnBombDamage zeroes it and passes 0 so that this death branch
		// runs.
		_life								-= power;

		if (!_isAlive)
		{
			_catchZone.enabled				= false;
			SpritePlay("dead");
			sounds.Play("Dead", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
			_catchZone.Drop();

			Reference.level.DestroyMonster(transform.position, _id);
			Reference.level.TryMorphMonster(_trMove.position + new Vector3(0f, -100f, 0f));
			gameObject.SendMessage("MarkerSetActive", false);

			Reference.mess.Send(GameEvent.KILL_MONSTER, new MessageEvent("type", "CeilingPlant"));
		}
		else
		{
			SpritePlay("damage");
		}
	}

	public void OnBombDamage()
	{
		if (_isAlive)
		{
			_life = 0f;
			OnDamage(0f);
		}
	}

	void OnLost()
	{
		SpritePlay("wait", true);
		sounds.Play("Wait", AudioOption.LOOP | AudioOption.ONLY_ONE | AudioOption.OVERRIDE | AudioOption.PLAY_3D);
	}

	void OnCatch()
	{
		// An attack already playing is not restarted by further catches.
		if (_isAlive && !SpriteIsPlay("attack"))
		{
			SpritePlay("attack");
			sounds.Play("Attack", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
		}
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		// The trigger is ignored while something is held or a move is already running.
		if (_isAlive && !_catchZone.isCatch && !_isAnim)
		{
			Persona persona					= col.GetComponent<Persona>();
			if (persona != null && !_isAnim)
			{
				// The target is 500 units above the local position of the "Point" child.
				_endPos						= transform.Find("Point").localPosition + new Vector3(0f, 500f, 0f);
				_isAnim						= true;
			}
		}
	}

	bool _isAlive
	{
		get
		{
			return _life > 0f;
		}
	}

	void AnimState(float t)
	{
		if (_isInit)
		{
			// Only x and y follow the animation; z keeps its current value.
			_trMove.localPosition			= Vector3.Lerp(_startPos, _endPos, _PingPong(t)).SetZ(_trMove.localPosition.z);
		}
	}

	float _PingPong(float t)
	{
		// Maps t to 0→1→0: t 0.25 and t 0.75 give 0.5, and t 1 gives 0, so the Monster ends where
		// it started.
		return Mathf.Clamp01((t < 0.5f ? t : 1f - t) * 2f);
	}
}
