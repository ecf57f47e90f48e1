/*
 * InterstitialAd backed by one VidCoin placement code. At construction it subscribes to VidCoin's
 * shared event lists. It asks the SDK directly whether a video is available, and turns campaign
 * updates and view dismissals into the base class's loaded, failed and closed callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads.VidCoinMediation
{
    public class VidCoinInterstitial : InterstitialAd
    {
        /// <summary>
        /// Autofetch is passed as true. Events are registered here so the object reacts to SDK
        /// callbacks as soon as it exists.
        /// </summary>
        public VidCoinInterstitial(string adUnit) : base("VidCoin", adUnit, true)
        {
            RegisterEvents();
        }

        public override void Show()
        {
            base.Show();

            VidCoin.PlayAdForPlacementCode(_adUnit);
        }

        public override bool IsLoaded()
        {
            return VidCoin.VideoIsAvailableForPlacement(_adUnit);
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();

            VidCoin.OnCampaignsUpdate.Add(OnCampaignUpdate);
            VidCoin.OnDidValidateView.Add(OnDidValidateView);
            VidCoin.OnViewWillAppear.Add(OnViewWillAppear);
            VidCoin.OnViewDidDisappear.Add(OnViewDidDisappear);
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();

            VidCoin.OnCampaignsUpdate.Remove(OnCampaignUpdate);
            VidCoin.OnDidValidateView.Remove(OnDidValidateView);
            VidCoin.OnViewWillAppear.Remove(OnViewWillAppear);
            VidCoin.OnViewDidDisappear.Remove(OnViewDidDisappear);
        }

        /// <summary>
        /// A campaign update is treated as a load result: an available video means loaded,
        /// otherwise the load failed.
        /// </summary>
        void OnCampaignUpdate()
        {
            DebugLog("OnCampaignUpdate");
            if (IsLoaded())
            {
                OnAdLoadedCallback();
            }
            else
            {
                OnAdFailedCallback();
            }
        }

        void OnViewDidDisappear(Dictionary<string, object> viewInfo)
        {
            // The event fires for every placement, so dismissals of other placement codes are
            // ignored. A missing "placementCode" key throws KeyNotFoundException from the
            // dictionary indexer.
            string placementCode = viewInfo["placementCode"] as string;
            if (placementCode != _adUnit)
            {
                return;
            }
            DebugLog("OnViewDidDisappear for Interstitial");
            OnAdClosedCallback();
        }

        void OnDidValidateView(Dictionary<string, object> viewInfo)
        {
            DebugLog("OnDidValidateView");
        }

        void OnViewWillAppear()
        {
            DebugLog("OnViewWillAppear");
        }
    }
}
