/*
 * Holds what one chunk's generation works on: the caller's random generator and option dictionary,
 * a stack of placed units, and a per-state copy of the stream's prefab groups.
 * SetGenerationPrefabsIndex picks a group and filters it once by ChunkRule, and generationPrefabs
 * then reads the filtered group, so an index must be set before that read. Options are read and
 * written in the caller's dictionary itself, so changes are seen outside the state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class GenerationState
{
    private System.Random _random;
    private GenerationStream _stream;
    private GenerationObject[][] _generationPrefabs;
    private bool[] _isChunkRule;
    private int _generationPrefabsIndex = -1;
    private Dictionary<string, object> _option;

    public Stack<ChunkGenerationUnit> stack;
    public bool isCompleteChunk;
    
    public GenerationState(GenerationStream stream, Dictionary<string, object> option,System.Random rand)
    {
        _stream = stream;
        _random = rand;
        // The clone copies only the outer array; replacing an entry later leaves the stream's
        // groups as they were.
        _generationPrefabs = (GenerationObject[][])stream.generationPrefabs.Clone();
        // One flag per group marks it as already filtered, so ChunkRule runs on each prefab of a
        // group at most once per state.
        _isChunkRule = new bool[stream.generationPrefabs.Length];
        _option = option;
        
        stack = new Stack<ChunkGenerationUnit>();
    }

    public void SetGenerationPrefabsIndex(GenerationState state, int index)
    {
        _generationPrefabsIndex = index;
        ProcessingChunkRule(state);
    }

    public int GetGenerationPrefabsIndex()
    {
        return _generationPrefabsIndex;
    }

    public void ProcessingChunkRule(GenerationState state)
    {
        if (!_isChunkRule[_generationPrefabsIndex])
        {
            // Filters the RarlyRule-filtered list the stream handed in, and writes the result into
            // this state's own copy of the group array.
            _generationPrefabs[_generationPrefabsIndex] = _generationPrefabs[_generationPrefabsIndex].Where(x => x.ChunkRule(state)).ToArray();
            _isChunkRule[_generationPrefabsIndex] = true;
        }
    }

    public T GetOption<T>(string name)
    {
        object value;
        if (_option != null && _option.TryGetValue(name, out value))
        {
            // A stored value of another type throws InvalidCastException on this cast.
            return (T)value;
        }
        return default(T);
    }

    public void SetOption<T>(string name, T value)
    {
        if (_option != null)
        {
            if (_option.ContainsKey(name))
            {
                _option[name] = value;
            }
            else
            {
                _option.Add(name, value);
            }
        }
    }

    public void AddOption(string name,float value)
    {
        if (_option != null)
        {
            object otValue;
            if (_option.TryGetValue(name, out otValue))
            {
                // Unboxing needs the exact type: after AddOption("n", 2f) and AddOption("n", 1.5f)
                // the value is 3.5f, but adding a float to a stored int throws.
                _option[name] = (float)otValue+value;
            }
            else
            {
                _option.Add(name, value);
            }
        }
    }

    public void AddOption(string name, int value)
    {
        if (_option != null)
        {
            object otValue;
            if (_option.TryGetValue(name, out otValue))
            {
                _option[name] = (int)otValue + value;
            }
            else
            {
                _option.Add(name, value);
            }
        }
    }

    public bool IsOption(string name)
    {
        return _option.ContainsKey(name);
    }

    public GenerationStream stream
    {
        get
        {
            return _stream;
        }
    }

	 public System.Random random
    {
        get
        {
            return _random;
        }
    }

    public ChunkSetting chunkSetting
    {
        get
        {
            return stream.setting;
        }
    }

    public GenerationObject[] generationPrefabs
    {
        get
        {
            return _generationPrefabs[_generationPrefabsIndex];
        }
    }

    public ChunkGenerationUnit[] GetResult()
    {
		// In stack order, the unit pushed last comes first.
		return stack.ToArray();
    }
}
