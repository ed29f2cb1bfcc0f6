/*
 * Gives each candidate object's placement rule a workspace: a GenerationControl wraps the shared
 * GenerationState and a GenerationMask that starts from the candidate's own bounds. The rule
 * narrows or widens that mask with OR, AND and EXCEPT. It builds the regions for these either from
 * the chunk size (edge strips, lines) or from the units already on the state's stack (their space,
 * inner or outer corners). The rule can also place extra objects at once, queue objects for after
 * itself, set a grid step, attach data or mark the chunk as finished. GenerationManager then reads
 * isValide to accept the candidate, GetPosition for a random point inside the mask, and the
 * recorded extras to push.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class GenerationControl
{
    /// <summary>
    /// Picks which side Get_SpaceChunk builds its strip on; FILL takes the whole chunk instead of a
    /// strip.
    /// </summary>
    public enum Snap { LEFT, RIGHT, UP, DOWN, FILL }
    public enum SnapLine { HORIZONTAL, VERTICAL }

    /// <summary>
    /// Shared by every control made during one chunk's generation; its stack holds the units placed
    /// so far.
    /// </summary>
    GenerationState _state;
    GenerationObject _generationObject;
    /// <summary>
    /// Starts as a mask over the candidate's own bounds; the mask operations below all change this
    /// one mask, so their call order matters.
    /// </summary>
    GenerationMask _generalMask;

    /// <summary>
    /// Zero means GetPosition keeps the raw random point; any other value makes it round to
    /// multiples of this step.
    /// </summary>
    Vector2 _step;

    /// <summary>
    /// Units pushed by AddToGenerate while the rule runs; RollBack pops the same count, and the
    /// manager pushes them again after the main unit if the candidate is accepted.
    /// </summary>
    private List<ChunkGenerationUnit> _addGenerate;
    /// <summary>
    /// Prefabs that are only placed after this object is pushed, one entry per requested copy.
    /// </summary>
    private List<GenerationObject> _afterAddGenerate;
    private object[] _data;
    private bool _isCompleteChunk;

    public static Bounds[] debugBounds;

    public GenerationControl(GenerationState state, GenerationObject generationObject)
    {
        _state = state;
        _generationObject = generationObject;
        // The bounds property reads _generationObject.bounds, so _generationObject must be
        // assigned before this line.
        _generalMask = new GenerationMask(bounds);
        _addGenerate = new List<ChunkGenerationUnit>();
        _afterAddGenerate = new List<GenerationObject>();
    }

    #region API to Generation

    public GenerationMask NewMask()
    {
        return new GenerationMask(bounds);
    }

    public bool IsEmpty()
    {
        // True only when no unit at all has been placed in this chunk yet.
        return _state.stack.Count == 0;
    }

    public bool IsEmpty(Func<GenerationObject, bool> rule)
    {
        // True when no placed unit's object passes the rule, including when the stack is empty.
        return !_state.stack.Any(p => rule(p.obj));
    }

    /// <summary>
    /// Places the named prefab count times right away through the manager's single-prefab path, so
    /// later queries in this rule already see those units. An unknown name or a count of zero or
    /// less places nothing. Each success records the stack's top unit so RollBack can undo it.
    /// </summary>
    public void AddToGenerate(string nameId, int count = 1)
    {
        var prefab = _state.generationPrefabs.Where(x => x.nameId == nameId).FirstOrDefault();

        if (!object.ReferenceEquals(prefab, null))
        {
            for (int i = 0; i < count; i++)
            {
                // A failed attempt is skipped without retry, so fewer than count units may be
                // recorded.
                if (_state.stream.manager.Stack_GenerateSomeOne(_state, prefab))
                {
                    _addGenerate.Add(_state.stack.Peek());
                }
            }
        }
    }

    /// <summary>
    /// Only records the prefab here; nothing is checked now, and the manager tries to place each
    /// copy after this control's own unit has been pushed. Unknown names are ignored.
    /// </summary>
    public void AfterAddToGenerate(string nameId, int count = 1)
    {
        var prefab = _state.generationPrefabs.FirstOrDefault(p => p.nameId == nameId);
        if (!object.ReferenceEquals(prefab, null))
        {
            for (int i = 0; i < count; i++)
            {
                _afterAddGenerate.Add(prefab);
            }
        }
    }

    /// <summary>
    /// Получить пространство под чанк в определённой стороне
    /// </summary>
    /// <param name="snap">Сторона добавления чанка</param>
    /// <param name="thickness">Расширение пространства в толщину</param>
    /// <param name="length">Расширение пространства в длину</param>
    public Bounds Get_SpaceChunk(Snap snap, float thickness = 0f, float length = 0f)
    {
        // A zero delta keeps the strip on the chunk's own centre lines.
        return Get_SpaceChunk(snap, thickness, length, Vector2.zero);
    }

    /// <summary>
    /// Получить пространство под чанк в определённой стороне
    /// </summary>
    /// <param name="snap">Сторона добавления чанка</param>
    /// <param name="thickness">Расширение пространства в толщину</param>
    /// <param name="length">Расширение пространства в длину</param>
    public Bounds Get_SpaceChunk(Snap snap, float thickness, float length, Vector2 delta)
    {
        // Chunk coordinates are centred on the origin, so an edge lies at half the chunk size.
        // Example for LEFT with optChunkSize.x 20, object width 2 and thickness 0: the centre x is
        // (-20 + 2) / 2 = -9 and the width is 2, giving a strip from -10 to -8 along the left
        // edge. Its height is the chunk height plus length.
        var chunkBounds = new Bounds();
        switch (snap)
        {
            case Snap.LEFT:
                chunkBounds = new Bounds(new Vector3((-optChunkSize.x + this.bounds.size.x + thickness) / 2f + delta.x, delta.y, 0f), new Vector3(this.bounds.size.x + thickness, optChunkSize.y + length));
                break;
            case Snap.RIGHT:
                chunkBounds = new Bounds(new Vector3((optChunkSize.x - this.bounds.size.x - thickness) / 2f + delta.x, delta.y, 0f), new Vector3(this.bounds.size.x + thickness, optChunkSize.y + length));
                break;
            case Snap.UP:
                chunkBounds = new Bounds(new Vector3(delta.x, (optChunkSize.y - this.bounds.size.y - thickness) / 2f + delta.y, 0f), new Vector3(optChunkSize.x + length, this.bounds.size.y + thickness));
                break;
            case Snap.DOWN:
                chunkBounds = new Bounds(new Vector3(delta.x, (-optChunkSize.y + this.bounds.size.y + thickness) / 2f + delta.y, 0f), new Vector3(optChunkSize.x + length, this.bounds.size.y + thickness));
                break;
            case Snap.FILL:
                // Covers the whole chunk, grown by thickness in x and length in y.
                chunkBounds = new Bounds(Vector3.zero, optChunkSize + new Vector3(thickness, length));
                break;
        }
        return _generalMask.ConvertToInBounds(chunkBounds);
    }

    /// <summary>
    /// Получить пространство линий
    /// </summary>
    /// <param name="position01">0 - левый или нижний 1 - правый или верхний, середина по умолчанию - 0.5f</param>
    public Bounds Get_SnapLineChunk(SnapLine snap, float position01)
    {
        var chunkBounds = new Bounds();
        switch (snap)
        {
            case SnapLine.HORIZONTAL:
                // Position01 moves the strip's centre between the lowest and highest place where
                // the object still fits. With optChunkSize.y 20 and object height 2, 0 gives y -9,
                // 0.5 gives 0 and 1 gives 9.
                chunkBounds = new Bounds(new Vector3(0, Mathf.Lerp(-optChunkSize.y + this.bounds.size.y, optChunkSize.y - this.bounds.size.y, position01) / 2f), new Vector3(optChunkSize.x, this.bounds.size.y));
                break;
            case SnapLine.VERTICAL:
                chunkBounds = new Bounds(new Vector3(Mathf.Lerp(-optChunkSize.x + this.bounds.size.x, optChunkSize.x - this.bounds.size.x, position01) / 2f, 0), new Vector3(this.bounds.size.x, optChunkSize.y));
                break;
        }
        return _generalMask.ConvertToInBounds(chunkBounds);
    }

    /// <summary>
    /// Пространства которые находятся за пределами пространства всех предметов		
    /// </summary>
    public Bounds[] Get_OutContains(Bounds bounds)
    {
        // The given box is taken relative to the candidate's bounds centre, so both overloads and
        // all the corner queries below shift it the same way before using it.
        bounds = new Bounds(bounds.center + _generationObject.bounds.center, bounds.size);
        // One result per stack unit, in the stack's enumeration order, with no rule filter.
        int i = 0; var result = new Bounds[_state.stack.Count];
        foreach (var unit in _state.stack)
        {
            result[i] = _generalMask.ConvertToOutBounds(unit.globalBounds, bounds);
            i++;
        }
        return result;
    }

    /// <summary>
    /// Same as the overload above but only for units whose object passes the rule, so the array can
    /// be shorter than the stack.
    /// </summary>
    public Bounds[] Get_OutContains(Func<GenerationObject, bool> rule, Bounds bounds)
    {
        bounds = new Bounds(bounds.center + _generationObject.bounds.center, bounds.size);
        var result = new List<Bounds>();
        foreach (var unit in _state.stack)
        {
            if (rule(unit.obj))
            {
                result.Add(_generalMask.ConvertToOutBounds(unit.globalBounds, bounds));
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Пространства находятся строго внутри пространства всех предметов		
    /// </summary>
    public Bounds[] Get_InContains(Bounds bounds)
    {
        bounds = new Bounds(bounds.center + _generationObject.bounds.center, bounds.size);
        int i = 0; var result = new Bounds[_state.stack.Count];
        foreach (var unit in _state.stack)
        {
            result[i] = _generalMask.ConvertToInBounds(unit.globalBounds, bounds);
            i++;
        }
        return result;
    }

    /// <summary>
    /// Returns at most one box, for the first unit in enumeration order that passes the rule, or an
    /// empty array when none does.
    /// </summary>
    public Bounds[] Get_OutContainsLastOnly(Func<GenerationObject, bool> rule, Bounds bounds)
    {
        bounds = new Bounds(bounds.center + _generationObject.bounds.center, bounds.size);
        // Newest first, as in Get_InContainsLastOnly.
        foreach (var unit in _state.stack)
        {
            if (rule(unit.obj))
            {
                return new Bounds[] { _generalMask.ConvertToOutBounds(unit.globalBounds, bounds) };
            }
        }
        return new Bounds[0];
    }

    /// <summary>
    /// Inner counterpart of Get_OutContainsLastOnly: same search, but it uses ConvertToInBounds on
    /// the unit found.
    /// </summary>
    public Bounds[] Get_InContainsLastOnly(Func<GenerationObject, bool> rule, Bounds bounds)
    {
        bounds = new Bounds(bounds.center + _generationObject.bounds.center, bounds.size);
        foreach (var unit in _state.stack)
        {
            if (rule(unit.obj))
            {
                return new Bounds[] { _generalMask.ConvertToInBounds(unit.globalBounds, bounds) };
            }
        }
        return new Bounds[0];
    }

    /// <summary>
    /// Filtered form of Get_InContains; units rejected by the rule add nothing.
    /// </summary>
    public Bounds[] Get_InContains(Func<GenerationObject, bool> rule, Bounds bounds)
    {
        bounds = new Bounds(bounds.center + _generationObject.bounds.center, bounds.size);
        var result = new List<Bounds>();
        foreach (var unit in _state.stack)
        {
            if (rule(unit.obj))
            {
                result.Add(_generalMask.ConvertToInBounds(unit.globalBounds, bounds));
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Пространства которые находятся за пределами пространства всех предметов		
    /// </summary>
    public Bounds[] Get_OutCornerContains(Bounds bounds)
    {
        bounds = new Bounds(bounds.center + _generationObject.bounds.center, bounds.size);
        // Four boxes per unit, so the array holds four times the stack count.
        int i = 0; var result = new Bounds[_state.stack.Count * 4];
        foreach (var unit in _state.stack)
        {
            var localBounds = _generalMask.ConvertToInBounds(unit.globalBounds, bounds);
            // Each box has the query's size and sits diagonally off one corner of the unit's
            // converted bounds, touching it. The order is bottom-left, top-left, bottom-right,
            // top-right. Example: converted bounds from (0,0) to (4,2) with a 2 by 2 box give
            // centres (-1,-1), (-1,3), (5,-1) and (5,3).
            result[i] = new Bounds(new Vector3(localBounds.min.x - bounds.extents.x, localBounds.min.y - bounds.extents.y), new Vector3(bounds.size.x, bounds.size.y));
            result[i + 1] = new Bounds(new Vector3(localBounds.min.x - bounds.extents.x, localBounds.max.y + bounds.extents.y), new Vector3(bounds.size.x, bounds.size.y));
            result[i + 2] = new Bounds(new Vector3(localBounds.max.x + bounds.extents.x, localBounds.min.y - bounds.extents.y), new Vector3(bounds.size.x, bounds.size.y));
            result[i + 3] = new Bounds(new Vector3(localBounds.max.x + bounds.extents.x, localBounds.max.y + bounds.extents.y), new Vector3(bounds.size.x, bounds.size.y));
            i += 4;
        }
        return result;
    }

    /// <summary>
    /// Filtered form of the four diagonal corner boxes, in the same corner order per accepted unit.
    /// </summary>
    public Bounds[] Get_OutCornerContains(Func<GenerationObject, bool> rule, Bounds bounds)
    {
        bounds = new Bounds(bounds.center + _generationObject.bounds.center, bounds.size);
        var result = new List<Bounds>();
        foreach (var unit in _state.stack)
        {
            if (rule(unit.obj))
            {
                var localBounds = _generalMask.ConvertToInBounds(unit.globalBounds, bounds);
                result.Add(new Bounds(new Vector3(localBounds.min.x - bounds.extents.x, localBounds.min.y - bounds.extents.y), new Vector3(bounds.size.x, bounds.size.y)));
                result.Add(new Bounds(new Vector3(localBounds.min.x - bounds.extents.x, localBounds.max.y + bounds.extents.y), new Vector3(bounds.size.x, bounds.size.y)));
                result.Add(new Bounds(new Vector3(localBounds.max.x + bounds.extents.x, localBounds.min.y - bounds.extents.y), new Vector3(bounds.size.x, bounds.size.y)));
                result.Add(new Bounds(new Vector3(localBounds.max.x + bounds.extents.x, localBounds.max.y + bounds.extents.y), new Vector3(bounds.size.x, bounds.size.y)));
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Keeps only the box off the upper-right corner, centred at max plus the query's extents.
    /// </summary>
    public Bounds[] Get_OutCornerUpRightContains(Func<GenerationObject, bool> rule, Bounds bounds)
    {
        bounds = new Bounds(bounds.center + _generationObject.bounds.center, bounds.size);
        var result = new List<Bounds>();
        foreach (var unit in _state.stack)
        {
            if (rule(unit.obj))
            {
                var localBounds = _generalMask.ConvertToInBounds(unit.globalBounds, bounds);
                result.Add(new Bounds(new Vector3(localBounds.max.x + bounds.extents.x, localBounds.max.y + bounds.extents.y), new Vector3(bounds.size.x, bounds.size.y)));
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Upper-right corner box for the first unit in enumeration order that passes the rule only; an
    /// empty array when none does.
    /// </summary>
    public Bounds[] Get_OutCornerUpRightContainsLastOnly(Func<GenerationObject, bool> rule, Bounds bounds)
    {
        bounds = new Bounds(bounds.center + _generationObject.bounds.center, bounds.size);
        foreach (var unit in _state.stack)
        {
            if (rule(unit.obj))
            {
                var localBounds = _generalMask.ConvertToInBounds(unit.globalBounds, bounds);
                return new Bounds[] { new Bounds(new Vector3(localBounds.max.x + bounds.extents.x, localBounds.max.y + bounds.extents.y), new Vector3(bounds.size.x, bounds.size.y)) };
            }
        }
        return new Bounds[0];
    }

    /// <summary>
    /// Zero-size boxes at the upper-right corner point itself, not offset outward.
    /// </summary>
    public Bounds[] Get_InCornerUpRightContains(Func<GenerationObject, bool> rule, Bounds bounds)
    {
        bounds = new Bounds(bounds.center + _generationObject.bounds.center, bounds.size);
        var result = new List<Bounds>();
        foreach (var unit in _state.stack)
        {
            if (rule(unit.obj))
            {
                var localBounds = _generalMask.ConvertToInBounds(unit.globalBounds, bounds);
                result.Add(new Bounds(new Vector3(localBounds.max.x, localBounds.max.y), Vector3.zero));
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Пространства находятся строго внутри пространства всех предметов		
    /// </summary>
    public Bounds[] Get_InCornerContains(Bounds bounds)
    {
        bounds = new Bounds(bounds.center + _generationObject.bounds.center, bounds.size);
        // Zero-size boxes at each unit's four corner points, in the same bottom-left, top-left,
        // bottom-right, top-right order as the outer corner query.
        int i = 0; var result = new Bounds[_state.stack.Count * 4];
        foreach (var unit in _state.stack)
        {
            var localBounds = _generalMask.ConvertToInBounds(unit.globalBounds, bounds);
            result[i] = new Bounds(new Vector3(localBounds.min.x, localBounds.min.y), Vector3.zero);
            result[i + 1] = new Bounds(new Vector3(localBounds.min.x, localBounds.max.y), Vector3.zero);
            result[i + 2] = new Bounds(new Vector3(localBounds.max.x, localBounds.min.y), Vector3.zero);
            result[i + 3] = new Bounds(new Vector3(localBounds.max.x, localBounds.max.y), Vector3.zero);
            i += 4;
        }
        return result;
    }

    public Bounds[] Get_InCornerContains(Func<GenerationObject, bool> rule, Bounds bounds)
    {
        bounds = new Bounds(bounds.center + _generationObject.bounds.center, bounds.size);
        var result = new List<Bounds>();
        foreach (var unit in _state.stack)
        {
            if (rule(unit.obj))
            {
                var localBounds = _generalMask.ConvertToInBounds(unit.globalBounds, bounds);
                result.Add(new Bounds(new Vector3(localBounds.min.x, localBounds.min.y), Vector3.zero));
                result.Add(new Bounds(new Vector3(localBounds.min.x, localBounds.max.y), Vector3.zero));
                result.Add(new Bounds(new Vector3(localBounds.max.x, localBounds.min.y), Vector3.zero));
                result.Add(new Bounds(new Vector3(localBounds.max.x, localBounds.max.y), Vector3.zero));
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Пространства всех объектов		
    /// </summary>
    public Bounds[] Get_FullSpace(Func<GenerationObject, bool> rule)
    {
        var result = new List<Bounds>();
        foreach (var unit in _state.stack)
        {
            if (rule(unit.obj))
            {
                result.Add(_generalMask.ConvertToOutBounds(unit.globalBounds));
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Пространства всех объектов		
    /// </summary>
    public Bounds[] Get_FullSpace()
    {
        // One entry per stack unit, whatever the object.
        int i = 0; var result = new Bounds[_state.stack.Count];
        foreach (var unit in _state.stack)
        {
            result[i] = _generalMask.ConvertToOutBounds(unit.globalBounds);
            i++;
        }
        return result;
    }

    /// <summary>
    /// Размещаем в области
    /// </summary>
    public void OR(Bounds bounds)
    {
        _generalMask.OR(bounds);
    }

    /// <summary>
    /// Размещаем в области
    /// </summary>
    public void OR(Bounds[] bounds)
    {
        _generalMask.OR(bounds);
    }

    /// <summary>
    /// Размещаем в области
    /// </summary>
    public void AND(Bounds bounds)
    {
        _generalMask.AND(bounds);
    }

    /// <summary>
    /// Размещаем в области
    /// </summary>
    public void AND(Bounds[] bounds)
    {
        _generalMask.AND(bounds);
    }

    /// <summary>
    /// Размещенить в области кроме этой
    /// </summary>
    public void EXCEPT(Bounds bounds)
    {
        _generalMask.EXCEPT(bounds);
    }

    /// <summary>
    /// Размещенить в области кроме этой
    /// </summary>
    public void EXCEPT(Bounds[] bounds)
    {
        _generalMask.EXCEPT(bounds);
    }

    public void NORMALIZE()
    {
        _generalMask.NORMALIZE();
    }

    public void TRY_STEP()
    {
        // Default step of one unit on both axes, used only for rounding in GetPosition.
        TRY_STEP(Vector2.one, false);
    }

    public void TRY_STEP(Vector2 step, bool isRequiere)
    {
        // When required, the step is applied to the mask at once and the stored step is cleared,
        // so GetPosition does not round the point a second time.
        if (isRequiere)
        {
            this._generalMask.STEP(step);
            this._step = Vector2.zero;
        }
        else
        {
            this._step = step;
        }
    }

    /// <summary>
    /// Удаляем всё расположения
    /// </summary>
    public void FALSE()
    {
        // Leaves the mask empty, so isValide becomes false unless a later OR adds space again.
        _generalMask.CLEAR();
    }

    public bool IsOption(string key)
    {
        return _state.IsOption(key);
    }

    public T GetOption<T>(string key)
    {
        return _state.GetOption<T>(key);
    }

    public T GetOption<T>(string key, T defaultValue)
    {
        // Checks IsOption first, so a missing key returns defaultValue instead of going through
        // GetOption.
        return _state.IsOption(key) ? _state.GetOption<T>(key) : defaultValue;
    }

    /// <summary>
    /// The object placed by this control is the last one of its chunk.
    /// </summary>
    public void CompleteChunk()
    {
        // The manager ORs this into the state when the object is pushed, and the state machine
        // then stops adding objects to the chunk.
        _isCompleteChunk = true;
    }

    /// <summary>
    /// Data the placed object gets after its id and difficulty in OnSpawnData.
    /// </summary>
    public void SetData(object[] data)
    {
        _data = data;
    }

    #endregion API to Generation

    #region Functional

    /// <summary>
    /// Получить позицию объекта с учётом рандома и шага
    /// </summary>
    public Vector3 GetPosition()
    {
        // Only meaningful after isValide has passed; the manager calls it only on controls that
        // did. One allowed area is drawn with equal odds, then a point is drawn inside it.
        var area = _generalMask.agreeBounds[_state.random.Next(_generalMask.agreeBounds.Count)];
        var result = new Vector3(
                            _state.random.Range(area.min.x, area.max.x),
                            _state.random.Range(area.min.y, area.max.y),
                            0f);
        if (_step != Vector2.zero)
        {
            // Rounds to the nearest multiple of the step, then clamps back into the area, because
            // rounding can leave it. Example: step 1 and area x from 0.3 to 2.7; a draw of 2.6
            // rounds to 3 and is clamped to 2.7.
            result = new Vector3(
                            Mathf.Clamp(Mathf.Round(result.x / _step.x) * _step.x, area.min.x, area.max.x),
                            Mathf.Clamp(Mathf.Round(result.y / _step.y) * _step.y, area.min.y, area.max.y),
                            0f);
        }

        return result;
    }

    public List<ChunkGenerationUnit> GetAddativeObject() { return _addGenerate; }

    public List<GenerationObject> GetAfterAddativeObject() { return _afterAddGenerate; }

    public object[] data { get { return _data; } }

    public bool isCompleteChunk { get { return _isCompleteChunk; } }

    /// <summary>
    /// Pops one stack entry for each unit AddToGenerate recorded, so the stack size returns to what
    /// it was before those placements. The recorded list itself is kept for re-pushing.
    /// </summary>
    public void RollBack()
    {
        int i = _addGenerate.Count;
        while (i-- > 0)
        {
            _state.stream.manager.Stack_BackOne(_state);
        }
    }

    #endregion Functional

    #region STATE

    public System.Random random { get { return _state.random; } }

    /// <summary>
    /// Есть ли область для добавлении объекта
    /// </summary>
    public bool isValide { get { return !_generalMask.isEmpty; } }

    public GenerationObject generationObject { get { return _generationObject; } }

    /// <summary>
    /// The candidate object's own bounds; the mask, the edge strips and the query offsets are all
    /// sized from it.
    /// </summary>
    public Bounds bounds { get { return _generationObject.bounds; } }

    public GenerationState state { get { return _state; } }

    public GenerationStream stream { get { return _state.stream; } }

    /// <summary>
    /// The stream's optimal chunk size widened to a Vector3, used as the full chunk extent in the
    /// strip and line builders.
    /// </summary>
    public Vector3 optChunkSize { get { return _state.chunkSetting.optChunkSize.To3(); } }

    #endregion STATE
}

/// <summary>
/// Unity-style ranges on the generation's System.Random: the int form excludes max, the float
/// form includes both ends.
/// </summary>
public static class GenerationRandomExtension
{
    public static int Range(this System.Random random, int min, int max)
    {
        // Returns min when max is not greater, since System.Random.Next throws when min exceeds
        // max. Example: Range(5, 5) is 5 without a draw.
        return max > min ? random.Next(min, max) : min;
    }

    public static float Range(this System.Random random, float min, float max)
    {
        // Scales a NextDouble draw into the span; with min 2, max 5 and a draw of 0.5 the result
        // is 3.5.
        return min + (float)random.NextDouble() * (max - min);
    }
}
