/*
 * A bubble cannon that aims itself and fires copies of copyObj on a timer. While any Persona
 * exists, Update aims each frame at a point 600 units to the right of the one returned by
 * GetInstByFirstPosition, clamped the same way as a touch turret, and eases the tube toward it.
 * _Attack spawns a bubble along the tube's current angle and gives it catch and pop sounds. It
 * then shows tube frame 1 and schedules both the next shot and a return to frame 0.
 */
using UnityEngine;

public class Trap_16_BubbleGun : Trap {
    public GameObject copyObj;
    public float timeAttack = 1f;
    public float speed = 1000f;

    Transform _trMove;
    tk2dAnimatedSprite _animatedSpriteTube;
    Transform _trAttackPoint;
    Quaternion _startRotate;
    Quaternion _qTarget;
    float _offsetTragetX = 600f;
    float _speedRotate = 15f;
    float _angleMin = 91f;
    float _angleMax = 269f;

    protected override void Awake() {
        base.Awake();

        _trMove = transform.Find("_Move");
        _trAttackPoint = _trMove.Find("_Point");
        _animatedSpriteTube = _trMove.Find("SpriteContainer/Tube").GetComponent<tk2dAnimatedSprite>();
        _startRotate = _trMove.localRotation;
    }

    protected override void OnSpawn() {
        base.OnSpawn();

        _trMove.localRotation = _startRotate;
        _qTarget = _startRotate;

        // Puts the tube back on its idle frame, in case the trap respawns mid-shot.
        _AttackAnimEnd();

        if (_timer.IsInvoke(_Attack)) {
            _timer.CancelInvoke(_Attack);
        }

        _timer.Invoke(_Attack, timeAttack);

        Reference.mess.Send(GameEvent.TUTORIAL_TRAP, new MessageEvent("transform", transform));
    }

    protected override void Update() {
        base.Update();

        // With no Persona present, the tube keeps its last rotation.
        if (Persona.instCounter.Count > 0) {
            Vector3 target = Persona.GetInstByFirstPosition().transform.localPosition + new Vector3(_offsetTragetX, 0f, 0f);
            _qTarget = Quaternion.AngleAxis(Mathf.Clamp(Helpers.ClampRot((target - _trMove.position).Angle2D() - 180f), _angleMin, _angleMax) + 180f, Vector3.forward);

            if (_qTarget != _trMove.localRotation) {
                _trMove.localRotation = Quaternion.Lerp(_trMove.localRotation, _qTarget, Time.deltaTime * _speedRotate);
            }
        }
    }

    void _Attack() {
        GameObject newObj = Spawn(copyObj);
        newObj.transform.position = _trAttackPoint.position;
        // After the bubble is placed at the muzzle, its local z is forced to 0.
        newObj.transform.localPosition = newObj.transform.localPosition.SetZ(0f);
        float rad = _trMove.localRotation.eulerAngles.z * Mathf.Deg2Rad;
        newObj.rigidbody2D.velocity = new Vector2(Mathf.Sin(rad), -Mathf.Cos(rad)) * speed;
        var setting = newObj.GetComponent<FlyBubble>();
        setting.soundCatch = sounds.GetSound("Catch");
        setting.soundDie = sounds.GetSound("Pop");

        sounds.Play("Shot");

        _animatedSpriteTube.SetFrame(1);
        BroadcastMessage("OnTurretAttack", SendMessageOptions.DontRequireReceiver);
        _timer.Invoke(_Attack, timeAttack);
        // With timeAttack = 1, the tube returns to frame 0 after about 0.33 s and the next shot
        // comes at 1 s.
        _timer.Invoke(_AttackAnimEnd, timeAttack / 3f);
    }

    void _AttackAnimEnd() {
        _animatedSpriteTube.SetFrame(0);
    }
}
