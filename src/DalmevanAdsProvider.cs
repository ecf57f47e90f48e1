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
        // The callback reports success as soon as the show call returns, whether or not an ad was
        // actually shown.
        callback.Invoke(AdResult.Success);
    }

    public override void ShowRewardedAd(AdCallback callback) {
        // A false result from the rewarded video is reported as Skipped, never as a failure.
        DalmevanSauce.ShowRewardedVideo(result => callback.Invoke(result ? AdResult.Success : AdResult.Skipped));
    }
}
