// Stand-in for the Appodeal SDK's AppodealAds.Unity.Api.Appodeal: the static ad API, forwarding to the platform client (no ad is ever loaded).
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Api
{
	public class Appodeal
	{
		public const int SKIPPABLE_VIDEO = 2;

		static IAppodealAdsClient _client;

		static IAppodealAdsClient client
		{
			get
			{
				// This stub always makes the Android client on every platform, whereas the
				// Appodeal plugin picks its client by platform.
				if (_client == null) _client = new AppodealAds.Unity.Android.AndroidAppodealClient();
				return _client;
			}
		}

		public static void initialize(string appKey, int adTypes) { client.initialize(appKey, adTypes); }

		public static bool show(int adTypes) { return client.show(adTypes); }

		public static bool isLoaded(int adTypes) { return client.isLoaded(adTypes); }

		public static void confirm(int adTypes) { client.confirm(adTypes); }

		public static void disableNetwork(string network) { client.disableNetwork(network); }

		public static void setTesting(bool test) { client.setTesting(test); }

		public static void setInterstitialCallbacks(IInterstitialAdListener listener) { client.setInterstitialCallbacks(listener); }

		public static void setSkippableVideoCallbacks(ISkippableVideoAdListener listener) { client.setSkippableVideoCallbacks(listener); }

		public static void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener) { client.setNonSkippableVideoCallbacks(listener); }
	}
}
