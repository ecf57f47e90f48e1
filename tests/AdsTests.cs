using System.Collections.Generic;
using System.Linq;
using AppodealAds.Unity.Api;
using Dalmevan.Sauce.Internal.CrossPromo.Canvas;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

/// <summary>
/// The ads chain (GloutonAdsController -> AdsController -> DalmevanAdsProvider -> DalmevanSauce ->
/// DalmevanAds -> Appodeal / VidCoin), analytics, A/B cohorts and cross-promo, through the host's scene.
/// </summary>
public class AdsTests
{
    const string MediationKey = "DalmevanAds_MediationType";

    /// <summary>A new player whose install drew this mediation order (1 Appodeal first, 2 VidCoin first).</summary>
    static GameHost StartWithOrder(int order)
    {
        TestScene.Start();
        PlayerPrefs.SetInt(MediationKey, order);
        var host = TestScene.Restart();
        host.Wait(0.1f);
        return host;
    }

    /// <summary>From the main menu: a first shot that eats, a second held into the obstacles.</summary>
    static void PlayToGameOver(GameHost host)
    {
        host.Play();
        host.Shot();
        host.Shot(1.5f, 1.5f);
    }

    /// <summary>From the main menu: level 1 played through to its finish screen.</summary>
    static void PlayToFinish(GameHost host)
    {
        host.Play();
        for (var i = 0; i < 6; i++)
            host.Shot();
    }

    /// <summary>From the main menu: the skins menu, dragged to its second skin.</summary>
    static void ShowSecondSkin(GameHost host)
    {
        host.Run("press SkinsButton");
        host.Wait(0.2f);
        host.Run("touch 900 900");
        host.Wait(0.1f);
        host.Run("move 500 900");
        host.Wait(0.1f);
        host.Run("release");
        host.Wait(1f);
    }

    static int Currency(GameHost host)
    {
        return host.App.GetCurrencies();
    }

    static int Count(List<int> shown, int type)
    {
        return shown.Count(t => t == type);
    }

    //---------------------------------------------------------------------------------------------
    [Fact]
    public void SdkStart_InitialisesNetworksKeepsOrderConnectsTenjinAndReleasesHeldBackObjects()
    {
        var host = TestScene.Start();
        host.Wait(0.1f);

        Assert.True(host.Find("CrossPromoCanvas").activeSelf);
        Assert.True(Tenjin.Connected);
        Assert.True(Tenjin.OptedIn);
        Assert.True(Appodeal.isLoaded(Appodeal.INTERSTITIAL) && Appodeal.isLoaded(Appodeal.REWARDED_VIDEO));
        var order = PlayerPrefs.GetInt(MediationKey, 0);
        Assert.Contains(order, new[] { 1, 2 });

        // a new launch keeps the order drawn
        host = TestScene.Restart();
        host.Wait(0.1f);
        Assert.Equal(order, PlayerPrefs.GetInt(MediationKey, 0));
    }

    [Fact]
    public void Banner_ShownByTheMenuOnce_NotWithAdsDisabledOrNoAdBought()
    {
        var host = TestScene.Start();
        host.Wait(0.1f);
        Assert.True(Appodeal.BannerVisible);
        Assert.Equal(1, Count(Appodeal.Shown, Appodeal.BANNER_BOTTOM));

        // the menu shown again while the banner shows: nothing more
        host.Run("press SkinsButton");
        host.Run("press SkinsCloseButton");
        host.Wait(0.1f);
        Assert.NotNull(host.Shown("UI/MainMenu/Level"));
        Assert.Equal(1, Count(Appodeal.Shown, Appodeal.BANNER_BOTTOM));

        // NO_AD bought: no banner from the next launch on
        host.App.savedDataController.SavedData.inventory.SetCount(SavedDataTUType.NO_AD, 1);
        host.App.savedDataController.SaveData();
        host = TestScene.Restart();
        host.Wait(0.1f);
        Assert.False(Appodeal.BannerVisible);
        Assert.Equal(0, Count(Appodeal.Shown, Appodeal.BANNER_BOTTOM));

        // ads disabled: still none when the menu comes back; enabled again, the menu shows it
        host.App.savedDataController.SavedData.inventory.SetCount(SavedDataTUType.NO_AD, 0);
        var ads = host.Find<GloutonAdsController>("Ads");
        ads.disableAds = true;
        host.Run("press SkinsButton");
        host.Run("press SkinsCloseButton");
        host.Wait(0.1f);
        Assert.False(Appodeal.BannerVisible);
        ads.disableAds = false;
        host.Run("press SkinsButton");
        host.Run("press SkinsCloseButton");
        host.Wait(0.1f);
        Assert.True(Appodeal.BannerVisible);
    }

    [Fact]
    public void Interstitial_AfterAGame_OnlyWhenDelayOrNoAdGamesAllow_AndTheGameGoesOnWithoutFill()
    {
        var host = StartWithOrder(1);

        // within minAdDelaySeconds of launch: no ad
        PlayToGameOver(host);
        host.Run("press GameOverQuitButton");
        host.Wait(0.2f);
        Assert.Equal(0, Count(Appodeal.Shown, Appodeal.INTERSTITIAL));
        Assert.NotNull(host.Shown("UI/MainMenu/Level"));

        // a watched rewarded video counts as an ad and pushes the time rule far (completedAdDelaySeconds),
        // DalmevanAds' own pacing 30 s on: after that, only the count of games without an ad lets one play
        host.Run("press ShopButton");
        host.Run("press WinCurrencyButton");
        var rewardedTime = Time.unscaledTime;
        host.Wait(0.2f);
        Assert.Equal(50, Currency(host));
        for (var i = 0; i < 3; i++)
        {
            PlayToGameOver(host);
            host.Run("press GameOverQuitButton");
            host.Wait(0.2f);
        }
        Assert.Equal(0, Count(Appodeal.Shown, Appodeal.INTERSTITIAL));

        // the fourth game since that ad, ended through the finish screen (no rating asked): an ad
        PlayToFinish(host);
        Assert.NotNull(host.Shown("UI/Finish/Title"));
        Assert.InRange(Time.unscaledTime - rewardedTime, 30f, 120f);
        host.Run("press FinishContinueButton");
        host.Wait(0.2f);
        Assert.Equal(1, Count(Appodeal.Shown, Appodeal.INTERSTITIAL));
        Assert.Equal(new[] { "rv_shown", "fs_shown" }, Tenjin.SentEvents);
        Assert.NotNull(host.Shown("UI/MainMenu/Level"));

        // right after it: none
        PlayToGameOver(host);
        host.Run("press GameOverQuitButton");
        host.Wait(0.2f);
        Assert.Equal(1, Count(Appodeal.Shown, Appodeal.INTERSTITIAL));

        // later, with no network holding one: none, and the menu is back at once
        Appodeal.NoFill = true;
        VidCoinAndroid.NoFill = true;
        host.Wait(31f);
        PlayToGameOver(host);
        host.Run("press GameOverQuitButton");
        Assert.NotNull(host.Shown("UI/MainMenu/Level"));
        Assert.Null(host.Shown("UI/GameOver/Title"));
        host.Wait(0.2f);
        Assert.Equal(1, Count(Appodeal.Shown, Appodeal.INTERSTITIAL));
        Assert.Equal(1, Tenjin.SentEvents.Count(e => e == "fs_shown"));
    }

    [Fact]
    public void Rewarded_FirstNetworkOfTheOrderThenTheOther_PaysOnlyAFinishedAd()
    {
        var host = StartWithOrder(2);

        // continue: VidCoin first
        PlayToGameOver(host);
        Assert.NotNull(host.Shown("UI/GameOver/ContinueButton/ContinueTimer"));
        host.Run("press ContinueButton");
        host.Wait(0.2f);
        Assert.Null(host.Shown("UI/GameOver/Title"));
        Assert.NotNull(host.Shown("UI/CoreGame/Score"));
        Assert.Equal(0, Count(Appodeal.Shown, Appodeal.REWARDED_VIDEO));
        Assert.Equal(new[] { "rv_shown" }, Tenjin.SentEvents);
        host.Shot(1.5f, 1.5f);
        host.Run("press GameOverQuitButton");
        host.Wait(0.2f);

        // currency shop: a VidCoin video that ends in error pays nothing and does not fall back
        host.Run("press ShopButton");
        VidCoinAndroid.FailNext = true;
        host.Run("press WinCurrencyButton");
        host.Wait(0.2f);
        Assert.Equal(0, Currency(host));
        Assert.Equal(0, Count(Appodeal.Shown, Appodeal.REWARDED_VIDEO));
        // VidCoin without a video: Appodeal's plays and pays
        VidCoinAndroid.NoFill = true;
        host.Run("press ShopButton");
        host.Run("press WinCurrencyButton");
        host.Wait(0.2f);
        Assert.Equal(50, Currency(host));
        Assert.Equal(1, Count(Appodeal.Shown, Appodeal.REWARDED_VIDEO));
        Assert.Equal(3, Tenjin.SentEvents.Count(e => e == "rv_shown"));
    }

    [Fact]
    public void Analytics_ProgressionDesignBuildAndCohort_RefusesASecondGameAnalytics_FacebookOnEachResume()
    {
        var activations = 0;
        var refused = false;
        System.Action<string> onLog = l =>
        {
            activations += l == "Facebook: ActivateApp" ? 1 : 0;
            refused |= l.Contains("GameAnalytics has been added manually");
        };
        Debug.Logged += onLog;
        try
        {
            var host = TestScene.Start();
            host.Wait(0.1f);
            var cohort = host.App.savedDataController.SavedData.abCohort;
            Assert.Equal(new[] { "Initialize", "AvailableCustomDimensions01 A,B", "CustomDimension01 " + cohort, "Build 1.0.0" },
                GameAnalytics.Events);
            Assert.Equal(1, activations);
            host.Run("pause");
            host.Wait(0.1f);
            Assert.Equal(1, activations);
            host.Run("resume");
            host.Run("pause");
            host.Run("resume");
            host.Wait(0.1f);
            Assert.Equal(3, activations);

            GameAnalytics.Events.Clear();
            PlayToGameOver(host);
            var score = host.Shown("UI/GameOver/Score").Split(' ').Last();
            host.Run("press GameOverQuitButton");
            PlayToFinish(host);
            var finalScore = host.Shown("UI/Finish/Score").Split(' ').Last();
            host.Run("press FinishContinueButton");
            host.Wait(0.1f);
            Assert.Equal(new[]
            {
                "Progression Start game", "Progression Fail game score " + score,
                "Progression Start game", "Progression Complete game score " + finalScore,
                "Design SkinRankUp:Glouton:1",
            }, GameAnalytics.Events);

            // the second skin bought in the skins menu
            GameAnalytics.Events.Clear();
            host.Run("press DebugRichButton");
            ShowSecondSkin(host);
            host.Run("press SkinsPurchaseButton");
            Assert.Equal(new[] { "Design SkinPurchased:Gourmet" }, GameAnalytics.Events);

            // a GameAnalytics object already there: the analytics start stops before initialising
            GameAnalytics.Events.Clear();
            Object.Instantiate(host.Find<AnalyticsController>("Analytics"));
            host.Wait(0.1f);
            Assert.True(refused);
            Assert.Empty(GameAnalytics.Events);
        }
        finally
        {
            Debug.Logged -= onLog;
        }
    }

    [Fact]
    public void Cohorts_NewPlayerKeepsOne_DebugPanelForcesAnother()
    {
        var host = TestScene.Start();
        host.Wait(0.1f);
        var cohort = host.App.savedDataController.SavedData.abCohort;
        Assert.Contains(cohort, new[] { "A", "B" });
        host = TestScene.Restart();
        host.Wait(0.1f);
        Assert.Equal(cohort, host.App.savedDataController.SavedData.abCohort);

        var other = cohort == "A" ? "B" : "A";
        GameAnalytics.Events.Clear();
        host.Run("press DebugCohortsButton");
        host.Run("press " + other);
        Assert.Equal(new[] { "CustomDimension01 " + other }, GameAnalytics.Events);

        host = TestScene.Restart();
        host.Wait(0.1f);
        Assert.Equal(other, host.App.savedDataController.SavedData.abCohort);
    }

    [Fact]
    public void CrossPromo_ShowAndHideReachTheirListeners()
    {
        var shows = 0;
        var hides = 0;
        System.Action onShow = () => shows++;
        System.Action onHide = () => hides++;
        CrossPromoEvents.TriggerShow();
        CrossPromoEvents.ShowEvent += onShow;
        CrossPromoEvents.HideEvent += onHide;
        try
        {
            CrossPromoEvents.TriggerShow();
            Assert.Equal((1, 0), (shows, hides));
            CrossPromoEvents.TriggerHide();
            Assert.Equal((1, 1), (shows, hides));
        }
        finally
        {
            CrossPromoEvents.ShowEvent -= onShow;
            CrossPromoEvents.HideEvent -= onHide;
        }
    }
}
