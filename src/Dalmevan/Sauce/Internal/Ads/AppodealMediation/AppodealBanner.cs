/*
 * Wraps the Appodeal SDK banner as a BannerAd, registering itself as the SDK's banner listener
 * when constructed and clearing that listener when events are unregistered; the load callback
 * records the height that the show callback later reports.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

namespace Dalmevan.Sauce.Internal.Ads.AppodealMediation
{
    /// <summary>
    /// Bottom banner. The height the SDK gives on load is passed on when the banner shows.
    /// </summary>
    public class AppodealBanner : BannerAd, IBannerAdListener
    {
        /// <summary>
        /// Holds 0 until the first onBannerLoaded; each later load overwrites it.
        /// </summary>
        private float _height;

        public AppodealBanner()
        {
            Appodeal.setBannerCallbacks(this);
        }

        public override void Show()
        {
            Appodeal.show(Appodeal.BANNER_BOTTOM);
        }

        public override void Hide()
        {
            Appodeal.hide(Appodeal.BANNER);
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();

            Appodeal.setBannerCallbacks(null);
        }

        public void onBannerLoaded(int height, bool isPrecache)
        {
            _height = height;
        }

        public void onBannerShown()
        {
            // A show before any load reports a height of 0.
            OnAdShownCallback(_height);
        }
    }
}
