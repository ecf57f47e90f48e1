// Plain stand-in for the Appodeal Unity SDK (AppodealAds.Unity.Api.Appodeal and its listener
// interfaces): after initialize an ad of each initialised type is ready, and a show answers one
// frame later through the listener of its type, as the native side would.
using System.Collections.Generic;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IBannerAdListener
    {
        void onBannerLoaded(int height, bool isPrecache);
        void onBannerShown();
    }

    public interface IInterstitialAdListener
    {
        void onInterstitialShowFailed();
        void onInterstitialClosed();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoShowFailed();
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
    }
}

namespace AppodealAds.Unity.Api
{
    public class Appodeal
    {
        public const int INTERSTITIAL = 3;
        public const int BANNER = 4;
        public const int BANNER_BOTTOM = 8;
        public const int REWARDED_VIDEO = 128;

        public enum LogLevel { Debug, Verbose }

        /// <summary>
        /// Test hooks: while NoFill is set no ad is loaded; FailNext makes the next interstitial or
        /// rewarded show fail (no reward). Shown lists every ad type shown, in order.
        /// </summary>
        public static bool NoFill;
        public static bool FailNext;
        public static readonly List<int> Shown = new List<int>();
        public static bool BannerVisible { get; private set; }

        private static int adTypes;
        private static IBannerAdListener bannerListener;
        private static IInterstitialAdListener interstitialListener;
        private static IRewardedVideoAdListener rewardedVideoListener;

        public static void disableLocationPermissionCheck()
        {
            Debug.Log("[Appodeal] disableLocationPermissionCheck");
        }

        public static void setSmartBanners(bool value)
        {
            Debug.Log("[Appodeal] setSmartBanners " + value);
        }

        public static void setLogLevel(LogLevel level)
        {
            Debug.Log("[Appodeal] setLogLevel " + level);
        }

        public static void initialize(string appKey, int types, bool hasConsent)
        {
            Debug.Log(string.Format("[Appodeal] initialize {0} types {1} consent {2}", appKey, types, hasConsent));
            adTypes = types;
            BannerVisible = false;
            // A banner reports loaded here with a fixed height of 50 and isPrecache false, and no
            // other type reports a load. The SDK reports loads only after it has fetched an ad.
            if ((types & BANNER) == BANNER)
                EngineHost.Post(() => bannerListener?.onBannerLoaded(50, false));
        }

        public static void setBannerCallbacks(IBannerAdListener listener) { bannerListener = listener; }
        public static void setInterstitialCallbacks(IInterstitialAdListener listener) { interstitialListener = listener; }
        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { rewardedVideoListener = listener; }

        public static bool isLoaded(int adType)
        {
            int type = adType == BANNER_BOTTOM ? BANNER : adType;
            return !NoFill && (adTypes & type) == type;
        }

        public static bool show(int adType)
        {
            Debug.Log("[Appodeal] show " + adType);
            if (!isLoaded(adType))
                return false;

            Shown.Add(adType);
            if (adType == BANNER_BOTTOM)
                BannerVisible = true;
            bool fail = FailNext && adType != BANNER_BOTTOM;
            if (fail)
                FailNext = false;

            EngineHost.Post(() =>
            {
                if (adType == BANNER_BOTTOM)
                    bannerListener?.onBannerShown();
                else if (adType == INTERSTITIAL)
                {
                    if (fail) interstitialListener?.onInterstitialShowFailed();
                    else interstitialListener?.onInterstitialClosed();
                }
                else if (adType == REWARDED_VIDEO && rewardedVideoListener != null)
                {
                    if (fail)
                    {
                        rewardedVideoListener.onRewardedVideoShowFailed();
                    }
                    else
                    {
                        // The amount 1 and the name "reward" are fixed here, whereas the SDK
                        // passes the reward set up for the placement.
                        rewardedVideoListener.onRewardedVideoFinished(1, "reward");
                        rewardedVideoListener.onRewardedVideoClosed(true);
                    }
                }
            });
            return true;
        }

        public static void hide(int adType)
        {
            Debug.Log("[Appodeal] hide " + adType);
            BannerVisible = false;
        }
    }
}
