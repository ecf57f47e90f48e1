/*
 * RewardedVideoAd backed by one VidCoin placement code. It is wired like the VidCoin interstitial,
 * but when a view closes it reads the status code to decide whether a reward was earned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads.VidCoinMediation
{
    public class VidcoinRewardedVideo : RewardedVideoAd
    {
        public VidcoinRewardedVideo(string adUnit) : base("Vidcoin", adUnit, true)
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
        /// Availability after a campaign update chooses between the loaded and failed callbacks.
        /// The failure message is just the event name.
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
                OnAdFailedCallback("OnCampaignUpdate");
            }
        }

        void OnViewDidDisappear(Dictionary<string, object> viewInfo)
        {
            // Filters out dismissals of other placements, since all VidCoin ad objects share the
            // same global events.
            var placementCode = viewInfo["placementCode"] as string;
            if (placementCode != _adUnit)
            {
                return;
            }
            DebugLog("OnViewDidDisappear for RewardedVideo");

            // Success first completes with true; the close below then calls Complete(false), which
            // finds OnComplete already cleared, so the caller sees true. Error and Cancel skip the
            // reward, so the close delivers false. Any other code throws before the close, and no
            // completion is delivered.
            var statusCode = (VidCoin.VCStatusCode) viewInfo["statusCode"];
            switch (statusCode)
            {
                case VidCoin.VCStatusCode.VCStatusCodeSuccess:
                    OnAdReceivedRewardCallback();
                    break;
                case VidCoin.VCStatusCode.VCStatusCodeError:
                    break;
                case VidCoin.VCStatusCode.VCStatusCodeCancel:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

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
