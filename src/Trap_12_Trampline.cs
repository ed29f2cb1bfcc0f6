/*
 * A trampoline that the player slides sideways. Dragging moves "_Move" along x from its starting x
 * up to 180 units short of the "_SnapPoint" marker, and OnSpawn puts it back at the start. The
 * TrampolineZone's catchUnit event plays the bounce animation and the hit sound.
 */
using UnityEngine;

public class Trap_12_Trampline : Trap {
    Transform _trMove;
    float _xMin;
    Transform _pMax;
    tk2dSpriteAnimator _animSpriteTrampoline;

    protected override void Awake() {
        base.Awake();

        _trMove = transform.Find("_Move");
        _xMin = _trMove.localPosition.x;
        _animSpriteTrampoline = _trMove.Find("Trampoline").GetComponent<tk2dSpriteAnimator>();

        var catchZone = _trMove.Find("TrampolineZone").GetComponent<TrampolineZone>();
        catchZone.catchUnit += OnCatchUnit;

        _pMax = transform.Find("_SnapPoint");
    }

    void OnCatchUnit(Persona obj) {
        _animSpriteTrampoline.Play();
        sounds.Play("Hit");
    }

    protected override void OnSpawn() {
        base.OnSpawn();

        _trMove.transform.localPosition = _trMove.transform.localPosition.SetX(_xMin);

        Reference.mess.Send(GameEvent.TUTORIAL_TRAP_BUTTON, new MessageEvent("transform", transform));
    }

    public override void OnTouchStart (Touch t) {
        SetButton(ButtonState.DOWN);
    }

    public override void OnTouchFinish (Touch t) {
        SetButton(ButtonState.UP);
    }

    public override void OnTouch (Touch t) {
        // ZeroY discards vertical drag, and the camera's frame movement is added to the finger's
        // delta.
        Vector3 pos = _trMove.localPosition + (t.DeltaPositionWorld() + Reference.cameraFollow.deltaPosition).ZeroY();
        // With _SnapPoint at local x = 1000, the trampoline can slide no further than x = 820.
        pos.x = Mathf.Clamp(pos.x, _xMin, _pMax.localPosition.x - 180f);
        _trMove.localPosition = pos;

        sounds.Play("Move", AudioOption.ONLY_ONE);
    }
}
