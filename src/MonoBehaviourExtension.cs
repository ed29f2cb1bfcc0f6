using UnityEngine;
using System;
using System.Runtime.CompilerServices;

/// <summary>
/// Base for scripts that need deferred calls; subclasses override OnStart instead of declaring
/// their own Start.
/// </summary>
public class MonoBehaviourExtension : MonoBehaviour {
    void Start() {
        OnStart();
    }
    public virtual void OnStart() {
    }


    /// <summary>
    /// Runs the action through the coroutine named "CouroutineGapInvoke"; the name must match
    /// exactly.
    /// </summary>
    public void GapInvoke(Action act) {
        StartCoroutine("CouroutineGapInvoke", act);
    }
    public void GapCacheInvoke(string cacheName, Action act) {
        StartCoroutine("CouroutineGapInvoke", act);
    }

    public void InvokeSeconds(Action act, float seconds) {
        StartCoroutine("CouroutineGapInvoke", act);
    }
}
