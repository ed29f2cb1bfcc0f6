using UnityEngine;

public class SnapTransform : MonoBehaviourCache
{
    public Transform target;


    // Эффект следует за объектом (сообщение от LevelManager)
    public void OnSetTransform(Transform target)
    {
        this.target = target;
    }

    public void OnUpdate()
    {
        // Follows the target in X and Y but keeps its own Z for draw order. target must be set.
        transform.position = target.position.SetZ(transform.position.z);
    }
}
