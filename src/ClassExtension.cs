using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using pumpkin.display;

/// <summary>
/// Small extension methods used across the game: vector component edits, 2D angles, child
/// look-ups, touch positions in the world, uniSWF clip positions, EventTrigger set-up, Unix time
/// and Bounds arithmetic on the XY plane.
/// </summary>
public static class ClassExtension
{
    // Width of the screen the touch deltas are normalised to.
    private const float NORMALIZE_SCREEN_WIDTH = 960f;

    #region Vector

    public static Vector3 SetX(this Vector3 v, float x)
    {
        v.x = x;
        return v;
    }

    public static Vector3 SetY(this Vector3 v, float y)
    {
        v.y = y;
        return v;
    }

    public static Vector3 SetZ(this Vector3 v, float z)
    {
        v.z = z;
        return v;
    }

    public static Vector3 ZeroX(this Vector3 v)
    {
        v.x = 0f;
        return v;
    }

    public static Vector3 ZeroY(this Vector3 v)
    {
        v.y = 0f;
        return v;
    }

    public static Vector3 ZeroZ(this Vector3 v)
    {
        v.z = 0f;
        return v;
    }

    public static Vector2 SetX(this Vector2 v, float x)
    {
        v.x = x;
        return v;
    }

    public static Vector2 SetY(this Vector2 v, float y)
    {
        v.y = y;
        return v;
    }

    public static Vector2 To2(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    public static Vector3 To3(this Vector2 v)
    {
        return new Vector3(v.x, v.y, 0f);
    }

    /// <summary>
    /// Angle of the vector on the XY plane in degrees, counter-clockwise from +X (-180..180).
    /// </summary>
    public static float Angle2D(this Vector2 v)
    {
        return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
    }

    public static float Angle2D(this Vector3 v)
    {
        return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
    }

    #endregion

    #region Transform

    /// <summary>
    /// Every descendant with the name, depth first.
    /// </summary>
    public static Transform[] Finds(this Transform tr, string name)
    {
        List<Transform> result = new List<Transform>();
        _Finds(tr, name, result);
        return result.ToArray();
    }

    private static void _Finds(Transform tr, string name, List<Transform> result)
    {
        for (int i = 0; i < tr.childCount; i++)
        {
            Transform child = tr.GetChild(i);
            if (child.name == name)
            {
                result.Add(child);
            }
            _Finds(child, name, result);
        }
    }

    /// <summary>
    /// The direct children, in order.
    /// </summary>
    public static Transform[] GetChilds(this Transform tr)
    {
        Transform[] result = new Transform[tr.childCount];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = tr.GetChild(i);
        }
        return result;
    }

    #endregion

    #region Touch

    /// <summary>
    /// The touch's point in the world, through the main camera.
    /// </summary>
    public static Vector3 PositionWorld(this Touch t)
    {
        return Reference.camera.ScreenToWorldPoint(t.position);
    }

    /// <summary>
    /// How far the touch moved this frame, in world units.
    /// </summary>
    public static Vector3 DeltaPositionWorld(this Touch t)
    {
        Camera camera = Reference.camera;
        return camera.ScreenToWorldPoint(t.position) - camera.ScreenToWorldPoint(t.position - t.deltaPosition);
    }

    /// <summary>
    /// How far the touch moved this frame in pixels of a 960 px wide screen, so it reads the same
    /// on any screen.
    /// </summary>
    public static Vector2 NormalizeDeltaPosition(this Touch t)
    {
        return Screen.width > 0 ? t.deltaPosition * (NORMALIZE_SCREEN_WIDTH / Screen.width) : t.deltaPosition;
    }

    #endregion

    #region uniSWF

    public static DisplayObject[] GetChilds(this MovieClip mc)
    {
        DisplayObject[] result = new DisplayObject[mc.numChildren];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = mc.getChildAt(i);
        }
        return result;
    }

    public static Vector2 GetPosition(this DisplayObject dobj)
    {
        return new Vector2(dobj.x, dobj.y);
    }

    public static void SetPosition(this DisplayObject dobj, Vector2 position)
    {
        dobj.x = position.x;
        dobj.y = position.y;
    }

    /// <summary>
    /// The clip's position on the stage: its own position plus those of all its parents.
    /// </summary>
    public static Vector2 GetPositionStage(this DisplayObject dobj)
    {
        Vector2 pos = Vector2.zero;
        for (DisplayObject d = dobj; d != null; d = d.parent)
        {
            pos += new Vector2(d.x, d.y);
        }
        return pos;
    }

    #endregion

    #region EventTrigger

    /// <summary>
    /// Calls the action on the trigger's event; with isReplace the event's earlier actions are
    /// removed first.
    /// </summary>
    public static void AddEventTrigger(this EventTrigger trigger, Action action, EventTriggerType type, bool isReplace = false)
    {
        if (trigger.triggers == null)
        {
            trigger.triggers = new List<EventTrigger.Entry>();
        }
        if (isReplace)
        {
            trigger.triggers.RemoveAll(e => e.eventID == type);
        }
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = type;
        entry.callback = new EventTrigger.TriggerEvent();
        entry.callback.AddListener(data => action());
        trigger.triggers.Add(entry);
    }

    #endregion

    #region Time

    private static readonly DateTime _UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long SecondsSinceUnixEpoch(this DateTime date)
    {
        return (long)(date.ToUniversalTime() - _UNIX_EPOCH).TotalSeconds;
    }

    /// <summary>
    /// Seconds since the Unix epoch to a UTC date.
    /// </summary>
    public static DateTime ToDateTime(this long seconds)
    {
        return _UNIX_EPOCH.AddSeconds(seconds);
    }

    #endregion

    #region Bounds and Rect

    /// <summary>
    /// The smallest box holding both.
    /// </summary>
    public static Bounds Union(this Bounds a, Bounds b)
    {
        Bounds result = a;
        result.Encapsulate(b);
        return result;
    }

    /// <summary>
    /// The common part of two boxes (zero-sized at the nearest point when they do not meet).
    /// </summary>
    public static Bounds Intersect(this Bounds a, Bounds b)
    {
        Vector3 min = Vector3.Max(a.min, b.min);
        Vector3 max = Vector3.Max(min, Vector3.Min(a.max, b.max));
        Bounds result = new Bounds();
        result.SetMinMax(min, max);
        return result;
    }

    /// <summary>
    /// What is left of a after cutting b out, on the XY plane, as up to four boxes (left and right
    /// strips of full height, then the bottom and top parts between them). Boxes that do not meet
    /// give a unchanged.
    /// </summary>
    public static Bounds[] Subtract(this Bounds a, Bounds b)
    {
        if (!a.Intersects(b))
        {
            return new Bounds[] { a };
        }

        List<Bounds> result = new List<Bounds>();
        Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
        float left = Mathf.Max(aMin.x, bMin.x);
        float right = Mathf.Min(aMax.x, bMax.x);

        // Only b's inside is cut out: its edges stay in the result (as zero-thick pieces when a
        // reaches them), so generated pieces can be placed edge to edge.
        if (bMin.x >= aMin.x)
            _AddPiece(result, new Vector3(aMin.x, aMin.y, aMin.z), new Vector3(bMin.x, aMax.y, aMax.z));
        if (bMax.x <= aMax.x)
            _AddPiece(result, new Vector3(bMax.x, aMin.y, aMin.z), new Vector3(aMax.x, aMax.y, aMax.z));
        if (bMin.y >= aMin.y)
            _AddPiece(result, new Vector3(left, aMin.y, aMin.z), new Vector3(right, bMin.y, aMax.z));
        if (bMax.y <= aMax.y)
            _AddPiece(result, new Vector3(left, bMax.y, aMin.z), new Vector3(right, aMax.y, aMax.z));

        return result.ToArray();
    }

    private static void _AddPiece(List<Bounds> result, Vector3 min, Vector3 max)
    {
        if (max.x >= min.x && max.y >= min.y)
        {
            Bounds piece = new Bounds();
            piece.SetMinMax(min, max);
            result.Add(piece);
        }
    }

    /// <summary>
    /// Whether the point lies in the rect grown by border.x on the left and right and border.y on
    /// the bottom and top.
    /// </summary>
    public static bool Contains(this Rect rect, Vector3 point, Vector3 border)
    {
        return point.x >= rect.xMin - border.x && point.x <= rect.xMax + border.x &&
               point.y >= rect.yMin - border.y && point.y <= rect.yMax + border.y;
    }

    #endregion
}
