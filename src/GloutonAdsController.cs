/*
 * Controls when interstitial ads play and wraps rewarded ads, choosing the iOS or other-platform
 * config at awake and passing its provider to AdsController. Two values set the pace:
 * nextMinAdPlayTime, an unscaled-time threshold moved forward after each ad, and currentNoAdGames,
 * the number of games ended without an ad. EndGameAd runs the caller's action directly or after a
 * video ad, and DoActionWithRewardedAd routes to a success or a failure action. Interstitials and
 * the banner are blocked by disableAds or an owned NO_AD item; rewarded readiness checks only
 * disableAds.
 */
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.Ads;
using UnityEngine;

using System;

public class GloutonAdsController : UniqueInstance<GloutonAdsController>
{
    [Serializable]
    public class PlatformAdConfig
    {
        /// <summary>
        /// Delays are in seconds; maxNoAdGames is the number of ad-free games allowed before the
        /// timer is ignored.
        /// </summary>
        public IAdsProvider provider;
        public int minAdDelaySeconds = 30;
        public int completedAdDelaySeconds = 120;
        public int maxNoAdGames = 2;
    }

    [SerializeField]
    public SavedDataController savedDataController;

    [Space]
    [SerializeField]
    public AdsController adsController;

    [SerializeField] 
    private PlatformAdConfig iosAdConfig;
    [SerializeField] 
    private PlatformAdConfig androidAdConfig;

    [SerializeField]
    public bool disableAds;

    private PlatformAdConfig currentAdConfig;

    float nextMinAdPlayTime;
    int currentNoAdGames;
    protected override void AwakeInstance()
    {
        // Every platform other than iPhone, the editor included, uses the Android config.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            this.currentAdConfig = this.iosAdConfig;
            adsController.provider = this.currentAdConfig.provider;
        }
        else
        {
            this.currentAdConfig = this.androidAdConfig;
            adsController.provider = this.currentAdConfig.provider;
        }

        // No interstitial before minAdDelaySeconds of unscaled time have passed since startup, for
        // example 30 s.
        this.nextMinAdPlayTime = this.currentAdConfig.minAdDelaySeconds; // start game quickly
    }

    public bool ShouldPlayAd()
    {
        // Before AwakeInstance there is no config, so no ads are requested.
        if (this.currentAdConfig == null)
            return false;

        bool hasPurchasedRemoveAd = savedDataController.SavedData.inventory.GetCount(SavedDataTUType.NO_AD) >= 1;

        Debug.LogFormat(
            "ShouldPlayAd ? currentNoAdGames {0}, disableAds {1} , noAds {2} , time{3} / {4}",
            this.currentNoAdGames,
            this.disableAds,
            hasPurchasedRemoveAd,
            Time.unscaledTime,
            this.nextMinAdPlayTime);

        if (this.disableAds)
            return false;

        if (savedDataController.SavedData.inventory.GetCount(SavedDataTUType.NO_AD) >= 1)
            return false;

        // Check this first as we don't want to reset the NoAd counter
        if (this.currentNoAdGames > this.currentAdConfig.maxNoAdGames)
            return true;

        if (Time.unscaledTime <= this.nextMinAdPlayTime)
            return false;

        return true;
    }

    public void ShowBanner()
    {
        if (this.disableAds)
            return;

        if (savedDataController.SavedData.inventory.GetCount(SavedDataTUType.NO_AD) >= 1)
            return;

        adsController.ShowBanner();
    }

    public void HideBanner()
    {
        adsController.HideBanner();
    }

    public void OnAdPlayed(AdResult result)
    {
        if (result == AdResult.Finished)
        {
            // A completed ad pushes the next one further out than a skipped or failed one, for
            // example 120 s against 30 s.
            this.nextMinAdPlayTime = Time.unscaledTime + this.currentAdConfig.completedAdDelaySeconds;
        }
        else
        {
            this.nextMinAdPlayTime = Time.unscaledTime + this.currentAdConfig.minAdDelaySeconds;
        }

        // Any ad shown, whatever its result, restarts the count of ad-free games.
        this.currentNoAdGames = 0;
    }

    public void EndGameAd(Action action)
    {
        if (!ShouldPlayAd())
        {
            this.currentNoAdGames++;
            action();
        }
        else
        {
            DoActionWithAd(action);
        }
    }

    public void DoActionWithAd(Action action)
    {
        // The timer is moved forward before the ad shows and again by OnAdPlayed when it ends. The
        // caller's action runs whatever the ad's result.
        this.nextMinAdPlayTime = Time.unscaledTime + this.currentAdConfig.minAdDelaySeconds;
        adsController.ShowVideoAd(result =>
        {
            action();
            OnAdPlayed(result);
        });
        this.currentNoAdGames = 0;
    }

    public void DoActionWithRewardedAd(Action sucessAction, Action failedAction)
    {
        adsController.ShowRewardedAd(result =>
        {
			this.nextMinAdPlayTime = Time.unscaledTime + this.currentAdConfig.minAdDelaySeconds;
            // In the editor the success action always runs, whatever the result.
            if (Application.isEditor)
            {
                sucessAction();
            }
            else if (result == AdResult.Finished)
            {
                sucessAction();
            }
            else
            {
                failedAction();
            }
            OnAdPlayed(result);
        });
    }

    public bool IsRewaredVideoReady()
    {
        // The editor counts as ready so rewarded flows can be tested without a provider.
        return !this.disableAds && (adsController.RewardedVideoReady() || Application.isEditor);
    }
}
