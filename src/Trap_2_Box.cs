/*
 * A touch-triggered box trap. After a touch, it slides its "_Zone" child from its rest position to
 * xyzOffset over a quarter of a second (speed 4 times deltaTime brings _t to 1). It then pushes
 * the zone 100 units along local z, hides "_Collider" and plays "Hit". OnSpawn puts the zone back
 * at rest, shows the collider and reports the trap's transform to the tutorial.
 */
using System;
using GarteTor.TouchUtils;
using UnityEngine;
using Component = UnityEngine.Component;
using Object = UnityEngine.Object;

public class Trap_2_Box : Trap
{
    public Vector3   xyzOffset;
    private Transform   _trZone;
    private GameObject  _trCollider;
    private float _speed = 4;
    private float   _t;
    private bool    _isSolution;
    private bool _isNeedSwithcState;



    protected override void Awake()
    {
        base.Awake();
        _trZone = transform.Find("_Zone");
        _trCollider = transform.Find("_Collider").gameObject;
    }


    protected override void OnSpawn()
    {
        base.OnSpawn();
        _trCollider.SetActive(true);
        _isSolution = false;
        // This lets the finishing step in _Anim run once per spawn.
        _isNeedSwithcState = true;
        _t = 0;
        _Anim(0);
        Reference.mess.Send(GameEvent.TUTORIAL_TRAP_BUTTON, new MessageEvent("transform", transform));
    }

    public override void OnTouchBegin(Touch t)
    {
        _isSolution = true;
    }


    protected override void Update()
    {
        base.Update();
        if (_isSolution)
        {
            if (_t < 1)
            {
                _t += _speed * Time.deltaTime;
                _Anim(Mathf.Clamp01(_t));
            }
            else
            {
                _isSolution = false;
            }
        }
    }


    void _Anim(float t)
    {
        _trZone.localPosition = xyzOffset * t;
        // The check uses the field _t rather than the clamped argument. The switch fires on the
        // first frame that _t reaches 1, after the zone has been placed at the full offset.
        if (_t >= 1 && _isNeedSwithcState)
        {
            _isNeedSwithcState = false;
            _trZone.localPosition += new Vector3(0, 0, 100);
            _trCollider.SetActive(false);      
            sounds.Play("Hit");
        }
    }
}
