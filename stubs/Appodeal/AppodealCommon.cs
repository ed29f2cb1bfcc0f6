// Stand-in for the Appodeal SDK's AppodealAds.Unity.Common (the ad listener interfaces and the platform client interface).
namespace AppodealAds.Unity.Common
{
	public interface IInterstitialAdListener
	{
		void onInterstitialLoaded();
		void onInterstitialFailedToLoad();
		void onInterstitialShown();
		void onInterstitialClosed();
		void onInterstitialClicked();
	}

	public interface ISkippableVideoAdListener
	{
		void onSkippableVideoLoaded();
		void onSkippableVideoFailedToLoad();
		void onSkippableVideoShown();
		void onSkippableVideoFinished();
		void onSkippableVideoClosed();
	}

	public interface INonSkippableVideoAdListener
	{
		void onNonSkippableVideoLoaded();
		void onNonSkippableVideoFailedToLoad();
		void onNonSkippableVideoShown();
		void onNonSkippableVideoFinished();
		void onNonSkippableVideoClosed();
	}

	public interface IAppodealAdsClient
	{
		void initialize(string appKey, int adTypes);
		bool show(int adTypes);
		bool isLoaded(int adTypes);
		void confirm(int adTypes);
		void disableNetwork(string network);
		void setTesting(bool test);
		void setInterstitialCallbacks(IInterstitialAdListener listener);
		void setSkippableVideoCallbacks(ISkippableVideoAdListener listener);
		void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener);
	}
}
