/*
 * A ceiling monster that lunges at a Persona and withdraws. A Persona entering its trigger sets a
 * target 500 units above "Point" and starts the progress value _t; Update advances _t at speed per
 * second, and AnimState moves "Monster" out to the target and back through _PingPong. It has
 * LIFE_MAX hit points lost to taps. At zero it stops catching, drops its catch, plays its death
 * and notifies the level. CatchZone events switch between the attack and wait animations.
 */
using UnityEngine;

public class Trap_18_CeilingMonster : Trap {
    const int LIFE_MAX = 3;

    public SpawnEffect effectTouch;
    public float speed = 2f;

    Vector3 _startPos;
    Vector3 _endPos;
    float _t = 0f;
    bool _isInit = false;
    bool _isAnim;
    Transform _trMove;
    Transform _trSkeletonSprite;
    CatchZone _catchZone;

    int _life = 0;

    bool _isAlive
    {
        get
        {
            return _life > 0;
        }
    }

    protected override void Awake() {
        base.Awake();

        _trMove = transform.Find("Monster");
        _catchZone = _trMove.Find("CatchZone").GetComponent<CatchZone>();
        _trSkeletonSprite = _trMove.Find("SkeletonSprite");

        SpriteSelect(_trSkeletonSprite.GetComponent<SkeletonAnimation>());
    }

    /// <summary>
    /// _startPos is captured here, and AnimState does nothing until _isInit is set.
    /// </summary>
    protected override void Start() {
        base.Start();
        _isInit = true;
        _startPos = _trMove.localPosition;

        _catchZone.OnCatch += OnCatch;
        _catchZone.OnLost += OnLost;
    }

    protected override void OnSpawn() {
        base.OnSpawn();

        _isAnim = false;
        _t = 0f;
        // With t = 0, _PingPong gives 0, so the monster snaps back to _startPos whatever _endPos
        // holds.
        AnimState(_t);
        _catchZone.enabled = true;

        _life = LIFE_MAX;
        SpritePlay("wait", true);

        sounds.Play("Wait", AudioOption.LOOP | AudioOption.ONLY_ONE | AudioOption.OVERRIDE);

        Reference.mess.Send(GameEvent.TUTORIAL_TRAP, new MessageEvent("transform", transform));
    }

    protected override void Update() {
        base.Update();

        if (_isAnim) {
            // With speed = 2, a full lunge and return takes 0.5 s.
            _t += speed * Time.deltaTime;

            AnimState(_t);

            if (_t >= 1f) {
                _t = 0;
                _isAnim = false;
            }
        }
    }

    public override void OnTouchBegin (Touch t) {
        if (_isAlive) {
            sounds.Play("Hit");
            sounds.Play("HitRandom" + Random.Range(1, 4));

            var pos = t.PositionWorld().SetZ(_trSkeletonSprite.position.z - 10f);
            effectTouch.Spawn(pos, Quaternion.identity);
            OnDamage();
        }
    }

    /// <summary>
    /// Gun hits ignore power and kill at once through the bomb path.
    /// </summary>
    public void OnDamageGun(float power) {
        OnBombDamage();
    }

    public void OnDamage() {
        OnDamage(1f);
    }

    public void OnDamage(float power) {
        // Power is rounded: 1 removes one life, so three taps kill from LIFE_MAX = 3.
        _life -= Mathf.RoundToInt(power);

        if (!_isAlive) {
            _catchZone.enabled = false;
            SpritePlay("dead", false);
            sounds.Play("Dead", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
            _catchZone.Drop();
            Reference.level.DestroyMonster();
            Reference.level.TryMorphMonster(_trMove.position + new Vector3(0f, -100f, 0f));
			gameObject.SendMessage("MarkerSetActive", false);
        }
    }

    public void OnBombDamage() {
        if (_isAlive) {
            // Life becomes 0 and OnDamage then subtracts 1 more, leaving -1. It is still not
            // alive, so the death branch runs.
            _life = 0;
            OnDamage();
        }
    }
        
    void OnLost() {
        SpritePlay("wait", true);
        sounds.Play("Wait", AudioOption.LOOP | AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
    }

    void OnCatch() {
        // An attack animation already in progress is not restarted.
        if (_isAlive && !SpriteIsPlay("attack")) {
            SpritePlay("attack", false);
            sounds.Play("Attack", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
        }
    }


    void OnTriggerEnter2D(Collider2D col) {
        if (_isAlive && _catchZone.isCatch == false && !_isAnim) {
            Persona p = col.GetComponent<Persona>();

            if (p != null && _isAnim == false) {
                // The target is recomputed from "Point" on every trigger, 500 units above it.
                _endPos = transform.Find("Point").localPosition + new Vector3(0, 500, 0);
                _isAnim = true;
            }
        }
    }

    void AnimState(float t) {
        if (_isInit) {
            _trMove.localPosition = Vector3.Lerp(_startPos, _endPos, _PingPong(t)).SetZ(_trMove.localPosition.z);
        }
    }

    float _PingPong(float t) {
        // For example, t = 0.25 gives 0.5, t = 0.5 gives 1 (fully at _endPos), t = 0.75 gives 0.5
        // and t = 1 gives 0.
        t = (t < 0.5f ? t : 1 - t) * 2.0f;
        return Mathf.Clamp01(t);
    }
}
