/*
 * A lift moved by dragging: OnTouch passes each touch's world delta to OnDrag, which moves the
 * _Move child within the range of the two _Stop markers and scales the _Stretch sprite to fill the
 * space. OnSpawn returns the lift to _Start and calls OnDrag with zero so the sprite matches
 * without sound. The looping move sound plays on any nonzero drag and pauses when the touch ends.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// Мини - лифт, который тут же поднимается при платформу
/// </summary>
public class Trap_9_MiniLift : Trap {

    private Transform _trMove;
    private tk2dSprite _spriteStretch;

    private float _spriteStretchHeight;

    private float _yMin;
    private float _yMax;
    private float _yStart;
    private Track _track;


    protected override void Awake() {
        base.Awake();

        _trMove = transform.Find("_Move");

        _spriteStretch = transform.Find("_Stretch").GetComponent<tk2dSprite>();
        _spriteStretchHeight = _spriteStretch.GetBounds().size.y;

        // Only the first two _Stop markers are used, in either order; fewer than two throws when
        // indexed.
        float[] yStops = transform.Finds("_Stop").Select(e => e.transform.localPosition.y).ToArray();
        _yMin = Mathf.Min(yStops[0], yStops[1]);
        _yMax = Mathf.Max(yStops[0], yStops[1]);

        _yStart = transform.Find("_Start").localPosition.y;

        // кэшируем. Стартуем и сразу же выключаем
        _track = sounds.Play("Move", AudioOption.ONLY_ONE | AudioOption.LOOP);
        _track.Stop();
    }

    protected override void OnSpawn() {
        base.OnSpawn();

        Vector3 pos = _trMove.transform.localPosition;
        pos.y = _yStart;
        _trMove.localPosition = pos;

        // а сразу же выравниваем спрайт
        OnDrag(Vector3.zero);

        Reference.mess.Send(GameEvent.TUTORIAL_TRAP_BUTTON, new MessageEvent("transform", transform));
    }

    public override void OnTouchStart(Touch t) {
        SetButton(Touchable.ButtonState.DOWN, false);
    }

    public override void OnTouch(Touch t) {
        OnDrag(t.DeltaPositionWorld().ZeroX());
    }

    /// <summary>
    /// Stretch scale is 1 at _yMin and grows by one per sprite height of rise; for example, height
    /// 40 with the lift 40 above _yMin gives scale 2.
    /// </summary>
    void OnDrag(Vector3 delta) {
        Vector3 newPos = _trMove.localPosition + delta.ZeroX();
        newPos.y = Mathf.Clamp(newPos.y, _yMin, _yMax);

        _trMove.localPosition = newPos;

        // растягиваем спрайт
        _spriteStretch.scale = new Vector3(1F, (newPos.y - _yMin + _spriteStretchHeight) / _spriteStretchHeight, 1F);

        if(delta.y != 0F) {
            _track.Play();
        }
    }

    public override void OnTouchFinish(Touch t) {
        SetButton(Touchable.ButtonState.UP, false);

        if(_track.isPlay) {
            _track.Pause();
        }
    }
}
