/*
 * Runs a press whose head (_Move) falls under gravity and is lifted back up by force, while the
 * player toggles it on or off. isUpActive holds the phase. While it is true, the damage zone is
 * off, gravity is 0, and Update pushes the head up until it reaches _posStop. If the press is
 * active there, it releases the head to fall again with the damage zone on. Update also keeps the
 * head between _posStopDown and _posStop and on x = 0. Any change to isActive forces the head
 * upward, so switching the press off parks it at the top.
 */
using GarteTor.TouchUtils;
using UnityEngine;
using Random = UnityEngine.Random;


public class Trap_5_Press : Trap
{
    /// <summary>
    /// Chance that the press spawns switched off; 0 or less means it always spawns on.
    /// </summary>
    public float        chanceSpawnOff;
    private Transform   _trMove;
    private Rigidbody2D _rgMove;
    private GameObject  _goDamageZone;
    private Vector3     _posStop;
    private Vector3     _posStopDown;
    private readonly Vector2 _UP_ACCELERATOR = new Vector2(0, 900);
    /// <summary>
    /// A contact counts as a vertical impact when the absolute y of its normal is above 0.7.
    /// </summary>
    private readonly float _THRESHOLD_NORMAL = 0.7f;


    private TrackStreamAM stream;

    private bool    _isActive;
    private bool    _isUpActive;
    private bool    isActive
    {
        get { return _isActive; }
        set
        {
            if (_isActive != value)
            {
                _isActive = value;
                // Every toggle sends the head up. When switched on, it drops again only after
                // reaching the top.
                isUpActive = true;

                if (stream != null) { stream.Stop(); }
                if (_isActive)
                {
                    stream = sounds.Play(null, "Start", AudioOption.NONE);
                    // The looping "Work" sound is added to the stream that "Start" began, so it
                    // plays after the start sound.
                    stream.Add(sounds.GetSound("Work"), transform, AudioOption.SFX |AudioOption.LOOP | AudioOption.FOLLOW | AudioOption.FOLLOW_STOP);
                }
                else
                {
                    sounds.Play("Stop", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                }
            }
        }
    }

    private bool _isStartSapwnOff;

    private bool    isUpActive
    {
        get { return _isUpActive; }
        set
        {
            if (_isUpActive != value)
            {
                _isUpActive = value;
                _goDamageZone.SetActive(!value);
                _rgMove.gravityScale = value ? 0 : 1;
            }
        }
    }



    protected override void Awake()
    {
        base.Awake();
        _trMove = transform.Find("_Move");
        _rgMove = _trMove.rigidbody2D;
        _goDamageZone = _trMove.Find("DamageZone").gameObject;
     
        _posStop = transform.Find("_Stop").localPosition;
        _posStopDown = transform.Find("_StopDown").localPosition;
    }


    protected override void OnSpawn()
    {
        base.OnSpawn();
        // Resets the head to a fixed local start height before the phase logic runs.
        _trMove.transform.localPosition = new Vector3(0, 592, 0);
        // For example, with chanceSpawnOff 0.3 the press is active when Random.value exceeds 0.3,
        // about 70% of spawns.
        bool isActivated = chanceSpawnOff > 0.0f ? Random.value > chanceSpawnOff : true;
        _OnSpawn(isActivated);
        Reference.mess.Send(GameEvent.TUTORIAL_TRAP_BUTTON, new MessageEvent("transform", transform));
    }


    private void    _OnSpawn(bool isActivated)
    {
        SetButton(Touchable.ButtonState.SPAWN, !isActivated);
        // The backing fields are set to values that force both setters to see a change. isActive
        // then runs its sound logic, and isUpActive goes from false to true, which switches off
        // the damage zone and gravity.
        _isUpActive = false;
        _isActive = !isActivated;
        isActive = isActivated;
    }


    public override void OnTouchBegin(Touch t)
    {
        isActive = !isActive;
        SetButton(Touchable.ButtonState.DOWN, !isActive);
    }


    public override void OnTouchFinish(Touch t)
    {
        SetButton(Touchable.ButtonState.UP, !isActive);
    }   

    protected override void Update()
    {
        base.Update();

        // Below the bottom stop, downward velocity is removed, the head is snapped to the stop and
        // the rise begins.
        if (_trMove.localPosition.y < _posStopDown.y)
        {
            _rgMove.velocity = _rgMove.velocity.SetY(Mathf.Max(_rgMove.velocity.y, 0.0f));
            _trMove.localPosition = _posStopDown;
            isUpActive = true;
        }
        else if (_trMove.localPosition.y > _posStop.y)
        {
            // Above the top stop, upward velocity is removed and the head is snapped back.
            _rgMove.velocity = _rgMove.velocity.SetY(Mathf.Min(_rgMove.velocity.y, 0.0f));
            _trMove.localPosition = _posStop;            
        }
        else
        {
            // Between the stops, x velocity and x position are zeroed, which keeps the head on a
            // vertical track.
            _rgMove.velocity = _rgMove.velocity.SetX(0);
            _trMove.localPosition = _trMove.localPosition.SetX(0);
        }

        if (isUpActive)
        {
            // Within 1 unit of the top, the head counts as arrived and stops rising.
            if (_trMove.localPosition.y > _posStop.y - 1)
            {
                _rgMove.velocity = _rgMove.velocity.SetY(Mathf.Min(_rgMove.velocity.y, 0.0f));
                if (_isActive)
                {
                    isUpActive = false;                
                }
            }
            else
            {
                _rgMove.AddForce(_UP_ACCELERATOR);
            }
        }
    }

    private void    OnCollisionEnter2D(Collision2D col)
    {
        if (_isActive && !isUpActive)
        {
            foreach (var c in col.contacts)
            {
                // Only a mostly vertical contact while falling sends the head back up; side
                // contacts are ignored.
                if (Mathf.Abs(c.normal.y) > _THRESHOLD_NORMAL)
                {
                    isUpActive = true;
                    return;
                }
            }            
        }
    }      
}
