/*
 * Adapts the DalmevanSauce calls to the toolkit's ads provider interface, mapping availability,
 * display and banner calls one to one.
 */
using TORVEVIK.UnityToolkit.Ads;

public class DalmevanAdsProvider : IAdsProvider
{
    public override bool InterstitialReady() {
        return DalmevanSauce.IsInterstitialAvailable();
    }

    public override bool RewardedReady() {
        return DalmevanSauce.IsRewardedVideoAvailable();
    }

    public override void ShowInterstitialAd(AdCallback callback) {
        DalmevanSauce.ShowInterstitial();
        // Success is reported as soon as the show call returns, whatever the ad's outcome.
        callback.Invoke(AdResult.Success);
    }

    public override void ShowRewardedAd(AdCallback callback) {
        // A watched video is reported as Finished, the result that pays; a false one as Skipped.
        DalmevanSauce.ShowRewardedVideo(result => callback.Invoke(result ? AdResult.Finished : AdResult.Skipped));
    }

    public override void ShowBanner() {
        DalmevanSauce.ShowBanner();
    }

    public override void HideBanner() {
        DalmevanSauce.HideBanner();
    }
}
