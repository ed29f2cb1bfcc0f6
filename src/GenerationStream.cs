/*
 * Streams chunks of generated objects along the x axis as the camera moves. Update runs
 * _TickCreate, which asks the manager for a new chunk layout when the newest chunk's right edge
 * comes within CREATE_ADD_BOUND of the camera's right edge, and then _TickClear, which despawns
 * the oldest chunk once its render bounds fall left of the camera. A chunk is built through
 * GenerationStreamStateMachine, which spawns units into a hidden Chunk and then activates,
 * positions and links it at the front of _chunks. _chunks therefore holds the newest chunk at
 * First and the oldest at Last. Virtual hooks let subclasses change options, positioning and
 * depth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class GenerationStream : MonoBehaviour
{
    /// <summary>
    /// Margin in world units past the camera's right edge. For example, with camera x 0 and width
    /// 20, a new chunk is requested while the newest chunk's max.x is below 70.
    /// </summary>
    private const float CREATE_ADD_BOUND = 50;

    /// <summary>
    /// Drives the building of one Chunk. Tick spawns one unit per call and runs _PostComplete once
    /// the chunk is complete, while Complete finishes every remaining unit in a single call.
    /// </summary>
    public class GenerationStreamStateMachine
    {
        private GenerationStream _stream;
        private Chunk _chunk;
        /// <summary>
        /// Stays true until _PostComplete runs, so the chunk is positioned and added to _chunks
        /// only once, even if Tick or Complete is called again.
        /// </summary>
        private bool _isNeedCallFinishFunction = true;

        public GenerationStreamStateMachine(ChunkGeneration chunkGeneration, GenerationStream stream)
        {
            _stream = stream;
            _chunk = new Chunk(chunkGeneration,stream.setting.containerPrefab,stream);
            // Kept inactive while it is partly built, so a half-filled chunk is never shown;
            // _PostComplete activates it.
            _chunk.container.gameObject.SetActive(false);
        }

        /// <summary>
        /// Ticks every remaining unit synchronously in this frame. With zero units, isComplete is
        /// already true and only the finishing step runs.
        /// </summary>
        public void Complete()
        {
            if (!isComplete)
            {
                while (!isComplete)
                {
                    _chunk.Tick();
                }
            }
            if (_isNeedCallFinishFunction)
            {
                _PostComplete();
            }
        }

        public void Tick()
        {
            if (!isComplete)
            {
                _chunk.Tick();
            }
            if(_isNeedCallFinishFunction && isComplete)
            {
                _PostComplete();
            }
        }

        /// <summary>
        /// Advances the build but never finishes it. The chunk stays hidden and out of _chunks
        /// until Tick or Complete is called later.
        /// </summary>
        public void TickWithoutFinished()
        {
            if (!isComplete)
            {
                _chunk.Tick();
            }
        }

        /// <summary>
        /// The order matters here. PositionableChunk reads _chunks.First as the previous chunk, so
        /// it must run before AddFirst. The z value is applied after positioning, and
        /// PostCreateChunk sees the chunk already in the list.
        /// </summary>
        private void _PostComplete()
        {
            _isNeedCallFinishFunction = false;
            _chunk.container.gameObject.SetActive(true);
            _stream.PositionableChunk(_chunk);
            // Replaces only z, keeping the x and y set by PositionableChunk, with the subclass
            // depth plus the setting offset.
            _chunk.container.localPosition = _chunk.container.localPosition.SetZ(_stream.GetDeep(_chunk) + _stream.setting.deep);

            foreach (GenerationObject obj in _chunk.objects)
            {
                obj.PostProcessing(_stream);
            }
            _stream._chunks.AddFirst(_chunk);
            _stream.PostCreateChunk(_chunk);
        }

        public bool isComplete
        {
            get
            {
                return _chunk.isComplete;
            }
        }

        public float complete01
        {
            get
            {
                return _chunk.complete01;
            }
        }
    }

    /// <summary>
    /// One spawned group of generation objects under a pooled container. It tracks the union
    /// bounds, the render bounds, the connect bounds used to butt against neighbours, and the range
    /// of z values of its objects.
    /// </summary>
    protected class Chunk
    {
        public Bounds bounds;
        public Bounds renderBounds;
        /// <summary>
        /// Unions only the objects accepted by ProcessingConnectBounds. PositionableChunk uses it
        /// to place chunks edge to edge.
        /// </summary>
        public Bounds connectBounds;
        public Transform container;
        public List<GenerationObject> objects;
        /// <summary>
        /// These start at the opposite extremes, so the first object's z becomes both the min and
        /// the max.
        /// </summary>
        public float deepMin;
        public float deepMax;
        public ChunkGeneration chunkGeneration;
        public GenerationStream stream;

        /// <summary>
        /// Index of the next unit to spawn; it equals units.Length when the chunk is done.
        /// _clearCounter is the next object for TickDespawn to release.
        /// </summary>
        public int _buildCounter;
        public int _clearCounter;

        public Chunk(ChunkGeneration chunkGeneration,PoolObject poolContainer, GenerationStream stream)
        {
            objects = new List<GenerationObject>();
            container = poolContainer.Spawn(Vector3.zero, Quaternion.identity).transform;
            container.parent = chunkGeneration.parent;
            deepMin = float.MaxValue;
            deepMax = float.MinValue;
            this.chunkGeneration = chunkGeneration;
            this.stream = stream;
            _buildCounter = 0;
            _clearCounter = 0;
        }

        /// <summary>
        /// Spawns every unit in one pass and then marks the chunk complete by setting _buildCounter
        /// to the unit count.
        /// </summary>
        public void Build()
        {
            foreach (ChunkGenerationUnit unit in chunkGeneration.units)
            {
                GenerationObject obj = unit.obj.Spawn().GetComponent<GenerationObject>();
                obj.transform.parent = container;
                // Lets a subclass adjust the local position by sort layer. The default returns it
                // unchanged.
                Vector3 position = stream.CalcDeep(unit.position, unit.obj.bounds.center, obj.sortLayer);

                deepMin = Mathf.Min(deepMin, position.z);
                deepMax = Mathf.Max(deepMax, position.z);

                obj.transform.localPosition = position;
                stream.manager.SendMessageToCustomObject(obj.gameObject, stream.manager.GetSpawnData(unit.data));
                objects.Add(obj);
                // A zero-size Bounds is treated as unset. Without this, the default box at the
                // origin would be unioned in, so an object spanning x 10..12 would stretch the
                // bounds to 0..12.
                bounds = bounds.size == Vector3.zero ? obj.globalBounds : bounds.Union(obj.globalBounds);
                renderBounds = renderBounds.size == Vector3.zero ? obj.globalRenderBounds : renderBounds.Union(obj.globalRenderBounds);
                if (stream.ProcessingConnectBounds(obj))
                    connectBounds = connectBounds.size == Vector3.zero ? obj.globalBounds : connectBounds.Union(obj.globalBounds);
            }
            _buildCounter = chunkGeneration.units.Length;
        }

        public void Tick()
        {
            if (!isComplete)
            {
                 // Takes the next unit in array order, one per call.
                 ChunkGenerationUnit unit = chunkGeneration.units[_buildCounter];
                
                GenerationObject obj = unit.obj.Spawn().GetComponent<GenerationObject>();
                obj.transform.parent = container;
                Vector3 position = stream.CalcDeep(unit.position, unit.obj.bounds.center, obj.sortLayer);

                deepMin = Mathf.Min(deepMin, position.z);
                deepMax = Mathf.Max(deepMax, position.z);
                
                obj.transform.localPosition = position;
                // Forwards the unit's spawn data, converted by the manager, to the new object.
                stream.manager.SendMessageToCustomObject(obj.gameObject, stream.manager.GetSpawnData(unit.data));
                objects.Add(obj);
                bounds = bounds.size == Vector3.zero ? obj.globalBounds : bounds.Union(obj.globalBounds);
                renderBounds = renderBounds.size == Vector3.zero ? obj.globalRenderBounds : renderBounds.Union(obj.globalRenderBounds);
                if (stream.ProcessingConnectBounds(obj))
                    connectBounds = connectBounds.size == Vector3.zero ? obj.globalBounds : connectBounds.Union(obj.globalBounds);
                _buildCounter++;
            }
        }

        public bool isComplete
        {
            get
            {
                // True at once when the generation has no units.
                return _buildCounter >= chunkGeneration.units.Length;
            }
        }

        public float complete01
        {
            get
            {
                // Fraction built. For example, 3 of 12 units gives 0.25.
                return _buildCounter / (float)chunkGeneration.units.Length;
            }
        }

        /// <summary>
        /// Objects marked isAutoDespawn are returned; other live objects are detached so they
        /// survive the container going back to its pool. Null or inactive entries are skipped.
        /// </summary>
        public void Despawn()
        {
            foreach (GenerationObject obj in objects)
            {
                if (obj != null && obj.activeSelf)
                {
                    if (obj.isAutoDespawn)
                    {
                        obj.Despawn();
                    }
                    else
                    {
                        obj.transform.parent = null;
                    }
                }
            }
            container.GetComponent<PoolObject>().Despawn();
        }

        /// <summary>
        /// Releases one object per call. It returns true while more remain, releases the container
        /// along with the last object and returns false, and returns false on later calls.
        /// </summary>
        public bool TickDespawn()
        {
            if(_clearCounter< objects.Count)
            {
                GenerationObject obj = objects[_clearCounter];
                if (obj != null && obj.activeSelf)
                {
                    if (obj.isAutoDespawn)
                    {
                        obj.Despawn();
                    }
                    else
                    {
                        obj.transform.parent = null;
                    }
                }
                _clearCounter++;
                if (_clearCounter == objects.Count)
                {
                    container.GetComponent<PoolObject>().Despawn();
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shifts the stored center by the container's current world position and keeps the size,
        /// so rotation and scale of the container are not applied.
        /// </summary>
        public Bounds globalConnectBounds
        {
            get
            {
                return new Bounds(connectBounds.center + container.transform.position, connectBounds.size);
            }
        }

        public Bounds globalBounds
        {
            get
            {
                return new Bounds(bounds.center + container.transform.position, bounds.size);
            }
        }

        public Bounds globalRenderBounds
        {
            get
            {
                return new Bounds(renderBounds.center + container.transform.position, renderBounds.size);
            }
        }
    }

    public ChunkSetting setting;
    /// <summary>
    /// One array per prefab group, holding only the prefabs whose RarlyRule passed at the last
    /// refresh.
    /// </summary>
    private GenerationObject[][] _generationPrefabs;
    private int _indexGroupGenerationPrefabs;

    private LinkedList<Chunk> _chunks;

    private CameraFollow _cameraFollow;
    private Transform _transform;

    public GenerationManager _manager;

    public GenerationObject[][] generationPrefabs
    {
        get
        {
            return _generationPrefabs;
        }
    }

    /// <summary>
    /// Rebuilds the filtered prefab groups from setting.prefabs. Awake calls it once, and it must
    /// be called again whenever a rule's outcome may have changed.
    /// </summary>
    public void RefreshRarlyRule()
    {
        _generationPrefabs = new GenerationObject[setting.prefabs.Length][];
        for (int j = 0; j < _generationPrefabs.Length; j++)
        {
            _generationPrefabs[j] = setting.prefabs[j].prefabs.Where(p => p.RarlyRule()).ToArray();
        }
    }

    public bool isChunkEmpty
    {
        get
        {
            return _chunks.Count == 0;
        }
    }

    public GenerationManager manager
    {
        get
        {
            return _manager;
        }
    }

  

    /// <summary>
    /// Passed to the manager with each chunk request. It is null unless a subclass overrides it.
    /// </summary>
    protected virtual Dictionary<string, object> GetOption()
    {
        return null;
    }

    public virtual void GenerateSomeOne(GenerationState state)
    {
        state.SetGenerationPrefabsIndex(state,0);
    }

    /// <summary>
    /// The first chunk puts its connect-bounds center at firstChunkStartPosition. A later chunk's
    /// connect box is placed against the right side of the previous one, with their y centers
    /// aligned. For example, if the previous container is at x 100 with connect center x 2 and
    /// extent 10, its box spans 92..112. A new chunk with center x 1 and extent 5 then gets x
    /// 100+10+5+2-1 = 116, and its box spans 112..122.
    /// </summary>
    protected virtual void PositionableChunk(Chunk chunk)
    {
        if (isChunkEmpty)
        {
            chunk.container.position = -chunk.connectBounds.center + setting.firstChunkStartPosition.To3();
        }
        else
        {
            Chunk before = _chunks.First.Value;
            chunk.container.position = new Vector3(before.container.transform.position.x + before.connectBounds.extents.x + chunk.connectBounds.extents.x, before.container.transform.position.y, 0)
                + before.connectBounds.center - chunk.connectBounds.center;
        }
    }

    protected virtual float GetDeep(Chunk chunk)
    {
        return 0;
    }

    public virtual bool ProcessingConnectBounds(GenerationObject obj)
    {
        return true;
    }

    protected virtual void PrepareCreateChunk(ChunkGeneration chunkGeneration)
    {
    }

    protected virtual void PostCreateChunk(Chunk chunk)
    {
    }

    public virtual void ReadyForCreateChunk(GenerationState state)
    {
    }

    protected virtual Vector3 CalcDeep(Vector3 position, Vector3 center, int layer)
    {
        return position;
    }

    protected virtual void ClampChunkDeep()
    {
    }

    protected virtual void Init()
    {
    }

    protected virtual void LateInit()
    {
    }

    protected LinkedList<Chunk> chunks
    {
        get
        {
            return _chunks;
        }
    }

    /// <summary>
    /// Builds the whole chunk within this frame. An invalid generation is ignored.
    /// </summary>
    protected void CreateChunk(ChunkGeneration chunkGeneration)
    {
        if (chunkGeneration.isValide)
        {
            GetStateCreateChunk(chunkGeneration).Complete();
        }
    }

    /// <summary>
    /// Returns null for an invalid generation, so callers must check. The parent must be set before
    /// the state machine is constructed, because the Chunk constructor reparents its container
    /// under it.
    /// </summary>
    protected GenerationStreamStateMachine GetStateCreateChunk(ChunkGeneration chunkGeneration)
    {
        if (chunkGeneration.isValide)
        {
            PrepareCreateChunk(chunkGeneration);
            chunkGeneration.parent = _transform;
            return new GenerationStreamStateMachine(chunkGeneration,this);
        }
        return null;
    }

    /// <summary>
    /// RefreshRarlyRule runs before Init, so subclass setup sees the filtered prefabs. The manager
    /// must sit on the parent object.
    /// </summary>
    void Awake()
    {
        _transform = transform;
        _cameraFollow = Reference.cameraFollow;
        _manager = _transform.parent.GetComponent<GenerationManager>();
        _chunks = new LinkedList<Chunk>();
        RefreshRarlyRule();
        Init();
    }

    void Start()
    {
        LateInit();
    }

    protected virtual void Update()
    {
        _TickCreate();
        _TickClear();
    }

    /// <summary>
    /// Requests at most one chunk per call, and also when no chunk exists yet.
    /// </summary>
    protected void _TickCreate()
    {
        Rect cameraRect = _cameraFollow.rectWorldOffset;
        if (_chunks.Count == 0 || _chunks.First.Value.globalBounds.max.x < cameraRect.x + cameraRect.width + CREATE_ADD_BOUND)
        {
            CreateChunk(_manager.GenerateChunk(this, GetOption()));
        }
    }

    /// <summary>
    /// Never removes the only remaining chunk, so the next chunk is still placed against it rather
    /// than reset to the start position. At most one chunk is cleared per call.
    /// </summary>
    protected void _TickClear()
    {
        if (_chunks.Count > 1)
        {
            Rect cameraRect = _cameraFollow.rectWorldOffset;
            if (_chunks.Last.Value.globalRenderBounds.max.x < cameraRect.x)
            {
                _chunks.Last.Value.Despawn();
                _chunks.RemoveLast();
                ClampChunkDeep();
            }
        }
    }

    protected CameraFollow cameraFollow
    {
        get
        {
            return _cameraFollow;
        }
    }

    /// <summary>
    /// Draws connect bounds in white, a box of optChunkSize around each container in grey, and the
    /// shared debug bounds in blue.
    /// </summary>
    void OnDrawGizmos()
    {
        if (_chunks != null)
        {
            foreach (Chunk c in _chunks)
            {
                DrawRect(c.globalConnectBounds, Color.white);
                DrawRect(new Bounds(c.container.transform.position,setting.optChunkSize), Color.grey);
            }
        }

        if (GenerationControl.debugBounds != null)
        {
            foreach (Bounds b in GenerationControl.debugBounds)
            {
                DrawRect(b, Color.blue);
            }
        }
    }

    /// <summary>
    /// Outlines only the x and y extent, flattened to z 0.
    /// </summary>
    void DrawRect(Bounds bounds, Color color)
    {
        Gizmos.color = color;
        Gizmos.DrawLine(new Vector3(bounds.min.x, bounds.min.y, 0), new Vector3(bounds.max.x, bounds.min.y, 0));
        Gizmos.DrawLine(new Vector3(bounds.min.x, bounds.max.y, 0), new Vector3(bounds.max.x, bounds.max.y, 0));
        Gizmos.DrawLine(new Vector3(bounds.max.x, bounds.min.y, 0), new Vector3(bounds.max.x, bounds.max.y, 0));
        Gizmos.DrawLine(new Vector3(bounds.min.x, bounds.min.y, 0), new Vector3(bounds.min.x, bounds.max.y, 0));
    }
}
