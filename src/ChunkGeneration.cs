/*
 * Data for one generated chunk: a parent transform and the objects to place, each with a chunk
 * position and optional extra data.
 */
using UnityEngine;

public struct ChunkGeneration
{
    public Transform parent;
    public ChunkGenerationUnit[] units;

    public bool isValide
    {
        get
        {
            return units != null && units.Length > 0;
        }
    }
}

public struct ChunkGenerationUnit
{
    public GenerationObject obj;
    public Vector3 position;
    public object[] data;
    public ChunkGenerationUnit(GenerationObject obj, Vector3 position)
    {
        this.obj = obj;
        this.position = position;
        this.data = null;
    }
    public Bounds globalBounds
    {
        get
        {
            // Shifts the object's local bounds by the unit's position: a centre of (0, 10) at
            // position (100, 0) gives (100, 10).
            return new Bounds(obj.bounds.center + position, obj.bounds.size);
        }
    }
}
