/*
 * Routes touches to Touchable components under a finger on the "Touchable" physics layer. A touch
 * that begins on, or slides onto, a Touchable attaches it to that finger. While the finger moves,
 * OnTouch is called as long as the Touchable stays under it and active, and OnTouchLeave once it
 * does not. When the finger finishes, all of its Touchables are released. Callbacks fire only
 * while the level is playing, but detaching happens regardless.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class InputManager : MonoBehaviourExtension
{
    private List<Touchable> touchList = new List<Touchable>();
    private int _layer;

    private void OnAwake()
    {
        // Converts the layer index into a one-bit mask for the overlap query.
        _layer = 1 << LayerMask.NameToLayer("Touchable");
        UseTouchEventExtension();
    }

    protected Collider2D[] _Cast(Vector2 position)
    {
        // Converts the screen position to world space and returns every Touchable-layer collider
        // at that point.
        return Physics2D.OverlapPointAll(Reference.camera.ScreenToWorldPoint(position), _layer);
    }

    /// <summary>
    /// True only for a Touchable already attached to this same finger.
    /// </summary>
    protected bool _IsTouchOnBound(Touch t)
    {
        Collider2D[] hits = _Cast(t.position);
        foreach (Collider2D hit in hits)
        {
            Touchable myt = hit.GetComponent<Touchable>();
            if (myt != null && myt.fingerId == t.fingerId)
            {
                return true;
            }
        }

        return false;
    }

    protected List<Touchable> _GetTouchOnBound(Touch t)
    {
        List<Touchable> result = new List<Touchable>();
        Collider2D[] hits = _Cast(t.position);
        foreach (Collider2D hit in hits)
        {
            Touchable myt = hit.GetComponent<Touchable>();
            if (myt != null && myt.fingerId == t.fingerId)
            {
                result.Add(myt);
            }
        }

        return result;
    }

    /// <summary>
    /// A Touchable already in touchList, whichever finger holds it, is skipped, so each one belongs
    /// to at most one finger. Began calls OnTouchBegin, and any other phase means the finger slid
    /// on, so OnTouchEnter is called.
    /// </summary>
    protected void _TryAdd(Touch t)
    {
        Collider2D[] hits = _Cast(t.position);
        foreach (Collider2D hit in hits)
        {
            Touchable myt = hit.GetComponent<Touchable>();
            if (myt != null && !(touchList.Contains(myt)))
            {
                touchList.Add(myt);
                myt.fingerId = t.fingerId;
				
                if (t.phase == TouchPhase.Began)
                    myt.OnTouchBegin(t);
                else
                    myt.OnTouchEnter(t);
            }
        }
    }

    protected override ReturnTouchState OnTouch_Began(Touch t)
    {
        if (isPlay)
        {
            _TryAdd(t);
        }
		return ReturnTouchState.ADD_WATCH;
    }

    protected override ReturnTouchState OnTouch_Exists(Touch t)
    {
        List<Touchable> tList = _GetTouchOnBound(t);
        // Takes a snapshot, because touchList is modified inside the loop.
        Touchable[] tArr = touchList.Where(x => x.fingerId == t.fingerId).ToArray();
        foreach (Touchable myt in tArr)
        {
            if (tList.Contains(myt) && myt.gameObject.activeInHierarchy)
            {
                if (isPlay)
                {
                    myt.OnTouch(t);                   
                }
            }
            else
            {
                touchList.Remove(myt);
                // Destroyed Touchables are still removed from the list but get no callback.
                if (isPlay && !myt.isDestroy)
                    myt.OnTouchLeave(t);
            }
        }
        if (isPlay)
        {
            _TryAdd(t);
        }
        return ReturnTouchState.NOTHING;
    }

    protected override void OnTouch_Finish(Touch t)
    {
        touchList.RemoveAll(x =>
        {
            if (x.fingerId == t.fingerId)
            {
                if (isPlay && !x.isDestroy)
                    x.OnTouchEnd(t);
                // Resets fingerId to -1, so the Touchable no longer matches any finger.
                x.fingerId = -1;
                return true;
            }
            return false;
        });
    }

    private bool isPlay
    {
        get
        {
            return Reference.level.isPlay;
        }
    }
}
