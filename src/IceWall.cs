/*
 * A touch-breakable ice trap that can stick to a target, keeping the offset it had when SetTarget
 * was called, until the target's GameObject is deactivated. A touch plays the die sound, the die
 * animation and the pop effect once, and the object despawns when that animation completes.
 */
using UnityEngine;

public class IceWall : Trap
{
    private Transform _trTarget;
    private GameObject _goTarget;
    private Vector3 _delta;
    public SpawnEffect effectPop;
    private bool _isDie;
    
    /// <summary>
    /// target must be non-null; the offset is taken at this call, so the wall should already be in
    /// place.
    /// </summary>
    public void SetTarget(Transform target)
    {
        _trTarget = target;
        _goTarget = target.gameObject;
        _delta = transform.position - _trTarget.position;
    }
    
    protected override void Awake()
    {
        base.Awake();
        SpriteSelect(transform.Find("Sprite").GetComponent<tk2dSpriteAnimator>());
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();
        SpritePlay("Trap_15_Ice");
        _isDie = false;
    }

    protected override void Update()
    {
        base.Update();
        if (_trTarget != null && _goTarget != null)
        {
            if (_goTarget.activeSelf)
            {
                transform.position = _trTarget.position + _delta;
            }
            else
            {
                // Dropping the target stops following for good, and reactivating the target does
                // not resume it.
                _trTarget = null;
            }
        }
    }

    public override void OnTouchStart(Touch t)
    {
        if (!_isDie)
        {
            sounds.PlayCustom("Die", AudioOption.SFX | AudioOption.FOLLOW, null);
            SpritePlay("Trap_15_Ice_Die");
            _isDie = true;
            if (effectPop != null)
            {
                effectPop.Spawn(transform.position, Quaternion.identity);
            }
        }
    }

    protected override void OnAnimationCompleted()
    {
        if (_isDie)
        {
            Despawn();
        }
    }
}
