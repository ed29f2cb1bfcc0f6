/*
 * Keeps a 2D region as a list of allowed boxes and changes it with set-like steps: OR appends
 * boxes, AND keeps only their overlaps with given boxes, EXCEPT cuts given boxes out, and STEP
 * snaps boxes to a grid. Boxes are never merged, so overlapping boxes both stay. The delta box
 * fixed at construction is what the one-argument Convert methods shrink or grow a box by.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class GenerationMask
{
    private List<Bounds> _agreeBounds;

    private Bounds _deltaBounds;



    public GenerationMask(Bounds deltaBounds)
    {
        _deltaBounds = deltaBounds;
        _agreeBounds = new List<Bounds>();
    }

    public void OR(GenerationMask mask)
    {
        _AddAgree(mask._agreeBounds.ToArray());
    }

    public void OR(Bounds bounds)
    {
        _AddAgree(bounds);
    }

    public void OR(Bounds[] bounds)
    {
        for(int i=0;i<bounds.Length;i++)
        {
            _AddAgree(bounds[i]);
        }
    }
    
    public void AND(GenerationMask mask)
    {
        AND(mask._agreeBounds.ToArray());
    }

    public void AND(Bounds bounds)
    {
        _AddExtraAgree(bounds);
    }

    /// <summary>
    /// The result is the union of each allowed box's overlap with each given box, so two
    /// overlapping given boxes can yield the same overlap twice.
    /// </summary>
    public void AND(Bounds[] bounds)
    {
        _AddExtraAgree(bounds);
    }
    
    public void EXCEPT(GenerationMask mask)
    {
        EXCEPT(mask._agreeBounds.ToArray());
    }

    public void EXCEPT(Bounds bounds)
    {
        _AddExcept(bounds);
    }

    public void EXCEPT(Bounds[] bounds)
    {
        for (int i = 0; i < bounds.Length; i++)
        {
            _AddExcept(bounds[i]);
        }
    }

    /// <summary>
    /// Moves each min up and each max down to the nearest multiple of step; with step (2,2), min x
    /// 1.2 becomes 2 and max x 4.9 becomes 4. z is set to 0 in both corners.
    /// </summary>
    public void STEP(Vector2 step)
    {
        for (int i = 0; i < _agreeBounds.Count; i++)
        {
            Bounds b = _agreeBounds[i];
            b.SetMinMax(
                new Vector3(Mathf.Ceil(b.min.x / step.x) * step.x, Mathf.Ceil(b.min.y / step.y) * step.y),
                new Vector3(Mathf.Floor(b.max.x / step.x) * step.x, Mathf.Floor(b.max.y / step.y) * step.y)
                );
            _agreeBounds[i] = b;
        }
        // A box narrower than one step, such as x 1.2..1.9, snaps to 2..0; its size goes negative
        // and is removed here.
        NORMALIZE();
    }

    public void NORMALIZE()
    {
        // Zero-size boxes stay, so a box snapped to one grid point is kept.
        _agreeBounds = _agreeBounds.Where(p => p.size.x >= 0 && p.size.y >= 0).ToList();
    }

    public void CLEAR()
    {
        _agreeBounds.Clear();
    }

    public Bounds ConvertToInBounds(Bounds bounds)
    {
        return ConvertToInBounds(bounds, _deltaBounds);
    }

    public Bounds ConvertToOutBounds(Bounds bounds)
    {
        return ConvertToOutBounds(bounds, _deltaBounds);
    }

    public Bounds ConvertToInBounds(Bounds bounds0,Bounds bounds1)
    {
        // Shifts the center by the second box's center and shrinks the size by its size, clamped
        // at 0: size (10,4) with (2,1) gives (8,3), and with (12,1) gives (0,3).
        return new Bounds(bounds0.center - bounds1.center, new Vector3(Mathf.Clamp(bounds0.size.x - bounds1.size.x, 0, float.MaxValue), Mathf.Clamp(bounds0.size.y - bounds1.size.y, 0, float.MaxValue)));
    }

    public Bounds ConvertToOutBounds(Bounds bounds0, Bounds bounds1)
    {
        return new Bounds(bounds0.center - bounds1.center, new Vector3(bounds0.size.x + bounds1.size.x, bounds0.size.y + bounds1.size.y));
    }

    public bool isEmpty
    {
        get
        {
            return _agreeBounds.Count == 0;
        }
    }

    /// <summary>
    /// Returns the live list, so caller edits change the mask; AND and EXCEPT swap in a new list,
    /// leaving older references stale.
    /// </summary>
    public List<Bounds> agreeBounds
    {
        get
        {
            return _agreeBounds;
        }
    }

    private void _AddExtraAgree(Bounds bounds)
    {
        _agreeBounds = _GetExtraAgree(bounds).ToList();
    }

    private void _AddExtraAgree(Bounds[] bounds)
    {
        List<Bounds> all = new List<Bounds>();
        for(int i=0;i<bounds.Length;i++)
        {
            all.AddRange(_GetExtraAgree(bounds[i]));
        }
        _agreeBounds = all;
    }

    private Bounds[] _GetExtraAgree(Bounds bounds)
    {
        List<Bounds> all = new List<Bounds>();
        for (int i = 0; i < _agreeBounds.Count; i++)
        {
            if (_agreeBounds[i].Intersects(bounds))
            {
                all.Add(_agreeBounds[i].Intersect(bounds));
            }
        }
        return all.ToArray();
    }

    private void _AddExcept(Bounds bounds)
    {
        List<Bounds> all = new List<Bounds>();
        for (int i = 0; i < _agreeBounds.Count; i++)
        {
            all.AddRange(_agreeBounds[i].Subtract(bounds));
        }
        _agreeBounds = all;
    }

    private void _AddAgree(Bounds bounds)
    {
        _agreeBounds.Add(bounds);
    }

    private void _AddAgree(Bounds[] bounds)
    {
        _agreeBounds.AddRange(bounds);
    }

    private void _AddAgreeAndExcept(Bounds bounds, Bounds[] boundsExcept)
    {
        List<Bounds> all = new List<Bounds>();
        all.Add(bounds);

        for(int i=0;i<boundsExcept.Length;i++)
        {
            List<Bounds> otherAll = new List<Bounds>();
            for(int j=0;j<all.Count;j++)
            {
                otherAll.AddRange(all[j].Subtract(boundsExcept[i]));
            }
            all = otherAll;
        }
        _agreeBounds.AddRange(all);
    }
}
