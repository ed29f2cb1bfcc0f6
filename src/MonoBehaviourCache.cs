using UnityEngine;

/// <summary>
/// Base for small scripts that read their transform often: the transform is looked up once and
/// kept.
/// </summary>
public class MonoBehaviourCache : MonoBehaviourExtension
{
    private Transform _cachedTransform;

    public new Transform transform
    {
        get
        {
            if (_cachedTransform == null)
            {
                _cachedTransform = base.transform;
            }
            return _cachedTransform;
        }
    }
}
