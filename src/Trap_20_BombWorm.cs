/*
 * A bomb worm monster. It runs toward the leading persona and explodes when a persona reaches its
 * damage zone. It also loses life from touch weapon damage, and gun, fist or bomb hits kill it
 * outright. State changes go through the state property, which plays the animation, sound and
 * effect for the new state. Settings are chosen from levelSetting by difficulty and id in
 * OnSpawnData. The owner drives movement and syncs the explosion with an RPC. The master destroys
 * the worm once it falls far below the camera.
 */
using UnityEngine;
using Spine.Unity;
using System.Linq;
using System;

public class Trap_20_BombWorm : Trap 
{
    public enum State 
    {
        NONE,
        RUN,
        AIM,
        ATTACK,
        DEAD,
        DAMAGE
    }
    public SpawnEffect       effectTouch;
    public SpawnEffect       effectExplode;
    /// <summary>
    /// Settings are matched by difficulty range; armor skin and maximum life come from the chosen
    /// entry.
    /// </summary>
    public Trap_19_RunMonster.LevelSetting[]  levelSetting;
    private Trap_19_RunMonster.LevelSetting _setting;

    /// <summary>
    /// Speed added to or taken from the target's speed, toward the target.
    /// </summary>
    private readonly float          _SPEED_DELTA           = 300;
    /// <summary>
    /// Only y is used: the worm counts as gone once it is 700 units below the camera's world rect.
    /// </summary>
    private readonly Vector3        _SCREEN_LEAVE_BORDER = new Vector3(500, 700, 0);
    /// <summary>
    /// Acceleration in units per second squared, applied along the sign of speedNeed.
    /// </summary>
    private readonly float          _ACCELERATOR         = 800;
    private          float          _speedNeed;
    private          bool           _isActiveEventOnScreenLeave = true;

    private DamageZone _damageZone;
    private tk2dClippedSprite _spriteLifeBar;
    private GameObject _spriteLifeBack;
    private Transform              _trSkeletonSprite;
    private Rigidbody2D            _rigidbody2D;
    private CounterCollision       _trigger;
    private float                  _life;
    private State                  _state;
    private short                  _id;

    private static System.Collections.Generic.List<Trap_20_BombWorm> _instCounter = new System.Collections.Generic.List<Trap_20_BombWorm>();
    public static System.Collections.Generic.List<Trap_20_BombWorm> instCounter
    {
        get { return Trap_20_BombWorm._instCounter; }
    }

    protected override void Awake()
    {
        base.Awake();
        _trSkeletonSprite               = transform.Find("SkeletonSprite");
        SpriteSelect(_trSkeletonSprite.GetComponent<Spine.Unity.SkeletonAnimation>());
        _damageZone = transform.Find("DamageZone").GetComponent<DamageZone>();
        _spriteLifeBar = transform.Find("LifeBarFront").GetComponent<tk2dClippedSprite>();
        _spriteLifeBack = transform.Find("LifeBarBack").gameObject;
        _trigger = transform.Find("Trigger").GetComponent<CounterCollision>();
        _damageZone.catchUnit += OnDamageZone;
        _rigidbody2D                    = GetComponent<Rigidbody2D>();
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();
        _isActiveEventOnScreenLeave = true;

        if (_rigidbody2D != null) 
        {
            _rigidbody2D.velocity = Vector3.zero;
        }
        // NONE is set so that Update's NONE case switches to RUN on the next frame, which starts
        // the walk animation.
        state = State.NONE;
        _trSkeletonSprite.localScale = Vector3.one;
        CancelInvoke();
        Reference.mess.Send(GameEvent.TUTORIAL_TRAP, new MessageEvent("transform", transform));
    }

    private void OnSpawnData(object[] data)
    {
        // data must hold a short id and a float difficulty, in that order.
        short id    = (short)data[0];
        float difficultFactor = (float)data[1];
        
        _id = id;
        var current = levelSetting.Where(p => difficultFactor >= p.difficultRequireMin && difficultFactor <= p.difficultRequireMax).ToArray();
        // For example, with three matching entries and id 7, entry 7 % 3 = 1 is used. With no
        // match, the first entry is used.
        _setting    = current.Length > 0 ? current[id % current.Length] : levelSetting[0];
        Spine.Unity.SkeletonAnimation animation = _trSkeletonSprite.GetComponent<Spine.Unity.SkeletonAnimation>();
        animation.skeleton.SetSkin(_setting.armorSkin);
        animation.skeleton.SetToSetupPose();
        // The life setter is bypassed here, so the life bar keeps its current look until life is
        // next set.
        _life       = _setting.life;

        NetworkProxy proxy = GetComponent<NetworkProxy>();
        if (proxy != null && proxy.type == NetworkProxy.Type.BRIDGE)
        {
            _CreateNetworkShadow(data);
        }
    }

    private void OnEnable()
    {
        if (!_instCounter.Contains(this)) _instCounter.Add(this);
    }

    private void OnDisable()
    {
        _instCounter.Remove(this);
    }

    private void OnDamageZone(Persona target)
    {
        // A worm that is already dead or in a damage reaction does not explode on contact.
        if (state != State.DEAD && state != State.DAMAGE)
        {
            // The owner tells the other clients through the _ST RPC, and every client, the owner
            // included, switches to ATTACK locally.
            if (_isMine)
            {
                RPC("_ST");
            }

            state = State.ATTACK;
        }
    }

    [PunRPC]
    private void _ST()
    {
        // Only non-owners react, since the owner has already switched to ATTACK.
        if (!_isMine)
        {
            state = State.ATTACK;
        }
    }

    private void OnRunBackward()
    {
        _trSkeletonSprite.localScale = _trSkeletonSprite.localScale.SetX(-1.0f);
    }

    protected override void Update()
    {
        base.Update();
        // Keeps the worm on the z = 0 plane.
        transform.position = transform.position.ZeroZ();
        
        switch (state)
        {
            case State.RUN:
                if (_rigidbody2D != null)
                {
                    if (Persona.instCounter.Count > 0) 
                    {
                        Persona target = Persona.GetInstByFirstPosition();
                        float   speed  = target.speedNeed;
                        // sign points from the worm toward the leading persona. For example, with
                        // target speed 200 and the worm behind the target, speedNeed is 500; with
                        // the worm ahead, it is 200 - 300 = -100.
                        float   sign   = Mathf.Sign(target.transform.position.x - _rigidbody2D.position.x);
                        if(Trap_SpecialAttack.isActiveAttack)
                        {
                            _speedNeed = _SPEED_DELTA * sign;
                        }
                        else
                        {
                           // Outside a special attack, the worm stops wanting speed once it passes
                           // the camera's right edge.
                           _speedNeed = transform.position.x < Reference.cameraFollow.rectWorldOffset.xMax ? speed + _SPEED_DELTA * sign : 0;
                        }
                    }

                    // Acceleration applies only while the trigger reports contact and the worm is
                    // slower than speedNeed. A speedNeed of 0 therefore adds nothing.
                    if (_trigger.isContact)
                    {
                        if (Mathf.Abs(_rigidbody2D.velocity.x) < Mathf.Abs(speedNeed))
                        {
                            _AddAccelerator(accelerator);
                        }
                    }
                }
                break;

            case State.NONE:
                state = State.RUN;
                break;
        }

        if (_isActiveEventOnScreenLeave)
        {
            if (transform.position.y < Reference.cameraFollow.rectWorldOffset.yMin - _SCREEN_LEAVE_BORDER.y)
            {
                _isActiveEventOnScreenLeave = false;
                OnScreenLeave();
            }
        }
    }

    private void OnScreenLeave()
    {
        if (_isMaster)
        {
            BridgeNetworkManager.Destroy(gameObject);
        }
    }

    private void OnDie()
    {	
        state = State.DEAD;
        Reference.level.DestroyMonster(transform.position, _id);
        Reference.level.TryMorphMonster(transform.position + new Vector3(0,100,0));
        Reference.mess.Send(GameEvent.KILL_MONSTER, new MessageEvent("type", "BombWorm"));
    }

    public override void OnTouchBegin(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer)
    {
        if (_isAlive)
        {
            if (isThisPlayer && !Reference.level.isUseWeapon)
            {
                // Picks HitRandom1 to HitRandom3, since the int Range excludes its upper bound.
                sounds.Play("HitRandom" + UnityEngine.Random.Range(1, 4));

                Vector3 effectPosition = ((Vector3)ti.position).SetZ(_trSkeletonSprite.position.z - 10f);
                effectTouch.Spawn(effectPosition, Quaternion.identity);
            }
            // Damage applies for every player's touch, but the sound, effect and WEAPON_ATTACK
            // message happen only for the local player.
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

    public void OnDamage(float power)
    {
        // The life setter clamps the value, so life ends at 0 and _isAlive turns false.
        life -= power;
        if (!_isAlive)
        {
            OnDie();
        }
        else
        {
            state = State.DAMAGE;
        }
    }

    /// <summary>
    /// Gun and fist damage ignore power and kill the worm outright.
    /// </summary>
    public void OnDamageGun(float power)
    {
        OnBombDamage();
    }
    public void OnDamageFist(float power)
    {
        OnBombDamage();
    }

    public void OnDamage(bool isOnUpdate, bool isThisPlayer)
    {
        float damage = Reference.level.GetWeaponDamage(isOnUpdate);
        if (damage > 0)
        {
            // Continuous touch damage is scaled by deltaTime so it becomes a rate per second; a
            // touch begin deals the full amount.
            OnDamage(isOnUpdate ? damage * Time.deltaTime : damage);
            if (isThisPlayer)
            {
                Reference.mess.Send(GameEvent.WEAPON_ATTACK, new MessageEvent(
                    "target", transform.position,
                    "material", 0));
            }
        }
    }

    public void OnBombDamage()
    {
        if (_isAlive)
        {
            // Setting life to 0 first makes the OnDamage(0) call take the OnDie branch.
            life = 0;
            OnDamage(0);
        }
    }

    private void _SetState(State lastSt, State st)
    {	
        switch (st)
        {
            case State.RUN:
                SpritePlay("walk", true);
                sounds.Play("Walk", AudioOption.LOOP | AudioOption.ONLY_ONE | AudioOption.OVERRIDE | AudioOption.PLAY_3D);
                _damageZone.enabled = true;
                break;

            case State.ATTACK:
                SpritePlay("explode", false);
                sounds.Play("Attack", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                // An exploding worm goes straight to DEAD by writing _state, not the property, so
                // the DEAD case's sound and effect do not also play. _SetToDead is deferred
                // through a zero-delay Invoke instead of running inside this call.
                effectExplode.Spawn(transform.position, Quaternion.identity);
                _damageZone.enabled = true;
                _state = State.DEAD;
                Invoke("_SetToDead", 0);
                break;

            case State.DEAD:
                SpritePlay("explode", false);
                sounds.Play("Dead", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                effectExplode.Spawn(transform.position, Quaternion.identity);
                // A killed worm explodes visually too, but it is marked dead right away.
                _SetToDead();
                break;

            case State.DAMAGE:
                SpritePlay("aim", false);
                _damageZone.enabled = true;
                break;
        }
    }

    private void _SetToDead()
    {
        life = 0;
        _damageZone.enabled = false;

        // Every component on this object that has MarkerSetActive receives false.
        gameObject.SendMessage("MarkerSetActive", false);
    }

    protected override void OnAnimationCompleted()
    {
        switch (state)
        {
            // After the aim animation of a damage reaction finishes, the worm resumes running;
            // DEAD stays as it is.
            case State.DAMAGE:
                state = State.RUN;
                break;
            case State.DEAD:
                break;
        }
    }

    private void _AddAccelerator(Vector2 power)
    {
        // Only the owner changes velocity, and the change is scaled by deltaTime.
        if (_isMine && _rigidbody2D != null)
        {
            _rigidbody2D.velocity += power * Time.deltaTime;
        }
    }

    private bool _isAlive
    {
        get { return _life > 0; }
    }

    public State state
    {
        get { return _state; }
        set
        {
            // Setting the same state again is ignored, so effects and sounds play only on an
            // actual change.
            if (_state != value)
            {
                State st    = _state;
                _state      = value;
                _SetState(st, _state);
            }
        }
    }
    public Vector2 accelerator
    {
        get { return new Vector2(_ACCELERATOR * Mathf.Sign(speedNeed), 0); }
    }
    public float speedNeed
    {
        get { return _speedNeed; }
    }
    public bool isDeath
    {
        get { return _state == State.DEAD; } 
    }
    public float life
    {
        get { return _life; }
        set 
        {
            // Life is clamped to 0 to the setting's maximum and the front bar is clipped to that
            // fraction. For example, 30 of 120 gives a width of 0.25. The back bar is hidden at 0.
            _life = Mathf.Clamp(value, 0, _setting.life);
            _spriteLifeBar.ClipRect = new Rect(0, 0, Mathf.InverseLerp(0, _setting.life, _life), 1);
            _spriteLifeBack.SetActive(_life > 0);
        }
    }
}
