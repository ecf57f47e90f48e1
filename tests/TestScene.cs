using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AppodealAds.Unity.Api;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

// The engine stand-in is one static player loop: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the host's scene, as a fresh launch of the program on a PlayerPrefs file
/// of the test's own.
/// </summary>
public static class TestScene
{
    /// <summary>A new player: a new, empty PlayerPrefs file.</summary>
    public static GameHost Start()
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "glouton-test-" + Guid.NewGuid().ToString("N") + ".json");
        return Restart();
    }

    /// <summary>The program started again on the same PlayerPrefs file.</summary>
    public static GameHost Restart()
    {
        // The publisher SDK and the ad networks live once a process: a new launch starts them over.
        ClearStatics(typeof(DalmevanSauce).Assembly.GetType("Dalmevan.Sauce.Internal.Ads.DalmevanAds"));
        ClearStatics(typeof(DalmevanSauce));
        ClearStatics(typeof(Appodeal));
        ClearStatics(typeof(VidCoinAndroid));
        ClearStatics(typeof(Tenjin));
        ClearStatics(typeof(Facebook.Unity.FB));
        Appodeal.Shown.Clear();
        Tenjin.SentEvents.Clear();
        GameAnalytics.Events.Clear();
        return GameHost.Start(PlayerPrefs.FilePath);
    }

    static void ClearStatics(Type type)
    {
        foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (!f.IsLiteral && !f.IsInitOnly)
                f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        }
        foreach (var p in type.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (p.SetMethod != null && p.PropertyType == typeof(bool))
                p.SetValue(null, false);
        }
    }

    /// <summary>What the screen shows at that path (e.g. "UI/MainMenu/Level"), or null when nothing shows there.</summary>
    public static string Shown(this GameHost host, string path)
    {
        var line = host.Screen().Split('\n').FirstOrDefault(l => l.StartsWith(path + ": "));
        return line?.Substring(path.Length + 2);
    }

    public static SavedData Saved(this GameHost host)
    {
        return host.App.savedDataController.SavedData;
    }

    /// <summary>The main menu's play button, and the eater's jump in.</summary>
    public static void Play(this GameHost host)
    {
        host.Run("press PlayButton");
        host.Wait(0.5f);
    }

    /// <summary>One tongue shot: the finger down at the screen's middle for `hold` seconds, then the tongue's way back.</summary>
    public static void Shot(this GameHost host, float hold = 0.8f, float after = 2.2f)
    {
        host.Run("touch 540 900");
        host.Wait(hold);
        host.Run("release");
        host.Wait(after);
    }
}
