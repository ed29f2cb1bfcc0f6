/*
 * Runs a monster that chases the lead Persona sideways, attacks when its damage zone catches one,
 * and dies when its life runs out. Update drives the RUN state: it picks a target speed and
 * accelerates the rigidbody toward it. Every state change goes through the state property, which
 * calls _SetState only when the value really changes, so the animation, sounds and damage zone are
 * switched once. OnDamageZone sets _isTarget, LateUpdate clears it each frame, and
 * OnAnimationCompleted reads it to choose between ATTACK and RUN. Touches take one life point,
 * gun, fist and bomb hits kill at once, and the life bar mirrors _life.
 */
using System;
using GarteTor.TouchUtils;
using UnityEngine;


/// <summary>
/// A Trap subclass whose damage entry points are the public OnDamage overloads and OnTouchBegin.
/// </summary>
public class Trap_19_RunMonster : Trap
{
    public enum State
    {
        NONE,
        RUN,
        ATTACK,
        DEAD,
        DAMAGE
    }

    [Serializable]
    public class LevelSetting
    {
        public float difficultRequireMin;
        public float difficultRequireMax;
        public string armorSkin;
        /// <summary>
        /// Per-level settings with a difficulty range, an armor skin name and a life value.
        /// </summary>
        public float life = 1;
    }



    /// <summary>
    /// Upper bound for life; the life bar shows life as a fraction of this.
    /// </summary>
    private const int _LIFE_MAX = 7;
    /// <summary>
    /// Extra speed over the Persona's own speedNeed, added or subtracted depending on which side
    /// the Persona is on.
    /// </summary>
    private const float _SPEED_DELTA = 150.0f;


    public SpawnEffect effectTouch;
    /// <summary>
    /// Only the y component is used: despawn fires once the monster is 700 units below the camera
    /// rect's bottom.
    /// </summary>
    private readonly Vector3 _SCREEN_LEAVE_BORDER = new Vector3(500, 700, 0);
    private readonly float _ACCELERATOR = 800;
    private float _speedNeed;
    private bool _isActiveEventOnScreenLeave = true;
    private DamageZone _damageZone;
    private tk2dClippedSprite _spriteLifeBar;
    private GameObject _spriteLifeBack;
    /// <summary>
    /// True only from a damage-zone catch until the following LateUpdate, which clears it.
    /// </summary>
    private bool _isTarget;
    private Transform _trSkeletonSprite;
    private Rigidbody2D _rigidbody2D;
    private int _life;
    private State _state;


    public State state
    {
        get { return _state; }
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
    


    /// <summary>
    /// Mathf.Sign returns 1 for zero, so with speedNeed 0 this is still (+800, 0). Update does not
    /// apply it then, because no speed is below zero in magnitude.
    /// </summary>
    public Vector2 accelerator 
    { 
        get { return new Vector2(_ACCELERATOR * Mathf.Sign(speedNeed), 0); } 
    }


    public float    speedNeed
    {
        get { return _speedNeed; }
    }


    private bool _isAlive
    {
        get { return _life > 0; }
    }


    /// <summary>
    /// Setting life clamps it to 0..7, redraws the bar and hides the bar back at zero.
    /// </summary>
    public int  life
    {
        get { return _life; }
        set
        {
            _life = Mathf.Clamp(value, 0, _LIFE_MAX);
            // The clipped width is life / 7; for example life 3 gives a width of about 0.43 of the
            // bar.
            _spriteLifeBar.ClipRect = new Rect(0, 0, Mathf.InverseLerp(0, _LIFE_MAX, _life), 1);
            _spriteLifeBack.SetActive(_life > 0);
        }
    }




    protected override void Awake()
    {
        _trSkeletonSprite = transform.Find("SkeletonSprite");
        SpriteSelect(_trSkeletonSprite.GetComponent<SkeletonAnimation>());

        _damageZone = transform.Find("DamageZone").GetComponent<DamageZone>();

        _spriteLifeBar = transform.Find("LifeBarFront").GetComponent<tk2dClippedSprite>();
        _spriteLifeBack = transform.Find("LifeBarBack").gameObject;

        _damageZone.catchUnit += OnDamageZone;

        _rigidbody2D = rigidbody2D;
    }


    protected override void OnSpawn()
    {
        base.OnSpawn();
        _isActiveEventOnScreenLeave = true;
        _rigidbody2D.velocity = Vector3.zero;
        _isTarget = false;
        life = _LIFE_MAX;
        // If the state is already NONE, _SetState does not run; the first Update then moves NONE
        // to RUN and starts the run animation and walk loop.
        state = State.NONE;
        Reference.mess.Send(GameEvent.TUTORIAL_TRAP, new MessageEvent("transform", transform));
    }


    protected override void OnPostSpawn() 
    {
    }
    

    private void    OnDamageZone(Persona target)
    {
        // Catches are ignored while dead or in the hit reaction, so the damage animation is not
        // cut short by an attack.
        if (state != State.DEAD && state != State.DAMAGE)
        {
            _isTarget = true;
            state = State.ATTACK;
        }
    }


    protected override void Update()
    {
        base.Update();
        transform.position = transform.position.ZeroZ();

        switch (state)
        {
            case State.RUN: 
                if (Persona.instCounter.Count > 0)
                {
                    Persona inst = Persona.GetInstByFirstPosition();
                    float temp = Mathf.Sign(inst.transform.position.x - _rigidbody2D.position.x);
                    // Example: the Persona's speedNeed is 300 and it is to the right, so the
                    // target is 450; to the left it is 150. Once the monster's x reaches the
                    // camera rect's xMax, the target drops to 0 and it stops accelerating.
                    _speedNeed = Reference.cameraFollow.rectWorldOffset.xMax > transform.position.x ? inst.speedNeed + _SPEED_DELTA * temp : 0.0f; 
                }
                // The monster only accelerates while slower than the target; it never brakes here,
                // so any slowing comes from elsewhere.
                if (Mathf.Abs(_rigidbody2D.velocity.x) < Mathf.Abs(speedNeed))
                {
                    _AddAccelerator(accelerator);
                }
                break;
            case State.NONE: 
                state = State.RUN;
                break;
        }

        // The flag makes OnScreenLeave, and so Despawn, fire only once per spawn.
        if (_isActiveEventOnScreenLeave)
        {
            if (transform.position.y < (Reference.cameraFollow.rectWorldOffset.yMin - _SCREEN_LEAVE_BORDER.y))
            {
                _isActiveEventOnScreenLeave = false;
                OnScreenLeave();
            }
        }

    }


    private void LateUpdate()
    {
        _isTarget = false;
    }
    

    private void OnScreenLeave()
    {
        Despawn();
    }


    private void OnDie()
    {
        state = State.DEAD;
        Reference.level.DestroyMonster();
        Reference.level.TryMorphMonster(transform.position + new Vector3(0, 100, 0));
    }


    public override void OnTouchBegin(Touch t)
    {
        if (_isAlive)
        {
            // Random.Range with ints excludes the upper bound, so the clip is HitRandom1, 2 or 3.
            sounds.Play("HitRandom" + UnityEngine.Random.Range(1, 4), AudioOption.NONE);
            // The effect is placed 10 units nearer in z than the skeleton sprite, so it draws in
            // front of it.
            Vector3 pos = t.PositionWorld().SetZ(_trSkeletonSprite.position.z - 10.0f);
            effectTouch.Spawn(pos, Quaternion.identity); 
            OnDamage();            
        }
    }  


    public void OnDamage(float power)
    {
        // The life setter clamps the result, so negative power cannot raise life above 7. Calling
        // this while already at 0 runs OnDie again.
        life -= Mathf.RoundToInt(power);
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
    /// Ignores power: a gun hit kills outright through OnBombDamage, and so does a fist hit below.
    /// </summary>
    public void OnDamageGun(float power)
    {
        OnBombDamage();
    }

    public void OnDamageFist(float power)
    {
        OnBombDamage();
    }

    public void OnDamage()
    {
        OnDamage(1);
    }

    public void OnBombDamage()
    {
        if (_isAlive)
        {
            // Life is set to 0 and OnDamage() then subtracts 1; the setter clamps -1 back to 0, so
            // the path ends in OnDie.
            life = 0;
            OnDamage();
        }
    }


    #region State Pattern Implementation
    private void _SetState(State lastSt, State st)
    {
        // NONE has no case, so entering it changes nothing visible. DEAD is the only state that
        // disables the damage zone.
        switch (st)
        {
            case State.RUN:
                SpritePlay("run");
                sounds.Play("Walk", AudioOption.LOOP | AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                _damageZone.enabled = true;
                break;
            case State.ATTACK: 
                SpritePlay("attack");
                sounds.Play("Attack", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                _damageZone.enabled = true;
                break;
            case State.DEAD: 
                SpritePlay("dead", false);
                sounds.Play("Dead", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                _damageZone.enabled = false;
                gameObject.SendMessage("MarkerSetActive", false);
                break;
            case State.DAMAGE: 
                SpritePlay("damage", false);
                _damageZone.enabled = true;
                break;
        }
    }


    protected override void OnAnimationCompleted()
    {
        switch (state)
        {
            case State.ATTACK: 
                // An attack that has just finished repeats its state only while a catch was
                // reported this frame; otherwise the monster goes back to running.
                if (!_isTarget)
                {
                    state = State.RUN;
                }
                break;
            case State.DAMAGE: 
                if (_isTarget)
                {
                    state = State.ATTACK;
                }
                else
                {
                    state = State.RUN;
                }
                break;
            case State.DEAD: 
                break;
        }    
    }
    #endregion State Pattern Implementation

    

    private void _AddAccelerator(Vector2 power)
    {
        // Velocity is changed directly, scaled by frame time, so 800 gives 800 units per second
        // squared whatever the mass.
        _rigidbody2D.velocity += power * Time.deltaTime;
    }



	        
}
