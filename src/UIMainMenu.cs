/*
 * Runs the main menu: a version label, best score, one-based player level, sound and vibration
 * toggles bound to AppSettings, and a settings panel driven by an animator bool. Start subscribes
 * to level changes, loads the toggle states and closes the settings panel. Show refreshes the
 * labels, hides the GDPR button and requests the banner ad. StartGame hands off to the controller,
 * and ShowSkins hides this menu before showing the skins screen.
 */
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.UI;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class UIMainMenu : UIMenu {
    [SerializeField] private TextWrapper version;
    [SerializeField] private UIIncrementableCounter level;
    [SerializeField] private UIIncrementableCounter bestScore;
    [SerializeField] private GameObject noAds;
    [SerializeField] private GameObject restorePurchase;
    [SerializeField] private Toggle vibrationToggle;
    [SerializeField] private Toggle soundsToggle;
    [SerializeField] private Animator settingsMenuAnim;
    [SerializeField] private GameObject leaderboardButton;
    [SerializeField] private GameObject gdprButton;
    [SerializeField] private UISkins skins;

    /// <summary>
    /// Holds the settings panel state. It changes only when an animator is assigned.
    /// </summary>
    public bool settingsMenuOn;

    public void Start() {
        appController.onLevelChanged.AddListener(OnLevelChanged);

        InitVibrate();
        InitSounds();
        
        // The settings panel starts closed.
        ToggleMenu(false);
    }

    public override void Show() {
        base.Show();
        
        if (version != null)
        {
            version.text = VersionUtils.GetVersionData().GetVersionLongName();
        }
        if (bestScore) {
            bestScore.Init(appController.GetBestScore());
        }
        if (level) {
            level.Init(appController.GetPlayerLevel() + 1);
        }
        
        UpdateGdrp();
        UniqueInstance<GloutonAdsController>.Instance.ShowBanner();
    }

    public override void Hide()
    {
        base.Hide();
    }

    public void StartGame() {
        appController.Go();
    }

    public void Update()
    {
    }

    void OnLevelChanged() {
    }

    public void ShowLeaderboard() {
    }

    public void ShowSkins() {
        Hide();
        skins.Show();
    }


    /// <summary>
    /// A missing toggle is skipped, so the menu still works without it.
    /// </summary>
    public void InitVibrate() {
        if (vibrationToggle == null) {
            return;
        }
        vibrationToggle.isOn = UniqueInstance<AppSettings>.Instance.VibrationsEnabled;
    }
    
    public void InitSounds()
    {
        if (soundsToggle == null)
        {
            return;
        }
        soundsToggle.isOn = UniqueInstance<AppSettings>.Instance.AudioEnabled;
    }
    
    public void ToggleVibrate(bool on)
    {
        UniqueInstance<AppSettings>.Instance.VibrationsEnabled = on;
    }
    
    public void ToggleAudio(bool on)
    {
        UniqueInstance<AppSettings>.Instance.AudioEnabled = on;
    }

    public void ToggleMenu() {
        ToggleMenu(!settingsMenuOn);
    }

    /// <summary>
    /// Without an animator settingsMenuOn never changes, so the no-argument toggle keeps requesting
    /// the same state.
    /// </summary>
    public void ToggleMenu(bool on) {
        if (settingsMenuAnim != null) {
            settingsMenuOn = on;
            settingsMenuAnim.SetBool("visible", on);
        }
    }

    void UpdateGdrp() {
        // The GDPR button is hidden on every Show.
        gdprButton.gameObject.SetActive(false);
    }

    public void ShowGdrp()
    {
    }
}
