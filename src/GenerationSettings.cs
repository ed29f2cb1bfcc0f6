/*
 * Serializable settings for chunk generation: chunk size, start position, container prefab,
 * objects per chunk (20 by default), and groups of generation prefabs, each with a name and a
 * chance.
 */
using UnityEngine;

[System.Serializable]
public class ChunkSetting
{
    public int deep;
    public int objectPerChunk = 20;
    public Vector2 optChunkSize;
    public Vector2 firstChunkStartPosition;
    public PoolObject containerPrefab;

    public GenerationObjectGroup[] prefabs;
}

[System.Serializable]
public class GenerationObjectGroup
{
    public string name;
    public GenerationObject[] prefabs;
    public float chance;
}
