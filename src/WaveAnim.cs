using UnityEngine;

public class WaveAnim : MonoBehaviour {

    public float amplitude = 1f;
    public float speed = 1f;

    void Start()
    {
        // The duration comes from speed, so the bobbing period does not depend on
        // the first frame's time.
        LeanTween.moveLocalY(gameObject, amplitude, speed).setLoopPingPong();
    }
}
