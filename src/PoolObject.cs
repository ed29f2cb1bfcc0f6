using UnityEngine;

/// <summary>
/// Base for objects that live in the "Object" pool (Reference.poolObject). Called on a prefab,
/// Spawn makes a copy of it through the pool; called on a copy, Despawn gives it back.
/// </summary>
public class PoolObject : MonoBehaviourExtension
{
    protected virtual void Awake()
    {
    }

    public GameObject Spawn()
    {
        return Reference.poolObject.Spawn(gameObject);
    }

    public GameObject Spawn(Vector3 position, Quaternion rotation)
    {
        return Reference.poolObject.Spawn(gameObject, position, rotation);
    }

    public GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return Reference.poolObject.Spawn(prefab, position, rotation);
    }

    public void Despawn()
    {
        Reference.poolObject.Despawn(gameObject);
    }

    public bool activeSelf
    {
        get { return gameObject.activeSelf; }
    }
}
