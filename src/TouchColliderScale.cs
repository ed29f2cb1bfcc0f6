/*
 * Enlarges a BoxCollider while it is being dragged and restores its authored size on touch end, on
 * drag end and on spawn.
 */
using UnityEngine;

public class TouchColliderScale : MonoBehaviour
{
    private Vector3 _colliderMin;
    private Vector3 _colliderMax;
    public Vector3 scale = new Vector3(3, 3, 1);
    private BoxCollider _collider;

    void Awake()
    {
        _collider = collider as BoxCollider;
        _colliderMin = _collider.size;
        // Multiplied per axis, so with the default scale a size of (10, 20, 1) becomes (30, 60,
        // 1).
        _colliderMax = new Vector3(_colliderMin.x * scale.x, _colliderMin.y * scale.y, _colliderMin.z * scale.z);
    }

    protected void OnSpawn()
    {
        _collider.size = _colliderMin;
    }

    void OnDragBegin()
    {
        _collider.size = _colliderMax;
    }

    void OnDragBeginManual(int tId)
    {
        _collider.size = _colliderMax;
    }

    void OnTouchEnd(int tId)
    {
        _collider.size = _colliderMin;
    }

    void OnDragEndManual(int tId)
    {
        _collider.size = _colliderMin;
    }
}
