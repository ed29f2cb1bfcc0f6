using UnityEngine;
using ZenmeNix;

/// <summary>
/// Shows the interstitial advert between runs through the ads plug-in, when one is loaded.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public string appKey = string.Empty;
    public bool isTestMode = false;

    void Start()
    {
        AdsPlugin.Instance.StartAppodealService(appKey, (int)AdsPlugin.AppodealAd.Interstitial | (int)AdsPlugin.AppodealAd.Rewarded, isTestMode);
    }

    /// <summary>
    /// True when an interstitial was shown; nothing happens when none is loaded.
    /// </summary>
    public bool TryShowInterstitial()
    {
        int type = (int)AdsPlugin.AppodealAd.Interstitial;
        if (AdsPlugin.Instance.IsAppodealAdLoaded(type) && AdsPlugin.Instance.ShowAppodealAd(type, "FinishInterstitial"))
        {
            return true;
        }
        D.Log("[AdsManager] No interstitial to show");
        return false;
    }
}
