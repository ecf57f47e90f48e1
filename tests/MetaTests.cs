/*
 * Drives the meta game end to end through a test host that starts the scene, takes touch, press,
 * type and toggle commands, advances time and reads back the text at a UI path, where Shown gives
 * null for anything not on screen. DragCarousel swipes the skins carousel, and PlayLevel plays a
 * level through its zones, optionally keeping a screen dump every tenth of a second. Each test
 * starts a fresh scene and sets currency, rank or level with debug buttons or by editing
 * definitions. It then checks both the app's state and what is shown. Several tests call
 * TestScene.Restart and check that purchases, ranks, currency and the rating answer come back from
 * saved data.
 */
using System.Collections.Generic;
using System.Linq;
using AppodealAds.Unity.Api;
using UnityEngine;
using Xunit;

/// <summary>
/// The meta game through the host's scene: skins, weapons and colours shops, ranks, rating, currency.
/// </summary>
public class MetaTests
{
    /// <summary>Drags the skins carousel one skin to the right and lets it snap.</summary>
    static void DragCarousel(GameHost host, int fromX = 540, int toX = 40)
    {
        // The default drag goes from x 540 to x 40 at the same height, 500 pixels to the left.
        // Callers pass 40 and 540 to move the carousel back the other way.
        host.Run("touch " + fromX + " 960");
        host.Wait(0.1f);
        host.Run("move " + toX + " 960");
        host.Wait(0.1f);
        host.Run("release");
        // The one second wait gives the carousel time to snap before the caller reads the panel or
        // presses a button.
        host.Wait(1f);
    }

    /// <summary>Plays a level of that many zones to its end; watch keeps every screen on the way.</summary>
    static void PlayLevel(GameHost host, List<string> watch = null, int zones = 4)
    {
        host.Play();
        // The loop runs zones + 1 times. With zones 4, passes 0 to 3 hold the touch for 0.8s and
        // then wait 22 tenths (2.2s). The last pass holds for 1.3s and waits 40 tenths (4s), so
        // the level has time to end.
        for (var i = 0; i <= zones; i++)
        {
            host.Run("touch 540 900");
            host.Wait(i < zones ? 0.8f : 1.3f);
            host.Run("release");
            for (var f = 0; f < (i < zones ? 22 : 40); f++)
            {
                host.Wait(0.1f);
                // The dumps let callers look for states that show only briefly, such as currency
                // popups or the XP bar at 100%.
                watch?.Add(host.Screen());
            }
        }
    }

    /// <summary>
    /// These are path prefixes for Shown, joined with a child name such as SelectedTick or
    /// RankGauge/Gauge.
    /// </summary>
    const string Charac = "UI/Skins/CharacPanel/", Weapon = "UI/Skins/WeaponPanel/", Colors = "UI/Skins/ColorPanel/",
        Rank = "UI/Finish/EaterRank/";

    [Fact]
    public void SkinsShop_ShowsCohortPrice_BuysOnlyWithEnough_AppliesAndKeepsForNextRun()
    {
        var host = TestScene.Start();
        // The skin at index 1 is the one a single DragCarousel reaches from the starting skin.
        var gourmet = host.Defs.Meta.skins[1];
        var purchased = new List<Eater>();
        // The listener records each purchase event, so the test can check that buying an owned
        // skin fires none.
        host.App.onSkinPurchased.AddListener(purchased.Add);

        host.Run("type CohortInput A");
        host.Run("press SkinsButton");
        host.Wait(0.5f);
        // On opening, the starting skin is shown as equipped.
        Assert.Equal("EQUIPPED", host.Shown(Charac + "SelectedTick"));

        // a free skin applies without being bought
        gourmet.Set("purchaseCost", 0L);
        DragCarousel(host);
        host.Run("press CharacApplyButton");
        Assert.Equal(gourmet, host.App.GetCurrentSkin());
        gourmet.Set("purchaseCost", 500L);
        DragCarousel(host, 40, 540);
        host.Run("press CharacApplyButton");

        DragCarousel(host);
        // In cohort A the shown price is the skin's own 500.
        Assert.Equal("500", host.Shown(Charac + "CharacPurchaseButton/Cost"));
        Assert.Null(host.Shown(Charac + "SelectedTick"));

        // too little currency: nothing spent, still locked
        host.Run("press CharacPurchaseButton");
        host.Wait(0.2f);
        // The scene starts with zero currency, so the 500 price can't be paid.
        Assert.Equal(0, host.App.GetCurrencies());
        Assert.False(host.App.GetSkinData(gourmet).unlocked);
        Assert.Empty(purchased);

        // the other cohort has the alternate price
        host.Run("press SkinsCloseButton");
        // After the cohort changes, the shop is closed and opened again before the price is read,
        // and cohort B shows 300.
        host.Run("type CohortInput B");
        host.Run("press SkinsButton");
        host.Wait(0.5f);
        DragCarousel(host);
        Assert.Equal("300", host.Shown(Charac + "CharacPurchaseButton/Cost"));

        // The debug rich button sets currency to 100000, as the later asserts show.
        host.Run("press DebugRichButton");
        host.Run("press CharacPurchaseButton");
        host.Wait(1f);
        // 100000 - 300 = 99700. The purchase also equips the skin and hides its price.
        Assert.Equal(100000 - 300, host.App.GetCurrencies());
        Assert.Equal("99700", host.Shown("UI/Hud/Currency"));
        Assert.Equal(new[] { gourmet }, purchased);
        Assert.Equal(gourmet, host.App.GetCurrentSkin());
        Assert.Equal("EQUIPPED", host.Shown(Charac + "SelectedTick"));
        Assert.Null(host.Shown(Charac + "CharacPurchaseButton/Cost"));

        // an owned skin is not bought again
        host.Run("press CharacPurchaseButton");
        Assert.Equal(99700, host.App.GetCurrencies());
        Assert.Single(purchased);

        // back to the first skin, applied; then the bought one applied again
        DragCarousel(host, 40, 540);
        Assert.Null(host.Shown(Charac + "SelectedTick"));
        host.Run("press CharacApplyButton");
        Assert.Equal(host.Defs.Meta.skins[0], host.App.GetCurrentSkin());
        Assert.Equal("EQUIPPED", host.Shown(Charac + "SelectedTick"));
        DragCarousel(host);
        host.Run("press CharacApplyButton");
        Assert.Equal(gourmet, host.App.GetCurrentSkin());

        host.Run("press SkinsCloseButton");
        Assert.Equal("LEVEL 1", host.Shown("UI/MainMenu/Level"));
        host.Play();
        // The bought skin's prefab is the one spawned as the run's eater.
        Assert.Equal("Gourmet(Clone)", host.Core.CurrentEater.name);

        // the purchase outlives the program
        host = TestScene.Restart();
        Assert.True(host.App.GetSkinData(host.Defs.Meta.skins[1]).unlocked);
        Assert.Equal(99700, host.App.GetCurrencies());
    }

    [Fact]
    public void Weapons_BuysOnlyWithEnough_EquipsForTheNextRunsTongue_ListsNoDebugWeapon()
    {
        var host = TestScene.Start();
        var fork = host.Defs.Meta.weapons[1];
        var purchased = new List<WeaponDef>();
        host.App.onWeaponPurchased.AddListener(purchased.Add);
        // a debug-only weapon gets no slot
        fork.debugOnly = true;
        host.Run("press SkinsButton");
        host.Run("press WeaponsTabButton");
        host.Wait(0.2f);
        Assert.Single(host.Find("WeaponPanel").GetComponentsInChildren<UIWeaponSlot>());
        host.Run("press SkinsCloseButton");
        fork.debugOnly = false;
        host.Run("press SkinsButton");
        host.Run("press WeaponsTabButton");
        host.Wait(0.2f);
        Assert.Equal(2, host.Find("WeaponPanel").GetComponentsInChildren<UIWeaponSlot>().Length);
        Assert.Equal("EQUIPPED", host.Shown(Weapon + "SelectedTick"));

        // a free weapon applies without being bought
        fork.purchaseCost = 0;
        // The number after the slot name chooses which clone is pressed: 1 is the first weapon, 2
        // the fork.
        host.Run("press WeaponSlot(Clone) 2");
        host.Wait(0.1f);
        host.Run("press WeaponApplyButton");
        Assert.Equal(fork, host.App.GetCurrentWeapon());
        fork.purchaseCost = 250;
        host.Run("press WeaponSlot(Clone) 1");
        host.Wait(0.1f);
        host.Run("press WeaponApplyButton");

        host.Run("press WeaponSlot(Clone) 2");
        host.Wait(0.1f);
        Assert.Equal("250", host.Shown(Weapon + "WeaponPurchaseButton/Cost"));
        Assert.Null(host.Shown(Weapon + "SelectedTick"));

        // With zero currency, neither purchase nor apply unlocks or equips the priced fork.
        host.Run("press WeaponPurchaseButton");
        host.Run("press WeaponApplyButton");
        Assert.Equal(0, host.App.GetCurrencies());
        Assert.False(host.App.GetWeaponSavedData(fork).unlocked);
        Assert.Empty(purchased);

        host.Run("press DebugRichButton");
        host.Run("press WeaponPurchaseButton");
        host.Wait(0.2f);
        Assert.Equal(100000 - 250, host.App.GetCurrencies());
        Assert.Equal(new[] { fork }, purchased);
        Assert.Equal("EQUIPPED", host.Shown(Weapon + "SelectedTick"));
        Assert.Null(host.Shown(Weapon + "WeaponPurchaseButton/Cost"));
        // The saved JSON records the fork as unlocked right after the purchase.
        Assert.Contains("\"Weapon_Fork\",\"unlocked\":true", PlayerPrefs.GetString("SavedData"));
        host.Run("press WeaponPurchaseButton");
        Assert.Single(purchased);

        // the first weapon applied, then the bought one again
        host.Run("press WeaponSlot(Clone) 1");
        host.Wait(0.1f);
        host.Run("press WeaponApplyButton");
        Assert.Equal(host.Defs.Meta.weapons[0], host.App.GetCurrentWeapon());
        host.Run("press WeaponSlot(Clone) 2");
        host.Wait(0.1f);
        host.Run("press WeaponApplyButton");
        // 100000 - 250 = 99750, and applying weapons again leaves it unchanged.
        Assert.Equal(99750, host.App.GetCurrencies());

        host.Run("press SkinsCloseButton");
        host.Play();
        // The equipped weapon appears in the run as an inactive-or-active TongueObject child of
        // the tongue.
        Assert.Equal("Fork(Clone)", host.Core.CurrentEater.tongue.GetComponentInChildren<TongueObject>(true)?.name);
        // a tongue set up again drops its weapon's object
        var tongue = host.Core.CurrentEater.tongue;
        // Setting the tongue up again with weapon 0 removes the fork's object within one frame.
        tongue.Setup(host.Defs.Core.tongueDef, host.Defs.Meta.weapons[0]);
        host.Wait(1f / 60f);
        Assert.DoesNotContain(tongue.GetComponentsInChildren<Transform>(true), t => t.name == "Fork(Clone)");
    }

    [Fact]
    public void Colours_ListCurrentSkinRanks_ReachedOnesApply_HigherShowGaugeAndCannot()
    {
        var host = TestScene.Start();
        host.Run("press SkinsButton");
        host.Run("press ColorsTabButton");
        host.Wait(0.2f);
        var slots = host.Find("ColorPanel").GetComponentsInChildren<UIColorSlot>();
        // The colour slots list the current skin's ranks in the same order.
        Assert.Equal(host.App.GetCurrentSkin().ranks, slots.Select(s => s.skinDef));

        host.Run("press ColorSlot(Clone) 3");
        host.Wait(0.1f);
        // Slot 3 is an unreached rank. At rank index 0 it shows RANK 1/3 and a 33% gauge (1/3
        // rounded). After one rank up it shows 2/3, which is 67%.
        Assert.Equal("RANK 1/3", host.Shown(Colors + "RankGauge/RankTxt"));
        Assert.Equal("33%", host.Shown(Colors + "RankGauge/Gauge"));
        Assert.Null(host.Shown(Colors + "ColorPurchaseButton/Cost"));
        Assert.Null(host.Shown(Colors + "SelectedTick"));
        // The apply button is inactive for an unreached rank, and pressing it anyway leaves the
        // forced rank at 0.
        Assert.False(host.Find("ColorApplyButton").activeSelf);
        host.Run("press ColorApplyButton");
        Assert.Equal(0, host.App.GetCurrentSkinForcedRankIdx());

        // The debug next rank button raises the real rank to index 1, so slot 2 becomes reached.
        host.Run("press DebugNextRankButton");
        host.Run("press ColorSlot(Clone) 3");
        host.Wait(0.1f);
        Assert.Equal("RANK 2/3", host.Shown(Colors + "RankGauge/RankTxt"));
        Assert.Equal("67%", host.Shown(Colors + "RankGauge/Gauge"));
        host.Run("press ColorSlot(Clone) 2");
        host.Wait(0.1f);
        Assert.Null(host.Shown(Colors + "RankGauge/RankTxt"));
        Assert.True(host.Find("ColorApplyButton").activeInHierarchy);
        host.Run("press ColorApplyButton");
        Assert.Equal(1, host.App.GetCurrentSkinForcedRankIdx());
        Assert.Equal("EQUIPPED", host.Shown(Colors + "SelectedTick"));
        // The saved JSON holds both the reached rank and the forced colour rank.
        Assert.Contains("\"lastRank\":1,\"forcedRank\":1", PlayerPrefs.GetString("SavedData"));

        // a lower reached rank applies too; the real rank stays
        host.Run("press ColorSlot(Clone) 1");
        host.Wait(0.1f);
        host.Run("press ColorApplyButton");
        Assert.Equal(0, host.App.GetCurrentSkinForcedRankIdx());
        // Applying a lower colour changes only the forced rank. The real rank stays at 1.
        Assert.Equal(1, host.App.GetCurrentRankIdx());
    }

    [Fact]
    public void Ranks_FinishAddsXp_AnimatesBar_AppliesRankUpWithLongerTongueAndMaxMark()
    {
        var host = TestScene.Start();
        // The run starts at rank index 1.
        host.Run("press DebugNextRankButton");
        var screens = new List<string>();
        PlayLevel(host, screens);

        var stats = host.Core.CurrentLevelStats;
        // Finish XP is 160 plus 10 per perfect zone and 5 per near miss. The test expects 150 of
        // it to go on reaching rank 2, the last rank. For example, 1 perfect zone and 2 near
        // misses give 180, leaving 30.
        var xp = 100 + 60 + 10 * stats.perfectsZoneCount + 5 * stats.nearMissCount;
        var data = host.App.GetCurrentSkinData();
        Assert.Equal(2, data.lastRank);
        Assert.Equal(xp - 150, data.totalXp);
        Assert.Equal(2, data.forcedRank);

        // the bar first fills on the old rank, then shows the new rank's part
        var bar = screens.Where(sc => sc.Contains("UI/Finish/Title")).Select(sc => sc.Split('\n')
            .FirstOrDefault(l => l.StartsWith("UI/Finish/EaterRank/XpAfter: "))).ToList();
        Assert.Contains("UI/Finish/EaterRank/XpAfter: 100%", bar);
        // The final fill is the spare XP over 200. With 30 spare, 30 * 100 / 200 gives 15%.
        Assert.Equal(Mathf.RoundToInt((xp - 150) * 100f / 200f) + "%", host.Shown(Rank + "XpAfter"));
        Assert.Equal("LONGER TONGUE!", host.Shown(Rank + "LenghtUp"));
        Assert.Equal("MAX RANK", host.Shown(Rank + "RankMax"));
        // At max rank the rank number is hidden and the max mark is shown instead.
        Assert.Null(host.Shown(Rank + "RankNum"));

        // the rank up outlives the program
        host = TestScene.Restart();
        Assert.Equal(2, host.App.GetCurrentRankIdx());
        Assert.Equal(xp - 150, host.App.GetCurrentSkinData().totalXp);
    }

    [Fact]
    public void Currency_HudFollowsWithPopups_FinishDoublesOnceThroughRewardedAd()
    {
        var host = TestScene.Start();
        host.Run("press DebugRichButton");
        host.Wait(1f);
        // The HUD count moves toward the new amount over time, so each check waits a second first.
        Assert.Equal("100000", host.Shown("UI/Hud/Currency"));
        host.Run("press DebugPoorButton");
        host.Wait(1f);
        Assert.Equal("0", host.Shown("UI/Hud/Currency"));

        var screens = new List<string>();
        PlayLevel(host, screens);
        var won = host.App.WonCurrency;
        Assert.True(won > 0);
        // While the level plays, currency popups show on the HUD.
        Assert.Contains(screens, sc => sc.Contains("UI/Hud/SpawnCont/PopCurrency(Clone): +"));
        Assert.Equal(won, host.App.GetCurrencies());
        Assert.Equal(won.ToString(), host.Shown("UI/Hud/Currency"));
        Assert.Equal("+" + won + " coins", host.Shown("UI/Finish/CurrencyWon"));
        // The finish offers a x3 multiplier, not a doubling.
        Assert.Equal("x3", host.Shown("UI/Finish/DoubleCurrencyButton/CurrencyMult"));
        // one rank up at most from the first rank: no max mark, no longer tongue
        Assert.Null(host.Shown(Rank + "RankMax"));
        Assert.Null(host.Shown(Rank + "LenghtUp"));
        Assert.NotNull(host.Shown(Rank + "RankNum"));

        // an ad that fails pays nothing and leaves the button
        Appodeal.FailNext = VidCoinAndroid.FailNext = true;
        host.Run("press DoubleCurrencyButton");
        host.Wait(0.5f);
        Assert.Equal(won, host.App.GetCurrencies());
        Assert.NotNull(host.Shown("UI/Finish/DoubleCurrencyButton/CurrencyMult"));
        Appodeal.FailNext = VidCoinAndroid.FailNext = false;

        // The event count is taken before the press, so only the event sent by this ad is checked.
        var shown = Tenjin.SentEvents.Count;
        host.Run("press DoubleCurrencyButton");
        host.Wait(1f);
        Assert.Equal("rv_shown", Tenjin.SentEvents.Skip(shown).Single());
        // The rewarded ad triples the winnings: the total becomes 3 * won, not won + 3 * won.
        Assert.Equal(3 * won, host.App.GetCurrencies());
        Assert.Equal((3 * won).ToString(), host.Shown("UI/Hud/Currency"));
        Assert.Equal("+" + 3 * won + " coins", host.Shown("UI/Finish/CurrencyWon"));
        // The multiplier text goes away after use, so the reward can be taken once.
        Assert.Null(host.Shown("UI/Finish/DoubleCurrencyButton/CurrencyMult"));

        host.Run("press FinishContinueButton");
        host.Wait(1f);
        Assert.Equal((3 * won).ToString(), host.Shown("UI/Hud/Currency"));
        // The tripled total is saved and survives a restart.
        Assert.Equal(3 * won, TestScene.Restart().App.GetCurrencies());
    }

    [Fact]
    public void CurrencyShop_WinsWithRewardedAd_ButtonOnlyWhenAdReady()
    {
        var host = TestScene.Start();
        host.Run("press ShopButton");
        // The shop offers 50 currency for one rewarded ad.
        Assert.Equal("+50", host.Shown("UI/Shop/WinCurrencyButton/CurrencyToWin"));
        host.Run("press WinCurrencyButton");
        host.Wait(0.2f);
        Assert.Equal(50, host.App.GetCurrencies());
        Assert.Null(host.Shown("UI/Shop/Title"));
        // The 50 coins come as 50 separate +1 popups in one screen dump. The HUD reaches 50 only
        // after the wait.
        Assert.Equal(50, host.Screen().Split('\n').Count(l => l.Contains("UI/Hud/SpawnCont/PopCurrency(Clone): +1 coin")));
        host.Wait(1f);
        Assert.Equal("50", host.Shown("UI/Hud/Currency"));

        // With no ad fill in either provider, the shop still opens but shows no win button.
        Appodeal.NoFill = VidCoinAndroid.NoFill = true;
        host.Run("press ShopButton");
        Assert.Equal("SHOP", host.Shown("UI/Shop/Title"));
        Assert.Null(host.Shown("UI/Shop/WinCurrencyButton/CurrencyToWin"));
    }

    [Fact]
    public void Rating_AskedAfterFinishFromMinLevel_RateOpensStore_NeverAgain()
    {
        var host = TestScene.Start();
        // This starts at the second level, which is played with 5 zones. During the finish, the
        // player level reads 2, and after Continue the menu shows LEVEL 3.
        host.Run("press DebugNextLevelButton");
        PlayLevel(host, zones: 5);
        Assert.Equal(2, host.App.GetPlayerLevel());
        host.Run("press FinishContinueButton");
        host.Wait(0.2f);
        Assert.Equal("ENJOYING GLOUTON? RATE US!", host.Shown("UI/Rate/Title"));
        // The level the prompt was shown at is saved when it appears, before any answer.
        Assert.Contains("\"rateAskedLevel\":2", PlayerPrefs.GetString("SavedData"));

        var logs = new List<string>();
        // The log hook picks up the store URL that the rate button opens.
        Debug.Logged += logs.Add;
        host.Run("press RateButton");
        host.Wait(0.2f);
        Debug.Logged -= logs.Add;
        Assert.Contains("OpenURL market://details?id=com.example.eater", logs);
        Assert.Null(host.Shown("UI/Rate/Title"));
        Assert.Equal("LEVEL 3", host.Shown("UI/MainMenu/Level"));

        // the store page takes the player away: the answer must outlive the program
        host = TestScene.Restart();
        // Four more levels would pass where a prompt could come again, but after a rating none is
        // due.
        for (var i = 0; i < 4; i++)
            host.Run("press DebugNextLevelButton");
        Assert.False(host.App.ShouldAskRate());
    }

    [Fact]
    public void Rating_NoDefersPromptByDeltaLevels()
    {
        var host = TestScene.Start();
        var rate = host.Find<UIRate>("Rate");
        var answers = new List<bool>();
        var asked = new List<int>();
        // The loop calls ShowIfNeeded at levels 0 to 5. A prompt first comes at level 2, and
        // answering No pushes the next one to level 5.
        for (var level = 0; level <= 5; level++)
        {
            rate.ShowIfNeeded(answers.Add);
            if (host.Shown("UI/Rate/Title") != null)
            {
                asked.Add(level);
                host.Run("press RateNoButton");
                Assert.Null(host.Shown("UI/Rate/Title"));
            }
            host.Run("press DebugNextLevelButton");
        }
        Assert.Equal(new[] { 2, 5 }, asked);
        // The callback gets false on every call, including the four where no prompt was shown.
        Assert.Equal(Enumerable.Repeat(false, 6), answers);
    }
}
