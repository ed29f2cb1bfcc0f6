/*
 * Destroys its GameObject after a delay drawn at Awake between time and time + timeRandom seconds,
 * 1 to 2 seconds with the defaults.
 */
using UnityEngine;

public class DestroyByTime : MonoBehaviour
{

    public float time = 1;
    public float timeRandom = 1;
    void Awake()
    {
        Invoke("_Destroy", time + Random.value * timeRandom);
    }

    void _Destroy()
    {
        Destroy(gameObject);
    }

}
