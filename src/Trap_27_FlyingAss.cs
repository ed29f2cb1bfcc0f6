/*
 * A flying monster trap that picks its armour skin and life from a difficulty-matched setting,
 * takes damage from taps, held touches, guns and bombs, and starts shooting once a Persona enters
 * its trigger. Update turns the body toward a point 600 units to the right of the first persona
 * while attacking, and _Attack reschedules itself on the timer every timeAttack seconds. Death
 * stops the attack cycle, and _isAnim limits the trigger to starting that cycle once per spawn.
 */
using UnityEngine;
using System.Linq;

public class Trap_27_FlyingAss : Trap {
	public SpawnEffect effectTouch;
	public SpawnEffect effectExplode;
	public Trap_19_RunMonster.LevelSetting[] levelSetting;

	public float speed = 1000f;
	public float timeAttack = 1f;

	Trap_19_RunMonster.LevelSetting _setting;
	bool _isAnim;
	Transform _trMove;
	Transform _trSkeletonSprite;
	float _life;
	short _id;
	public GameObject copyObj;
	Transform _trAttackPoint;
	bool _activeAttack;
	Quaternion _qTarget;
	float _offsetTragetX = 600f;
	float _speedRotate = 10f;
	float _angleMin = 91;
	float _angleMax = 269;

	#region [MonoBehaviour]
	protected override void Awake() {
		base.Awake();

		_trMove = transform.Find("Monster");
		_trSkeletonSprite = _trMove.Find("SkeletonSprite");
		SpriteSelect(_trSkeletonSprite.GetComponent<Spine.Unity.SkeletonAnimation>());

		_trAttackPoint = _trMove.Find("Point");
	}

	protected override void OnSpawn() {
		base.OnSpawn();

		_isAnim = false;
		SpritePlay("wait", true);
		SpritePlayCustom("wings", true, 2, 1f);

		sounds.Play("Wait", AudioOption.LOOP | AudioOption.ONLY_ONE | AudioOption.OVERRIDE | AudioOption.PLAY_3D);

		Reference.mess.Send(GameEvent.TUTORIAL_TRAP, new MessageEvent("transform", transform));
	}

	void OnSpawnData(object[] data) {
		short id = (short)data[0];
		float difficultFactor = (float)data[1];

		_id = id;

		var pool = from p in levelSetting
				   where difficultFactor >= p.difficultRequireMin && difficultFactor <= p.difficultRequireMax
				   select p;
		var arr = pool.ToArray();
		// Several matching settings are spread by id, e.g. id 7 with three matches picks arr[1];
		// with no match the first configured setting is used.
		_setting = (arr.Length > 0) ? (arr[id % arr.Length]) : levelSetting.First();

		var anim = _trSkeletonSprite.GetComponent<Spine.Unity.SkeletonAnimation>();
		anim.skeleton.SetSkin(_setting.armorSkin);
		// Resetting to the setup pose after changing skin makes the new skin's attachments appear.
		anim.skeleton.SetToSetupPose();

		_life = _setting.life;
	}

	protected override void Update() {
		base.Update();

		if (Persona.instCounter.Count > 0) {
			if (_activeAttack) {
				Vector3 targetPos = Persona.GetInstByFirstPosition().transform.localPosition + new Vector3(_offsetTragetX, 0, 0);
				// The direction angle, less 180 and normalised, is clamped to 91..269 and then
				// turned by 150 degrees; e.g. a clamped 180 gives a z rotation of 330.
				_qTarget = Quaternion.AngleAxis((Mathf.Clamp(Helpers.ClampRot((targetPos - _trMove.position).Angle2D() - 180), _angleMin, _angleMax)) + 90 + 30 + 30, Vector3.forward);

				if(_qTarget != _trMove.localRotation) {
					// Each frame closes a fraction deltaTime * 10 of the remaining turn, about 17
					// percent at 60 fps, so the body eases toward the target.
					_trMove.localRotation = Quaternion.Lerp(_trMove.localRotation, _qTarget, Time.deltaTime * _speedRotate);
				}
			}
		}
	}

	#endregion

	#region [Touchable]

	public override void OnTouchBegin(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer) {
		if (_isAlive) {
			if (!Reference.level.isUseWeapon) {
				sounds.Play("Hit");
				sounds.Play("HitRandom" + Random.Range(1, 4));

				Vector3 pos = ((Vector3)ti.position).SetZ(_trSkeletonSprite.position.z - 10f);
				effectTouch.Spawn(pos, Quaternion.identity);
			}

			// Damage still applies when a weapon is in use; only the touch feedback is limited to
			// bare taps.
			OnDamage(false);
		}
	}

	public override void OnTouch(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer) {
		if (_isAlive) {
			OnDamage(true);
		}
	}

	public void OnDamageGun(float power) {
		OnBombDamage();
	}

	#endregion

	public void OnDamage(bool isOnUpdate) {
		float damage = Reference.level.GetWeaponDamage(isOnUpdate);
		if (damage > 0) {
			// Held touches give damage per second scaled by frame time, while taps apply the whole
			// amount at once.
			OnDamage(isOnUpdate ? (damage * Time.deltaTime) : damage);

			Reference.mess.Send(GameEvent.WEAPON_ATTACK, new MessageEvent("target", transform.position, "material", (int)Block.MaterialType.Metal));
		}
	}
	public void OnDamage(float power) {
		_life -= power;

		if (!_isAlive) {
			SpritePlay("explode", false);
			sounds.Play("Dead", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
			effectExplode.Spawn(transform.position, Quaternion.identity);

			_activeAttack = false;
			// Cancelling the pending shot keeps a dead monster from firing again.
			if(_timer.IsInvoke(_Attack)) {
				_timer.CancelInvoke(_Attack);
			}

			Reference.level.DestroyMonster(transform.position, _id);
			Reference.level.TryMorphMonster(_trMove.position + new Vector3(0, -100, 0));

			gameObject.SendMessage("MarkerSetActive", false);

			Reference.mess.Send(GameEvent.KILL_MONSTER, new MessageEvent("type", "FlyingAss"));
		} else {
			SpritePlay("damage", false);
		}
	}

	public void OnBombDamage() {
		if (_isAlive) {
			// The death path's explode replaces the damage animation at once. Forcing life to zero
			// and passing zero power runs it exactly once, because _isAlive is checked first.
			SpritePlay("damage", false);
			_life = 0;
			OnDamage(0f);
		}
	}


	void OnTriggerEnter2D(Collider2D col) {
		if (_isAlive && !_isAnim) {
			Persona pr = col.GetComponent<Persona>();

			if (pr != null && !_isAnim) {
				_activeAttack = true;
				if (_timer.IsInvoke(_Attack)) {
					_timer.CancelInvoke(_Attack);
				}
				// Any pending shot is replaced, so the first shot comes timeAttack seconds after
				// contact.
				_timer.Invoke(_Attack, timeAttack);

				_isAnim = true;
			}
		}
	}

	bool _isAlive {
		// Life must be strictly positive, so exactly zero counts as dead.
		get { return _life > 0; }
	}

	void _Attack() {
		GameObject go = (GameObject)GameObject.Instantiate(copyObj, _trAttackPoint.position, _trMove.localRotation);

		float angle = _trMove.localRotation.eulerAngles.z * Mathf.Deg2Rad;
		// The projectile flies along the body's local down axis: at 0 degrees (0, -1), at 90
		// degrees (1, 0), scaled by speed.
		go.GetComponent<Rigidbody2D>().velocity = new Vector2(Mathf.Sin(angle), -Mathf.Cos(angle)) * speed;

		SpritePlay("attack", false);
		sounds.Play("Attack", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);

		go.GetComponent<FlyBall>().soundHit = sounds.GetSound("Hit");
		go.GetComponent<FlyBall>().soundFly = null;

		BroadcastMessage("OnTurretAttack", SendMessageOptions.DontRequireReceiver);
		// Rescheduling here repeats the attack until death cancels it.
		_timer.Invoke(_Attack, timeAttack);
	}
}
