using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The core game as a player plays it, through the host's scene: the main menu's play button, touches
/// on the screen, the game-over and finish screens, and the next level.
/// </summary>
public class PlayTests
{
    static GameHost Play()
    {
        var host = TestScene.Start();
        host.Play();
        return host;
    }

    /// <summary>The four shots of level 1 that leave only the chest and the last zone.</summary>
    static GameHost PlayToChest()
    {
        var host = Play();
        for (var i = 0; i < 4; i++)
            host.Shot();
        return host;
    }

    static List<Zone> Zones(GameHost host) => host.Core.CurrentLevel.zones;

    /// <summary>Shots until the eater dies: a long hold in front of obstacles, a short one elsewhere.</summary>
    static void Die(GameHost host)
    {
        for (var i = 0; i < 5 && host.Core.GameStateMachine.CurrentState == host.Core.GS_STARTED; i++)
        {
            if (host.Core.NextZone.obstacleRail != null)
                host.Shot(1.5f, 1f);
            else
                host.Shot();
        }
        Assert.Same(host.Core.GS_GAME_OVER, host.Core.GameStateMachine.CurrentState);
    }

    [Fact]
    public void Play_ShotEatsScoresGrowsAndHudFollows()
    {
        var host = Play();
        var core = host.Core;
        var def = host.Defs.Core;
        // slow motion comes from TongueDef, not from the bullet time ratio
        def.tongueDef.timeScale = 0.4f;
        // the level multiplier as level 3 gives it, on level 1's layout
        core.SetLevelIdx(2);
        var incs = new List<(int inc, bool special, int combo)>();
        core.onScore.AddListener((inc, t, special) => incs.Add((inc, special, core.Combo)));
        var zoneFood = Zones(host)[1].eatables.ToList();
        var food = zoneFood.Count(e => e.IsGood());

        host.Run("touch 540 900");
        host.Wait(0.3f);
        Assert.Equal(0.4f, Time.timeScale);
        host.Wait(0.5f);
        host.Run("release");
        // caught food beside the tongue is drawn to its centre (catchVisualWidth 0.2) as it rolls in
        host.Wait(0.05f);
        var caught = zoneFood.Where(e => e.Catched && !e.Eaten).ToList();
        Assert.NotEmpty(caught);
        Assert.All(caught, e => Assert.InRange(e.transform.position.x - core.CurrentEater.tongue.transform.position.x, -0.2f, 0.2f));
        host.Wait(2.15f);
        Assert.Equal(1f, Time.timeScale);

        // the food of the next zone is eaten, scored 3 x eatScore each, the combo counting each bite
        Assert.Equal(food, core.MaxToEat - core.RemainingToEat);
        var bites = incs.Where(i => !i.special).ToList();
        Assert.Equal(Enumerable.Repeat(def.eatScore * 3, food), bites.Select(i => i.inc));
        Assert.Equal(Enumerable.Range(1, food), bites.Select(i => i.combo));
        Assert.Equal(1, core.Combo);
        // a whole zone caught in one shot is perfect
        Assert.Contains((def.perfectZoneScore * 3, true), incs.Select(i => (i.inc, i.special)));
        // the fire gets the points before the multiplier, less its decay
        Assert.InRange(core.FireScore, incs.Sum(i => i.inc) / 3f - 3 * def.fireDecSpeed, incs.Sum(i => i.inc) / 3f);
        // the eater grows through the eater states and jumps to the emptied zone
        Assert.Equal(1, core.CurrentEater.CurrentStateIndex);
        Assert.True(core.CurrentEater.visualObj.localScale.x >= def.eaterStates[1].minScale);
        Assert.Same(Zones(host)[1], core.CurrentZone);

        // the next zone has obstacles behind its food: the tip brushes them, a near miss
        var nearMiss = (0, 0);
        core.onNearMissedScore.AddListener((inc, count) => nearMiss = (inc, count));
        host.Shot();
        Assert.True(nearMiss.Item2 > 0);
        Assert.Equal(def.nearMissScore * 3 * nearMiss.Item2, nearMiss.Item1);
        Assert.Equal(nearMiss.Item2, core.CurrentLevelStats.nearMissCount);
        Assert.Contains((nearMiss.Item1, true), incs.Select(i => (i.inc, i.special)));
        Assert.Equal(incs.Sum(i => i.inc), core.Score);

        host.Wait(0.5f);
        Assert.Equal(core.Score.ToString(), host.Shown("UI/CoreGame/Score"));
        Assert.Equal((core.MaxToEat - core.RemainingToEat).ToString(), host.Shown("UI/CoreGame/RemainingBalls"));
        Assert.Equal(Mathf.RoundToInt(core.CompletionRatio * 100) + "%", host.Shown("UI/CoreGame/CompletionGauge"));
    }

    [Fact]
    public void FireMode_FullGaugeGivesOneWideLongShotThatDestroysBadItems()
    {
        var host = Play();
        var core = host.Core;
        host.Shot();
        Assert.False(core.FireReady);
        host.Run("press FireButton");
        Assert.False(core.CurrentEater.OnFire);
        // the gauge decays while it is not full
        var fire = core.FireScore;
        host.Wait(1f);
        Assert.Equal(fire - host.Defs.Core.fireDecSpeed, core.FireScore, 0.05f);

        host.Shot();
        Assert.True(core.FireReady);
        host.Wait(1f);
        Assert.True(core.FireReady);
        Assert.Equal("100%", host.Shown("UI/CoreGame/FireButton/FireGauge"));

        host.Run("press FireButton");
        var eater = core.CurrentEater;
        Assert.True(eater.OnFire);
        Assert.Equal(0f, core.FireScore);

        // the hold that kills outside fire mode (see Losing)
        host.Run("touch 540 900");
        host.Wait(1.5f);
        Assert.True(eater.tongue.transform.localScale.x > 1f);
        Assert.Equal(core.RankDef.maxTongueLenght + host.Defs.Core.tongueDef.fireModeAddLenght, eater.tongue.transform.localScale.z);
        host.Run("release");
        host.Wait(3f);
        Assert.Same(core.GS_STARTED, core.GameStateMachine.CurrentState);
        Assert.Null(host.Shown("UI/GameOver/Title"));
        Assert.Empty(Zones(host)[2].eatables);
        // fire lasts one shot
        Assert.False(eater.OnFire);
        Assert.Equal(1f, eater.tongue.transform.localScale.x);
    }

    [Fact]
    public void Chest_BallsHitBreakOnAnimationEndSpewCurrencyAndPayPerfectFinish()
    {
        var host = PlayToChest();
        var core = host.Core;
        var eater = core.CurrentEater;
        var chest = core.NextZone.throwTarget;
        Assert.Equal(core.MaxToEat, eater.RemainingToThrow);
        var startState = eater.CurrentStateIndex;
        Assert.True(startState > 0);
        var finishes = new List<int>();
        core.onPerfectFinish.AddListener((inc, n) => finishes.Add(inc));

        // the eater throws while the finger is down, and shrinks as the balls run out
        host.Run("touch 540 900");
        var states = new List<int>();
        for (var i = 0; i < 78; i++)
        {
            host.Wait(1f / 60f);
            states.Add(eater.CurrentStateIndex);
        }
        Assert.Equal(0, eater.RemainingToThrow);
        Assert.True(states.Zip(states.Skip(1), (a, b) => b <= a).All(x => x) && states[0] < startState && states.Last() == 0);
        // the Break animation has not ended yet
        Assert.False(chest.broken);
        Assert.Empty(finishes);
        host.Run("release");
        var score = core.Score;
        host.Wait(0.3f);
        Assert.True(chest.broken);
        Assert.Equal(core.MaxToEat, chest.HitCount);
        Assert.Equal(new[] { host.Defs.Core.perfectFinishScore }, finishes);
        Assert.Equal(score + host.Defs.Core.perfectFinishScore, core.Score);
        Assert.Equal(host.Defs.Core.eaterStates[0].minScale, eater.visualObj.localScale.x, 2);
        // the coins are eaten after their delay
        host.Wait(3f);
        Assert.Equal(chest.HitCount, host.App.GetCurrencies());
        Assert.Equal(chest.HitCount, host.App.WonCurrency);
    }

    [Fact]
    public void Losing_GameOverContinueOnceThroughRewardedAdThenQuit()
    {
        var host = Play();
        var core = host.Core;
        Die(host);
        Assert.False(core.CurrentEater.visualObj.gameObject.activeSelf);
        Assert.Equal("GAME OVER", host.Shown("UI/GameOver/Title"));
        Assert.Equal(core.Score.ToString(), host.Shown("UI/GameOver/Score"));
        Assert.Equal("LEVEL 1", host.Shown("UI/GameOver/Level"));
        Assert.Equal((int)(core.CompletionRatio * 100) + "%", host.Shown("UI/GameOver/Completion"));
        Assert.InRange(int.Parse(host.Shown("UI/GameOver/ContinueButton/ContinueTimer")), 1, 5);
        Assert.Equal(core.Score, host.App.GetBestScore());
        // the continue offer runs out after continueDuration
        host.Wait(host.App.metaDef.continueDuration);
        Assert.Null(host.Shown("UI/GameOver/ContinueButton/ContinueTimer"));
        host.Run("press GameOverQuitButton");
        host.Wait(0.5f);
        Assert.Equal("LEVEL 1", host.Shown("UI/MainMenu/Level"));

        // a new run: Continue through a rewarded ad revives the eater in the zone it died in
        host.Play();
        Die(host);
        var zone = core.CurrentZone;
        // a zone emptied by the deadly shot is then jumped over
        var expected = core.NextZone.CheckEmpty() ? core.NextZone : zone;
        var dead = core.CurrentEater;
        var score = core.Score;
        host.Wait(1f);
        var ads = Tenjin.SentEvents.Count(e => e == "rv_shown");
        host.Run("press ContinueButton");
        host.Wait(0.1f);
        Assert.Equal(zone.eaterPos.position, core.CurrentEater.transform.position);
        host.Wait(2f);
        Assert.Null(host.Shown("UI/GameOver/Title"));
        Assert.Equal(ads + 1, Tenjin.SentEvents.Count(e => e == "rv_shown"));
        Assert.NotSame(dead, core.CurrentEater);
        Assert.Same(expected, core.CurrentZone);
        Assert.Equal(expected.eaterPos.position, core.CurrentEater.transform.position);
        Assert.Equal(score, core.Score);

        // dying again: no second continue, and the level is not complete
        Die(host);
        Assert.Equal("GAME OVER", host.Shown("UI/GameOver/Title"));
        Assert.InRange(int.Parse(host.Shown("UI/GameOver/Completion").TrimEnd('%')), 1, 99);
        Assert.Null(host.Shown("UI/GameOver/ContinueButton/ContinueTimer"));
        host.Run("press GameOverQuitButton");
        host.Wait(0.5f);
        Assert.Equal("LEVEL 1", host.Shown("UI/MainMenu/Level"));
    }

    [Fact]
    public void Winning_SavesLevelAndBestShowsFinishAndContinuesToNextLevel()
    {
        var host = PlayToChest();
        host.Shot(1.3f, 4f);
        var core = host.Core;
        Assert.Same(core.GS_LEVEL_ENDED, core.GameStateMachine.CurrentState);
        Assert.True(core.CurrentZone.last);
        Assert.Equal("LEVEL COMPLETE", host.Shown("UI/Finish/Title"));
        Assert.Equal(core.Score.ToString(), host.Shown("UI/Finish/Score"));
        Assert.Equal("+" + host.App.WonCurrency + " coins", host.Shown("UI/Finish/CurrencyWon"));
        Assert.True(host.App.WonCurrency > 0);
        // the XP bar ends on the new rank's fill (the rank change is applied by then)
        var skin = host.App.GetCurrentSkinData();
        Assert.Equal(Mathf.RoundToInt(100f * skin.totalXp / host.App.GetCurrentRankDef().xpToNext) + "%", host.Shown("UI/Finish/EaterRank/XpAfter"));
        Assert.True(skin.totalXp > 0 || skin.lastRank > 0);

        // its Continue goes back to the menu with the next level ready
        var score = core.Score;
        host.Run("press FinishContinueButton");
        host.Wait(0.5f);
        Assert.Equal("LEVEL 2", host.Shown("UI/MainMenu/Level"));
        Assert.Null(host.Shown("UI/Finish/Title"));
        Assert.Equal(1, core.LevelIdx);
        Assert.Equal(host.Defs.Core.GetLevel(1).name, core.CurrentLevel.name);

        // LEVEL_IDX and the best score are saved: the next launch shows them
        host = TestScene.Restart();
        Assert.Equal("LEVEL 2", host.Shown("UI/MainMenu/Level"));
        Assert.Equal("BEST " + score, host.Shown("UI/MainMenu/BestScore"));
    }

    /// <summary>Zones, eaters and levels under the core game's container, and its chests broken.</summary>
    static (int zones, int eaters, int levels, int broken) Live(GameHost host)
    {
        var cont = host.Core.CurrentLevel.transform.parent;
        bool Under(Transform t) => t != null && (t == cont || Under(t.parent));
        var all = EngineHost.AllObjects().Where(go => go.activeInHierarchy && Under(go.transform.parent)).ToList();
        return (all.Count(go => go.GetComponent<Zone>() != null), all.Count(go => go.GetComponent<Eater>() != null),
            all.Count(go => go.GetComponent<Level>() != null),
            all.Count(go => go.GetComponent<ThrowTarget>() != null && go.GetComponent<ThrowTarget>().broken));
    }

    static void AssertCleanStart(GameHost host, int zones)
    {
        var core = host.Core;
        Assert.Equal((zones, 1, 1, 0), Live(host));
        Assert.Equal((0, 1, 0f, 0), (core.Score, core.Combo, core.FireScore, core.ContinueCount));
        Assert.Equal((core.MaxToEat, Zones(host)[0], 0, 1f), (core.RemainingToEat, core.CurrentZone, core.CurrentEater.CurrentStateIndex, Time.timeScale));
    }

    [Fact]
    public void Restart_SecondLevelLevelAfterDeathAndDebugRestartStartClean()
    {
        var host = Play();
        var zones = Zones(host).Count;
        Assert.Equal(host.Defs.Core.GetLevel(0).zoneCount + 1 + host.Defs.Core.lastZonesListPool.Count, zones);
        Die(host);
        host.Run("press ContinueButton");
        host.Wait(2f);
        Die(host);
        host.Run("press GameOverQuitButton");
        host.Wait(0.5f);
        AssertCleanStart(host, zones);

        // the restarted run plays as a first one: one score per bite, nothing from the dead run
        host.Play();
        var bites = 0;
        host.Core.onScore.AddListener((inc, t, special) => bites += special ? 0 : 1);
        host.Shot();
        Assert.Equal(host.Core.MaxToEat - host.Core.RemainingToEat, bites);
        Assert.Same(Zones(host)[1], host.Core.CurrentZone);
        for (var i = 0; i < 3; i++)
            host.Shot();
        host.Shot(1.3f, 4f);
        Assert.Equal(1, Live(host).broken);
        host.Run("press FinishContinueButton");
        host.Wait(0.5f);
        zones = host.Defs.Core.GetLevel(1).zoneCount + 1 + host.Defs.Core.lastZonesListPool.Count;
        AssertCleanStart(host, zones);

        // the debug panel's restart, mid-level
        host.Shot();
        host.Run("toggle DebugToggle on");
        host.Run("press DebugRestartButton");
        host.Wait(0.5f);
        AssertCleanStart(host, zones);
    }

    [Fact]
    public void SecondLevel_BowlFoodFliesAtItsSpeedAndBouncesBack_RingTouchCatchesAcrossItsSeam()
    {
        var host = TestScene.Start();
        host.Run("toggle DebugToggle on");
        host.Run("press DebugNextLevelButton");
        host.Run("toggle DebugToggle off");
        host.Run("press PlayButton");
        // spawned food flies to the bowl zone's origin at eatableInitSpeed
        var bowl = Zones(host).First(z => z.name == "Zone_Bowl(Clone)");
        Assert.All(bowl.eatables, e => Assert.Equal(host.Defs.Core.eatableInitSpeed, e.Body.velocity.magnitude, 3));
        // food leaving the bowl's circle comes back at its speed
        var bouncer = bowl.GetComponentInChildren<InsideCircleBouncer>();
        var food = bowl.eatables[0];
        food.Body.position = bouncer.transform.position + new Vector3(1.6f, 0f, 0f);
        food.Body.velocity = new Vector3(2f, 0f, 0f);
        host.Wait(1f / 60f);
        Assert.Equal(-2f, food.Body.velocity.x, 3);
        // the ring's two ends are neighbours: with its middle gone, a touch on one end catches the other
        var ring = Zones(host).First(z => z.name == "Zone_Ring(Clone)").goodRails[0];
        foreach (var e in ring.content.Where(e => e.railElem.railIndex is > 2 and < 9).ToList())
            e.Destroy();
        var first = ring.content.First(e => e.railElem.railIndex == 0);
        Assert.Equal(new[] { 0, 1, 2, 9, 10, 11 }, ring.GetSubGroupOf(first).Select(e => e.railElem.railIndex).OrderBy(i => i));
        // a mover under a placed parent swings around its own place
        var mover = Make.Obj("Swinging", Make.Obj("Placed", null, 3f, 0f, 20f).transform).AddComponent<Mover>().Set(
            "delta", new Vector3(0.75f, 0f, 0f), "curve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "pingPongDuration", 1f, "direction", 1f);
        host.Wait(0.5f);
        Assert.Equal(20f, mover.transform.position.z, 3);
        Assert.InRange(mover.transform.position.x, 2.25f, 3.75f);
    }

    [Fact]
    public void GetLevel_MapsLevelCountBlocksThenCyclesLevelsEnd()
    {
        var core = TestScene.Start().Defs.Core;
        LevelDef Def(int count) { var d = ScriptableObject.CreateInstance<LevelDef>(); d.levelCount = count; return d; }
        var a = Def(3);
        var b = Def(2);
        var ends = new List<LevelDef> { Def(1), Def(1), Def(1) };
        core.levels = new List<LevelDef> { a, b };
        core.levelsEnd = ends;
        Assert.Equal(new[] { a, a, a, b, b }, Enumerable.Range(0, 5).Select(core.GetLevel));
        // past the blocks: only end levels, each once in every levelsEnd.Count levels
        for (var i = 5; i < 11; i++)
        {
            Assert.Contains(core.GetLevel(i), ends);
            Assert.Same(core.GetLevel(i), core.GetLevel(i + ends.Count));
        }
        Assert.Equal(ends, Enumerable.Range(5, ends.Count).Select(core.GetLevel));
    }

    [Fact]
    public void AddXp_CarriesSpareXpOverRanksAndStopsAtTheLast()
    {
        var app = TestScene.Start().App;
        var ranks = app.metaDef.eaterRanks;
        // XP equal to a rank's threshold ranks up with nothing left
        app.AddXp(ranks[0].xpToNext + ranks[1].xpToNext);
        var change = app.pendingRankChange;
        Assert.Equal((0, 0, 2, 0), (change.prevRankIdx, change.prevXp, change.newRankIdx, change.newXp));
        Assert.Equal(0, app.GetCurrentRankIdx());
        app.ApplyRankChange();
        Assert.Equal((2, 0), (app.GetCurrentRankIdx(), app.GetCurrentSkinData().totalXp));
        // at the last rank the XP keeps growing
        app.AddXp(ranks[2].xpToNext * 3);
        Assert.Equal((2, ranks[2].xpToNext * 3), (app.pendingRankChange.newRankIdx, app.pendingRankChange.newXp));
        Assert.False(app.pendingRankChange.RankUp());
    }

    [Fact]
    public void CheckNextZone_JumpsEmptyZonesAndPassesSkipJumpZonesOnlyBeforeAnEmptyOne()
    {
        var host = Play();
        var core = host.Core;
        var zones = Zones(host);
        // zone 2 empty; zone 3 empty but skipJump, with food after it: the eater stops at 2
        zones[2].optional = true;
        zones[3].optional = true;
        zones[3].skipJump = true;
        host.Shot();
        Assert.Same(zones[2], core.CurrentZone);
        Assert.Same(zones[3], core.NextZone);
        Assert.Equal(zones[2].eaterPos.position, core.CurrentEater.transform.position);

        // once the zone after it is empty too, the skipJump zone is passed without landing on it
        zones[4].optional = true;
        var landings = new List<Vector3>();
        host.Run("touch 540 900");
        host.Wait(0.8f);
        host.Run("release");
        for (var i = 0; i < 180; i++)
        {
            host.Wait(1f / 60f);
            landings.Add(core.CurrentEater.transform.position);
        }
        Assert.Same(zones[4], core.CurrentZone);
        Assert.Same(zones[5], core.NextZone);
        Assert.Equal(zones[4].eaterPos.position, core.CurrentEater.transform.position);
        Assert.DoesNotContain(zones[3].eaterPos.position, landings);
    }
}
