/*
 * A trap that, once touched, slides a bridge from the _Start marker toward the _End marker while a
 * collider and a tiled sprite stretch to cover the span. OnSpawn resets progress to zero and hides
 * the collider. The first touch starts the slide, plays the animation and shows the collider;
 * later touches only change the button state. Update advances progress each frame and pauses while
 * a Persona is hit by a ray cast rightward from the detector zone. The AgilityZone stays active
 * until progress reaches 1.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// Мост, который предотвращает попадание в аномальную зону
/// </summary>
public class Trap_8_SlideBridge : Trap {

    private AgilityZone _agilityZone;
    
    private tk2dTiledSprite _spSample;
    private Transform _trSampleEnd;
    private BoxCollider2D _boxCollider;
    private Transform _trDetectorZone;
    private tk2dSpriteAnimator _animSprite;

    private Vector3 _startPos;
    private Vector3 _endPos;

    /// <summary>
    /// Progress gained per second: at 2 an unblocked slide takes half a second.
    /// </summary>
    private float _speed = 2F;
    private float _t;

    private bool _isAnim;
    private bool _isSolution;


    protected override void Awake() {
        base.Awake();

        _boxCollider = transform.Find("_Collider").GetComponent<BoxCollider2D>();

        _trSampleEnd = transform.Find("_SampleEnd");
        _trDetectorZone = _trSampleEnd.Find("DetectorZone");

        _spSample = _trSampleEnd.Find("_Sample").GetComponent<tk2dTiledSprite>();

        _startPos = transform.Find("_Start").localPosition;
        _endPos = transform.Find("_End").localPosition;

        _animSprite = transform.Find("AnimatedSprite").GetComponent<tk2dSpriteAnimator>();

        _agilityZone = transform.Find("AgilityZone").GetComponent<AgilityZone>();
    }

    protected override void OnSpawn() {
        base.OnSpawn();

        _t = 0F;
        _Anim(_t);

        _isAnim = false;
        _isSolution = false;

        _boxCollider.gameObject.SetActive(false);

        Reference.mess.Send(GameEvent.TUTORIAL_TRAP_BUTTON, new MessageEvent("transform", transform));
    }

    protected override void Update() {
        base.Update();
        if (_isAnim && _t < 1F) {
            RaycastHit2D[] h2 = Physics2D.RaycastAll(_trDetectorZone.position, Vector2.right, 100F);
            // Any Persona along the 100-unit ray pauses both the slide and the sound until it
            // leaves.
            if (!h2.Any(p => p.transform.GetComponent<Persona>())) {
                _t += _speed * Time.deltaTime;
                _Anim(_t);
                sounds.Play("Move", AudioOption.ONLY_ONE);
            }
        }
    }

    public override void OnTouchBegin(Touch t) {
        SetButton(ButtonState.DOWN, false);
        if (!_isSolution) {
            _isSolution = true;
            _isAnim = true;
            _animSprite.Play();

            _boxCollider.gameObject.SetActive(true);
        }
    }

    public override void OnTouchFinish(Touch t) {
        SetButton(ButtonState.UP, false);
    }

    private void _Anim(float _t) {
        // Vector3.Lerp clamps t, so an overshoot such as 1.03 still lands exactly on _End.
        _trSampleEnd.localPosition = Vector3.Lerp(_startPos, _endPos, _t);

        // The width is how far the end has moved, and the collider centre sits halfway between
        // start and end; for example, start x 0, end x 200 and t 0.5 give width 100 centred at 50.
        float width = _trSampleEnd.localPosition.x - _startPos.x;
        _boxCollider.center = new Vector2((_startPos.x + _trSampleEnd.localPosition.x) / 2F, 0F);
        _boxCollider.size = new Vector2(width, 50);

        _spSample.dimensions = new Vector2(width, 44);

        _agilityZone.isActive = _t < 1F;

        if (_t >= 1F) {
            _animSprite.Stop();
            _isAnim = false;
        }
    }
}
