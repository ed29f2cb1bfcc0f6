// Stand-in for the Appodeal SDK's AppodealAds.Unity.Android.AndroidAppodealClient: no ad network is reachable, so no ad is ever loaded; loads report failure and show answers false.
using System.Collections.Generic;
using UnityEngine;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Android
{
	public class AndroidAppodealClient : IAppodealAdsClient
	{
		const int INTERSTITIAL = 1;
		const int SKIPPABLE_VIDEO = 2;
		const int NON_SKIPPABLE_VIDEO = 128;

		readonly HashSet<string> _disabledNetworks = new HashSet<string>();
		IInterstitialAdListener _interstitial;
		ISkippableVideoAdListener _skippable;
		INonSkippableVideoAdListener _nonSkippable;
		bool _testing;

		public void initialize(string appKey, int adTypes)
		{
			if (_testing) Debug.Log("[Appodeal] initialize " + adTypes + (_testing ? " (testing)" : ""));
			_TryLoad(adTypes);
		}

		public bool show(int adTypes)
		{
			return show(adTypes, null);
		}

		public bool show(int adTypes, string placement)
		{
			// Nothing is loaded, so nothing is shown.
			return isLoaded(adTypes);
		}

		public bool isLoaded(int adTypes)
		{
			return false;
		}

		public void confirm(int adTypes) { }

		public void disableNetwork(string network)
		{
			if (!string.IsNullOrEmpty(network)) _disabledNetworks.Add(network);
		}

		public void setTesting(bool test) { _testing = test; }

		public void setInterstitialCallbacks(IInterstitialAdListener listener) { _interstitial = listener; }

		public void setSkippableVideoCallbacks(ISkippableVideoAdListener listener) { _skippable = listener; }

		public void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener) { _nonSkippable = listener; }

		// A load attempt finds no fill: the listeners of the requested types hear "failed to load" on the next frame.
		void _TryLoad(int adTypes)
		{
			if (adTypes == 0) return;
			StandInFrameQueue.Next(() =>
			{
				if ((adTypes & INTERSTITIAL) != 0 && _interstitial != null) _interstitial.onInterstitialFailedToLoad();
				if ((adTypes & SKIPPABLE_VIDEO) != 0 && _skippable != null) _skippable.onSkippableVideoFailedToLoad();
				if ((adTypes & NON_SKIPPABLE_VIDEO) != 0 && _nonSkippable != null) _nonSkippable.onNonSkippableVideoFailedToLoad();
			});
		}
	}
}
