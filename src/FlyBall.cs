/*
 * A pooled projectile that flies under 2D physics, breaks on its first solid contact and then
 * returns itself to the pool on a timer. OnSpawn resets the two body states, re-enables the
 * collider and physics, and schedules OnDie after timeToLife. SetTarget arrives by message and
 * gives the ball a ballistic launch velocity while ignoring the thrower. On a hit,
 * OnTriggerEnter2D may spawn a floor effect, switches to the broken body, freezes the ball and
 * reschedules OnDie one second later, where the hit sound plays. All timing runs through _timer,
 * which is advanced from Update.
 */
using UnityEngine;

public class FlyBall : PoolObject
{
    private GameObject _bodyActive;
    private tk2dSpriteAnimator _bodyActiveSprite;
    private GameObject _bodyDie;
    private bool _isEffectCreate = false;
    private Collider2D _collider2D;
    private Rigidbody2D _rigidbody2D;
    private Transform _transform;
    
    /// <summary>
    /// Passed as the border to the on-screen test that decides whether the floor effect is spawned.
    /// </summary>
    private readonly Vector3 _SCREEN_LEAVE_BORDER = new Vector3(10, 10, 0);
    
    public float timeToLife = 5;
    public AudioClip soundHit;
    public AudioClip soundFly; // Звук полета, если задан
    public GameObject effectCollisionOnFloor;

    private InvokeTimer _timer = new InvokeTimer();
    private float _timeForDespawn = 1;
    /// <summary>
    /// Transforms whose colliders never break the ball; OnSpawn clears the list so a thrower from
    /// an earlier flight is forgotten.
    /// </summary>
    private System.Collections.Generic.List<Transform> _ignores = new System.Collections.Generic.List<Transform>();
    
    protected override void Awake()
    {
        base.Awake();
        _bodyActive = transform.Find("Body/BodyActive").gameObject;
        _bodyDie = transform.Find("Body/BodyDie").gameObject;
        _bodyActiveSprite = _bodyActive.GetComponent<tk2dSpriteAnimator>();
        _collider2D = GetComponent<Collider2D>();
        _rigidbody2D = GetComponent<Rigidbody2D>();
        _transform = GetComponent<Transform>();
    }

    void Update()
    {
        _timer.Update();
    }

    void OnSpawn()
    {
        _bodyActive.SetActive(true);
        _bodyDie.SetActive(false);
        _isEffectCreate = false;
        _collider2D.enabled = true;
        _rigidbody2D.isKinematic = false;
        if (_bodyActiveSprite != null)
        {
            _bodyActiveSprite.Play();
        }
        // A pooled object keeps its field values, so the ignore list and any pending timer from
        // the last flight are dropped before the new lifetime is scheduled.
        _ignores.Clear();
        _timer.CancelInvoke();
        _timer.Invoke(OnDie, timeToLife);
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // Trigger colliders and ignored transforms pass through, and any other collider ends the
        // flight.
        if (!col.isTrigger && !_ignores.Contains(col.transform))
        {
            // The flag is set on the first Jump or JumpClimb contact even when the ball is off
            // screen, so at most one floor effect is attempted per spawn.
            if (!_isEffectCreate)
            {
                if (col.gameObject.layer == LayerMask.NameToLayer("JumpClimb") || col.gameObject.layer == LayerMask.NameToLayer("Jump"))
                {
                    _isEffectCreate = true;
                    if (Reference.cameraFollow.rectScreen.Contains(Reference.camera.WorldToScreenPoint(transform.position), _SCREEN_LEAVE_BORDER))
                    {
                        // The effect is skipped when the hit collider's transform lies within 100
                        // units of the ball in 2D, for example a floor whose pivot is 80 units
                        // away.
                        if ((col.transform.position - transform.position).To2().magnitude > 100 && effectCollisionOnFloor != null)
                        {
                            var go = Spawn(effectCollisionOnFloor, transform.position.SetZ(0), Quaternion.identity);
                            go.SendMessage("SetTarget", col.transform, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }
            _bodyActive.SetActive(false);
            _bodyDie.SetActive(true);
            // Disabling the collider and making the body kinematic with zero velocity keeps the
            // broken ball still and stops further triggers during the despawn delay.
            _collider2D.enabled = false;
            _rigidbody2D.velocity = Vector3.zero;
            _rigidbody2D.isKinematic = true;
            _transform.localRotation = Quaternion.identity;
            CancelInvoke();
            // The one-second _timeForDespawn replaces the lifetime schedule, which gives the die
            // body time to show before OnDie runs.
            _timer.Invoke(OnDie, _timeForDespawn);
        }
    }

    public void AddIgnores(Transform tr)
    {
        _ignores.Add(tr);
    }

    // Бомба: звук попадания
    void SetSound(AudioClip clip)
    {
        soundHit = clip;
    }

    /// <summary>
    /// A thrown bomb: args are {from, to, isDecorate}; the ball flies from the thrower on an arc
    /// that reaches the target in one second under the body's gravity, and ignores the thrower.
    /// </summary>
    void SetTarget(object[] args)
    {
        Transform from = args[0] as Transform;
        Transform to = args[1] as Transform;
        if (from != null && to != null)
        {
            AddIgnores(from);
            Vector2 g = Physics2D.gravity * _rigidbody2D.gravityScale;
            // Solving p = v*t + g*t²/2 for t = 1 gives v = delta - g/2; a target 200 units to the
            // right with an effective gravity of (0,-1000) yields a velocity of (200, 500).
            _rigidbody2D.velocity = (to.position - from.position).To2() - g * 0.5f;
        }
    }

    /// <summary>
    /// Both timers end here: the hit sound plays if one is set (SetSound can replace it by
    /// message), and then the object returns to the pool.
    /// </summary>
    void OnDie()
    {
        if (soundHit != null)
        {
            Reference.sound.Play(soundHit, transform, AudioOption.SFX | AudioOption.FOLLOW);
        }
        Despawn();
    }
}
