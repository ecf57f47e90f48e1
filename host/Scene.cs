// The start program's scene: it stands in for the engine loading the game's scene. Everything is built
// in code under an inactive root with every serialized field set, then the root is activated (Awake runs
// on all) and a first frame runs (Start). GameHost then runs the player loop and the typed commands;
// the xunit tests drive the game through it too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Dalmevan.Sauce.Internal.Ads;
using TMPro;
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.ABTests;
using TORVEVIK.UnityToolkit.Ads;
using TORVEVIK.UnityToolkit.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameHost
{
    public const string Help =
        "commands:\n" +
        "  wait SECONDS        run the game for that long (60 frames a second)\n" +
        "  touch X Y           put the finger down at pixel X Y (the screen is 1080x1920)\n" +
        "  move X Y            move the finger\n" +
        "  release             lift the finger\n" +
        "  press NAME          click the button NAME (or the button labelled NAME)\n" +
        "  press NAME N        click the N-th shown button NAME, counted from 1 in screen's order\n" +
        "  toggle NAME on|off  set the toggle NAME\n" +
        "  type NAME TEXT      type TEXT into the input field NAME, then end the edit\n" +
        "  menu NAME LABEL     run the context menu item LABEL of the object or asset NAME\n" +
        "  pause / resume      the application goes to the background / comes back\n" +
        "  screen              print the texts and gauges shown\n" +
        "  help                this list\n" +
        "  quit                leave";

    public Defs Defs;
    public GameObject Root;
    public GameObject UiRoot;
    public AppController App;
    public CoreController Core;
    public bool Quit { get; private set; }

    /// <summary>Images whose fillAmount is a gauge the screen shows.</summary>
    readonly HashSet<Image> gauges = new HashSet<Image>();

    /// <summary>
    /// Starts the game as a fresh launch: the engine reset, the player settings, the scene built and
    /// woken, one frame run. prefsPath picks the PlayerPrefs file (null keeps the engine's default).
    /// </summary>
    public static GameHost Start(string prefsPath = null)
    {
        // The engine and the game's statics are reset before anything is built, so objects and
        // listeners from an earlier host in the same process can't leak into this one.
        EngineHost.Reset();
        ResetStatics();

        // player settings
        EngineHost.RegisterLayer("BG", 8);
        Application.version = "1.0.0";
        if (prefsPath != null)
            PlayerPrefs.FilePath = prefsPath;

        var host = new GameHost();
        host.Build();
        // Activating the root only now runs every Awake with all fields already set. A root built
        // active would wake each component as it is added, before its references are filled.
        host.Root.SetActive(true);
        // This first frame runs the Start methods.
        EngineHost.Frame();
        return host;
    }

    /// <summary>The game's statics start empty in a new process; a second start in one process clears them.</summary>
    static void ResetStatics()
    {
        Tongue.forceVisualDef = null;
        Tongue.DebugForceHidden = false;
        Eater.debugTongue = null;
        TORVEVIK.UnityToolkit.Vibration.VibrationManager.Enabled = true;
        // Listeners that an earlier host's objects left on these static events would otherwise
        // still run.
        VidCoin.OnCampaignsUpdate.Clear();
        VidCoin.OnViewWillAppear.Clear();
        VidCoin.OnViewDidDisappear.Clear();
        VidCoin.OnDidValidateView.Clear();
        VidCoin.OnVidcoinInit.Clear();
    }

    //---------------------------------------------------------------------------------------------
    // Commands

    /// <summary>Runs one command line and returns what it prints (empty for most commands).</summary>
    public string Run(string line)
    {
        // At most two pieces: the command word and the rest. Press, type and menu take the rest
        // whole, because names and typed text may hold spaces.
        var words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "";
        var rest = words.Length > 1 ? words[1].Trim() : "";
        // The numeric commands read their arguments from this split, and extra words are ignored.
        var args = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "wait":
                    Wait(Number(args, 0));
                    return "";
                case "touch":
                    EngineHost.Touch(Number(args, 0), Number(args, 1));
                    return "";
                case "move":
                    EngineHost.Move(Number(args, 0), Number(args, 1));
                    return "";
                case "release":
                    EngineHost.Release();
                    return "";
                case "press":
                    return Press(rest);
                case "toggle":
                    return SetToggle(args);
                case "type":
                    return Type(rest);
                case "menu":
                    return ContextMenu(rest);
                case "pause":
                    EngineHost.ApplicationPause(true);
                    return "";
                case "resume":
                    EngineHost.ApplicationPause(false);
                    return "";
                case "screen":
                    return Screen();
                case "help":
                    return Help;
                case "quit":
                    Quit = true;
                    return "";
                default:
                    return "unknown command " + words[0] + " (help lists them)";
            }
        }
        catch (FormatException)
        {
            return "bad arguments: " + line.Trim();
        }
        catch (Exception e)
        {
            // as in the engine, an exception in a handler is logged and the game goes on
            Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            return "";
        }
    }

    static float Number(string[] args, int i)
    {
        if (i >= args.Length)
            throw new FormatException();
        // The invariant culture keeps "0.5" parsing the same whatever the machine's locale.
        return float.Parse(args[i], CultureInfo.InvariantCulture);
    }

    public void Wait(float seconds)
    {
        // The time is rounded to whole frames: 0.5 s is 30 frames, while 0.004 s is 0.24 frames
        // and runs none. A negative time also runs none.
        var frames = (int)Math.Round(seconds * 60f);
        for (var i = 0; i < frames; i++)
            EngineHost.Frame();
    }

    string Press(string name)
    {
        var words = name.Split(' ');
        Button button;
        // A trailing number is read as the index, so "press PlayButton 2" means the second shown
        // PlayButton. A button whose own name ends in a number can't be pressed without an index.
        // An index of zero or less, or past the count, finds nothing.
        if (words.Length > 1 && int.TryParse(words[^1], out var n))
        {
            var buttonName = string.Join(" ", words, 0, words.Length - 1);
            // Only objects the screen shows count here, in the order Screen prints them.
            button = ShownObjects(UiRoot.transform).Where(go => go.name == buttonName)
                .Select(go => go.GetComponent<Button>()).Where(b => b != null).ElementAtOrDefault(n - 1);
        }
        else
            button = Find<Button>(name) ?? FindLabelledButton(name);
        if (button == null)
            return "no button " + name;
        // The listeners are called directly, so a button that is hidden or not interactable still
        // acts.
        button.onClick.Invoke();
        return "";
    }

    string SetToggle(string[] args)
    {
        if (args.Length != 2 || (args[1] != "on" && args[1] != "off"))
            return "usage: toggle NAME on|off";
        var toggle = Find<Toggle>(args[0]);
        if (toggle == null)
            return "no toggle " + args[0];
        // Setting isOn notifies the toggle's listeners only when the value changes; setting the
        // value it already has runs nothing.
        toggle.isOn = args[1] == "on";
        return "";
    }

    string Type(string rest)
    {
        // The name ends at the first space. Everything after it, spaces included, is the text, and
        // a missing text types an empty string.
        var parts = rest.Split(new[] { ' ' }, 2);
        var field = Find<InputField>(parts[0]);
        if (field == null)
            return "no input field " + parts[0];
        field.text = parts.Length > 1 ? parts[1] : "";
        // Setting text does not end the edit, so the end-of-edit event is raised here by hand.
        field.onEndEdit.Invoke(field.text);
        return "";
    }

    /// <summary>Runs the [ContextMenu(label)] method of a named object's components or of a named asset.</summary>
    string ContextMenu(string rest)
    {
        // The name ends at the first space, so a name holding spaces can't be given, though the
        // label may hold them.
        var parts = rest.Split(new[] { ' ' }, 2);
        if (parts.Length < 2)
            return "usage: menu NAME LABEL";
        // every object of that name (active ones, then the scene's, then prefabs), then assets
        var targets = new List<object>();
        foreach (var go in FindAll(parts[0]))
            targets.AddRange(go.GetComponents<Component>());
        // Assets are tried after every matching object's components. Only the first matching
        // method found anywhere is run.
        targets.AddRange(Defs.Assets.FindAll(a => a.name == parts[0]));
        if (targets.Count == 0)
            return "no object or asset " + parts[0];
        foreach (var target in targets)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                // DeclaredOnly while walking up the base types lists each method once. It is also
                // how a private method declared on a base class gets reached, since asking the
                // derived type for non-public methods does not return its bases' private ones.
                foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var item = method.GetCustomAttribute<UnityEngine.ContextMenu>();
                    // Only parameterless methods qualify, and the label must match exactly.
                    if (item != null && item.menuItem == parts[1] && method.GetParameters().Length == 0)
                    {
                        method.Invoke(target, null);
                        return "";
                    }
                }
            }
        }
        return "no menu item " + parts[1] + " on " + parts[0];
    }

    /// <summary>Each text and gauge shown under the UI root, one a line: its object's path, then what it shows.</summary>
    public string Screen()
    {
        var lines = new List<string>();
        Print(UiRoot.transform, UiRoot.name, lines);
        return string.Join("\n", lines);
    }

    void Print(Transform t, string path, List<string> lines)
    {
        // A hidden or fully transparent object hides its whole subtree, since the recursion stops
        // here. A child's own active flag is not enough to print it.
        if (!Shows(t))
            return;
        var go = t.gameObject;
        var tmp = go.GetComponent<TMP_Text>();
        if (tmp != null && tmp.enabled)
            lines.Add(path + ": " + tmp.text.Replace("\n", " / "));
        var image = go.GetComponent<Image>();
        // Only images made by Gauge count, so a button's background Image is never printed.
        if (image != null && image.enabled && gauges.Contains(image))
            lines.Add(path + ": " + Mathf.RoundToInt(image.fillAmount * 100f) + "%");
        foreach (Transform child in t)
            Print(child, path + "/" + child.name, lines);
    }

    /// <summary>Whether the screen shows t: active, and not under a fully transparent canvas group.</summary>
    static bool Shows(Transform t)
    {
        var group = t.GetComponent<CanvasGroup>();
        // Only this object's own group is checked. Groups higher up are covered because the
        // callers stop descending at any object that doesn't show.
        return t.gameObject.activeInHierarchy && (group == null || group.alpha > 0f);
    }

    /// <summary>t and the objects under it that the screen shows, in the order it prints them.</summary>
    static IEnumerable<GameObject> ShownObjects(Transform t)
    {
        if (!Shows(t))
            yield break;
        yield return t.gameObject;
        foreach (Transform child in t)
            foreach (var go in ShownObjects(child))
                yield return go;
    }

    //---------------------------------------------------------------------------------------------
    // Lookup

    /// <summary>The object with that name: an active one first, then a scene one, then a prefab.</summary>
    public GameObject Find(string name)
    {
        var all = FindAll(name);
        // Null when no object has that name.
        return all.Count > 0 ? all[0] : null;
    }

    /// <summary>The objects with that name: active ones, then the scene's inactive ones, then prefabs.</summary>
    public List<GameObject> FindAll(string name)
    {
        var found = new List<GameObject>();
        foreach (var go in EngineHost.AllObjects())
        {
            if (go.name == name)
                found.Add(go);
        }
        // OrderBy keeps the engine's order within a rank, so among several active objects of one
        // name the first listed wins.
        return found.OrderBy(Rank).ToList();
    }

    int Rank(GameObject go)
    {
        // An active object ranks 0. An inactive one whose root is Defs.Holder ranks 2, after the
        // scene's other inactive objects at 1.
        return go.activeInHierarchy ? 0 : go.transform.root == Defs.Holder ? 2 : 1;
    }

    public T Find<T>(string name) where T : Component
    {
        var go = Find(name);
        // Null also when the first-ranked object lacks T, even if a later object of that name has
        // it.
        return go != null ? go.GetComponent<T>() : null;
    }

    /// <summary>A button with a text under it reading label (the debug panel's search results), an active one first.</summary>
    Button FindLabelledButton(string label)
    {
        Button found = null;
        foreach (var go in EngineHost.AllObjects())
        {
            var button = go.GetComponent<Button>();
            // Objects under Defs.Holder are skipped, so a button template such as the search
            // result prefab is never pressed.
            if (button == null || go.transform.root == Defs.Holder)
                continue;
            // Texts on inactive children count too, so a result button can match before it shows.
            var text = go.GetComponentInChildren<TMP_Text>(true);
            if (text == null || text.text != label)
                continue;
            if (go.activeInHierarchy)
                return button;
            // An inactive match is kept only as a fallback; the first active match returns at
            // once.
            found = found ?? button;
        }
        return found;
    }

    //---------------------------------------------------------------------------------------------
    // The scene

    void Build()
    {
        // This root stays inactive, so whatever is parented under it is a template that never
        // wakes.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        Defs = new Defs(prefabs.transform);
        Root = new GameObject("Scene");
        // Built inactive so that nothing wakes before Start activates it.
        Root.SetActive(false);
        var root = Root.transform;

        // the app and its services
        var appGo = Make.Obj("App", root);
        var saved = appGo.AddComponent<SavedDataController>();
        // Cohort "B" is the one that gets FEAT_ALT_SKINS_COSTS below.
        var cohorts = appGo.AddComponent<ToolkitABCohortProvider>().Set("cohorts", new List<string> { "A", "B" });
        appGo.AddComponent<ABFeaturesController>().Set("cohortProvider", cohorts,
            "cohortsFeatures", new List<ABFeaturesController.CohortFeatures>
            {
                new ABFeaturesController.CohortFeatures { cohort = "B", features = new List<string> { Features.FEAT_ALT_SKINS_COSTS } },
            });
        var audio = appGo.AddComponent<AudioManager>();
        appGo.AddComponent<AppSettings>().Set("savedDataController", saved, "audioManager", audio);
        App = appGo.AddComponent<AppController>();
        Make.Obj("Rating", root).AddComponent<RatingManager>().Set(
            "androidStoreUrl", "market://details?id=com.example.eater", "iosStoreUrl", "itms-apps://itunes.apple.com/app/id1234567890");
        Make.Obj("Facebook", root).AddComponent<FacebookController>();

        // ads and the publisher SDK
        var adsGo = Make.Obj("Ads", root);
        var ads = adsGo.AddComponent<AdsController>();
        adsGo.AddComponent<GloutonAdsController>().Set("savedDataController", saved, "adsController", ads,
            "iosAdConfig", new GloutonAdsController.PlatformAdConfig { provider = Defs.AdsProvider },
            "androidAdConfig", new GloutonAdsController.PlatformAdConfig { provider = Defs.AdsProvider },
            "disableAds", false);
        var vidCoin = Make.Obj("VidCoin", root).AddComponent<VidCoin>();
        vidCoin.VidCoinGameId = "glouton-vidcoin";
        var sauceGo = Make.Obj("DalmevanSauce", root);
        var heldBack = Make.Obj("CrossPromoCanvas", sauceGo.transform);
        var enabler = sauceGo.AddComponent<DalmevanSauceEnabler>();
        enabler.objetsToEnable = new List<GameObject> { heldBack };
        sauceGo.AddComponent<DalmevanSauce>().Set("settings", Defs.SauceSettings, "vidCoin", vidCoin, "enabler", enabler);

        // the core game: its camera rig, bullet time effect and the container of the run's objects
        var coreGo = Make.Obj("Core", root);
        Core = coreGo.AddComponent<CoreController>();
        var instances = Make.Obj("Instances", root);
        var rig = Make.Obj("CamRig", root);
        var camGo = Make.Obj("MainCamera", rig.transform, 0f, 6f, -8f);
        camGo.tag = "MainCamera";
        camGo.transform.localRotation = Quaternion.Euler(25f, 0f, 0f);
        var cam = camGo.AddComponent<Camera>();
        cam.cullingMask = ~0;
        cam.clearFlags = CameraClearFlags.Skybox;
        var alt = Make.Obj("AltCam_Top", rig.transform, 0f, 14f, -2f);
        alt.transform.localRotation = Quaternion.Euler(80f, 0f, 0f);
        alt.AddComponent<AltCamPos>();
        Make.Obj("AltCam_Low", rig.transform, 0f, 1.5f, -5f).AddComponent<AltCamPos>();
        var camController = rig.AddComponent<CamController>();
        camController.Set("cam", cam, "target", null, "fixedX", true, "fixedY", true,
            "smoothTime", new Vector3(0.2f, 0.2f, 0.2f), "maxSpeed", new Vector3(100f, 100f, 100f),
            "smoothYTime", 0.2f, "maxySpeed", 100f, "anim", rig.AddComponent<Animator>());
        var bulletGo = Make.Obj("BulletTimeFx", camGo.transform, 0f, 0f, 3f);
        var bullet = bulletGo.AddComponent<BulletTimeFx>().Set("systems", new[] { bulletGo.AddComponent<ParticleSystem>() },
            "transitionIn", 0.2f, "transitionOut", 0.3f, "slowSpeed", 0.3f);
        Core.Set("camController", camController, "coreDef", Defs.Core, "safeZoneActivationDist", 10f,
            "instanceCont", instances.transform, "bulletTimeFx", bullet, "OverrideLevelPrefab", null, "ForceObstacle", null);
        coreGo.AddComponent<InputController>().Set("core", Core, "maxDirDistScreenRatioWidth", 0.25f, "xRatio", 1f);
        App.Set("coreGame", Core, "savedDataController", saved, "abCohortProvider", cohorts, "metaDef", Defs.Meta,
            "ForcedSkin", null, "ForcedWeapon", null);

        // ambiance
        var ambianceGo = Make.Obj("Ambiance", root);
        var sun = Make.Obj("Sun", ambianceGo.transform, 0f, 10f, 0f);
        sun.transform.localRotation = Quaternion.Euler(50f, -30f, 0f);
        var water = Make.Obj("Water", ambianceGo.transform, 0f, -2f, 0f);
        water.AddComponent<Renderer>();
        water.AddComponent<AmbianceSpecialColor>().Set("id", "ground");
        var dust = Make.Obj("Dust", ambianceGo.transform, 0f, 3f, 20f);
        dust.AddComponent<ParticleSystem>();
        dust.AddComponent<AmbiantParticleColor>().Set("id", "ground");
        ambianceGo.AddComponent<AmbianceController>().Set("ambiancesDef", Defs.Ambiances, "dirLight", sun.AddComponent<Light>(),
            "skyMatRef", Defs.Mat("M_Sky", "_SkyColor1", "_SkyColor2", "_SkyColor3", "_Middle"), "app", App);

        Make.Obj("Analytics", root).AddComponent<AnalyticsController>().Set("app", App, "gaPrefab", Defs.GaPrefab);

        // the skins menu's 3D stage, far from the level
        var stage = Make.Obj("SkinsStage", root, 100f, 0f, 0f);
        var skinsCamGo = Make.Obj("SkinsCamera", stage.transform, 0f, 1f, -10f);
        var skinsCam = skinsCamGo.AddComponent<Camera>();
        // The skins camera starts disabled, so only the main camera renders until something
        // enables this one.
        skinsCam.enabled = false;
        var skinsContainer = Make.Obj("SkinsContainer", stage.transform);

        BuildUi(root, cam, skinsCam, skinsContainer.transform, water);
    }

    //---------------------------------------------------------------------------------------------
    void BuildUi(Transform root, Camera cam, Camera skinsCam, Transform skinsContainer, GameObject water)
    {
        var holder = Defs.Holder;
        UiRoot = Ui("UI", root);
        var ui = UiRoot.transform;
        var canvasGroup = UiRoot.AddComponent<CanvasGroup>();
        UiRoot.AddComponent<UIMenusController>();
        var uiRoot = UiRoot.AddComponent<UIRootController>();
        Make.Obj("EventSystem", root).AddComponent<UnityEngine.EventSystems.EventSystem>();

        // pop-ups (prefabs)
        var popScore = Counter(holder, "PopScore", "+{0}");
        popScore.gameObject.AddComponent<Animator>();
        popScore.gameObject.AddComponent<PopupEnd>();
        var popCurrency = Counter(holder, "PopCurrency", "+{0} coin");
        popCurrency.gameObject.AddComponent<PopupEnd>();
        var popSizeUp = Ui("PopSizeUp", holder);
        Label(popSizeUp.transform, "Lbl", "SIZE UP!");
        popSizeUp.AddComponent<PopupEnd>();
        var popNearMiss = Popup(holder, "PopNearMiss", "NEAR MISS x{0}");
        var popPerfectZone = Popup(holder, "PopPerfectZone", "PERFECT x{0}");
        var popPerfectFinish = Popup(holder, "PopPerfectFinish", "PERFECT FINISH x{0}");

        // main menu
        var mainGo = Ui("MainMenu", ui);
        var main = mainGo.AddComponent<UIMainMenu>();
        var m = mainGo.transform;
        var version = Label(m, "Version", "").gameObject.AddComponent<TextWrapper>();
        var bestScore = Counter(m, "BestScore", "BEST {0}");
        var level = Counter(m, "Level", "LEVEL {0}");
        Btn(m, "PlayButton", main.StartGame);
        Btn(m, "SkinsButton", main.ShowSkins);
        Btn(m, "SettingsButton", main.ToggleMenu);
        var leaderboard = Btn(m, "LeaderboardButton", main.ShowLeaderboard);
        var gdpr = Btn(m, "GdprButton", main.ShowGdrp);
        var noAds = Ui("NoAds", m);
        noAds.AddComponent<Image>();
        var restore = Ui("RestorePurchase", m);
        restore.AddComponent<Image>();
        var settings = Ui("Settings", m);
        var vibration = Tog(settings.transform, "VibrationToggle", true, main.ToggleVibrate);
        var sound = Tog(settings.transform, "SoundToggle", true, main.ToggleAudio);

        // in game
        var coreGo = Ui("CoreGame", ui);
        var core = coreGo.AddComponent<UICoreGame>();
        var c = coreGo.transform;
        var fireButton = Btn(c, "FireButton", null);
        var fireGauge = Gauge(fireButton.transform, "FireGauge");
        var remainingBalls = Counter(c, "RemainingBalls", "{0}");
        core.Set("spawnCont", Ui("SpawnCont", c).transform,
            "level", Counter(c, "Level", "LEVEL {0}"), "score", Counter(c, "Score", "{0}"),
            "chestHitCount", Counter(c, "ChestHitCount", "x{0}"), "remainingBalls", remainingBalls,
            "ballsCountAnim", remainingBalls.gameObject.AddComponent<Animator>(),
            "completionGauge", Gauge(c, "CompletionGauge").GetComponent<UIIncrementableGauge>(),
            "poppingScorePrefab", popScore, "poppingCurrencyPrefab", popCurrency,
            "poppingScoreDelta", 40f, "poppingScoreMinDelta", 60f, "poppingScoreScoreDelta", 4f, "poppingScoreMax", 10f,
            "poppingScoreSide", 0f, "minScoreSpeed", 1f, "maxScoreSpeed", 2f, "maxScore", 10,
            "poppingSizeUpPrefab", popSizeUp.transform,
            "poppingSizeUpColors", new[] { Color.white, Color.yellow, new Color(1f, 0.5f, 0f) },
            "poppingNearMiss", popNearMiss, "poppingPerfectZone", popPerfectZone, "poppingPerfectFinish", popPerfectFinish,
            "perfectMsg", new[] { "PERFECT", "GREAT", "AMAZING" },
            "fireModeButton", fireButton, "fireButtonAnim", fireButton.gameObject.AddComponent<Animator>(),
            "fireButtonGauge", fireGauge.GetComponent<UIIncrementableGauge>());

        // game over
        var overGo = Ui("GameOver", ui);
        var over = overGo.AddComponent<UIGameOver>();
        var o = overGo.transform;
        Label(o, "Title", "GAME OVER");
        var continueButton = Btn(o, "ContinueButton", over.Continue);
        var best = Ui("Best", o);
        best.AddComponent<Image>();
        over.Set("scoreCounter", Counter(o, "Score", "{0}"), "levelCounter", Counter(o, "Level", "LEVEL {0}"),
            "completion", Counter(o, "Completion", "{0}%"), "best", best, "continueBtn", continueButton.gameObject,
            "continueGauge", Gauge(continueButton.transform, "ContinueGauge", false),
            "continueTimer", Counter(continueButton.transform, "ContinueTimer", "{0}"),
            "rewardReasonTxt", "continue", "continueButtonAnim", continueButton.gameObject.AddComponent<Animator>());
        Btn(o, "GameOverQuitButton", over.Quit);

        // level complete, and the rating prompt it may ask
        var rateGo = Ui("Rate", ui);
        var rate = rateGo.AddComponent<UIRate>();
        Label(rateGo.transform, "Title", "ENJOYING GLOUTON? RATE US!");
        Btn(rateGo.transform, "RateButton", rate.Rate);
        Btn(rateGo.transform, "RateNoButton", rate.No);

        var finishGo = Ui("Finish", ui);
        var finish = finishGo.AddComponent<UIFinish>();
        var f = finishGo.transform;
        Label(f, "Title", "LEVEL COMPLETE");
        var doubleButton = Btn(f, "DoubleCurrencyButton", finish.DoubleCurrency);
        var bestLabel = Label(f, "Best", "NEW BEST!").gameObject;
        var rank = EaterRank(f, "EaterRank", finish);
        finish.Set("scoreCounter", Counter(f, "Score", "{0}"), "levelCounter", Counter(f, "Level", "LEVEL {0}"),
            "currencyWonCounter", Counter(f, "CurrencyWon", "+{0} coins"), "currencyDoubleBtn", doubleButton.gameObject,
            "currencyMultCounter", Counter(doubleButton.transform, "CurrencyMult", "x{0}"), "best", bestLabel,
            "eaterRank", rank, "uiRate", rate);
        Btn(f, "FinishContinueButton", finish.Continue);

        // skins
        var skinsGo = Ui("Skins", ui);
        var skins = skinsGo.AddComponent<UISkins>();
        var s = skinsGo.transform;
        Label(s, "Title", "SKINS");
        var charac = SkinsPanel<UICharacPanel, UICharacSlot>(s, "Charac");
        var weapons = SkinsPanel<UIWeaponsPanel, UIWeaponSlot>(s, "Weapon");
        var colors = SkinsPanel<UIColorPanel, UIColorSlot>(s, "Color", false);
        var gaugeCont = Ui("RankGauge", colors.transform);
        colors.Set("gaugeCont", gaugeCont, "gauge", Gauge(gaugeCont.transform, "Gauge").GetComponent<UIIncrementableGauge>(),
            "rankTxt", Label(gaugeCont.transform, "RankTxt", "").gameObject.AddComponent<TextWrapper>(), "rankFormat", "RANK {0}/{1}");
        skins.Set("mainMenu", main, "selectedRank", EaterRank(s, "SelectedRank"), "cam", skinsCam, "skinsXDelta", 3f,
            "skinsContainer", skinsContainer, "slotPrefab", SkinSlotPrefab(), "selectedScale", new Vector3(1.3f, 1.3f, 1.3f),
            "screenRayDist", 10f, "snapSpeed", 10f, "characPanel", charac, "weaponPanel", weapons, "colorPanel", colors);
        Btn(s, "SkinsCloseButton", skins.Close);
        Btn(s, "SkinsSelectButton", skins.SelectCurrent);
        Btn(s, "SkinsPurchaseButton", skins.PurchaseCurrent);
        TabButton(charac, "CharacTabButton", () => skins.OpenPanel(charac));
        TabButton(weapons, "WeaponsTabButton", () => skins.OpenPanel(weapons));
        TabButton(colors, "ColorsTabButton", () => skins.OpenPanel(colors));

        // the currency shop and the heads-up display that opens it
        var shopGo = Ui("Shop", ui);
        var shop = shopGo.AddComponent<UICurrencyShop>();
        Label(shopGo.transform, "Title", "SHOP");
        var winCurrency = Btn(shopGo.transform, "WinCurrencyButton", null);
        shop.Set("winCurrencyButton", winCurrency, "currencyToWinCounter", Counter(winCurrency.transform, "CurrencyToWin", "+{0}"));
        Btn(shopGo.transform, "ShopCloseButton", shop.Hide);

        var hudGo = Ui("Hud", ui);
        hudGo.AddComponent<UIHud>().Set("appController", App, "currency", Counter(hudGo.transform, "Currency", "{0}"),
            "spawnCont", Ui("SpawnCont", hudGo.transform).transform, "spawnRandomRange", 50f, "poppingCurrencyPrefab", popCurrency,
            "shopButton", Btn(hudGo.transform, "ShopButton", null), "shop", shop);

        uiRoot.Set("appController", App, "mainMenu", main, "coreGame", core, "gameOver", over, "finish", finish);
        main.Set("version", version, "level", level, "bestScore", bestScore, "noAds", noAds, "restorePurchase", restore,
            "vibrationToggle", vibration, "soundsToggle", sound, "settingsMenuAnim", settings.AddComponent<Animator>(),
            "leaderboardButton", leaderboard.gameObject, "gdprButton", gdpr.gameObject, "skins", skins, "settingsMenuOn", false);

        BuildDebugUi(ui, canvasGroup, cam, water, shop);
    }

    /// <summary>The debug panel: hidden behind its toggle; its buttons work whether it shows or not.</summary>
    void BuildDebugUi(Transform ui, CanvasGroup canvasGroup, Camera cam, GameObject water, UICurrencyShop shop)
    {
        var debugGo = Ui("Debug", ui);
        var debug = debugGo.AddComponent<UIDebug>();
        var d = debugGo.transform;
        var panel = Ui("DebugPanel", d);
        // The panel starts hidden. Its buttons can still be pressed by name, because Find also
        // returns inactive objects and Press calls their listeners directly.
        panel.SetActive(false);
        var p = panel.transform;

        var toggleGo = Ui("DebugToggle", d);
        Ui("DebugToggleVisual", toggleGo.transform).AddComponent<Image>();
        var debugToggle = toggleGo.AddComponent<UIDebugToggle>();
        // The toggle's value shows and hides the panel.
        toggleGo.AddComponent<Toggle>().onValueChanged.AddListener(panel.SetActive);

        var results = Ui("SearchResults", d);
        var resultsMenu = results.AddComponent<UIMenu>();
        var list = Ui("List", results.transform);
        Btn(results.transform, "SearchCloseButton", resultsMenu.Hide);

        var tracking = Ui("CharacTracking", d);
        tracking.AddComponent<Image>();
        var finger = Ui("FingerTracking", d);
        finger.AddComponent<Image>();
        finger.SetActive(false);

        debug.Set("app", App, "uiObject", canvasGroup, "fingerTrackingObject", finger, "debugToggle", debugToggle,
            "camera", cam, "water", water, "bgHex", Field(p, "BgHexInput", null),
            "infos", Label(p, "Infos", "").gameObject.AddComponent<TextWrapper>(), "allAmbiances", Defs.Ambiances,
            "characTracking", tracking.AddComponent<UIAlignToWorldTarget>(), "searchResultList", list.transform,
            "searchResultMenu", resultsMenu, "searchResultButtonPrefab", LabelButtonPrefab("SearchResultButton"),
            "ballSkinsButtonPrefab", LabelButtonPrefab("BallSkinButton"));

        Btn(p, "DebugAmbiancesButton", debug.OpenAmbiances);
        Btn(p, "DebugTonguesButton", debug.OpenTongues);
        Btn(p, "DebugCohortsButton", debug.OpenCohorts);
        Btn(p, "DebugAltCamButton", debug.OpenAltCam);
        Btn(p, "DebugShopButton", () => debug.OpenMenu(shop.gameObject));
        Btn(p, "DebugResetDataButton", App.ResetData);
        Btn(p, "DebugNextLevelButton", App.DebugNextLevel);
        Btn(p, "DebugNextRankButton", App.DebugNextRank);
        Btn(p, "DebugRichButton", App.Rich);
        Btn(p, "DebugPoorButton", App.Poor);
        Btn(p, "DebugRestartButton", App.Restart);
        Btn(p, "DebugFireReadyButton", Core.SetFireModeReady);
        Field(p, "CohortInput", App.ForceCohort);
        Tog(p, "DebugTongueToggle", true, debug.ToggleTonge);
        Tog(p, "DebugUiToggle", true, debug.ToggleUi);
        Tog(p, "DebugForceFireToggle", false, debug.ToggleForceFireMode);
        Tog(p, "DebugFogToggle", false, debug.ToggleFog);
        Tog(p, "DebugFingerToggle", false, debug.ToggleFingerTracking);
        Tog(p, "DebugToggleVisibleToggle", true, debug.ToggleToggleVisible);
        Tog(p, "DebugCharacToggle", true, debug.ToggleCharac);
        Tog(p, "DebugBgToggle", true, debug.ToggleBg);
    }

    //---------------------------------------------------------------------------------------------
    // UI pieces

    static GameObject Ui(string name, Transform parent)
    {
        var go = Make.Obj(name, parent);
        go.AddComponent<RectTransform>();
        return go;
    }

    static TextMeshProUGUI Label(Transform parent, string name, string text)
    {
        var label = Ui(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    static UIIncrementableCounter Counter(Transform parent, string name, string format)
    {
        var go = Label(parent, name, "").gameObject;
        return go.AddComponent<UIIncrementableCounter>().Set("duration", 0.5f, "format", format);
    }

    /// <summary>A fill image; with a UIIncrementableGauge unless plain is asked.</summary>
    Image Gauge(Transform parent, string name, bool incrementable = true)
    {
        var go = Ui(name, parent);
        var image = go.AddComponent<Image>();
        // Gauges start empty, so Screen shows 0% until something fills them.
        image.fillAmount = 0f;
        if (incrementable)
            go.AddComponent<UIIncrementableGauge>().Set("speed", 2f);
        // Registered so that Screen prints it, incrementable or not.
        gauges.Add(image);
        return image;
    }

    static Button Btn(Transform parent, string name, UnityAction onClick)
    {
        var go = Ui(name, parent);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    static Toggle Tog(Transform parent, string name, bool on, UnityAction<bool> onChange)
    {
        var toggle = Ui(name, parent).AddComponent<Toggle>();
        // Set without notifying, so building the UI doesn't run the handler before the scene
        // wakes.
        toggle.SetIsOnWithoutNotify(on);
        toggle.onValueChanged.AddListener(onChange);
        return toggle;
    }

    static InputField Field(Transform parent, string name, UnityAction<string> onEndEdit)
    {
        var field = Ui(name, parent).AddComponent<InputField>();
        if (onEndEdit != null)
            field.onEndEdit.AddListener(onEndEdit);
        return field;
    }

    /// <summary>A pop-up with a "Lbl" counter (the count) and a "Score" counter.</summary>
    RectTransform Popup(Transform holder, string name, string format)
    {
        var go = Ui(name, holder);
        Counter(go.transform, "Lbl", format);
        Counter(go.transform, "Score", "+{0}");
        go.AddComponent<PopupEnd>();
        return go.GetComponent<RectTransform>();
    }

    Button LabelButtonPrefab(string name)
    {
        var button = Btn(Defs.Holder, name, null);
        Label(button.transform, "Label", "");
        return button;
    }

    /// <summary>
    /// Rank and XP widgets with their UIEaterRank; the finish screen's own rank fields (which its
    /// never-started routines would drive) get the same widgets.
    /// </summary>
    UIEaterRank EaterRank(Transform parent, string name, UIFinish finish = null)
    {
        var go = Ui(name, parent);
        var t = go.transform;
        // Field names alternate with their values, as in the Set calls elsewhere.
        var fields = new object[]
        {
            "rankNum", Counter(t, "RankNum", "RANK {0}"),
            "xpBefore", Gauge(t, "XpBefore").GetComponent<UIIncrementableGauge>(),
            "xpAfter", Gauge(t, "XpAfter").GetComponent<UIIncrementableGauge>(),
            "xpMask", Gauge(t, "XpMask").GetComponent<UIIncrementableGauge>(),
            "rankThumb", Ui("RankThumb", t).AddComponent<Image>(),
            "rankNextThumb", Ui("RankNextThumb", t).AddComponent<Image>(),
            "rankMax", Label(t, "RankMax", "MAX RANK").gameObject,
            "xpDelay", 0.3f, "applyRankUpDelay", 0.8f,
            "lenghtUp", Label(t, "LenghtUp", "LONGER TONGUE!").gameObject,
        };
        var rank = go.AddComponent<UIEaterRank>().Set(fields);
        if (finish != null)
        {
            // The UIEaterRank above has already received the array, so renaming its first key here
            // changes only what UIFinish gets: the same widgets, with the rank counter under
            // "rankBefore" instead of "rankNum". This works only while the rank counter's entry
            // stays first.
            fields[0] = "rankBefore";
            finish.Set(fields);
        }
        return rank;
    }

    /// <summary>A skins sub-panel: its slot list, apply and purchase buttons (wired by the panel) and tick;
    /// a panel whose slots are never bought (colours, unlocked by rank) has no purchase button.</summary>
    TPanel SkinsPanel<TPanel, TSlot>(Transform parent, string name, bool buyable = true) where TPanel : UISkinsSubPanelBase where TSlot : UISkinSlotBase
    {
        var go = Ui(name + "Panel", parent);
        var t = go.transform;
        // purchase stays null for a panel that can't be bought. The checks below then give the
        // animator and cost fields null too.
        var purchase = buyable ? Btn(t, name + "PurchaseButton", null) : null;
        // The notif sits beside the panel under the same parent, as the tab button does, not
        // inside the panel.
        var notif = Ui(name + "Notif", parent);
        notif.AddComponent<Image>();
        return go.AddComponent<TPanel>().Set("slotPrefab", SlotPrefab<TSlot>(name + "Slot"), "cont", Ui("Slots", t).transform,
            "applyButton", Btn(t, name + "ApplyButton", null), "purchaseButton", purchase,
            "purchaseButtonAnim", purchase ? purchase.gameObject.AddComponent<Animator>() : null,
            "purchaseCost", purchase ? Counter(purchase.transform, "Cost", "{0}") : null,
            "selectedTick", Label(t, "SelectedTick", "EQUIPPED").gameObject,
            "buttonNotif", notif, "buttonAnim", null, "addRandomSlot", false, "addEmptySlots", 1);
    }

    /// <summary>The tab button of a panel, which the panel animates.</summary>
    static void TabButton(UISkinsSubPanelBase panel, string name, UnityAction onClick)
    {
        var tab = Btn(panel.transform.parent, name, onClick);
        // This replaces the null buttonAnim the panel got in SkinsPanel.
        panel.Set("buttonAnim", tab.gameObject.AddComponent<Animator>());
    }

    TSlot SlotPrefab<TSlot>(string name) where TSlot : UISkinSlotBase
    {
        var go = Btn(Defs.Holder, name, null).gameObject;
        var thumb = Ui("Thumb", go.transform).AddComponent<Image>();
        var notif = Ui("Notif", go.transform);
        notif.AddComponent<Image>();
        return go.AddComponent<TSlot>().Set("thumbnails", new[] { thumb }, "animator", go.AddComponent<Animator>(), "notif", notif);
    }

    SkinSlot SkinSlotPrefab()
    {
        // A 3D object rather than a UI one, so it gets no RectTransform.
        var go = Make.Obj("SkinSlot", Defs.Holder);
        var skinCont = Make.Obj("SkinCont", go.transform);
        var weaponCont = Make.Obj("WeaponCont", go.transform, 0f, 1f, 0.5f);
        return go.AddComponent<SkinSlot>().Set("anim", go.AddComponent<Animator>(), "skinCont", skinCont.transform,
            "weaponCont", weaponCont.transform, "skinDef", null, "skinInstance", null);
    }
}

/// <summary>
/// Stands for a pop-up's animation, which ends by taking its object away.
/// </summary>
public class PopupEnd : MonoBehaviour
{
    public float duration = 1f;

    void Start()
    {
        // The object lasts duration seconds from its first frame: at the default 1 s and the
        // host's 60 frames a second, that is 60 frames.
        Destroy(gameObject, duration);
    }
}
