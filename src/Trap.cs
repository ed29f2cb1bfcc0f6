/*
 * Base for touchable traps. It gives subclasses a Sounds component found on first use, an
 * InvokeTimer advanced from Update, spawn and despawn hooks, and empty touch callbacks to
 * override. A subclass that overrides Update must call base.Update, or its _timer never fires.
 */
using UnityEngine;

public class Trap : SpriteObject
{
    [HideInInspector]
    public Touchable touchable;
    private Sounds _sounds;
    protected InvokeTimer _timer = new InvokeTimer();
    public Sounds sounds
    {
        get
        {
            if (_sounds == null)
            {
                // Looked up on first use and cached after that.
                _sounds = GetComponent<Sounds>();
            }
            return _sounds;
        }
    }

    protected void SetButton(Touchable.ButtonState state, bool isCheck = false)
    {
        // Does nothing when no Touchable has been assigned.
        if (touchable != null)
        {
            touchable.OnSetButtonState(state, isCheck);
        }
    }

    protected virtual void OnSpawn()
    {
        SetButton(Touchable.ButtonState.SPAWN);
    }
    
    protected bool _isCreateExplaPlace = false;

    protected virtual void OnPostSpawn()
    {
        _CreateExpaPlace();
    }

    protected virtual void OnDespawn()
    {
        _isCreateExplaPlace = false;
    }
    
    protected virtual void Update()
    {
        _timer.Update();
    }

    void _CreateExpaPlace()
    {
        // The flag limits registration to one per spawn, and OnDespawn clears it for the next
        // reuse.
        if (!_isCreateExplaPlace)
        {
            _isCreateExplaPlace = true;
            Reference.level.AddExpaPlace(transform.position, 10);
        }
    }

    #region Callback On Touch Trap

    /// <summary>
    /// Trap-level touch hooks, empty by default, so subclasses override only the events they need.
    /// </summary>
    public virtual void OnTouchEnter(Touch t)
    {
    }

    public virtual void OnTouchLeave(Touch t)
    {
    }

    public virtual void OnTouchBegin(Touch t)
    {
    }

    public virtual void OnTouchEnd(Touch t)
    {
    }

    public virtual void OnTouch(Touch t)
    {
    }

    public virtual void OnTouchStart(Touch t)
    {
    }

    public virtual void OnTouchFinish(Touch t)
    {
    }

    #endregion

    #region Callback On Touch Camera

    /// <summary>
    /// The same events, along with the Touchable that reported them.
    /// </summary>
    public virtual void OnTouchEnter(Touch t, Touchable sender)
    {
    }

    public virtual void OnTouchLeave(Touch t, Touchable sender)
    {
    }

    public virtual void OnTouchBegin(Touch t, Touchable sender)
    {
    }

    public virtual void OnTouchEnd(Touch t, Touchable sender)
    {
    }

    public virtual void OnTouch(Touch t, Touchable sender)
    {
    }

    public virtual void OnTouchStart(Touch t, Touchable sender)
    {
    }

    public virtual void OnTouchFinish(Touch t, Touchable sender)
    {
    }

    #endregion
}
