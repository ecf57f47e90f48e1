using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

namespace Dalmevan.Sauce.Internal.Ads.AppodealMediation
{
    public class AppodealRewardedVideo : RewardedVideoAd, IRewardedVideoAdListener
    {
        /// <summary>
        /// Appodeal caches its ads itself; the unit only listens on the default placement.
        /// </summary>
        public AppodealRewardedVideo() : base("Appodeal", "default", true)
        {
            RegisterEvents();
        }

        public override void Show()
        {
            base.Show();

            Appodeal.show(Appodeal.REWARDED_VIDEO);
        }

        /// <summary>
        /// Asks the SDK directly instead of the cached loaded flag.
        /// </summary>
        public override bool IsLoaded()
        {
            return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();

            Appodeal.setRewardedVideoCallbacks(this);
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();

            Appodeal.setRewardedVideoCallbacks(null);
        }

        public void onRewardedVideoShowFailed()
        {
            OnAdFailedToPlayCallback("onRewardedVideoShowFailed");
        }

        /// <summary>
        /// The SDK reports the reward before the close, so listeners hear true once; the close then
        /// finds them cleared.
        /// </summary>
        public void onRewardedVideoFinished(double amount, string name)
        {
            OnAdReceivedRewardCallback();
        }

        public void onRewardedVideoClosed(bool finished)
        {
            OnAdClosedCallback();
        }
    }
}
