using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of Trap and Persona: drives the object's animation, either a tk2dSpriteAnimator or a Spine
/// SkeletonAnimation chosen with SpriteSelect, and calls OnAnimationCompleted when an animation of
/// the main track ends. It also holds the hooks that Touchable calls and the network helpers of
/// the traps (ownership, RPC to the other players, network shadow, pulses).
/// </summary>
public class SpriteObject : MonoBehaviourExtension
{
    /// <summary>
    /// Look of a trap's touch button (Touchable.OnSetButtonState).
    /// </summary>
    public enum ButtonState
    {
        SPAWN,
        UP,
        DOWN,
    }

    private tk2dSpriteAnimator _spriteAnimator;
    private SkeletonAnimation _skeletonSprite;
    private float _spriteTimeScale = 1f;
    // tk2d has no queue, so animations added with SpriteAddPlay wait here for the current one.
    private Queue<string> _spriteQueue = new Queue<string>();

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnAnimationCompleted()
    {
    }

    #region Sprite

    public SkeletonAnimation skeletonSprite
    {
        get { return _skeletonSprite; }
    }

    /// <summary>
    /// Speed of the selected animation (1 is normal).
    /// </summary>
    public float spriteTimeScale
    {
        get { return _spriteTimeScale; }
        set
        {
            _spriteTimeScale = value;
            if (_skeletonSprite != null)
            {
                _skeletonSprite.timeScale = value;
            }
        }
    }

    public void SpriteSelect(tk2dSpriteAnimator animator)
    {
        _SpriteUnhook();
        _spriteAnimator = animator;
        if (_spriteAnimator != null)
        {
            _spriteAnimator.AnimationCompleted += _Tk2d_AnimationCompleted;
        }
    }

    public void SpriteSelect(SkeletonAnimation skeleton)
    {
        _SpriteUnhook();
        _skeletonSprite = skeleton;
        if (_skeletonSprite != null)
        {
            _skeletonSprite.timeScale = _spriteTimeScale;
            _skeletonSprite.state.Complete += _Spine_Complete;
        }
    }

    void _SpriteUnhook()
    {
        if (_spriteAnimator != null)
        {
            _spriteAnimator.AnimationCompleted -= _Tk2d_AnimationCompleted;
        }
        if (_skeletonSprite != null && _skeletonSprite.state != null)
        {
            _skeletonSprite.state.Complete -= _Spine_Complete;
        }
        _spriteAnimator = null;
        _skeletonSprite = null;
        _spriteQueue.Clear();
    }

    void _Tk2d_AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        if (_spriteQueue.Count > 0)
        {
            _spriteAnimator.Play(_spriteQueue.Dequeue());
        }
        OnAnimationCompleted();
    }

    void _Spine_Complete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Only the main track counts; side tracks (wings, colours, shots) loop on their own.
        if (trackIndex == 0)
        {
            OnAnimationCompleted();
        }
    }

    /// <summary>
    /// Plays the animation now on the main track, replacing what plays.
    /// </summary>
    public void SpritePlay(string name, bool loop = false)
    {
        SpritePlayCustom(name, loop, 0, 1f);
    }

    /// <summary>
    /// Queues the animation after the one playing on the main track.
    /// </summary>
    public void SpriteAddPlay(string name, bool loop = false)
    {
        if (_skeletonSprite != null)
        {
            _skeletonSprite.state.AddAnimation(0, name, loop, 0f);
        }
        else if (_spriteAnimator != null)
        {
            if (_spriteAnimator.Playing)
            {
                _spriteQueue.Enqueue(name);
            }
            else
            {
                _spriteAnimator.Play(name);
            }
        }
    }

    /// <summary>
    /// Plays the animation on the given track at the given speed (1 is normal, on top of
    /// spriteTimeScale). With isAdd it is queued after the track's current animation instead of
    /// replacing it.
    /// </summary>
    public void SpritePlayCustom(string name, bool loop, int track, float speed, bool isAdd = false)
    {
        if (_skeletonSprite != null)
        {
            // The speed is the track's own, on top of spriteTimeScale.
            Spine.TrackEntry entry = isAdd ? _skeletonSprite.state.AddAnimation(track, name, loop, 0f) : _skeletonSprite.state.SetAnimation(track, name, loop);
            if (entry != null)
            {
                entry.TimeScale = speed;
            }
        }
        else if (_spriteAnimator != null)
        {
            if (isAdd && _spriteAnimator.Playing)
            {
                _spriteQueue.Enqueue(name);
            }
            else
            {
                _spriteQueue.Clear();
                _spriteAnimator.Play(name);
            }
        }
    }

    /// <summary>
    /// Whether the named animation is the one playing on the main track.
    /// </summary>
    public bool SpriteIsPlay(string name)
    {
        if (_skeletonSprite != null)
        {
            Spine.TrackEntry entry = _skeletonSprite.state.GetCurrent(0);
            return entry != null && entry.Animation != null && entry.Animation.name == name;
        }
        if (_spriteAnimator != null)
        {
            return _spriteAnimator.IsPlaying(name);
        }
        return false;
    }

    public void SpriteClearTrack(int track)
    {
        if (_skeletonSprite != null)
        {
            _skeletonSprite.state.ClearTrack(track);
        }
        else if (_spriteAnimator != null && track == 0)
        {
            _spriteQueue.Clear();
            _spriteAnimator.Stop();
        }
    }

    #endregion

    #region Pool

    /// <summary>
    /// On a prefab: a copy of it from the object pool (Persona and trap prefabs).
    /// </summary>
    public GameObject Spawn(Vector3 position, Quaternion rotation)
    {
        return Reference.poolObject.Spawn(gameObject, position, rotation);
    }

    public GameObject Spawn(GameObject prefab)
    {
        return Reference.poolObject.Spawn(prefab);
    }

    public GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return Reference.poolObject.Spawn(prefab, position, rotation);
    }

    public void Despawn()
    {
        Reference.poolObject.Despawn(gameObject);
    }

    #endregion

    #region Touch

    /// <summary>
    /// Touchable's callbacks; isThisPlayer is false when the touch came from another player.
    /// </summary>
    public virtual void OnTouchBegin(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer)
    {
    }

    public virtual void OnTouch(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer)
    {
    }

    public virtual void OnTouchFinish(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer)
    {
    }

    #endregion

    #region Network

    /// <summary>
    /// Data sent by Touchable.NetPulse on another player's copy of this object.
    /// </summary>
    public virtual void OnNetPulse(object[] data)
    {
    }

    /// <summary>
    /// Whether this copy is the one that decides (true without network or without a PhotonView).
    /// </summary>
    protected bool _isMine
    {
        get
        {
            if (!_isNetwork)
            {
                return true;
            }
            PhotonView view = GetComponent<PhotonView>();
            return view == null || view.isMine;
        }
    }

    /// <summary>
    /// Whether this player is the master of the session (true without network).
    /// </summary>
    protected bool _isMaster
    {
        get { return !_isNetwork || Reference.net.isMaster; }
    }

    bool _isNetwork
    {
        get { return Reference.net != null && Reference.net.isSelectNetwork; }
    }

    /// <summary>
    /// Calls the [PunRPC] method on the other players' copies; nothing happens outside a room.
    /// </summary>
    public void RPC(string methodName, params object[] parameters)
    {
        if (_isNetwork && Reference.net.isConnectToRoom)
        {
            PhotonView view = GetComponent<PhotonView>();
            if (view != null)
            {
                view.RPC(methodName, PhotonTargets.Others, parameters);
            }
        }
    }

    /// <summary>
    /// Makes this object's copy on the other players' side (prefab "name", by default this
    /// object's name), which gets the same spawn data.
    /// </summary>
    protected int _CreateNetworkShadow(object[] data, string name = null)
    {
        return BridgeNetworkManager.InstantiateShadow(gameObject, data, name);
    }

    [PunRPC]
    private void _NetPulse(object[] data)
    {
        OnNetPulse(data);
    }

    #endregion
}
