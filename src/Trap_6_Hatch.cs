/*
 * Opens a hatch with a downward swipe. A touch that moves down sets _isSolution and plays the
 * "Stop" sound once per spawn. Update then advances _t at 5 per second, so the opening takes about
 * 0.2 seconds. _Anim maps _t to a sprite frame and a button offset of up to 180 units down. At t =
 * 1 it enables _Zone and disables the agility zone.
 */
using GarteTor.TouchUtils;
using UnityEngine;


public class Trap_6_Hatch : Trap
{
    private AgilityZone         _agilityZone;
    private Transform           _trMove;
    private GameObject          _trZone;
    private tk2dSpriteAnimator  _sprite;
    private float _speed = 5;
    private int         _frameCount;
    private Vector3     _trMoveStartPos;
    private float       DISTANCE_MAX = 180;
    private float       _t;
    private bool        _isSolution;
    private bool        _isNeedSoundPlay;






    protected override void Awake()
    {
        base.Awake();
        _trZone = transform.Find("_Zone").gameObject;
        _trMove = transform.Find("Button");
        _trMoveStartPos = _trMove.localPosition;
        _sprite = transform.Find("_SpriteAnim").GetComponent<tk2dSpriteAnimator>();
        _agilityZone = transform.Find("AgilityZone").GetComponent<AgilityZone>();

        // Frame count minus one, so t = 1 lands on the last frame. With 6 frames, t = 0.5 gives
        // frame 2.
        _frameCount = _sprite.DefaultClip.frames.Length - 1;
    }


    protected override void OnSpawn()
    {
        base.OnSpawn();
        _t = 0;
        _Anim(0);
        _isSolution = false;
        _isNeedSoundPlay = true;
        Reference.mess.Send(GameEvent.TUTORIAL_TRAP_BUTTON, new MessageEvent("transform", transform));
    }


    public override void OnTouch(Touch t)
    {
        // Only the sign of the normalized move is checked, so any downward drag opens the hatch
        // however short it is.
        if (t.NormalizeDeltaPosition().y < 0.0f)
        {
            _isSolution = true;
            if (_isNeedSoundPlay)
            {
                _isNeedSoundPlay = false;
                sounds.Play("Stop");
            }
        }
    }
    
    
    public override void OnTouchStart(Touch t)
    {
        SetButton(Touchable.ButtonState.DOWN, false);
    }


    public override void OnTouchFinish(Touch t)
    {
        SetButton(Touchable.ButtonState.UP, false);
    }


    protected override void Update()
    {
        base.Update();
        if (_isSolution && _t < 1)
        {
            _t += _speed * Time.deltaTime;
            // _t can pass 1 on the last step; clamping keeps the frame index and offset at their
            // end values.
            _Anim(Mathf.Clamp01(_t));            
        }
    }

    
    void _Anim(float t)
    {        
        _sprite.SetFrame(Mathf.FloorToInt(t * _frameCount));
        _trMove.localPosition = _trMoveStartPos + new Vector3(0, t * - DISTANCE_MAX, 0);
        // The zone is on only when fully open, and the agility zone only while not fully open.
        _trZone.SetActive(t >= 1);
        _agilityZone.isActive = t < 1;
    }
}
