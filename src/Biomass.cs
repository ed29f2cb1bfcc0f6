/*
 * A collectable pickup that adds `count` to the stored biomass and sends GET_BIOMASSA. The
 * collider holds the collected state: _Collect disables it, and isCollect reads it. Collection
 * starts on touch, on a CollectThis call, or in Update when the level allows auto-collection and
 * the item is no more than a quarter screen width ahead of the camera. The reward is paid when an
 * animation finishes: either the optional "SpriteTap" child's animation, or the main sprite's
 * animation when isUseSpriteTab is false.
 */
using Holoville.HOTween;
using UnityEngine;

public class Biomass : Trap
{
    public bool isUseSpriteTab;
    public int count = 1;
    public bool isCanAutoCollect = true;

    GameObject _goTap;
    GameObject _goSprite;
    Collider2D _collider2D;
    tk2dSpriteAnimator _spriteAnimator;
    float _screenAutoCollectWidth;

    public void CollectThis()
    {
        if (!isCollect)
        {
            _Collect();
            _PlaySound();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Cached because isCollect and the collect and spawn paths all toggle or read this
        // collider.
        _collider2D = collider2D;

        Transform _tr;

        _tr = transform.Find("Sprite");
        _goSprite = _tr.gameObject;

        _tr = transform.Find("SpriteTap");
        if (_tr != null)
        {
            _goTap = _tr.gameObject;

            _spriteAnimator = _goTap.GetComponent<tk2dSpriteAnimator>();
            _spriteAnimator.AnimationCompleted += _SpriteTap_AnimationCompleted;
        }

        tk2dSpriteAnimator _sa = _goSprite.GetComponent<tk2dSpriteAnimator>();

        // The main sprite's tk2d animator is used when present, otherwise its SkeletonAnimation is
        // passed to SpriteSelect.
        if (_sa != null) SpriteSelect(_sa);
        else SpriteSelect(_goSprite.GetComponent<SkeletonAnimation>());

        // Read once at Awake, so later changes to the visible width do not move the threshold.
        _screenAutoCollectWidth = Reference.cameraFollow.rectWorldOffset.width / 4f;
    }

    void _SpriteTap_AnimationCompleted(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
    {
        if (_goTap != null)
        {
            _goTap.SetActive(false);
        }
        _SendBiomassa();
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();

        _isCreateExplaPlace = true;

        SpritePlay("main", true);

        if (_collider2D != null)
        {
            // Re-enabling the collider clears isCollect, so a pooled item can be collected again
            // after respawn.
            _collider2D.enabled = true;
        }

        if (_goTap != null)
        {
            _goTap.SetActive(false);
        }

        if (_goSprite != null)
        {
            _goSprite.SetActive(true);
        }

        Reference.mess.Send(GameEvent.TUTORIAL_BIOMASSA, new MessageEvent("transform", transform));
    }

    public override void OnTouchStart(Touch t)
    {
        CollectThis();
    }

    void _Collect()
    {
        // Both touch and auto-collect can reach here, and this check keeps a second call from
        // replaying the animations.
        if (!isCollect)
        {
            if (_collider2D != null)
            {
                _collider2D.enabled = false;
            }

            SpritePlay("after_tap", true);

            if (_goTap != null)
            {
                _goTap.SetActive(true);
                _spriteAnimator.Play();
            }
        }
    }

    protected override void OnAnimationCompleted()
    {
        if (!isUseSpriteTab && isCollect)
        {
            _goSprite.SetActive(false);
            _SendBiomassa();
        }
    }

    void _PlaySound()
    {
        sounds.PlayCustom("Get", AudioOption.SFX | AudioOption.FOLLOW, null);
    }

    void _SendBiomassa()
    {
        Reference.storage.biomassa += count;
        Reference.mess.Send(GameEvent.GET_BIOMASSA, new MessageEvent("pos", transform.position, "count", count));
    }

    protected override void Update()
    {
        base.Update();

        if (Reference.level.isAutoCollectBiomassa && !isCollect && isCanAutoCollect)
        {
            // w is negative when the item is behind the camera, so anything behind it is collected
            // too; with a width of 2000 the threshold is 500, and an item 300 ahead is taken.
            float w = transform.position.x - Reference.containerCamera.transform.position.x;

            if (w < _screenAutoCollectWidth)
            {
                CollectThis();
            }
        }
    }

    public bool isCollect
    {
        // With no collider this stays false, so the item never counts as collected.
        get { return _collider2D != null && !_collider2D.enabled; }
    }
}
