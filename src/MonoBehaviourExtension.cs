using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

/// <summary>
/// Base for scripts that need deferred calls; subclasses override OnStart instead of declaring
/// their own Start.
/// </summary>
public class MonoBehaviourExtension : MonoBehaviour {
    // Hooks (OnAwake, OnStart, OnUpdate, OnLateUpdate) are often private or hide the base member,
    // so the most derived parameterless declaration is found by reflection, once per type.
    static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _hooks = new Dictionary<Type, Dictionary<string, MethodInfo>>();
    [NonSerialized] readonly List<KeyValuePair<Action, Coroutine>> _actionInvokes = new List<KeyValuePair<Action, Coroutine>>();
    [NonSerialized] readonly Dictionary<string, Action> _gapCache = new Dictionary<string, Action>();
    [NonSerialized] readonly HashSet<int> _watchTouches = new HashSet<int>();
    [NonSerialized] readonly Dictionary<string, Action> _hookCalls = new Dictionary<string, Action>();
    bool _isTouchEvent;

    void Awake() {
        _CallHook("OnAwake");
    }
    void Start() {
        _CallHook("OnStart");
    }
    void Update() {
        _CallHook("OnUpdate");
    }
    void LateUpdate() {
        _CallHook("OnLateUpdate");
    }
    public virtual void OnStart() {
    }

    void _CallHook(string name) {
        Action call;
        if (!_hookCalls.TryGetValue(name, out call)) {
            MethodInfo m = _GetHook(GetType(), name);
            _hookCalls[name] = call = m == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), this, m);
        }
        if (call != null) call();
    }

    static MethodInfo _GetHook(Type type, string name) {
        Dictionary<string, MethodInfo> hooks;
        if (!_hooks.TryGetValue(type, out hooks)) _hooks[type] = hooks = new Dictionary<string, MethodInfo>();
        MethodInfo m;
        if (!hooks.TryGetValue(name, out m)) {
            for (Type t = type; t != null && m == null; t = t == typeof(MonoBehaviourExtension) ? null : t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            hooks[name] = m;
        }
        return m;
    }

    /// <summary>
    /// The frame's time step; while the game is paused (timeScale 0) the unscaled step, so pages
    /// keep moving.
    /// </summary>
    public float deltaTime {
        get { return Time.timeScale > 0f ? Time.deltaTime : Time.unscaledDeltaTime; }
    }


    /// <summary>
    /// Runs the action through the coroutine named "CouroutineGapInvoke"; the name must match
    /// exactly.
    /// </summary>
    public void GapInvoke(Action act) {
        StartCoroutine("CouroutineGapInvoke", act);
    }
    public void GapCacheInvoke(string cacheName, Action act) {
        // Calls under one name made in the same frame collapse into one call of the latest action.
        bool isPending = _gapCache.ContainsKey(cacheName);
        _gapCache[cacheName] = act;
        if (!isPending) StartCoroutine("CouroutineGapInvoke", (Action)(() => { Action a = _gapCache[cacheName]; _gapCache.Remove(cacheName); a(); }));
    }

    public void InvokeSeconds(Action act, float seconds) {
        StartCoroutine(CouroutineInvokeSeconds(act, seconds));
    }

    IEnumerator CouroutineGapInvoke(Action act) {
        yield return null;
        act();
    }

    IEnumerator CouroutineInvokeSeconds(Action act, float seconds) {
        yield return new WaitForSeconds(seconds);
        act();
    }

    /// <summary>
    /// Calls the action after the given seconds of game time (a delegate counterpart of
    /// Invoke(string, float)); the GUI's own calls count real time, so they run while the level's
    /// time stands still (the menus, the pause).
    /// </summary>
    public void Invoke(Action act, float seconds) {
        Coroutine c = null;
        c = StartCoroutine(_CoroutineInvoke(act, seconds, () => c));
        if (c != null) _actionInvokes.Add(new KeyValuePair<Action, Coroutine>(act, c));
    }

    IEnumerator _CoroutineInvoke(Action act, float seconds, Func<Coroutine> self) {
        if (seconds > 0f) yield return this is PageGUI || this is GUIManager ? new WaitForSecondsRealtime(seconds) : (object)new WaitForSeconds(seconds);
        else yield return null;
        Coroutine c = self();
        _actionInvokes.RemoveAll(p => p.Value == c);
        act();
    }

    public bool IsInvoke(Action act) {
        return _actionInvokes.Exists(p => p.Key == act);
    }

    public void CancelInvoke(Action act) {
        foreach (var p in _actionInvokes.FindAll(x => x.Key == act)) StopCoroutine(p.Value);
        _actionInvokes.RemoveAll(p => p.Key == act);
    }

    /// <summary>
    /// Cancels the string invokes and the delegate invokes of this script.
    /// </summary>
    public new void CancelInvoke() {
        base.CancelInvoke();
        foreach (var p in _actionInvokes) StopCoroutine(p.Value);
        _actionInvokes.Clear();
    }

    #region Touch

    /// <summary>
    /// Starts delivering the screen touches to OnTouch_Began (new finger), OnTouch_Exists (each
    /// frame while a watched finger stays down) and OnTouch_Finish (watched finger lifted).
    /// </summary>
    public void UseTouchEventExtension() {
        if (!_isTouchEvent) {
            _isTouchEvent = true;
            StartCoroutine(_CoroutineTouch());
        }
    }

    IEnumerator _CoroutineTouch() {
        while (true) {
            _DispatchTouches();
            yield return null;
        }
    }

    void _DispatchTouches() {
        Touch[] touches = Input.touches;
        HashSet<int> present = new HashSet<int>();
        foreach (Touch t in touches) {
            present.Add(t.fingerId);
            if (t.phase == TouchPhase.Began) {
                if (OnTouch_Began(t) == ReturnTouchState.ADD_WATCH) _watchTouches.Add(t.fingerId);
            } else if (_watchTouches.Contains(t.fingerId)) {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
                    _watchTouches.Remove(t.fingerId);
                    OnTouch_Finish(t);
                } else {
                    OnTouch_Exists(t);
                }
            }
        }
        // A watched finger that vanished without an Ended phase is finished too.
        foreach (int id in new List<int>(_watchTouches)) {
            if (!present.Contains(id)) {
                _watchTouches.Remove(id);
                Touch t = new Touch();
                t.fingerId = id;
                t.phase = TouchPhase.Ended;
                OnTouch_Finish(t);
            }
        }
    }

    protected virtual ReturnTouchState OnTouch_Began(Touch t) {
        return ReturnTouchState.NOTHING;
    }

    protected virtual ReturnTouchState OnTouch_Exists(Touch t) {
        return ReturnTouchState.NOTHING;
    }

    protected virtual void OnTouch_Finish(Touch t) {
    }

    #endregion
}
