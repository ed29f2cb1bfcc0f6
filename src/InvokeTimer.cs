using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Delayed calls driven by its owner's Update: Update() advances the time and runs each call whose
/// delay has passed. A call made with isScaleTime false counts unscaled time, so it also runs while
/// the game is paused.
/// </summary>
public class InvokeTimer
{
    private class Item
    {
        public Action action;
        public float time;
        public bool isScaleTime;
    }

    private List<Item> _items = new List<Item>();

    public void Update()
    {
        if (_items.Count == 0)
            return;

        float dt = Time.deltaTime;
        float udt = Time.unscaledDeltaTime;
        // A copy, because a call may add or cancel calls.
        foreach (Item item in _items.ToArray())
        {
            if (!_items.Contains(item))
                continue;
            item.time -= item.isScaleTime ? dt : udt;
            if (item.time <= 0f)
            {
                _items.Remove(item);
                item.action();
            }
        }
    }

    public void Invoke(Action action, float time, bool isScaleTime = true)
    {
        _items.Add(new Item { action = action, time = time, isScaleTime = isScaleTime });
    }

    public bool IsInvoke(Action action)
    {
        return _items.Exists(p => p.action == action);
    }

    public void CancelInvoke()
    {
        _items.Clear();
    }

    public void CancelInvoke(Action action)
    {
        _items.RemoveAll(p => p.action == action);
    }

    /// <summary>
    /// Cancels the call if one is waiting; answers whether there was one.
    /// </summary>
    public bool TryCancelInvoke(Action action)
    {
        return _items.RemoveAll(p => p.action == action) > 0;
    }
}
