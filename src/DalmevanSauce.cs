using System;
using System.Collections.Generic;
using Dalmevan.Sauce.Internal.Ads;
using Dalmevan.Sauce.Internal.Analytics;
using UnityEngine;

/// <summary>
/// The SDK's front. The scene's instance starts the SDK in Start, once every Awake has run: Appodeal
/// through DalmevanAds, VidCoin (whose placements are built when it reports in) and Tenjin, then it
/// switches on the objects DalmevanSauceEnabler held back. The static methods are the game's way to
/// the ads.
/// </summary>
public class DalmevanSauce : MonoBehaviour
{
    // No consent screen is ever shown (the GDPR button is always hidden), so consent is taken as
    // given and GDPR as not applicable.
    private const bool Consent = true;

    [SerializeField]
    private DalmevanSettings settings;
    [SerializeField]
    private VidCoin vidCoin;
    [SerializeField]
    private DalmevanSauceEnabler enabler;

    private static DalmevanSettings currentSettings;

    void Start()
    {
        currentSettings = this.settings;
        DalmevanAds.Init(this.settings, Consent);

        // A static handler, removed first, so a second start does not add it twice.
        VidCoin.OnVidcoinInit.Remove(OnVidcoinInit);
        VidCoin.OnVidcoinInit.Add(OnVidcoinInit);
        this.vidCoin.Init(Consent, false);

        TenjinWrapper.SetConsent(Consent);
        TenjinWrapper.Connect();

        foreach (var go in this.enabler.objetsToEnable)
            go.SetActive(true);
    }

    static void OnVidcoinInit(Dictionary<string, object> infos)
    {
        DalmevanAds.InitVidcoinPlacements(infos, currentSettings);
    }

    public static bool IsInterstitialAvailable()
    {
        return DalmevanAds.IsInterstitialAvailable();
    }

    public static bool IsRewardedVideoAvailable()
    {
        return DalmevanAds.IsRewardedVideoAvailable();
    }

    public static void ShowInterstitial()
    {
        DalmevanAds.ShowInterstitial(null);
    }

    public static void ShowRewardedVideo(Action<bool> onComplete)
    {
        DalmevanAds.ShowRewardedVideo(onComplete);
    }

    public static void ShowBanner()
    {
        DalmevanAds.ShowBanner(null);
    }

    public static void HideBanner()
    {
        DalmevanAds.HideBanner();
    }
}
