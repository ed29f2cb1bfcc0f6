using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A world touch target: a collider on the "Touchable" layer that InputManager finds under a
/// finger. It passes the finger's phases to the trap it belongs to (the Trap in its parents):
/// Begin/Enter (the finger pressed on it or slid onto it), OnTouch each frame, Leave/End (slid off
/// or lifted), and OnTouchStart/OnTouchFinish when the first finger comes and the last one goes
/// (the new-style OnTouchBegin/OnTouch/OnTouchFinish with a TouchInfo follow the same cycle).
/// The statics lock touches for everyone (LockAll), let each player touch only his own targets
/// (LockByPlayerAll, the default) or unlock all of them (UnLockAll).
/// </summary>
public class Touchable : SpriteObject
{
    // As the WEAPON_ATTACK "material" index of the hit effects: 0 flesh (literal 0 of the
    // monsters), 1 metal (the drones' literal 1, Block.MaterialType.Metal).
    public enum TouchMaterial
    {
        FLESH = 0,
        METALL = 1,
    }

    /// <summary>
    /// Where a touch is, in world coordinates.
    /// </summary>
    public struct TouchInfo
    {
        public Vector2 position;

        public TouchInfo(Vector2 position)
        {
            this.position = position;
        }
    }

    private enum LockMode
    {
        UNLOCK_ALL,
        LOCK_BY_PLAYER,
        LOCK_ALL,
    }

    private static LockMode _lockMode = LockMode.LOCK_BY_PLAYER;

    [HideInInspector]
    public int fingerId = -1;
    public TouchMaterial material = TouchMaterial.METALL;

    private Trap _trap;
    private bool _isDestroy;
    private List<int> _fingers = new List<int>();
    private ButtonState _buttonState = ButtonState.SPAWN;
    private bool _isCheck;

    public static void LockAll()
    {
        _lockMode = LockMode.LOCK_ALL;
    }

    public static void LockByPlayerAll()
    {
        _lockMode = LockMode.LOCK_BY_PLAYER;
    }

    public static void UnLockAll()
    {
        _lockMode = LockMode.UNLOCK_ALL;
    }

    protected override void Awake()
    {
        base.Awake();
        _trap = GetComponentInParent<Trap>();
        if (_trap != null)
        {
            _trap.touchable = this;
        }
    }

    private void OnDestroy()
    {
        _isDestroy = true;
    }

    public bool isDestroy
    {
        get { return _isDestroy; }
    }

    /// <summary>
    /// Whether this player owns the target (always without network).
    /// </summary>
    public bool isMine
    {
        get
        {
            SpriteObject owner = _trap != null ? (SpriteObject)_trap : this;
            if (Reference.net == null || !Reference.net.isSelectNetwork)
            {
                return true;
            }
            PhotonView view = owner.GetComponent<PhotonView>();
            return view == null || view.isMine;
        }
    }

    public ButtonState buttonState
    {
        get { return _buttonState; }
    }

    public bool isCheck
    {
        get { return _isCheck; }
    }

    bool _isLocked
    {
        get
        {
            switch (_lockMode)
            {
                case LockMode.LOCK_ALL:
                    return true;
                case LockMode.LOCK_BY_PLAYER:
                    return !isMine;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// The trap's button look: plays the state's animation (spawn, up, down) when a sprite is
    /// selected.
    /// </summary>
    public void OnSetButtonState(ButtonState state, bool isCheck)
    {
        _buttonState = state;
        _isCheck = isCheck;
        if (skeletonSprite != null)
        {
            SpritePlay(state.ToString().ToLower());
        }
    }

    #region From InputManager

    public void OnTouchBegin(Touch t)
    {
        _Start(t, true);
    }

    public void OnTouchEnter(Touch t)
    {
        _Start(t, false);
    }

    public void OnTouch(Touch t)
    {
        if (!_fingers.Contains(t.fingerId) || _trap == null)
        {
            return;
        }
        _trap.OnTouch(t);
        _trap.OnTouch(t, this);
        _trap.OnTouch(_Info(t), this, true);
    }

    public void OnTouchLeave(Touch t)
    {
        if (!_fingers.Contains(t.fingerId) || _trap == null)
        {
            return;
        }
        _trap.OnTouchLeave(t);
        _trap.OnTouchLeave(t, this);
        _Finish(t);
    }

    public void OnTouchEnd(Touch t)
    {
        if (!_fingers.Contains(t.fingerId) || _trap == null)
        {
            return;
        }
        _trap.OnTouchEnd(t);
        _trap.OnTouchEnd(t, this);
        _Finish(t);
    }

    void _Start(Touch t, bool isBegin)
    {
        if (_trap == null || _isLocked || _fingers.Contains(t.fingerId))
        {
            return;
        }
        _fingers.Add(t.fingerId);
        if (isBegin)
        {
            _trap.OnTouchBegin(t);
            _trap.OnTouchBegin(t, this);
        }
        else
        {
            _trap.OnTouchEnter(t);
            _trap.OnTouchEnter(t, this);
        }
        if (_fingers.Count == 1)
        {
            _trap.OnTouchStart(t);
            _trap.OnTouchStart(t, this);
            _trap.OnTouchBegin(_Info(t), this, true);
        }
    }

    void _Finish(Touch t)
    {
        _fingers.Remove(t.fingerId);
        if (_fingers.Count == 0)
        {
            _trap.OnTouchFinish(t);
            _trap.OnTouchFinish(t, this);
            _trap.OnTouchFinish(_Info(t), this, true);
        }
    }

    TouchInfo _Info(Touch t)
    {
        return new TouchInfo(t.PositionWorld());
    }

    #endregion

    #region Network

    /// <summary>
    /// Sends data to the other players' copies of the trap (their OnNetPulse), when this player
    /// owns it.
    /// </summary>
    public void NetPulse(object[] data)
    {
        if (isMine)
        {
            NetPulseForce(data, false);
        }
    }

    /// <summary>
    /// Sends data to the other players' copies whoever owns the trap; with isLocal the trap here
    /// gets OnNetPulse too.
    /// </summary>
    public void NetPulseForce(object[] data, bool isLocal)
    {
        if (_trap == null)
        {
            return;
        }
        _trap.RPC("_NetPulse", new object[] { data });
        if (isLocal)
        {
            _trap.OnNetPulse(data);
        }
    }

    #endregion
}
