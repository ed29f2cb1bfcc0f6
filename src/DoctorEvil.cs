using System.Linq;
using UnityEngine;

/// <summary>
/// The doctor at the start place: once spawned, it throws a ball (BallDoctorEvil) at the nearest
/// clone every interval while clones are alive.
/// </summary>
public class DoctorEvil : MonoBehaviour
{
    public GameObject ball;
    public float interval = 3f;

    public void Spawn()
    {
        gameObject.SetActive(true);
        CancelInvoke("_Shot");
        InvokeRepeating("_Shot", interval, interval);
    }

    void _Shot()
    {
        Persona target = Persona.GetInstByNearPosition(transform.position);
        if (ball != null && target != null)
        {
            GameObject go = Instantiate(ball, transform.position, Quaternion.identity) as GameObject;
            go.SetActive(true);
            go.GetComponent<BallDoctorEvil>().SetTarget(target.transform);
        }
    }

    void OnDisable()
    {
        CancelInvoke("_Shot");
    }
}
