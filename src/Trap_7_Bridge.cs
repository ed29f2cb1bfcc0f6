/*
 * Runs a bridge puzzle: the player drags a button sideways between two _Stop x positions. While
 * dragging, the joint body gets a force opposite to the drag, and the agility zone is hidden.
 * Dragging to the max stop triggers _Solution. It detaches the block from the joint and places a
 * fall target between the two cast points. Update then eases the block to that target: position by
 * t squared, rotation by t to the 16th. A hit sound plays once when the fall ends. OnSpawn puts
 * the block back on the joint and resets the button and flags.
 */
using System.Linq;
using GarteTor.TouchUtils;
using UnityEngine;


public class Trap_7_Bridge : Trap
{
    private Transform[] _castPoints;
    private Transform   _pointFall;
    private Transform   _pointStart;
    private Rigidbody2D _trEnd;
    private Transform   _trBlock;
    private Transform   _trMove;
    private GameObject  _trZone;
    private float _impulseFactor = 0.24f;
    private float _speed = 1.5f;
    private float   _xMin;
    private float   _xMax;
    private bool    _isSolution;
    private bool _isNeedSoundPlay;
    private float   _t;
    private GameObject _agilityZone;

    private readonly Vector3 _BLOCK_MODIF_Y = new Vector3(0, -22, 0);
    private Vector3         _tempStartPos;
    private Quaternion      _tempStartRot;

    /// <summary>
    /// Easing for the fall position: t 0.5 gives 0.25, so the block speeds up as it falls.
    /// </summary>
    private float _CalcPos(float t)
    {
        return t * t;
    }


    /// <summary>
    /// Easing for rotation: t 0.5 gives about 0.000015 and t 0.9 about 0.19, so the block turns
    /// almost entirely at the very end.
    /// </summary>
    private float _CalcRot(float t)
    {
        return Mathf.Pow(t, 16.0f);
    }






    protected override void Awake()
    {
        base.Awake();
        _pointFall = transform.Find("_Point");
        _trMove = transform.Find("Button");
        _trEnd = _trMove.Find("Joint0").rigidbody2D;
        _trBlock = _trEnd.transform.Find("Block");
        _pointStart = _trEnd.transform.Find("_Point");

        _trZone = transform.Find("_Zone").gameObject;
        var points = ClassExtension.Finds(transform, "_Stop").Select(e => e.transform.localPosition.x).ToArray(); // array [2]
        // Min and max are taken so the order of the two _Stop children does not matter.
        _xMin = Mathf.Min(points[0], points[1]);
        _xMax = Mathf.Max(points[0], points[1]);

        // x only
        _castPoints = ClassExtension.Finds(transform, "_CastPoint").OrderBy(p => p.localPosition.x).ToArray(); // array[2]

        _agilityZone = GetComponentInChildren<AgilityZone>().gameObject;
    }


    protected override void OnSpawn()
    {
        base.OnSpawn();
        var pos = _trMove.transform.localPosition;
        pos.x = _xMin;
        _trMove.localPosition = pos;
        _isSolution = false;
        _isNeedSoundPlay = true;
        _trZone.SetActive(!_isSolution);
        // The block is reparented to the joint and given the start pose, undoing the detachment
        // from a previous solve.
        _trBlock.parent = _trEnd.transform;
        _trBlock.localPosition = _pointStart.localPosition;
        _trBlock.localRotation = _pointStart.localRotation;
        _t = 0;
        _trEnd.angularVelocity = 0.0f;
        _agilityZone.SetActive(true);
        Reference.mess.Send(GameEvent.TUTORIAL_TRAP_BUTTON, new MessageEvent("transform", transform));
    }


    public override void OnTouchStart(Touch t)
    {
        SetButton(Touchable.ButtonState.DOWN, false);
    }


    public override void OnTouchFinish(Touch t)
    {
        SetButton(Touchable.ButtonState.UP, false);
    }


    public override void OnTouch(Touch t)
    {
        if (!_isSolution)
        {
            // Adding the camera's movement keeps the button under the finger while the camera
            // scrolls; the y part is dropped so the drag is horizontal only.
            var delta = (t.DeltaPositionWorld() + Reference.cameraFollow.deltaPosition).ZeroY();            
            var pos = _trMove.localPosition + delta;

            // Checked before clamping: with xMax 200, a position of 195 plus a delta of 10 gives
            // 205, which triggers the solve and is then clamped to 200. Later touches are ignored.
            if (pos.x >= _xMax)
            {
                _Solution();
            }

            pos.x = Mathf.Clamp(pos.x, _xMin, _xMax);
            _trMove.localPosition = pos;
            if (delta.x != 0)
            {
                sounds.Play("Move");
            }
            // The joint body is pushed against the drag, at 0.24 times the delta.
            _trEnd.AddForce(-delta * _impulseFactor);
            _agilityZone.SetActive(false);
        }
    }


    protected override void Update()
    {
        base.Update();
        if (_isSolution)
        {
            _FallUpdate();
        }
    }


    void _Solution()
    {
        _isSolution = true;
        _trZone.SetActive(!_isSolution);
        // The block keeps its world pose when reparented, so the start pose is read after the
        // move, in the new parent's local space.
        _trBlock.parent = _trMove.parent;
        _tempStartPos = _trBlock.localPosition;
        _tempStartRot = _trBlock.localRotation;
        // The fall target is the midpoint of the two cast points, lowered by 22 units. Its z is
        // their average world z, and its angle runs along the line between them, turned 90
        // degrees.
        _pointFall.localPosition = (_castPoints[0].localPosition + _castPoints[1].localPosition)/2 + _BLOCK_MODIF_Y;
        _pointFall.position = _pointFall.position.SetZ((_castPoints[0].position.z + _castPoints[1].position.z) / 2);
        _pointFall.localRotation = Quaternion.Euler(new Vector3(0, 0, ClassExtension.Angle2D(_castPoints[0].localPosition - _castPoints[1].localPosition) + 90.0f));
    }  


    void _FallUpdate()
    {        
        if (_t < 1)
        {            
            // At 1.5 per second the fall takes about 0.67 seconds. Lerp clamps its factor, so an
            // overshoot past 1 still ends exactly on the target.
            _t += _speed * Time.deltaTime;

            _trBlock.localPosition = Vector3.Lerp(_tempStartPos, _pointFall.localPosition, _CalcPos(_t));
            _trBlock.localRotation = Quaternion.Lerp(_tempStartRot, _pointFall.localRotation, _CalcRot(_t));
        }
        else
        {
            if (_isNeedSoundPlay)
            {
                // The flag, reset on spawn, limits the hit sound to one play per fall.
                _isNeedSoundPlay = false;
                sounds.Play("Hit", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
            }
        }
    }

}
