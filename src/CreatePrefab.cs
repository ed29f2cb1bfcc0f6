/*
 * Instantiates `obj` as a child at the local origin, keeping at most one copy at a time and
 * optionally creating it at Awake; Destroy removes that copy so Create can make another.
 */
using UnityEngine;

public class CreatePrefab : MonoBehaviour
{

    public bool isCreateOnAwake;
    public GameObject obj;
    GameObject _obj;
    void Awake()
    {
        if (isCreateOnAwake)
        {
            Create();
        }
    }

    public void Create()
    {
        if (_obj == null)
        {
            _obj = Instantiate(obj) as GameObject;
            _obj.transform.parent = transform;
            _obj.transform.localPosition = Vector3.zero;
        }
    }

    public void Destroy()
    {
        if (_obj != null)
        {
            // The argument picks UnityEngine.Object.Destroy here, not this parameterless method.
            Destroy(_obj);
            _obj = null;
        }
    }


}
