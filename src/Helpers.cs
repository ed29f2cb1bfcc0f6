using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The global helpers. Files that import ZenmeNix still find this class first, so it forwards the
/// ZenmeNix.Helpers members they call, and adds ClampRot.
/// </summary>
public static class Helpers
{
    /// <summary>
    /// The angle in degrees brought into -180..180.
    /// </summary>
    public static float ClampRot(float angle)
    {
        angle %= 360f;
        if (angle > 180f)
            angle -= 360f;
        else if (angle < -180f)
            angle += 360f;
        return angle;
    }

    public static GameObject InstantiateFromResources(string name, string folder = null)
    {
        return ZenmeNix.Helpers.InstantiateFromResources(name, folder);
    }

    public static GameObject CreateGameObject(string name, Type componentType)
    {
        return ZenmeNix.Helpers.CreateGameObject(name, componentType);
    }

    public static IEnumerator PauseForSeconds(float seconds)
    {
        return ZenmeNix.Helpers.PauseForSeconds(seconds);
    }

    public static string GetPurchaseItemFullKey(string shortKey)
    {
        return ZenmeNix.Helpers.GetPurchaseItemFullKey(shortKey);
    }

    public static string GetPurchaseItemShortKey(string fullKey)
    {
        return ZenmeNix.Helpers.GetPurchaseItemShortKey(fullKey);
    }

    public static string GetOrdinalPluralSuffix(long number)
    {
        return ZenmeNix.Helpers.GetOrdinalPluralSuffix(number);
    }
}
