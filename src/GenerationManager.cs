/*
 * Builds a chunk's plan one object at a time on a shared GenerationState stack.
 * GenerationManagerStateMachine repeats a step until the chunk is flagged complete, the stack
 * holds objectPerChunk units, or nothing can be placed. Each step filters the stream's prefabs by
 * chance and PureRule, draws one by weight and runs its ComplexRule through a GenerationControl. A
 * rejected candidate is dropped and another is drawn; an accepted one is pushed at a random
 * allowed position with its extra units, then its queued objects are placed. GetSpawnData and
 * SendMessageToCustomObject hand spawned objects an id, difficulty and their own data through
 * OnSpawnData.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GenerationManager : MonoBehaviourExtension
{
    public static readonly string FLAG_RANDOM = "random";

    private GenerationStream[] _streams;
    private System.Random _randomDefault;
    private short _customId;

    private void OnAwake()
    {
        _streams = GetComponentsInChildren<GenerationStream>();
        // Unseeded generator shared by every chunk that does not bring its own.
        _randomDefault = new System.Random();
    }

    public void RefreshRarlyRule()
    {
        foreach (var stream in _streams)
        {
            stream.RefreshRarlyRule();
        }
    }

    public GenerationStream GetStream(string name)
    {
        return _streams.Where(p => p.name == name).FirstOrDefault();
    }

    public GenerationManagerStateMachine GetStateGenerateChunk(GenerationStream stream, Dictionary<string, object> option)
    {
        // Without options, or without a FLAG_RANDOM entry, the shared default generator is used.
        // Otherwise the stored System.Random is used, so a seeded generator repeats the same draws
        // for the same call sequence.
        System.Random random = _randomDefault;
        if (option != null)
        {
            object tryGetRandom;
            if (!option.TryGetValue(FLAG_RANDOM, out tryGetRandom))
            {
                random = _randomDefault;
            }
            else
            {
                random = tryGetRandom as System.Random;
            }
        }

        var stackGenerations = new GenerationManagerStateMachine(this, new GenerationState(stream, option, random));

        return stackGenerations;
    }

    public ChunkGeneration GenerateChunk(GenerationStream stream, Dictionary<string, object> option)
    {
        return GetStateGenerateChunk(stream, option).Complete();
    }

    public bool Stack_GenerateSomeOne(GenerationState state, GenerationObject obj)
    {
        // Single-prefab path for AddToGenerate and queued objects: only PureRule is checked here,
        // not chance.
        return Stack_PutSome(state, ProcessingPureRule(obj));
    }

    public bool Stack_GenerateSomeOne(GenerationState state)
    {
        // Lets the stream act on the state before the prefab list is filtered.
        state.stream.GenerateSomeOne(state);
        var generations = ProcessingPureRule(state.generationPrefabs);
        return Stack_PutSome(state, generations);
    }

    private bool Stack_PutSome(GenerationState state, List<GenerationObject> generations)
    {
        while (generations.Count > 0)
        {
            // A draw weighted by chance; a candidate whose ComplexRule leaves no space is removed,
            // every copy of it, and the draw repeats until one fits or the list is empty.
            GenerationObject generationCandidate = _GetRandomElement(generations, state.random);
            var control = ProcessingCheckComplex(state, generationCandidate);
            if (control != null)
            {
                Stack_GenerateOne(state, control);
                return true;
            }
            else
            {
                generations.RemoveAll(p => object.ReferenceEquals(p, generationCandidate));
            }
        }
        return false;
    }

    private List<GenerationObject> ProcessingPureRule(GenerationObject generationPrefab)
    {
        if (generationPrefab.PureRule())
        {
            return new GenerationObject[] { generationPrefab }.ToList();
        }
        return new List<GenerationObject> { };
    }

    private List<GenerationObject> ProcessingPureRule(GenerationObject[] generationPrefabs)
    {
        // Prefabs with zero or negative chance are dropped here, so they can only enter the chunk
        // through the single-prefab path.
        return generationPrefabs
            .Where(p => p.chance > 0 && p.PureRule())
            .ToList();
    }

    private List<GenerationControl> ProcessingCheckComplex(GenerationState state, IEnumerable<GenerationObject> generationCandidates)
    {
        var options = new List<GenerationControl>();
        foreach (var candidate in generationCandidates)
        {
            var control = CheckComplex(state, candidate);
            if (control.isValide)
            {
                options.Add(control);
            }
            // Each candidate's extra units are popped again so the next candidate is checked
            // against the same stack.
            control.RollBack();
        }
        return options;
    }

    private GenerationControl ProcessingCheckComplex(GenerationState state, GenerationObject generationCandidate)
    {
        var control = CheckComplex(state, generationCandidate);
        if (control.isValide)
        {
            // Rolled back in both branches so a check leaves the stack unchanged;
            // Stack_GenerateOne pushes the recorded extras again for an accepted control.
            control.RollBack();
            return control;
        }
        else
        {
            control.RollBack();
            return null;
        }
    }

    private GenerationControl CheckComplex(GenerationState state, GenerationObject generationCandidate)
    {
        var control = new GenerationControl(state, generationCandidate);
        generationCandidate.ComplexRule(control);
        return control;
    }

    private void Stack_GenerateOne(GenerationState state, GenerationControl control)
    {
        // Runs before the push so data set through SetData is copied into the unit.
        control.generationObject.ConfigureData(control);
        state.stack.Push(new ChunkGenerationUnit(control.generationObject, control.GetPosition()) { data = control.data });
        // Stays set once any object marks its chunk complete.
        state.isCompleteChunk |= control.isCompleteChunk;
        // Extras go on top of the main unit, in the order they were first placed.
        foreach (var addObject in control.GetAddativeObject())
        {
            state.stack.Push(addObject);
        }
        foreach (var generationObject in control.GetAfterAddativeObject())
        {
            // Each queued object is tried once through the single-prefab path; a failure is
            // ignored.
            Stack_GenerateSomeOne(state, generationObject);
        }
        control.generationObject.PutToPlanGeneration(state);
    }

    /// <summary>
    /// Places an object outside the chunks (a monster of an attack) and gives it its spawn data.
    /// </summary>
    public GameObject CreateCustom(GameObject prefab, Vector3 position, object[] data)
    {
        GameObject go = Reference.poolObject.Spawn(prefab, position);
        SendMessageToCustomObject(go, GetSpawnData(data));
        return go;
    }

    /// <summary>
    /// Spawn data of a placed object: [0] short id, [1] float difficulty, [2] byte reserved, then
    /// the object's own data (e.g. [3] the attack command).
    /// </summary>
    public object[] GetSpawnData(object[] data)
    {
        // The mask keeps the id non-negative: after 32767 the next value is 32768 & 32767 = 0.
        _customId = (short)((_customId + 1) & short.MaxValue);
        // Difficulty falls back to 1 when no level is set; the reserved byte is always 0, so own
        // data starts at index 3.
        var head = new object[] { _customId, Reference.level != null ? Reference.level.difficultFactor : 1f, (byte)0 };
        return data == null ? head : head.Concat(data).ToArray();
    }

    /// <summary>
    /// Calls OnSpawnData on the object's behaviours, also while its chunk is still hidden (a message
    /// would not reach an inactive object).
    /// </summary>
    public void SendMessageToCustomObject(GameObject go, object[] data)
    {
        foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
        {
            // Looks up OnSpawnData by name on each behaviour, public or not, and passes the whole
            // array as its single argument; behaviours without it are skipped.
            var method = behaviour.GetType().GetMethod("OnSpawnData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (method != null) method.Invoke(behaviour, new object[] { data });
        }
    }

    public void Stack_BackOne(GenerationState state)
    {
        state.stack.Pop();
    }

    private GenerationObject _GetRandomElement(List<GenerationObject> objects, System.Random random)
    {
        if (objects.Count > 1)
        {
            // Draws r in [0, total chance) and returns the first object whose running sum exceeds
            // r. Example: chances 1 and 3 give a total of 4; r = 2.5 skips the first (sum 1) and
            // picks the second (sum 4).
            float allWeghts = (float)random.NextDouble() * objects.Sum(x => x.chance);
            float weghtsum = 0;
            foreach (var Object in objects)
            {
                weghtsum += Object.chance;
                if (weghtsum > allWeghts)
                {
                    return Object;
                }
            }
        }
        else if (objects.Count > 0)
        {
            // A single candidate is returned without using the generator, so it does not advance a
            // seeded sequence.
            return objects[0];
        }
        return null;
    }
}

public class GenerationManagerStateMachine
{
    GenerationManager _manager;
    GenerationState _state;
    ChunkGeneration? _result;
    private int _countMax;

    public GenerationManagerStateMachine(GenerationManager manager, GenerationState state)
    {
        _manager = manager;
        _state = state;
        // The cap counts every unit on the stack, extras included.
        _countMax = _state.stream.setting.objectPerChunk;
    }

    /// <summary>
    /// Advances one placement per call. It returns true only on the call that finishes the chunk,
    /// after building the result and notifying the stream, and false on every call before or after
    /// that.
    /// </summary>
    public bool Tick()
    {
        if (!_result.HasValue && !_Tick())
        {
            _result = new ChunkGeneration
            {
                units = _state.GetResult()
            };
            _state.stream.ReadyForCreateChunk(_state);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs the remaining steps at once; calling it again after finishing returns the stored result
    /// without notifying the stream a second time.
    /// </summary>
    public ChunkGeneration Complete()
    {
        if (!_result.HasValue)
        {
            while (_Tick()) { }

            _result = new ChunkGeneration
            {
                units = _state.GetResult()
            };
            _state.stream.ReadyForCreateChunk(_state);
        }
        return _result.Value;
    }

    /// <summary>
    /// Builds the result without calling ReadyForCreateChunk; CompleteFinish must be called
    /// afterwards for the stream to be told.
    /// </summary>
    public ChunkGeneration CompleteWithoutFinish()
    {
        if (!_result.HasValue)
        {
            while (_Tick()) { }

            _result = new ChunkGeneration
            {
                units = _state.GetResult()
            };
        }
        return _result.Value;
    }

    public void CompleteFinish()
    {
        _state.stream.ReadyForCreateChunk(_state);
    }

    public ChunkGeneration GetResult()
    {
        // Reading Value before the chunk is finished throws InvalidOperationException; check
        // isComplete first.
        return _result.Value;
    }

    public bool isComplete { get { return _result.HasValue; } }

    private bool _Tick()
    {
        // Short-circuits, so no placement is tried once the chunk is flagged complete or the cap
        // is reached.
        return !_state.isCompleteChunk && _state.stack.Count < _countMax && _manager.Stack_GenerateSomeOne(_state);
    }
}
