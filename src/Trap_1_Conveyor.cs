/*
 * Runs a toggle trap: each touch flips a turbo zone on or off, and the sprite animation and sounds
 * follow. OnSpawn sets _isActive to false and then asks for true, so the conveyor always spawns
 * running. _SetActive does nothing when the value is unchanged. When it turns on, it stops any old
 * stream, plays "Start" and queues a looping "Work" on the same stream; when it turns off, it
 * stops that stream and plays "Stop".
 */
using System;
using GarteTor.TouchUtils;
using UnityEngine;
using Component = UnityEngine.Component;
using Object = UnityEngine.Object;


public class Trap_1_Conveyor : Trap
{
    private TurboZone       _turboZone;
    private tk2dSpriteAnimator _animSprite;
    private bool            _isActive;
    private TrackStreamAM   _stream = null;



    protected override void Awake()
    {
        base.Awake();
        _turboZone = transform.Find("_Zone").GetComponent<TurboZone>();
        _animSprite = transform.Find("AnimSprite").GetComponent<tk2dSpriteAnimator>();
    }


    protected override void OnSpawn()
    {
        base.OnSpawn();
        _isActive = false;
        _SetActive(!_isActive);
        Reference.mess.Send(GameEvent.TUTORIAL_TRAP_BUTTON, new MessageEvent("transform", transform));
    }


    public override void OnTouchBegin(Touch t)
    {
        // Called before the toggle, so it gets the old _isActive. OnTouchFinish passes !_isActive
        // after the toggle, which is that same old value.
        SetButton(Touchable.ButtonState.DOWN, _isActive);
        _SetActive(!_isActive);
    }


    public override void OnTouchFinish(Touch t)
    {
        SetButton(Touchable.ButtonState.UP, !_isActive);
    }


    private void _SetActive(bool isActive)
    {
        if (_isActive != isActive)
        {
            _isActive = isActive;
            _turboZone.gameObject.SetActive(_isActive);
            if (_isActive)
            {
                _animSprite.Play();
                if (_stream != null) { _stream.Stop(); }
                _stream = sounds.Play(null, "Start", AudioOption.ONLY_ONE);
                sounds.Play(_stream, "Work", AudioOption.LOOP | AudioOption.ONLY_ONE);
            }
            else
            {
                _animSprite.Stop();
                if (_stream != null) { _stream.Stop(); }
                sounds.Play("Stop", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
            }            
        }
    }        
}
