/*
 * Wraps the Appodeal SDK behind one lazily created Unity component that initializes the SDK once,
 * shows ads, checks whether they are loaded, and turns the SDK's interstitial, skippable video and
 * non-skippable video callbacks into static C# events. StartAppodealService must run first. Until
 * it sets AppodealInit, the show and load checks only log and return false. ShowAppodealAd stores
 * the caller's advert id in a static field, and the shown, finished, closed and clicked callbacks
 * pass that id to subscribers, while the loaded and failed callbacks pass nothing. One id is
 * shared by every ad type, so it always reflects the most recent show call.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using System;
using UnityEngine;

namespace ZenmeNix {
    public class AdsPlugin : MonoBehaviour, IInterstitialAdListener, INonSkippableVideoAdListener, ISkippableVideoAdListener {
        /// <summary>
        /// Backing field for Instance, assigned only by its getter.
        /// </summary>
        private static AdsPlugin instance;

        /// <summary>
        /// Appodeal's ad type flags, as ShowAppodealAd and IsAppodealAdLoaded take them.
        /// </summary>
        public enum AppodealAd {
            /// <summary>
            /// Values are combined with bitwise OR and cast to int for the adTypes parameters. For
            /// example, Banner | Rewarded gives 4 | 128 = 132.
            /// </summary>
            Interstitial = 3,
            SkippableVideo = 2,
            Banner = 4,
            Rewarded = 128,
        }

        /// <summary>
        /// The placeholder keeps callbacks that fire before any show call from passing null. Each
        /// ShowAppodealAd made after initialization overwrites it.
        /// </summary>
        private static string currentAppodealAdvertId = "UnknownAdvert";


        #region Events

        /// <summary>
        /// The events are static so subscribers need no instance reference. Each is raised from the
        /// matching SDK callback method below.
        /// </summary>
        public static event Action AppodealInterstitialLoadedEvent;
        public static event Action AppodealInterstitialFailedToLoadEvent;
        public static event Action<string> AppodealInterstitialShownEvent;
        public static event Action<string> AppodealInterstitialClosedEvent;
        public static event Action<string> AppodealInterstitialClickedEvent;

        public static event Action AppodealSkippableVideoLoadedEvent;
        public static event Action AppodealSkippableVideoFailedToLoadEvent;
        public static event Action<string> AppodealSkippableVideoShownEvent;
        public static event Action<string> AppodealSkippableVideoFinishedEvent;
        public static event Action<string> AppodealSkippableVideoClosedEvent;

        public static event Action AppodealNonSkippableVideoLoadedEvent;
        public static event Action AppodealNonSkippableVideoFailedToLoadEvent;
        public static event Action<string> AppodealNonSkippableVideoShownEvent;
        public static event Action<string> AppodealNonSkippableVideoFinishedEvent;
        public static event Action<string> AppodealNonSkippableVideoClosedEvent;

        #endregion Events

        /// <summary>
        /// Prefix for every log line written by this component.
        /// </summary>
        private string LogPrefix { get { return "[Ads Plugin] "; } }
        private string LogDummyPrefix { get { return LogPrefix + "dummy: "; } }


        public static AdsPlugin Instance {
            get {
                // Unity's overloaded == also treats a destroyed component as null, so a new game
                // object with this component is created on first access and again after the old
                // one is destroyed.
                if(instance == null) {
                    instance = Helpers.CreateGameObject("AdsPlugin", typeof(AdsPlugin)).GetComponent<AdsPlugin>();
                }
                return instance;
            }
        }


        #region Appodeal

        /// <summary>
        /// The flag is static, so it is shared by every instance and stays true for the rest of the
        /// session once it is set.
        /// </summary>
        public static bool AppodealInit { get; private set; }

        /// <summary>
        /// Инициализирует сервис рекламы Appodeal.
        /// </summary>
        public void StartAppodealService(string appKey, int adTypes, bool isTestMode = false, string[] disabledNetworks = null) {
            // A second call does nothing, even with a different key, ad types or network list,
            // because the flag is already set.
            if(!AppodealInit) {

                #region Initialization

                // A null array skips this step and an empty one disables nothing. Either way, the
                // disabling happens before initialize is called.
                if(disabledNetworks != null) {
                    foreach(string network in disabledNetworks) {
                        D.Log(string.Format("{0}Network disabled: {1}", LogPrefix, network));
                        Appodeal.disableNetwork(network);
                    }
                }
                // Skippable video is confirmed before the SDK is initialized with the requested
                // adTypes mask.
                Appodeal.confirm(Appodeal.SKIPPABLE_VIDEO);
                Appodeal.initialize(appKey, adTypes);

                // Registers this component for only these three callback kinds, which is how the
                // SDK reaches the on... methods below. Banner and rewarded callbacks are not
                // registered here.
                Appodeal.setInterstitialCallbacks(this);
                Appodeal.setSkippableVideoCallbacks(this);
                Appodeal.setNonSkippableVideoCallbacks(this);

			    // Test mode is applied after initialization, with false as the default.
			    Appodeal.setTesting(isTestMode);

			    // The flag is set last, after every SDK call above has returned.
			    AppodealInit = true;

                #endregion Initialization

                D.Log(LogPrefix + "Start Appodeal service");
            }
        }

        /// <summary>
        /// Показать рекламу.
        /// </summary>
        /// <returns>Загружена ли была реклама.</returns>
        public bool ShowAppodealAd(int adTypes, string advertId, bool useFloorPrice = false) {
            // The id is stored before show is called so that the shown callback, and the ones
            // after it, report this advert. The result is the SDK's return value from show.
            if(AppodealInit) {
                currentAppodealAdvertId = advertId;
                return Appodeal.show(adTypes);
            }
            else {
                D.Log(LogPrefix + "Skip showing Appodeal advert");
                return false;
            }
        }

        /// <summary>
        /// Загружена ли реклама для показа.
        /// </summary>
        public bool IsAppodealAdLoaded(int adTypes, bool useFloorPrice = false) {
            // Delegates directly to the SDK with the same flag mask that ShowAppodealAd takes.
            if(AppodealInit) {
                return Appodeal.isLoaded(adTypes);
            }
            else {
                D.Log(LogPrefix + "Skip Appodeal advert isLoaded check");
                return false;
            }
        }

        /// <summary>
        /// Interstitial loaded.
        /// </summary>
        public void onInterstitialLoaded() {
            // Raising an event with no subscribers would throw NullReferenceException, so every
            // callback checks for null first.
            if(AppodealInterstitialLoadedEvent != null) {
                AppodealInterstitialLoadedEvent();
            }
            D.Log(LogPrefix + "Appodeal interstitial loaded");
        }

        public void onInterstitialFailedToLoad() {
            if(AppodealInterstitialFailedToLoadEvent != null) {
                AppodealInterstitialFailedToLoadEvent();
            }
            D.Log(LogPrefix + "Appodeal interstitial failed to load");
        }

	    /// <summary>
	    /// Passes the id stored by the last ShowAppodealAd, or "UnknownAdvert" if show was never
	    /// called.
	    /// </summary>
	    public void onInterstitialShown() {
            if(AppodealInterstitialShownEvent != null) {
                AppodealInterstitialShownEvent(currentAppodealAdvertId);
            }
            D.Log(LogPrefix + "Appodeal interstitial shown: " + currentAppodealAdvertId);
        }

        public void onInterstitialClosed() {
            if(AppodealInterstitialClosedEvent != null) {
                AppodealInterstitialClosedEvent(currentAppodealAdvertId);
            }
            D.Log(LogPrefix + "Appodeal interstitial closed: " + currentAppodealAdvertId);
        }

        public void onInterstitialClicked() {
            if(AppodealInterstitialClickedEvent != null) {
                AppodealInterstitialClickedEvent(currentAppodealAdvertId);
            }
            D.Log(LogPrefix + "Appodeal interstitial clicked: " + currentAppodealAdvertId);
        }


        /// <summary>
        /// Skippable video callbacks follow the same pattern as the interstitial ones: a
        /// null-checked event, then a log line.
        /// </summary>
        public void onSkippableVideoLoaded() {
            if(AppodealSkippableVideoLoadedEvent != null) {
                AppodealSkippableVideoLoadedEvent();
            }
            D.Log(LogPrefix + "Appodeal skippable video loaded");
        }

        public void onSkippableVideoFailedToLoad() {
            if(AppodealSkippableVideoFailedToLoadEvent != null) {
                AppodealSkippableVideoFailedToLoadEvent();
            }
            D.Log(LogPrefix + "Appodeal skippable video failed to load");
        }

        public void onSkippableVideoShown() {
            if(AppodealSkippableVideoShownEvent != null) {
                AppodealSkippableVideoShownEvent(currentAppodealAdvertId);
            }
            D.Log(LogPrefix + "Appodeal skippable video shown: " + currentAppodealAdvertId);
        }

        /// <summary>
        /// Finished is reported separately from closed, so subscribers can tell a completed view
        /// apart by this event.
        /// </summary>
        public void onSkippableVideoFinished() {
            if(AppodealSkippableVideoFinishedEvent != null) {
                AppodealSkippableVideoFinishedEvent(currentAppodealAdvertId);
            }
            D.Log(LogPrefix + "Appodeal skippable video finished: " + currentAppodealAdvertId);
        }

        public void onSkippableVideoClosed() {
            if(AppodealSkippableVideoClosedEvent != null) {
                AppodealSkippableVideoClosedEvent(currentAppodealAdvertId);
            }
            D.Log(LogPrefix + "Appodeal skippable video closed: " + currentAppodealAdvertId);
        }


        /// <summary>
        /// Non-skippable video callbacks mirror the skippable ones, with their own set of events.
        /// </summary>
        public void onNonSkippableVideoLoaded() {
            if(AppodealNonSkippableVideoLoadedEvent != null) {
                AppodealNonSkippableVideoLoadedEvent();
            }
            D.Log(LogPrefix + "Appodeal non-skippable video loaded");
        }

        public void onNonSkippableVideoFailedToLoad() {
            if(AppodealNonSkippableVideoFailedToLoadEvent != null) {
                AppodealNonSkippableVideoFailedToLoadEvent();
            }
            D.Log(LogPrefix + "Appodeal non-skippable video failed to load");
        }

        public void onNonSkippableVideoShown() {
            if(AppodealNonSkippableVideoShownEvent != null) {
                AppodealNonSkippableVideoShownEvent(currentAppodealAdvertId);
            }
            D.Log(LogPrefix + "Appodeal non-skippable video shown: " + currentAppodealAdvertId);
        }

        public void onNonSkippableVideoFinished() {
            if(AppodealNonSkippableVideoFinishedEvent != null) {
                AppodealNonSkippableVideoFinishedEvent(currentAppodealAdvertId);
            }
            D.Log(LogPrefix + "Appodeal non-skippable video finished: " + currentAppodealAdvertId);
        }

        public void onNonSkippableVideoClosed() {
            if(AppodealNonSkippableVideoClosedEvent != null) {
                AppodealNonSkippableVideoClosedEvent(currentAppodealAdvertId);
            }
            D.Log(LogPrefix + "Appodeal non-skippable video closed: " + currentAppodealAdvertId);
        }

        #endregion Appodeal


        #region LivecycleMethods

        private void OnEnable() {
        }

        private void OnDisable() {

        }

        #endregion LivecycleMethods
    }
}
