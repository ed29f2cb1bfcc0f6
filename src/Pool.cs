using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of copies of prefabs. Spawn takes a despawned copy of the prefab (or makes a new one),
/// places and activates it and sends OnSpawn to it and its children; when a position is given it
/// then sends OnPostSpawn, since the copy is in its place. Despawn sends OnDespawn, deactivates the
/// copy and keeps it under the pool for the next Spawn. An object that the pool did not make is
/// destroyed by Despawn.
/// </summary>
public class Pool : MonoBehaviour
{
    private Dictionary<GameObject, Stack<GameObject>> _free = new Dictionary<GameObject, Stack<GameObject>>();
    private Dictionary<GameObject, GameObject> _prefabOf = new Dictionary<GameObject, GameObject>();

    public GameObject Spawn(GameObject prefab)
    {
        return _Spawn(prefab, prefab.transform.position, prefab.transform.rotation, false);
    }

    public GameObject Spawn(GameObject prefab, Vector3 position)
    {
        return _Spawn(prefab, position, prefab.transform.rotation, true);
    }

    public GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return _Spawn(prefab, position, rotation, true);
    }

    private GameObject _Spawn(GameObject prefab, Vector3 position, Quaternion rotation, bool isPlaced)
    {
        GameObject go = null;
        Stack<GameObject> free;
        if (_free.TryGetValue(prefab, out free))
        {
            // Copies destroyed by other code while despawned are skipped.
            while (go == null && free.Count > 0)
            {
                go = free.Pop();
            }
        }

        if (go == null)
        {
            go = (GameObject)Instantiate(prefab, position, rotation);
            // Keeps the prefab's name, so the copy can be found by it (network shadows use it).
            go.name = prefab.name;
            _prefabOf[go] = prefab;
        }
        else
        {
            go.transform.parent = null;
            go.transform.position = position;
            go.transform.rotation = rotation;
        }

        go.SetActive(true);
        go.BroadcastMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);
        if (isPlaced)
        {
            go.BroadcastMessage("OnPostSpawn", SendMessageOptions.DontRequireReceiver);
        }
        return go;
    }

    public void Despawn(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        GameObject prefab;
        if (!_prefabOf.TryGetValue(go, out prefab))
        {
            Destroy(go);
            return;
        }

        if (go.activeSelf)
        {
            go.BroadcastMessage("OnDespawn", SendMessageOptions.DontRequireReceiver);
            go.SetActive(false);
            go.transform.parent = transform;

            Stack<GameObject> free;
            if (!_free.TryGetValue(prefab, out free))
            {
                _free[prefab] = free = new Stack<GameObject>();
            }
            free.Push(go);
        }
    }

    /// <summary>
    /// For a pooled object about to be destroyed: sends OnDespawn as Despawn would (when it is
    /// active) and forgets the object. Answers whether the object was the pool's.
    /// </summary>
    public bool TryEmulateDespawn(GameObject go)
    {
        if (go == null || !_prefabOf.ContainsKey(go))
        {
            return false;
        }

        if (go.activeSelf)
        {
            go.BroadcastMessage("OnDespawn", SendMessageOptions.DontRequireReceiver);
        }
        _prefabOf.Remove(go);
        return true;
    }
}
