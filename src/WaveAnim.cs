using UnityEngine;

public class WaveAnim : MonoBehaviour {

    public float amplitude = 1f;
    public float speed = 1f;

    void Start()
    {
        // The duration comes from one frame's deltaTime at start, so the bobbing period depends on
        // that first frame's time.
        LeanTween.moveLocalY(gameObject, amplitude, speed * Time.deltaTime).setLoopPingPong();
    }
}
