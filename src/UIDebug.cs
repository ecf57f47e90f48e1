/*
 * In-game debug panel. Its public methods are wired to toggles and buttons, and they flip
 * rendering and gameplay flags directly on the app, the camera, the render settings and static
 * debug fields. A shared search-result menu is refilled with one button per choice, for ambiances,
 * weapons, A/B cohorts or alternate camera positions. The info text shows the version and the
 * player's cohort; it is filled at Start and again whenever the cohort changes.
 */
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.ABTests;
using TORVEVIK.UnityToolkit.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIDebug : MonoBehaviour
{
    [SerializeField] private AppController app;
    [SerializeField] private CanvasGroup uiObject;
    [SerializeField] GameObject fingerTrackingObject;
    [SerializeField] private UIDebugToggle debugToggle;
    [SerializeField] Camera camera;
    [SerializeField] private GameObject water;
    [SerializeField] private InputField bgHex;
    [SerializeField] private TextWrapper infos;
    [SerializeField] AmbiancesDef allAmbiances;
    [SerializeField] UIAlignToWorldTarget characTracking;
    [Header("Generic search")] [SerializeField]
    private Transform searchResultList;

    [SerializeField] private UIMenu searchResultMenu;
    [SerializeField] private Button searchResultButtonPrefab;

    [Header("Balls skins")] [SerializeField]
    private Button ballSkinsButtonPrefab;

    Color uniBgColor;

    void Awake()
    {
        // The character-tracking overlay starts hidden; ToggleCharac and OnGameStarted switch
        // between it and the eater's model.
        characTracking.gameObject.SetActive(false);
        if (bgHex)
        {
            bgHex.onEndEdit.AddListener(onEditBgColor);
            // Written as "#RRGGBB", the same form that onEditBgColor parses back.
            bgHex.text = "#" + ColorUtility.ToHtmlStringRGB(uniBgColor);
        }

        camera.backgroundColor = uniBgColor;
        
        app.coreGame.onGameStarted.AddListener(OnGameStarted);
    }

    private void Start()
    {
        app.onABCohortChanged.AddListener(OnAbCohortChanged);

        UpdateInfo();
    }

    private void OnAbCohortChanged()
    {
        UpdateInfo();
    }

    private void OnGameStarted()
    {
        characTracking.target = app.coreGame.CurrentEater.transform;
        // If the overlay is already showing when a game starts, the new eater's model is hidden so
        // that only the overlay is visible.
        if (characTracking.isActiveAndEnabled)
        {
            app.coreGame.CurrentEater.visualObj.gameObject.SetActive(false);
        }
    }

    void ClearSearchResult()
    {
        // Every Open* method clears the previous buttons first, so the lists never accumulate.
        foreach (Transform tr in searchResultList)
        {
            Destroy(tr.gameObject);
        }
    }

    #region RPC ";)"

    private void AddSearchResult(UnityEngine.Events.UnityAction action, string name)
    {
        // The label is the first TextMeshProUGUI found under the button.
        Button button = Instantiate(searchResultButtonPrefab, searchResultList);
        button.onClick.AddListener(action);
        button.GetComponentInChildren<TextMeshProUGUI>().text = name;
    }

    public void OpenAmbiances()
    {
        ClearSearchResult();
        searchResultMenu.Show();
        
        // The DEFAULT entry passes null to ForceAmbiance.
        AddSearchResult(() => { UniqueInstance<AmbianceController>.Instance.ForceAmbiance(null); }, "DEFAULT");

        foreach (AmbianceDef am in allAmbiances.ambiances)
        {
            // The foreach variable is a fresh variable on each iteration, so each button's lambda
            // keeps its own ambiance.
            AddSearchResult(() => { UniqueInstance<AmbianceController>.Instance.ForceAmbiance(am); }, am.name);
        }
    }

    public void OpenTongues()
    {
        ClearSearchResult();
        searchResultMenu.Show();
        AddSearchResult(() =>
        {
            // The NOTHING entry clears the static debug tongue, while weapon entries set
            // app.ForcedWeapon; both then call app.Quit().
            Eater.debugTongue = null;
            app.Quit();
        }, "NOTHING");

        foreach (WeaponDef tongue in app.metaDef.weapons)
        {
            AddSearchResult(() =>
            {
                app.ForcedWeapon = tongue;
                app.Quit();
            }, tongue.name);
        }
    }

    public void ToggleTonge(bool on)
    {
        Tongue.DebugForceHidden = !on;
    }

    public void OpenCohorts()
    {
        ClearSearchResult();
        searchResultMenu.Show();

        // An empty string stands for "no cohort".
        AddSearchResult(() => { app.ForceCohort(string.Empty); }, "NO COHORT");
        foreach (string cohort in UniqueInstance<ABFeaturesController>.Instance.cohortProvider.GetAvailableCohorts())
        {
            AddSearchResult(() => { app.ForceCohort(cohort); }, cohort);
        }
    }

    public void OpenAltCam()
    {
        ClearSearchResult();
        searchResultMenu.Show();

        // Candidate poses are the AltCamPos components under the camera controller.
        AltCamPos[] altPoss = app.coreGame.camController.GetComponentsInChildren<AltCamPos>();

        AddSearchResult(() => { app.coreGame.camController.anim.enabled = true; }, "DEFAULT");

        foreach (AltCamPos pos in altPoss)
        {
            AddSearchResult(() =>
            {
                // The camera animator is disabled before the pose is copied; the DEFAULT entry
                // enables it again.
                app.coreGame.camController.anim.enabled = false;
                app.coreGame.camController.cam.transform.position = pos.transform.position;
                app.coreGame.camController.cam.transform.rotation = pos.transform.rotation;
            }, pos.name);
        }
    }

    #endregion


    public void UpdateInfo()
    {
        infos.text = "Version : " + VersionUtils.GetVersionData().GetFullDebugVersion() +
                     "\nAB Cohort : " + UniqueInstance<ABFeaturesController>.Instance.cohortProvider.GetPlayerCohort(
                     );
    }

    void onEditBgColor(string hexColor)
    {
        Color c;
        // Input that is not valid hex leaves the background color unchanged.
        if (ColorUtility.TryParseHtmlString(hexColor, out c))
        {
            camera.backgroundColor = c;
        }
    }

    public void ToggleUi(bool on)
    {
        // Changes only the alpha, so the UI becomes invisible without being disabled.
        uiObject.alpha = on ? 1 : 0;
    }

    public void ToggleForceFireMode(bool on)
    {
        app.coreGame.ForceFireModeReady = on;
    }

    public void ToggleFog(bool on)
    {
        RenderSettings.fog = on;
    }

    public void ToggleFingerTracking(bool on)
    {
        fingerTrackingObject.gameObject.SetActive(on);
    }

    public void ToggleToggleVisible(bool on)
    {
        // The flag is inverted: turning visibility on clears forceUnlockHideToggle.
        debugToggle.forceUnlockHideToggle = !on;
    }

    public void ToggleCharac(bool on)
    {
        // Either the real model or the tracking overlay is shown, never both.
        characTracking.gameObject.SetActive(!on);
        app.coreGame.CurrentEater.visualObj.gameObject.SetActive(on);
    }

    public void ToggleBg(bool on)
    {
        if (on)
        {
            // Adds or removes the bit of the "BG" layer in the culling mask, for example layer 8
            // is bit 256. The background is cleared to the skybox or to a solid color accordingly.
            camera.cullingMask |= (1 << LayerMask.NameToLayer("BG"));
            camera.clearFlags = CameraClearFlags.Skybox;
        }
        else
        {
            camera.cullingMask &= ~(1 << LayerMask.NameToLayer("BG"));
            camera.clearFlags = CameraClearFlags.SolidColor;
        }
    }

    public void OpenMenu(GameObject menu)
    {
        // The given object must carry a UIMenu component.
        menu.GetComponent<UIMenu>().Show();
    }
}
