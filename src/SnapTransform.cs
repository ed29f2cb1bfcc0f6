using UnityEngine;

public class SnapTransform : MonoBehaviourCache
{
    public Transform target;


    public void OnUpdate()
    {
        // Follows the target in X and Y but keeps its own Z for draw order. target must be set.
        transform.position = target.position.SetZ(transform.position.z);
    }
}
