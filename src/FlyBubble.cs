/*
 * A pooled bubble trap that grows in, catches the first eligible Persona it touches and carries it
 * upward. It ends when touched, when its lifetime timer fires or when it loses the unit.
 * LateUpdate first scales the sprite from scaleStart to scaleEnd, then, while holding a unit,
 * pulls the bubble toward the unit and adds lift to the unit's body. _Destroy is the single exit:
 * it releases the unit, plays the pop sound, effect and animation, then schedules _Despawn. A
 * static list shared by every bubble keeps two bubbles from holding the same Persona.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class FlyBubble : Trap
{
    private tk2dSpriteAnimator _animSprite;
    private float _t = 0;
    private bool _isDestroy = false;
    private bool _isOnUnit = false;
    private Persona _unit = null;

    private Rigidbody2D _rigidbody2D;
    private Transform _transform;
    
    
    /// <summary>
    /// Border used by the on-screen test before the pop effect is spawned.
    /// </summary>
    private readonly Vector3 _SCREEN_LEAVE_BORDER = new Vector3(100, 100, 0);
    
    public float scaleStart = 0.5f;
    public float scaleEnd = 1;
    public float speed = 4;
    public float timeToLife = 5;
    public float lerpToUnitSpeed = 50;
    public Vector2 powerUp = new Vector3(0, 100);

    public SpawnEffect effectPop;
    public AudioClip soundCatch;
    public AudioClip soundDie;

    /// <summary>
    /// The bubble's target point relative to the caught unit, 35 units above it.
    /// </summary>
    private Vector3 _offsetOnUnit = new Vector3(0, 35, 0);
    /// <summary>
    /// Shared by all FlyBubble instances; a Persona stays listed from its capture until _Destroy
    /// removes it.
    /// </summary>
    private static List<Persona> _units = new List<Persona>();

    protected override void Awake()
    {
        base.Awake();
        _animSprite = transform.Find("Sprite").GetComponent<tk2dSpriteAnimator>();
        _rigidbody2D = rigidbody2D;
        _transform = transform;
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();
        _t = 0;
        _Anim(0);
        _isDestroy = false;
        _isOnUnit = false;
        _unit = null;
        _rigidbody2D.isKinematic = false;
        // On pooled reuse, any pending _Destroy from the previous life is cancelled before the
        // lifetime is armed again.
        if (_timer.IsInvoke(_Destroy))
        {
            _timer.CancelInvoke(_Destroy);
        }
        _timer.Invoke(_Destroy, timeToLife);
        _animSprite.Stop();
        _animSprite.SetFrame(0);
    }

    void LateUpdate()
    {
        if (!_isDestroy)
        {
            if (_t < 1)
            {
                // At speed 4 the growth takes 0.25 seconds, and following and lifting start only
                // once _t reaches 1.
                _t += speed * Time.deltaTime;
                _Anim(_t);
            }
            else if (_isOnUnit)
            {
                // A unit that was removed, deactivated or has left the IN_BUMBBLE state ends the
                // bubble; _isOnUnit is cleared first so this check does not repeat.
                if (_unit == null || !_unit.gameObject.activeInHierarchy || _unit.state != Persona.State.IN_BUMBBLE)
                {
                    _isOnUnit = false;
                    _Destroy();
                }
                else
                {
                    // The lerp factor Time.deltaTime * 50 reaches 1 at 0.02 seconds per frame, so
                    // on slower frames the bubble lands straight on the offset point; z comes from
                    // the unit plus the offset.
                    _transform.position = Vector3.Lerp(_transform.position, _unit.transform.position + _offsetOnUnit, Time.deltaTime * lerpToUnitSpeed).SetZ(_unit.transform.position.z + _offsetOnUnit.z);
                    // Puts the bubble sprite 0.1 below the z of the unit's skeleton sprite.
                    _animSprite.transform.position = _animSprite.transform.position.SetZ(_unit.skeletonSprite.transform.position.z - 0.1f);
                    // Adding -gravity per second offsets gravity for a body with gravity scale 1,
                    // and powerUp, (0,100) by default, adds net upward acceleration.
                    _unit.rigidbody2D.velocity += (-Physics2D.gravity + powerUp) * Time.deltaTime;
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (!_isDestroy && _unit == null)
        {
            var persona = col.GetComponent<Persona>();
            // A Persona is eligible only if no other bubble holds it and it is not already in the
            // IN_BUMBBLE or CATCH state.
            if (persona != null && !_units.Contains(persona) && persona.state != Persona.State.IN_BUMBBLE && persona.state != Persona.State.CATCH)
            {
                CancelInvoke();
                _unit = persona;
                _isOnUnit = true;
                _units.Add(_unit);
                // Kinematic, so physics stops moving the bubble and LateUpdate positions it from
                // here on.
                _rigidbody2D.isKinematic = true;
                persona.OnBubble();

                if (soundCatch != null)
                {
                    Reference.sound.Play(soundCatch, AudioOption.SFX | AudioOption.FOLLOW);
                }
            }
        }
    }
    
    public override void OnTouchStart(Touch t)
    {
        if (!_isDestroy)
        {
            _Destroy();
        }
    }

    /// <summary>
    /// _isDestroy makes later calls from a touch, the lifetime timer or unit loss do nothing.
    /// </summary>
    void _Destroy()
    {
        if (!_isDestroy)
        {
            _isDestroy = true;
            if (_unit != null)
            {
                // Removing the unit from the shared list and calling OnBubbleEnd allows it to be
                // caught again.
                _units.Remove(_unit);
                _unit.OnBubbleEnd();
                _unit = null;
            }

            if (soundDie != null)
            {
                Reference.sound.Play(soundDie, _transform, AudioOption.SFX | AudioOption.FOLLOW);
            }

            if (effectPop != null && Reference.cameraFollow.rectScreen.Contains(Reference.camera.WorldToScreenPoint(_transform.position), _SCREEN_LEAVE_BORDER))
            {
                effectPop.Spawn(_transform.position, Quaternion.identity);
            }
            _animSprite.Play();
            CancelInvoke();
            // Despawn waits for the length of the default clip, its frame count divided by its
            // fps, so the pop animation can finish.
            _timer.Invoke(_Despawn, _animSprite.DefaultClip.frames.Length / _animSprite.DefaultClip.fps);
        }
    }

    void _Despawn()
    {
        Despawn();
    }

    void _Anim(float t)
    {
        var scale = Mathf.Lerp(scaleStart, scaleEnd, _CalcT(t));
        _animSprite.Sprite.scale = new Vector3(scale, scale, 1);
    }

    /// <summary>
    /// Clamping keeps the scale at scaleEnd even when _t passes 1 on the last growth frame.
    /// </summary>
    float _CalcT(float t)
    {
        return Mathf.Clamp01(t);
    }
}
