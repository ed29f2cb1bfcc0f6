/*
 * A turret that fires a copy of copyObj from "_Move/_Point" every timeAttack seconds, aimed by
 * touch. OnTouch only sets _qTarget; Update eases the barrel toward it, and each shot reads the
 * barrel's current rotation, so shots follow the eased angle. _Attack reschedules itself through
 * _timer, and OnSpawn cancels any pending call before starting the chain again.
 */
using UnityEngine;

public class Trap_14_Gun : Trap {
    public GameObject copyObj;
    public float timeAttack = 1f;
    public float speed = 1000f;

    Transform _trMove;
    Transform _trAttackPoint;
    Quaternion _startRotate;
    Quaternion _qTarget;
    float _speedRotate = 15f;
    float _angleMin = 91f;
    float _angleMax = 269f;

    protected override void Awake() {
        base.Awake();

        _trMove = transform.Find("_Move");
        _trAttackPoint = transform.Find("_Move/_Point");
        _startRotate = _trMove.localRotation;
    }

    protected override void OnSpawn() {
        base.OnSpawn();

        _trMove.localRotation = _startRotate;
        _qTarget = _startRotate;

        if (_timer.IsInvoke(_Attack)) {
            _timer.CancelInvoke(_Attack);
        }

        _timer.Invoke(_Attack, timeAttack);

        Reference.mess.Send(GameEvent.TUTORIAL_TRAP, new MessageEvent("transform", transform));
    }

    protected override void Update() {
        base.Update();

        if (_qTarget != _trMove.localRotation) {
            // The lerp factor is 15 × deltaTime, so at 60 fps the barrel closes about a quarter of
            // the remaining angle each frame.
            _trMove.localRotation = Quaternion.Lerp(_trMove.localRotation, _qTarget, Time.deltaTime * _speedRotate);
        }
    }

    void _Attack() {
        GameObject newObj = (GameObject)Instantiate(copyObj);
        newObj.transform.position = _trAttackPoint.position;
        newObj.transform.localRotation = _trMove.localRotation;
        float rad = _trMove.localRotation.eulerAngles.z * Mathf.Deg2Rad;
        // The direction comes from the z angle: 0 degrees fires straight down at speed units per
        // second.
        newObj.rigidbody2D.velocity = new Vector2(Mathf.Sin(rad), -Mathf.Cos(rad)) * speed;

        sounds.Play("Shot");
        sounds.Play("Fly", AudioOption.LOOP, newObj.transform);
        newObj.GetComponent<FlyBall>().soundHit = sounds.GetSound("Hit");


        BroadcastMessage("OnTurretAttack", SendMessageOptions.DontRequireReceiver);
        _timer.Invoke(_Attack, timeAttack);
    }

    public override void OnTouchStart (Touch t) {
        SetButton(ButtonState.DOWN);
    }

    public override void OnTouchFinish (Touch t) {
        SetButton(ButtonState.UP);
    }

    public override void OnTouch (Touch t) {
        // The angle, shifted by 180, is clamped to 91..269 and then shifted back, giving 271..449
        // degrees. With 0 degrees meaning straight down, the barrel stays within 89 degrees of
        // pointing down.
        _qTarget = Quaternion.AngleAxis(Mathf.Clamp(Helpers.ClampRot((t.PositionWorld() - _trMove.position).Angle2D() - 180f), _angleMin, _angleMax) + 180f, Vector3.forward);
    }
}
