/*
 * Drops an object onto the nearest surface along a direction after spawning. Awake builds a layer
 * mask from layers plus Default, and OnSpawn restores the authored local position. OnPostSpawn
 * then raycasts from the offset point and moves the object so the hit point sits at that offset.
 * Several of these components on one GameObject coordinate through _SnapDownCollective.
 */
using UnityEngine;

public class SnapToFloor : MonoBehaviour
{
    public Vector2 offset;
    public Vector2 direction = new Vector2(0, -1);
    public string[] layers;
    int _layer = 0;
    private Vector3 _startPosition;
    private bool _isCollective = false;


    void Awake()
    {
        foreach (var layer in layers)
        {
            // NameToLayer returns -1 for an unknown name, and & 31 turns that into bit 31.
            _layer |= (1 << (LayerMask.NameToLayer(layer) & 31));
        }
        _layer |= (1 << (LayerMask.NameToLayer("Default") & 31));
        _startPosition = transform.localPosition;
        // Normalized once, so OnDrawGizmos draws a line exactly 100 units long.
        direction = direction.normalized;
    }

    void OnSpawn()
    {
        transform.localPosition = _startPosition;
        _isCollective = false;
    }

    void OnPostSpawn()
    {
        RaycastHit2D cast;
        if (_Cast(out cast))
        {
            if (_isCollective)
            {
                // After the first snap, a later component moves the object only if its hit point
                // is nearer the start position than where the object already is.
                if ((_startPosition.To2() - cast.point).magnitude < (_startPosition.To2() - transform.position.To2()).magnitude)
                {
                    transform.position = (cast.point - offset).To3().SetZ(cast.collider.transform.position.z);
                }
            }
            else
            {
                // The first snap is unconditional and takes z from the hit collider's transform.
                // SendMessage then reaches every _SnapDownCollective on this GameObject, this
                // component included.
                transform.position = (cast.point - offset).To3().SetZ(cast.collider.transform.position.z);
                gameObject.SendMessage("_SnapDownCollective");
            }
        }
    }

    void _SnapDownCollective()
    {
        _isCollective = true;
    }

    bool _Cast(out RaycastHit2D castInfo)
    {
        var cast = Physics2D.RaycastAll(transform.position.To2() + offset, direction, float.PositiveInfinity, _layer);
        if (cast.Length > 0)
        {
            castInfo = cast[0];
            if (cast.Length > 1)
            {
                // Keeps the hit with the smallest squared distance from the ray origin.
                var min = float.PositiveInfinity;
                for (int i = 0; i < cast.Length; i++)
                {
                    var m = (cast[i].point - (transform.position.To2() + offset)).sqrMagnitude;
                    if (m < min)
                    {
                        min = m;
                        castInfo = cast[i];
                    }
                }
            }
            return true;
        }
        else
        {
            // With no hit, the out value is a default hit and the object does not move.
            castInfo = new RaycastHit2D();
            return false;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawLine(transform.position + offset.To3(), transform.position + offset.To3() + direction.To3() * 100);
    }
}
