/*
 * A hose nozzle that the player drags to spray a matching target. While _isDrag is set, each
 * OnTouch moves the nozzle's end point by the finger and camera movement inside a box below the
 * hose start, redraws the hose to it, emits particles and raycasts along the nozzle's facing. When
 * the touch ends, _isDrag is cleared and Update eases the nozzle back to START_MOVE_POSITION each
 * frame, with the hose following. The button collider is 1000 units square at rest and 4000 while
 * dragging, and the catch zone is enabled only during a drag.
 */
using UnityEngine;
using System.Linq;

public class Trap_11_PipeGas : Trap {
    /// <summary>
    /// Local rest position of the nozzle, used by OnSpawn and as the snap-back target.
    /// </summary>
    readonly Vector3 START_MOVE_POSITION = new Vector3(30f, -449f, 0f);
    /// <summary>
    /// x is the half-width allowed around the hose start, and y is the furthest the end may go
    /// below it; the upper limit is fixed at 100 below the start.
    /// </summary>
    readonly Vector2 _CLAMP = new Vector2(400f, 1000f);
    /// <summary>
    /// SmoothDamp smooth time, in seconds, for the return to rest.
    /// </summary>
    readonly float _TIME_BACK = 1f;
    /// <summary>
    /// Particles per second, accumulated in _emitTimer.
    /// </summary>
    readonly float _SPEED_EMIT = 100f;

    Transform _trMove;
    PipeController _pipeContoller;
    bool _isDrag;
    Vector3 _backVelocity;
    CatchZone _catchZone;
    TrackStreamAM _stream;
    float _emitTimer;
    ParticleSystem _effectWork;
    TrapPipeSub _trapSub;
    BoxCollider2D _buttonCollider;

    protected override void Awake() {
        base.Awake();

        _trMove = transform.Find("_Move");
        _pipeContoller = transform.Find("_Hose").GetComponent<PipeController>();
        Transform trCatchZone = _trMove.Find("CatchZone");

        if (trCatchZone != null) {
            _catchZone = trCatchZone.GetComponent<CatchZone>();
        }

        _effectWork = _trMove.Find("Effect").GetComponent<ParticleSystem>();
        _trapSub = transform.Find("_SnapDown").GetComponent<TrapPipeSub>();
        _buttonCollider = _trMove.Find("Button").GetComponent<BoxCollider2D>();
    }

    protected override void OnSpawn() {
        base.OnSpawn();

        _trMove.localPosition = START_MOVE_POSITION;
        // Redraws the hose from its start to the nozzle's new world position, so the hose matches
        // the reset nozzle.
        _pipeContoller.SetPosition(_pipeContoller.positionStart, _trMove.position);
        _isDrag = false;

        if (_catchZone != null) {
            _catchZone.enabled = false;
        }

        _buttonCollider.size = Vector2.one * 1000f;

        Reference.mess.Send(GameEvent.TUTORIAL_TRAP_BUTTON, new MessageEvent("transform", transform));
    }

    protected override void Update() {
        base.Update();

        if (_isDrag == false) {
            // 스냅백
            _trMove.localPosition = Vector3.SmoothDamp(_trMove.localPosition, START_MOVE_POSITION, ref _backVelocity, _TIME_BACK);
            _pipeContoller.SetPosition(_pipeContoller.positionStart, _trMove.position);
            _trMove.localRotation = _pipeContoller.rotate;
        }
    }

    public override void OnTouchBegin (Touch t) {
        SetButton(ButtonState.DOWN);

        _isDrag = true;

        if (_catchZone != null) {
            _catchZone.enabled = true;
        }

        // Any earlier stream is stopped first, so two work loops never overlap.
        if (_stream != null) {
            _stream.Stop();
        }

        _stream = sounds.Play(null, "Start");
        // The looping "Work" sound is added to the same stream that plays "Start".
        _stream.Add(sounds.GetSound("Work"), AudioOption.SFX | AudioOption.LOOP | AudioOption.FOLLOW | AudioOption.FOLLOW_STOP);
        _buttonCollider.size = Vector2.one * 4000f;
    }

    public override void OnTouchFinish (Touch t) {
        SetButton(ButtonState.UP);

        _isDrag = false;

        if (_catchZone != null) {
            // Whatever the zone holds is released before the zone is disabled.
            _catchZone.Drop();
            _catchZone.enabled = false;
        }

        if (_stream != null) {
            _stream.Stop();
            _stream = null;
        }

        sounds.Play("Stop", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);

        _buttonCollider.size = Vector2.one * 1000f;
    }

    public override void OnTouch (Touch t) {
        if (_isDrag == false) {
            return;
        }

        // At 60 fps this adds about 1.67 per frame, so one particle is emitted each frame and the
        // fractional remainder is dropped by resetting to zero.
        _emitTimer += Time.deltaTime * _SPEED_EMIT;

        if (_emitTimer > 1f) {
            _effectWork.Emit(Mathf.FloorToInt(_emitTimer));
            _emitTimer = 0f;
        }

        _RayCast();

        // The end point moves by the finger's world delta, with z zeroed, plus the camera's
        // movement this frame.
        _pipeContoller.positionEnd += t.DeltaPositionWorld().ZeroZ() + Reference.cameraFollow.deltaPosition;
        // With the hose start at (0, 0), x is clamped to -400..400 and y to -1000..-100.
        _pipeContoller.positionEnd = new Vector3(Mathf.Clamp(_pipeContoller.positionEnd.x, _pipeContoller.positionStart.x - _CLAMP.x, _pipeContoller.positionStart.x + _CLAMP.x),
                                                 Mathf.Clamp(_pipeContoller.positionEnd.y, _pipeContoller.positionStart.y - _CLAMP.y, _pipeContoller.positionStart.y - 100f));
        _trMove.position = _pipeContoller.positionEnd;
        _trMove.localRotation = _pipeContoller.rotate;
    }

    void _RayCast() {
        // 광선충돌
        float rad = _pipeContoller.rotate.eulerAngles.z * Mathf.Deg2Rad;
        // At 0 degrees this gives (0, -1), straight down; at 90 degrees it gives (1, 0).
        Vector2 direction = new Vector2(Mathf.Sin(rad), -Mathf.Cos(rad));
        // Takes the first trigger hit on the "Trigger" layer that carries a TrapPipeSub, with no
        // length limit.
        var result = Physics2D.RaycastAll(_trMove.position, direction, float.PositiveInfinity, 1 << LayerMask.NameToLayer("Trigger")).FirstOrDefault(p => p.collider.isTrigger && p.transform.GetComponent<TrapPipeSub>() != null);

        if (result.collider != null) {
            var _trapSub = result.transform.GetComponent<TrapPipeSub>();

            // The local variable shadows the field, so this compares the hit target's type with
            // this trap's own "_SnapDown" target. Damage is scaled by deltaTime, so it accumulates
            // per second of spraying.
            if (this._trapSub.type == _trapSub.type) {
                _trapSub.Damage(Time.deltaTime);
            }
        }
    }
}
