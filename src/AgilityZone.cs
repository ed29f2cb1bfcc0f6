using UnityEngine;

/// <summary>
/// While active, a Persona entering the trigger gets an agility jump (Persona.OnAgility) to the far
/// edge of the zone, or to its child "Target" when there is one.
/// </summary>
public class AgilityZone : MonoBehaviour
{
    public bool isActive = true;

    void OnTriggerEnter2D(Collider2D col)
    {
        if (isActive)
        {
            Persona p = col.GetComponent<Persona>();
            if (p != null)
            {
                Transform target = transform.Find("Target");
                Collider2D zone = GetComponent<Collider2D>();
                Vector3 pos = target != null ? target.position
                    : (zone != null ? new Vector3(zone.bounds.max.x, zone.bounds.min.y, p.transform.position.z) : transform.position);
                p.OnAgility(pos);
            }
        }
    }
}
