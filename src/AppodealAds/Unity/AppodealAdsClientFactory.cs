/*
 * Always returns a new Android Appodeal client, whatever the platform.
 */
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity
{
	internal class AppodealAdsClientFactory
	{
		internal static IAppodealAdsClient GetAppodealAdsClient() {
			return new Android.AndroidAppodealClient();
		}
    }
}
