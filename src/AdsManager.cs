using UnityEngine;
using ZenmeNix;

/// <summary>
/// Shows the interstitial advert between runs through the ads plug-in, when one is loaded and the
/// pause since the last one has passed.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public string appKey = string.Empty;
    public bool isTestMode = false;

    /// <summary>
    /// Seconds that must pass between two interstitials.
    /// </summary>
    public float minInterval = 120f;

    private static float _lastShowTime = float.MinValue;

    void Start()
    {
        AdsPlugin.Instance.StartAppodealService(appKey, (int)AdsPlugin.AppodealAd.Interstitial | (int)AdsPlugin.AppodealAd.Rewarded, isTestMode);
    }

    /// <summary>
    /// True when an interstitial was shown; nothing happens when none is loaded or it is too soon.
    /// </summary>
    public bool TryShowInterstitial()
    {
        if (Time.realtimeSinceStartup - _lastShowTime < minInterval)
        {
            return false;
        }
        int type = (int)AdsPlugin.AppodealAd.Interstitial;
        if (AdsPlugin.Instance.IsAppodealAdLoaded(type) && AdsPlugin.Instance.ShowAppodealAd(type, "FinishInterstitial"))
        {
            _lastShowTime = Time.realtimeSinceStartup;
            return true;
        }
        D.Log("[AdsManager] No interstitial to show");
        return false;
    }
}
