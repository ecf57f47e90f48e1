/*
 * Adapts Appodeal's interstitial to the InterstitialAd base. Readiness and showing go straight to
 * the Appodeal SDK. The SDK's show-failed and closed callbacks both feed the base's completion
 * path, which runs and then clears OnComplete. The instance becomes Appodeal's interstitial
 * listener when constructed and stops being it on Destroy.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

namespace Dalmevan.Sauce.Internal.Ads.AppodealMediation
{
    public class AppodealInterstitial : InterstitialAd, IInterstitialAdListener
    {
        /// <summary>
        /// Appodeal caches its ads itself; the unit only listens on the default placement.
        /// </summary>
        public AppodealInterstitial() : base("Appodeal", "default", true)
        {
            RegisterEvents();
        }

        public override void Show()
        {
            base.Show();

            Appodeal.show(Appodeal.INTERSTITIAL);
        }

        public override bool IsLoaded()
        {
            // The answer comes from the SDK, not from the base's _loaded flag, because this class
            // wires no load callback.
            return Appodeal.isLoaded(Appodeal.INTERSTITIAL);
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();

            Appodeal.setInterstitialCallbacks(this);
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();

            Appodeal.setInterstitialCallbacks(null);
        }

        public void onInterstitialShowFailed()
        {
            OnAdFailedToPlayCallback("onInterstitialShowFailed");
        }

        public void onInterstitialClosed()
        {
            OnAdClosedCallback();
        }
    }
}
