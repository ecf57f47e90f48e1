/*
 * These xUnit tests drive the game through GameHost. Each test starts a fresh launch on an empty
 * PlayerPrefs file with TestScene.Start, then acts through text commands passed to host.Run, such
 * as press, toggle, type, menu and touch, and advances time with host.Wait. Results are read
 * either from the screen text, through Shown and Screen, or from the game objects themselves.
 * TestScene.Restart launches again on the same PlayerPrefs file, so a test can check what survives
 * a restart. Ambiance, AssertApplied, GroundOf and Body are helpers shared by several tests.
 */
using System.Linq;
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.Vibration;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The start: main menu, settings, saved data, the debug panel, ambiances and the editor's menu items.
/// </summary>
public class StartTests
{
    /// <summary>
    /// Finds the AmbianceDef by asset name. First throws when no asset has that name, and the cast
    /// throws when the asset with that name is of another type.
    /// </summary>
    static AmbianceDef Ambiance(GameHost host, string name) { return (AmbianceDef)host.Defs.Assets.First(a => a.name == name); }

    //---------------------------------------------------------------------------------------------
    [Fact]
    public void TheMainMenuShowsVersionBestAndLevel()
    {
        var host = TestScene.Start();
        // Advances 2/60 s, two frames at 60 fps, before the labels are read. Start gives an empty
        // PlayerPrefs file, so the expected values are the defaults.
        host.Wait(2f / 60f);
        Assert.Equal("v1.0.0", host.Shown("UI/MainMenu/Version"));
        Assert.Equal("BEST 0", host.Shown("UI/MainMenu/BestScore"));
        Assert.Equal("LEVEL 1", host.Shown("UI/MainMenu/Level"));
    }

    [Fact]
    public void SettingsReachTheManagersAndOutliveARestart()
    {
        var host = TestScene.Start();
        var audio = host.App.GetComponent<AudioManager>();
        // Switching off both toggles must reach four places: AppSettings, VibrationManager,
        // AudioManager and the saved data.
        host.Run("toggle VibrationToggle off");
        host.Run("toggle SoundToggle off");
        Assert.False(AppSettings.Instance.VibrationsEnabled);
        Assert.False(VibrationManager.Enabled);
        Assert.False(audio.SFXEnabled || audio.MusicEnabled);
        Assert.False(host.Saved().vibrationEnabled || host.Saved().audioEnabled);

        // Restart builds a new host.App, so the AudioManager must be fetched again rather than
        // reused.
        host = TestScene.Restart();
        audio = host.App.GetComponent<AudioManager>();
        Assert.False(host.Find<Toggle>("VibrationToggle").isOn || host.Find<Toggle>("SoundToggle").isOn);
        Assert.False(VibrationManager.Enabled);
        Assert.False(audio.SFXEnabled || audio.MusicEnabled);
        // Takes a snapshot of the vibration counter; a play and a shot with vibration off must
        // leave it unchanged.
        var vibrations = Handheld.VibrateCount;
        host.Play();
        host.Shot();
        Assert.Equal(vibrations, Handheld.VibrateCount);

        // Both toggles go back on before the relaunch, and every place that had been switched off
        // must then read as on.
        host.Run("toggle SoundToggle on");
        host.Run("toggle VibrationToggle on");
        host = TestScene.Restart();
        Assert.True(VibrationManager.Enabled && AppSettings.Instance.AudioEnabled);
        Assert.True(host.App.GetComponent<AudioManager>().SFXEnabled);
        Assert.True(host.Find<Toggle>("VibrationToggle").isOn && host.Find<Toggle>("SoundToggle").isOn);
    }

    [Fact]
    public void SavedDataOutlivesARestartAndTheDebugResetClearsIt()
    {
        var host = TestScene.Start();
        host.Play();
        // Fires at most 8 shots and stops early once the screen shows LEVEL COMPLETE; the bound
        // keeps the loop finite if the level never completes.
        for (var i = 0; i < 8 && !host.Screen().Contains("LEVEL COMPLETE"); i++)
            host.Shot();
        var score = host.Core.Score;
        var currency = host.App.GetCurrencies();
        Assert.True(score > 0 && currency > 0);

        // The relaunch must show the score and currency from the run, and level 2 because the
        // level was completed.
        host = TestScene.Restart();
        Assert.Equal("BEST " + score, host.Shown("UI/MainMenu/BestScore"));
        Assert.Equal("LEVEL 2", host.Shown("UI/MainMenu/Level"));
        Assert.Equal(currency.ToString(), host.Shown("UI/Hud/Currency"));

        // The one-second wait comes before the labels are checked; the later relaunch confirms the
        // reset also reached the PlayerPrefs file.
        host.Run("press DebugResetDataButton");
        host.Wait(1f);
        Assert.Equal("BEST 0", host.Shown("UI/MainMenu/BestScore"));
        Assert.Equal("LEVEL 1", host.Shown("UI/MainMenu/Level"));
        Assert.Equal("0", host.Shown("UI/Hud/Currency"));
        host = TestScene.Restart();
        Assert.Equal(0, host.App.GetBestScore() + host.App.GetPlayerLevel() + host.App.GetCurrencies());
    }

    //---------------------------------------------------------------------------------------------
    // The debug panel

    [Fact]
    public void DebugListsPickAmbianceWeaponAndCamera()
    {
        var host = TestScene.Start();
        // The list button must be pressed before an entry in it. DEFAULT returns to the level's
        // own ambiance, which is Ambiance_Day on level 1.
        host.Run("press DebugAmbiancesButton");
        host.Run("press Ambiance_Night");
        Assert.Equal(Ambiance(host, "Ambiance_Night").fogColor, RenderSettings.fogColor);
        host.Run("press DEFAULT");
        Assert.Equal(Ambiance(host, "Ambiance_Day").fogColor, RenderSettings.fogColor);
        host.Wait(1f / 60f);

        // The one-frame wait comes before the tongue is checked. GetComponentInChildren(true) also
        // finds an inactive TongueObject.
        host.Run("press DebugTonguesButton");
        host.Run("press Weapon_Fork");
        host.Wait(1f / 60f);
        Assert.Equal("Weapon_Fork", host.App.ForcedWeapon.name);
        Assert.NotNull(host.Core.CurrentEater.tongue.GetComponentInChildren<TongueObject>(true));

        // An alternative camera turns off the rig's animator and moves the camera onto AltCam_Top;
        // DEFAULT turns the animator back on.
        host.Run("press DebugAltCamButton");
        host.Run("press AltCam_Top");
        var rig = host.Core.camController;
        Assert.False(rig.anim.enabled);
        Assert.Equal(host.Find("AltCam_Top").transform.position, rig.cam.transform.position);
        host.Run("press DEFAULT");
        Assert.True(rig.anim.enabled);
    }

    [Fact]
    public void DebugTogglesAndBackgroundColour()
    {
        var host = TestScene.Start();
        var cam = host.Core.camController.cam;
        // With the debug UI off, Screen returns an empty string; once it is back on, lines appear
        // in the "path: text" form that Shown parses.
        host.Run("toggle DebugUiToggle off");
        Assert.Equal("", host.Screen());
        host.Run("toggle DebugUiToggle on");
        Assert.Contains("UI/MainMenu/Level: LEVEL 1", host.Screen());

        host.Run("toggle DebugFogToggle on");
        Assert.True(RenderSettings.fog);
        host.Run("toggle DebugFogToggle off");
        Assert.False(RenderSettings.fog);

        host.Run("toggle DebugFingerToggle on");
        Assert.True(host.Find("FingerTracking").activeInHierarchy);

        // Each visibility change is checked only after one frame has passed.
        host.Run("toggle DebugToggleVisibleToggle off");
        host.Wait(1f / 60f);
        Assert.False(host.Find("DebugToggleVisual").activeInHierarchy);
        host.Run("toggle DebugToggleVisibleToggle on");
        host.Wait(1f / 60f);
        Assert.True(host.Find("DebugToggleVisual").activeInHierarchy);

        // This toggle works in reverse: switching it off shows CharacTracking and hides the
        // eater's visual object.
        host.Run("toggle DebugCharacToggle off");
        Assert.True(host.Find("CharacTracking").activeInHierarchy);
        Assert.False(host.Core.CurrentEater.visualObj.gameObject.activeSelf);
        host.Run("toggle DebugCharacToggle on");
        Assert.False(host.Find("CharacTracking").activeInHierarchy);
        Assert.True(host.Core.CurrentEater.visualObj.gameObject.activeSelf);

        // 1 << 8 is 256, the bit for layer 8. Switching the background off clears that bit from
        // the culling mask and sets a solid colour; switching it on restores the bit and the
        // skybox.
        var bg = 1 << 8;
        host.Run("toggle DebugBgToggle off");
        Assert.Equal(0, cam.cullingMask & bg);
        Assert.Equal(CameraClearFlags.SolidColor, cam.clearFlags);
        host.Run("toggle DebugBgToggle on");
        Assert.Equal(bg, cam.cullingMask & bg);
        Assert.Equal(CameraClearFlags.Skybox, cam.clearFlags);

        // "#FF8000" gives R = 255/255 = 1, G = 128/255 and B = 0, with alpha 1. Text that does not
        // parse as a colour leaves the previous colour in place.
        host.Run("type BgHexInput #FF8000");
        Assert.Equal(new Color(1f, 128f / 255f, 0f, 1f), cam.backgroundColor);
        host.Run("type BgHexInput not-a-colour");
        Assert.Equal(new Color(1f, 128f / 255f, 0f, 1f), cam.backgroundColor);

        // With force fire on, the eater is already on fire right after Play.
        host.Run("toggle DebugForceFireToggle on");
        host.Play();
        Assert.True(host.Core.CurrentEater.OnFire);
    }

    [Fact]
    public void DebugCallsOfTheApp()
    {
        var host = TestScene.Start();
        // twice: the first press's skins panel refresh saves on its own
        host.Run("press DebugNextRankButton");
        // Two presses from the start give rank index 2.
        host.Run("press DebugNextRankButton");
        Assert.Equal(2, host.Core.RankIdx);
        // the call saves at once: a restart right after keeps it
        host = TestScene.Restart();
        // Single throws if there is no "Glouton" entry, or more than one.
        Assert.Equal(2, host.Saved().skinsData.Single(s => s.id == "Glouton").lastRank);
        Assert.Equal(2, host.Core.RankIdx);
    }

    //---------------------------------------------------------------------------------------------
    [Fact]
    public void TheLevelsAmbianceIsAppliedAndFollowsFire()
    {
        var host = TestScene.Start();
        var ambiance = AmbianceController.Instance;
        // One frame passes before the level's ambiance is checked.
        host.Wait(1f / 60f);
        var day = Ambiance(host, "Ambiance_Day");
        AssertApplied(host, day);
        var dust = host.Find<ParticleSystem>("Dust");
        Assert.Equal(day.GetSpecialColor("ground").color, dust.main.startColor.color);
        var ground = ambiance.GetSpecialMat("ground");
        // Assert.Same checks for the same material instance, not just equal colours, so
        // recolouring the ambiance's ground material also recolours the water.
        Assert.Same(ground, host.Find<Renderer>("Water").sharedMaterial);
        // the next zone, its food still to eat, wears the ground material
        Assert.Same(ground, GroundOf(host.Core.NextZone).sharedMaterial);
        // Assert.All passes on an empty list, so this check holds even when no food clones exist.
        Assert.All(host.FindAll("Food(Clone)"), g => Assert.Same(ambiance.GetSpecialMat("food"), g.GetComponent<Renderer>().sharedMaterial));

        host.Run("press DebugNextLevelButton");
        var night = Ambiance(host, "Ambiance_Night");
        AssertApplied(host, night);
        Assert.Equal(night.GetSpecialColor("ground").color, dust.main.startColor.color);

        host.Play();
        // Fire is made ready first so that FireButton can set the eater on fire. CurrentAmbiance
        // stays night, while the values applied come from night.fireAmbiance.
        host.Run("press DebugFireReadyButton");
        host.Run("press FireButton");
        Assert.True(host.Core.CurrentEater.OnFire);
        Assert.Same(night, ambiance.CurrentAmbiance);
        AssertApplied(host, night.fireAmbiance);

        // the fire ends with the shot, and the ambiance goes back
        host.Shot();
        Assert.False(host.Core.CurrentEater.OnFire);
        AssertApplied(host, night);
    }

    /// <summary>
    /// Returns the first renderer named "Ground", inactive children included; First throws when
    /// there is none.
    /// </summary>
    static Renderer GroundOf(Zone zone) { return zone.GetComponentsInChildren<Renderer>(true).First(r => r.name == "Ground"); }

    /// <summary>
    /// Checks that the skybox is the controller's SkyMat, with _SkyColor1 and _Middle taken from
    /// the def. It also checks the fog colour, and each special colour's material colour and
    /// emission colour against its id.
    /// </summary>
    static void AssertApplied(GameHost host, AmbianceDef amb)
    {
        var controller = AmbianceController.Instance;
        Assert.Same(controller.SkyMat, RenderSettings.skybox);
        Assert.Equal(amb.skyColor1, controller.SkyMat.GetColor("_SkyColor1"));
        Assert.Equal(amb.middle, controller.SkyMat.GetFloat("_Middle"));
        Assert.Equal(amb.fogColor, RenderSettings.fogColor);
        foreach (var sc in amb.specialColors)
        {
            var mat = controller.GetSpecialMat(sc.id);
            Assert.Equal(sc.color, mat.color);
            Assert.Equal(sc.colorEmission, mat.GetColor("_EmissionColor"));
        }
    }

    //---------------------------------------------------------------------------------------------
    // The editor's menu items

    [Fact]
    public void EditorMenuItems()
    {
        // "menu" commands call a named target's menu item. RESET LEVEL enters the started state,
        // QUIT returns to warmup with a score of 0 and a new level object.
        var host = TestScene.Start();
        host.Run("menu Core RESET LEVEL");
        Assert.Same(host.Core.GS_STARTED, host.Core.GameStateMachine.CurrentState);
        host.Wait(0.5f);
        host.Shot();
        Assert.True(host.Core.Score > 0);
        var level = host.Core.CurrentLevel;
        host.Run("menu Core QUIT");
        Assert.Same(host.Core.GS_WARMUP, host.Core.GameStateMachine.CurrentState);
        Assert.Equal(0, host.Core.Score);
        Assert.NotSame(level, host.Core.CurrentLevel);

        // The Gourmet test item replaces the current eater with a Gourmet clone.
        host.Run("menu Gourmet TEST");
        Assert.Equal("Gourmet(Clone)", host.Core.CurrentEater.name);

        host.Run("menu Weapon_Fork TEST");
        host.Run("menu Core RESET LEVEL");
        // The ?. operator turns a missing tongue object into null, so the check fails as an
        // inequality instead of throwing.
        Assert.Equal("Fork(Clone)", host.Core.CurrentEater.tongue.GetComponentInChildren<TongueObject>(true)?.name);

        // every obstacle rail of the restarted level runs the forced obstacle's speed (1 against 0.5 and 0.2, times 0.8..1.2)
        host.Run("menu Obstacle_Fast TEST");
        // The test item restarts the level in the started state, and ForceObstacle is cleared once
        // it has been used.
        Assert.Same(host.Core.GS_STARTED, host.Core.GameStateMachine.CurrentState);
        Assert.Null(host.Core.ForceObstacle);
        var rails = host.Core.CurrentLevel.zones.Where(z => z.obstacleRail != null).Select(z => z.obstacleRail).ToList();
        Assert.Contains(rails, r => r.name == "WallRail");
        host.Wait(1f / 60f);
        // Element positions are recorded after one frame and compared 0.2 s later. The 0.14
        // threshold lies between 0.2 × 0.8 = 0.16 at the forced speed and 0.2 × 0.5 × 1.2 = 0.12
        // at the fastest normal speed.
        var before = rails.Select(r => r.content.Select(e => e.transform.localPosition.x).ToList()).ToList();
        host.Wait(0.2f);
        for (var i = 0; i < rails.Count; i++)
        {
            // Element j is paired with before[i][j], so each rail's content must keep its order
            // and count between the two readings.
            var fastest = rails[i].content.Select((e, j) => Mathf.Abs(e.transform.localPosition.x - before[i][j])).Max();
            Assert.True(fastest > 0.14f, rails[i].name + " moved " + fastest);
        }

        // Try on fire applies the fire variant's fog while CurrentAmbiance stays night; Try
        // default restores the night fog.
        host.Run("menu Ambiance_Night Try on fire");
        var night = Ambiance(host, "Ambiance_Night");
        Assert.Same(night, AmbianceController.Instance.CurrentAmbiance);
        Assert.Equal(night.fireAmbiance.fogColor, RenderSettings.fogColor);
        host.Run("menu Ambiance_Night Try default");
        Assert.Equal(night.fogColor, RenderSettings.fogColor);

        // level 2 has a ring: Apply puts its balls back on the circle, each at its index's angle
        host.Run("press DebugNextLevelButton");
        // Every ball is moved to the origin first, so only Apply can put them back on the circle.
        var ring = host.Find<CircularRail>("RingRail");
        Assert.NotEmpty(ring.content);
        foreach (var e in ring.content)
            e.transform.localPosition = Vector3.zero;
        host.Run("menu RingRail Apply");
        foreach (var e in ring.content)
        {
            // Index times 30° on a radius of 1.5. For example, index 3 gives 90°, which is (0, 0,
            // 1.5), checked to within 1e-4.
            var angle = 30f * e.railElem.railIndex * Mathf.Deg2Rad;
            Assert.True((e.transform.localPosition - new Vector3(1.5f * Mathf.Cos(angle), 0f, 1.5f * Mathf.Sin(angle))).magnitude < 1e-4f);
        }
    }

    [Fact]
    public void AnExplosionPushesTheBodiesWithinItsRadius()
    {
        var host = TestScene.Start();
        // The explosion is placed at y = -50, away from the scene's origin. Near sits 1 unit from
        // it, inside the radius of 3, and Far sits 10 units away, outside it.
        var at = new Vector3(0f, -50f, 0f);
        var near = Body("Near", at + new Vector3(1f, 0f, 0f));
        var far = Body("Far", at + new Vector3(10f, 0f, 0f));
        // a body whose two colliders sit on children, pushed once
        var parent = Body("Parent", at + new Vector3(0f, 0f, 2f), false);
        // Parent has no collider of its own, only two child colliders, yet its velocity must be 10
        // and not 20.
        Make.Obj("Part", parent.transform).AddComponent<SphereCollider>().radius = 0.5f;
        Make.Obj("Part2", parent.transform).AddComponent<SphereCollider>().radius = 0.5f;
        host.Wait(1f / 60f);

        // Set takes name/value pairs: a radius of 3, a force of 10, no position offset and no
        // falloff.
        var def = ScriptableObject.CreateInstance<ExplosionDef>().Set("explosionRadius", 3f, "explosionForce", 10f,
            "posDelta", Vector3.zero, "explosionReduceWithDist", false);
        def.ExplodeAt(at, near.transform);
        // Without falloff, each body inside the radius gets the full force of 10 along the
        // direction from the explosion to the body.
        Assert.Equal(new Vector3(10f, 0f, 0f), near.velocity);
        Assert.Equal(new Vector3(0f, 0f, 10f), parent.velocity);
        Assert.Equal(Vector3.zero, far.velocity);

        // with falloff, the push weakens with the distance
        near.velocity = Vector3.zero;
        def.Set("explosionReduceWithDist", true).ExplodeAt(at, near.transform);
        // The 6.6 to 6.7 range brackets 10 × (1 − 1/3) ≈ 6.67, for a distance of 1 inside a radius
        // of 3.
        Assert.InRange(near.velocity.x, 6.6f, 6.7f);
    }

    /// <summary>
    /// Builds a body at the given position, with an optional 0.5 sphere collider. Gravity is off,
    /// so any velocity comes only from the explosion.
    /// </summary>
    static Rigidbody Body(string name, Vector3 position, bool collider = true)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        if (collider)
            go.AddComponent<SphereCollider>().radius = 0.5f;
        var body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        return body;
    }
}
