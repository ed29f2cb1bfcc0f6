using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the object pools of a scene by name (Reference.pool["Object"]). A pool is the Pool
/// component of the child named after it; a name asked for the first time without such a child
/// gets a new empty pool.
/// </summary>
public class PoolManager : MonoBehaviour
{
    private Dictionary<string, Pool> _pools = new Dictionary<string, Pool>();

    public Pool this[string name]
    {
        get
        {
            Pool pool;
            if (_pools.TryGetValue(name, out pool) && pool != null)
            {
                return pool;
            }

            Transform child = transform.Find(name);
            if (child == null)
            {
                child = new GameObject(name).transform;
                child.parent = transform;
            }
            pool = child.GetComponent<Pool>();
            if (pool == null)
            {
                pool = child.gameObject.AddComponent<Pool>();
            }
            _pools[name] = pool;
            return pool;
        }
    }
}
