/*
 * A vertical lift: touching presses the button, and dragging moves the "_Move" child up and down
 * between zero and the local height of the "_Stop" marker. The looping move sound is created once
 * in Awake and stopped at once, so later Play calls resume that one track, and releasing pauses
 * it.
 */
using UnityEngine;

public class Trap_0_Lift : Trap {
    Transform _trMove;
    float _yMin = 0f, _yMax = 0f;
    Track _track;

    protected override void Awake() {
        base.Awake();

        _trMove = transform.Find("_Move");
        _yMin = 0f;
        _yMax = transform.Find("_Stop").localPosition.y;
        _track = sounds.Play("Move", AudioOption.LOOP | AudioOption.ONLY_ONE);
        _track.Stop();
    }

    protected override void OnSpawn() {
        base.OnSpawn();

        _trMove.localPosition = Vector3.zero;

        Reference.mess.Send(GameEvent.TUTORIAL_TRAP_BUTTON, new MessageEvent("transform", transform));
    }

    public override void OnTouchStart (Touch t) {
        SetButton(ButtonState.DOWN);
    }

    public override void OnTouchFinish (Touch t) {
        SetButton(ButtonState.UP);

        if (_track.isPlay) {
            _track.Pause();
        }
    }

    public override void OnTouch (Touch t) {
        _trMove.localPosition = _trMove.localPosition.SetY(Mathf.Clamp(_trMove.localPosition.y + t.DeltaPositionWorld().y, _yMin, _yMax));

        // The sound starts only when the normalized vertical drag delta exceeds 1, so slow drags
        // move the lift silently.
        if (Mathf.Abs(t.NormalizeDeltaPosition().y) > 1f) {
            _track.Play();
        }
    }
}
