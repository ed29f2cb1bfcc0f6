/*
 * While the time scale is zero, steps the particle system and its children by the real time since
 * the last frame.
 */
using UnityEngine;

public class ParticleIgnoreTime : MonoBehaviour
{
    private float _lastTime;

    private void Update()
    {
        if (Time.timeScale == 0)
        {
            float deltaTime = Time.realtimeSinceStartup - _lastTime;
            particleSystem.Simulate(deltaTime, true,false);
        }
        _lastTime = Time.realtimeSinceStartup;
    }
}
