using UnityEngine;

/// <summary>
/// A pooled effect (blood, sparks, expa): Spawn(position, rotation) on the prefab shows a copy,
/// which goes back to the pool after timeToDespawn seconds (0 keeps it until despawned).
/// </summary>
public class SpawnEffect : PoolObject
{
    public float timeToDespawn = 3f;

    private void OnSpawn()
    {
        if (timeToDespawn > 0f)
        {
            CancelInvoke(Despawn);
            Invoke(Despawn, timeToDespawn);
        }
    }
}
