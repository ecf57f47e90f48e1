using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules the build rests on, through the game code that uses them: saved counts found again after a
/// reload, a restarted level starting clean, counters counting over frames, the A/B cohort drawn once.
/// </summary>
public class RulesTests
{
    [Fact]
    public void InventoryFindsItsCountsAgainAfterAReload()
    {
        var host = TestScene.Start();
        host.Run("press DebugRichButton");
        host.Run("press DebugNextLevelButton");

        host = TestScene.Restart();
        Assert.Equal(100000, host.App.GetCurrencies());
        Assert.Equal(1, host.App.GetPlayerLevel());
        Assert.Equal("100000", host.Shown("UI/Hud/Currency"));
        Assert.Equal("LEVEL 2", host.Shown("UI/MainMenu/Level"));

        // a reward after the reload adds to the loaded count, under the same key
        host.Run("press DebugRichButton");
        host = TestScene.Restart();
        Assert.Equal(200000, host.App.GetCurrencies());
        Assert.Single(host.Saved().inventory.units, u => u.type.category == SavedDataTUCategory.CURRENCY);
    }

    [Fact]
    public void ARestartedLevelStartsClean()
    {
        var host = TestScene.Start();
        host.Play();
        host.Shot();
        var firstShotScore = host.Core.Score;
        // play on to the chest and break it
        for (var i = 0; i < 8 && !host.Screen().Contains("LEVEL COMPLETE"); i++)
            host.Shot();
        Assert.Contains("LEVEL COMPLETE", host.Screen());
        var oldLevel = host.Core.CurrentLevel;
        var oldEater = host.Core.CurrentEater;

        host.Run("press DebugRestartButton");
        host.Wait(0.5f);
        var instances = host.Find("Instances").transform;
        Assert.Same(host.Core.GS_STARTED, host.Core.GameStateMachine.CurrentState);
        Assert.True(oldLevel == null && oldEater == null);
        Assert.Equal(new[] { host.Core.CurrentLevel }, instances.GetComponentsInChildren<Level>(true));
        Assert.Equal(new[] { host.Core.CurrentEater }, instances.GetComponentsInChildren<Eater>(true));
        var zones = host.Core.CurrentLevel.zones;
        Assert.Equal(1 + host.Defs.Core.GetLevel(host.Core.LevelIdx).zoneCount + 2, zones.Count);
        Assert.All(zones, z => Assert.True(z != null && z.transform.parent == host.Core.CurrentLevel.transform));
        var chest = zones.Select(z => z.throwTarget).Single(t => t != null);
        Assert.False(chest.broken);
        Assert.Equal(0, chest.HitCount);
        Assert.Equal(0, host.Core.Score);

        // the same first shot scores the same: no listener of the last run is left or doubled
        host.Shot();
        Assert.Equal(firstShotScore, host.Core.Score);
        Assert.Equal(firstShotScore.ToString(), host.Shown("UI/CoreGame/Score"));
    }

    [Fact]
    public void ACounterReachesItsTargetOverFrames()
    {
        var host = TestScene.Start();
        host.Run("press DebugRichButton");
        host.Wait(1f / 60f);
        var shown = long.Parse(host.Shown("UI/Hud/Currency"));
        Assert.InRange(shown, 1, 99999);
        host.Wait(0.1f);
        var later = long.Parse(host.Shown("UI/Hud/Currency"));
        Assert.InRange(later, shown + 1, 99999);
        host.Wait(0.5f);
        Assert.Equal("100000", host.Shown("UI/Hud/Currency"));
    }

    [Fact]
    public void TheCohortIsDrawnOnceAndKept()
    {
        var host = TestScene.Start();
        var cohort = host.Saved().abCohort;
        Assert.Contains(cohort, new[] { "A", "B" });
        for (var i = 0; i < 3; i++)
        {
            host = TestScene.Restart();
            Assert.Equal(cohort, host.Saved().abCohort);
            Assert.Equal(cohort, host.App.abCohortProvider.GetPlayerCohort());
        }

        // "no cohort" (empty) is a choice too, not a new player to draw again
        host.Run("press DebugCohortsButton");
        host.Run("press NO COHORT");
        host = TestScene.Restart();
        Assert.Equal("", host.Saved().abCohort);
    }
}
