/*
 * Runs the meta game around CoreController and keeps its state in SavedDataController: currency,
 * best score, level index, skins, weapons, ranks and the A/B cohort. Awake hooks the core game
 * events and sets up the cohort provider. Start calls Quit, which pushes the saved weapon, skin,
 * rank and level into the core game and warms it up. A finished level awards XP as a pending rank
 * change that ApplyRankChange commits later, then advances the level and saves. Eaten currency is
 * saved at once and also totaled in WonCurrency so a rewarded ad can multiply the run's gain.
 */
using System;
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.Ads;
using TORVEVIK.UnityToolkit.ABTests;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

/// <summary>
/// Class in charge of controlling the logic of the game
/// </summary>
public class AppController : MonoBehaviour
{

    public CoreController coreGame;
    public SavedDataController savedDataController;
    public ToolkitABCohortProvider abCohortProvider;
    public MetaDef metaDef;

    /// <summary>
    /// When assigned in the inspector, these override the saved choice in GetCurrentSkin and
    /// GetCurrentWeapon.
    /// </summary>
    public Eater ForcedSkin;
    public WeaponDef ForcedWeapon;

    [HideInInspector] public UnityEvent onGameExited;
    [HideInInspector] public UnityEvent onCurrenciesChanged;
    [HideInInspector] public UnityEvent onLevelChanged;
    [HideInInspector] public UnityEvent onLevelCleared;
    [HideInInspector] public UnityEvent onBestScoreChanged;
    [HideInInspector] public UnityEvent onSkinChanged;
    [HideInInspector] public UnityEvent onWeaponChanged;


    [HideInInspector] public WonCurrencyEvent onWonCurrencyWithRV = new WonCurrencyEvent();
    [NonSerialized] public UnityEvent onABCohortChanged = new UnityEvent();
    [NonSerialized] public SkinEvent onSkinPurchased = new SkinEvent();
    [NonSerialized] public SkinEvent onSkinRankUp = new SkinEvent();
    [NonSerialized] public WeaponEvent onWeaponPurchased = new WeaponEvent();
    public RankupChangeEvent onRankChange = new RankupChangeEvent();
    public RankupChangeEvent onForcedRankChange = new RankupChangeEvent();

    /// <summary>
    /// Set when the end-of-run ad multiplier succeeds and cleared at game start, so a run's
    /// currency can be multiplied once.
    /// </summary>
    private bool wonCurrencyDoubled;

    #region Core Controller

    public void Awake()
    {
        Application.targetFrameRate = 60;
        this.coreGame.onGameStarted.AddListener(OnGameStarted);
        this.coreGame.onGameOver.AddListener(OnGameOver);
        this.coreGame.onGameEnded.AddListener(OnGameEnded);
        this.coreGame.onEatCurrency.AddListener(OnEatCurrency);

        // Runs in Awake, so the cohort provider is set up before any Start method runs.
        InitAbTests();
    }

    public void Start()
    {
        // The first frame gets the same prepared state as quitting a run: saved loadout, rank and
        // level applied, and the core game warmed up.
        Quit();
    }

    #endregion

    #region Public Methods

    public void Restart()
    {
        coreGame.Restart();
    }

    public void Quit()
    {
        coreGame.SetWeapon(ForcedWeapon ? ForcedWeapon : GetCurrentWeapon());
        SetCurrentSkin(GetCurrentSkin());
        // Comes after SetCurrentSkin because rank data is stored per skin.
        ApplyRank();

        onGameExited.Invoke();
        // Reads LEVEL_IDX, which OnGameEnded has already raised after a cleared level, so the next
        // run loads the next level.
        coreGame.SetLevelIdx(GetPlayerLevel());
        coreGame.Warmup();
    }

    public void Go()
    {
        coreGame.Go();
    }
    #endregion

    #region Score

    void OnScore()
    {
        // Strictly greater: a score equal to the best neither rewrites it nor fires
        // onBestScoreChanged.
        if (coreGame.Score > GetBestScore())
        {
            savedDataController.SavedData.inventory.SetCount(SavedDataTUType.BEST_SCORE_DEFAULT, coreGame.Score);
            onBestScoreChanged.Invoke();
        }
    }

    private void OnEatCurrency(int count, Transform eatenTransform, bool special)
    {
        // WinCurrencies saves the currency right away; OnWinCurrency only adds to the run total
        // shown at the end.
        WinCurrencies(count);
        OnWinCurrency(count);
    }

    void OnGameStarted()
    {
        ResetWonCurrency();
    }

    void OnGameEnded()
    {
        // XP comes from the stats of the level just finished and is only stored as
        // pendingRankChange; the skin's rank and XP change when ApplyRankChange is called.
        LevelWinXp();

        savedDataController.SavedData.inventory.AddReward(SavedDataTUType.LEVEL_IDX, 1);
        OnScore();
        savedDataController.SaveData();
        onLevelCleared.Invoke();
        onLevelChanged.Invoke();
    }

    void OnGameOver()
    {
        // A lost run saves a new best score but neither advances the level nor grants XP.
        OnScore();
        savedDataController.SaveData();
    }

    public int GetBestScore()
    {
        return (int) savedDataController.SavedData.inventory.GetCount(SavedDataTUType.BEST_SCORE_DEFAULT);
    }

    #endregion

    #region Debug

    public void ResetData()
    {
        // All PlayerPrefs are wiped before the saved data is reset. InitAbTests then reattaches
        // the cohort provider to the reset cohort, and Quit applies the default skin and weapon
        // again.
        PlayerPrefs.DeleteAll();
        savedDataController.ResetData();
        onCurrenciesChanged.Invoke();
        onLevelChanged.Invoke();
        InitAbTests();

        Quit();
    }

    public void ForceCohort(string cohort)
    {
        abCohortProvider.SetCurrentCohort(cohort);
    }

    void InitAbTests()
    {
        // The provider reads and writes the cohort through savedData.abCohort; each write also
        // fires onABCohortChanged.
        abCohortProvider.Setup(GetSavedCohortDelegate, SaveCohortDelegate);

        Debug.Log("Ab cohort is " + abCohortProvider.GetPlayerCohort());
    }

	#endregion

	#region Level

	public int GetPlayerLevel()
    {
        return (int) savedDataController.SavedData.inventory.GetCount(SavedDataTUType.LEVEL_IDX);
    }

    #region Debug
    public void DebugNextLevel()
    {
        savedDataController.SavedData.inventory.AddReward(SavedDataTUType.LEVEL_IDX, 1);
        savedDataController.SaveData();
        onLevelChanged.Invoke();

        Quit();
    }
    #endregion

    #endregion

    #region Skins

    /// <summary>
    /// If the saved name matches no skin, because none is saved yet or no skin has that name, the
    /// first skin in metaDef.skins is unlocked, saved as current and returned. The skins list must
    /// not be empty.
    /// </summary>
    public Eater GetCurrentSkin()
    {
        if (ForcedSkin)
            return ForcedSkin;

        Eater currentSkin = GetSavedSkin();
        if (currentSkin == null)
        {
            SetDefaultSkin();
            currentSkin = GetSavedSkin();
        }

        return currentSkin;
    }

    Eater GetSavedSkin()
    {
        // Skins are matched by asset name, so renaming a skin asset detaches it from its saved
        // name.
        return metaDef.skins.Find(s => s.name == savedDataController.SavedData.currentSkin);
    }

    public SkinData GetCurrentSkinData()
    {
        return GetSkinData(GetCurrentSkin());
    }

    public int GetCurrentSkinForcedRankIdx()
    {
        return GetCurrentSkinData().forcedRank;
    }

    public Eater.Rank GetCurrentSkinForcedRank()
    {
        int forcedRank = GetCurrentSkinForcedRankIdx();

        // forcedRank indexes this skin's own ranks list, not the shared rank list in MetaDef.
        return GetCurrentSkin().ranks[forcedRank];
    }

    public bool IsCurrentSkinRankUnlocked(Eater.Rank rank)
    {
        // A rank counts as unlocked when its position is at or below the skin's lastRank; with
        // lastRank 2, positions 0 to 2 are unlocked.
        return GetCurrentSkin().ranks.IndexOf(rank) <= GetCurrentRankIdx();
    }

    public void ForceCurrentSkinVisualRank(Eater.Rank rank)
    {
        // Ranks outside this skin's list are ignored, and only ranks already reached can be shown;
        // the choice is saved and broadcast.
        int rankIdx = GetCurrentSkin().ranks.IndexOf(rank);
        if (rankIdx == -1)
            return;


        SkinData skinData = GetCurrentSkinData();
        if (rankIdx <= skinData.lastRank)
        {
            skinData.forcedRank = rankIdx;
            savedDataController.SaveData();
            onForcedRankChange.Invoke(skinData.forcedRank);
        }
    }

    public SkinData GetSkinData(Eater skin)
    {
        // Creates and saves a locked rank-0 record for a skin that has none, so callers never get
        // null; every call may therefore save. A forcedRank of -1, the field default, is replaced
        // by lastRank.
        SkinData skinData = savedDataController.SavedData.skinsData.Find(s => s.id == skin.name);
        if (skinData == null)
        {
            skinData = new SkinData();
            skinData.id = skin.name;
            skinData.unlocked = false;
            skinData.lastRank = 0;
            skinData.forcedRank = skinData.lastRank;
            savedDataController.SavedData.skinsData.Add(skinData);
            savedDataController.SaveData();
        }

        if (skinData.forcedRank == -1)
        {
            skinData.forcedRank = skinData.lastRank;
            savedDataController.SaveData();
        }

        return skinData;
    }

    void SetDefaultSkin()
    {
        SkinData skinData = GetSkinData(metaDef.skins[0]);
        skinData.unlocked = true;
        SetCurrentSkin(metaDef.skins[0]);
    }

    public void SetCurrentSkin(Eater skin)
    {
        // Called only to make sure a record exists before the skin's name is saved as current.
        GetSkinData(skin);
        savedDataController.SavedData.currentSkin = skin.name;
        savedDataController.SaveData();
        coreGame.SetEaterPrefab(skin);
        onSkinChanged.Invoke();
    }

    public bool CanPurchaseSkin(Eater skin)
    {
        // Only locked skins can be bought; the cost is compared with the saved currency count.
        return !GetSkinData(skin).unlocked && GetCurrencies() >= skin.GetPurchaseCost();
    }

    public bool PurchaseSkin(Eater skin)
    {
        if (!CanPurchaseSkin(skin))
            return false;

        // Unlocked is set before WinCurrencies, whose save writes both the unlock and the lower
        // balance; the cost is spent as a negative reward.
        GetSkinData(skin).unlocked = true;
        WinCurrencies(-(int) skin.GetPurchaseCost());
        onSkinPurchased.Invoke(skin);
        return true;
    }

    #endregion

    #region Weapon

    public WeaponDef GetCurrentWeapon()
    {
        if (ForcedWeapon)
            return ForcedWeapon;

        WeaponDef currentWeapon = GetSavedWeapon();
        if (currentWeapon == null)
        {
            SetDefaultWeapon();
            currentWeapon = GetSavedWeapon();
        }

        return currentWeapon;
    }



    /// <summary>
    /// Same lazy creation as GetSkinData, but weapon records hold only an unlock flag.
    /// </summary>
    public WeaponsSavedData GetWeaponSavedData(WeaponDef weapon)
    {
        WeaponsSavedData weaponData = savedDataController.SavedData.weaponsData.Find(s => s.id == weapon.name);
        if (weaponData == null)
        {
            weaponData = new WeaponsSavedData();
            weaponData.id = weapon.name;
            weaponData.unlocked = false;
            savedDataController.SavedData.weaponsData.Add(weaponData);
            savedDataController.SaveData();
        }

        return weaponData;
    }

    WeaponDef GetSavedWeapon()
    {
        return metaDef.weapons.Find(s => s.name == savedDataController.SavedData.currentWeapon);
    }

    void SetDefaultWeapon()
    {
        // metaDef.weapons must not be empty; its first entry is the default weapon and is unlocked
        // here.
        WeaponsSavedData weaponData = GetWeaponSavedData(metaDef.weapons[0]);
        weaponData.unlocked = true;
        SetCurrentWeapon(metaDef.weapons[0]);
    }

    public void SetCurrentWeapon(WeaponDef weapon)
    {
        GetWeaponSavedData(weapon);
        savedDataController.SavedData.currentWeapon = weapon.name;
        savedDataController.SaveData();
        coreGame.SetWeapon(weapon);
        onWeaponChanged.Invoke();
    }

    public bool CanPurchaseWeapon(WeaponDef weapon)
    {
        return !GetWeaponSavedData(weapon).unlocked && GetCurrencies() >= weapon.GetPurchaseCost();
    }

    public bool PurchaseWeapon(WeaponDef weapon)
    {
        if (!CanPurchaseWeapon(weapon))
            return false;

        // The save inside WinCurrencies also writes the unlock.
        GetWeaponSavedData(weapon).unlocked = true;
        WinCurrencies(-(int) weapon.GetPurchaseCost());
        onWeaponPurchased.Invoke(weapon);
        return true;
    }

    #endregion

    #region Rank

    /// <summary>
    /// Snapshot of one XP award, holding the rank index, rank definition and XP before and after,
    /// so listeners can compare the two states.
    /// </summary>
    public class RankChangeData
    {
        public int prevRankIdx;
        public EaterRank prevRankDef;
        public int prevXp;
        public int newRankIdx;
        public EaterRank newRankDef;
        public int newXp;

        public bool RankUp()
        {
            return newRankIdx > prevRankIdx;
        }
    }

    /// <summary>
    /// Set by AddXp, then consumed and cleared by ApplyRankChange. It is not part of SavedData. A
    /// second AddXp before it is applied starts again from the saved XP and replaces the first
    /// change.
    /// </summary>
    public RankChangeData pendingRankChange { get; private set; }

    public int GetCurrentRankIdx()
    {
        SkinData skinData = GetCurrentSkinData();
        return skinData.lastRank;
    }

    public EaterRank GetCurrentRankDef()
    {
        SkinData skinData = GetCurrentSkinData();
        return this.metaDef.GetRank(skinData.lastRank);
    }

    /// <summary>
    /// Example: xpLevelComplete 50, xpPerfectZones 10 with 3 perfect zones, xpNearMiss 5 with 2
    /// near misses gives 50 + 30 + 10 = 90 XP.
    /// </summary>
    void LevelWinXp()
    {
        int xp = this.metaDef.xpLevelComplete;
        xp += this.metaDef.xpPerfectZones * this.coreGame.CurrentLevelStats.perfectsZoneCount;
        xp += this.metaDef.xpNearMiss * this.coreGame.CurrentLevelStats.nearMissCount;
        AddXp(xp);
    }

    public void AddXp(int xp)
    {
        SkinData skinData = GetCurrentSkinData();

        // XP thresholds come from the shared MetaDef rank list, while the visual ranks come from
        // each skin's own ranks list.
        EaterRank currentRankDef = this.metaDef.GetRank(skinData.lastRank);

        var change = new RankChangeData();
        change.prevRankDef = currentRankDef;
        change.prevRankIdx = GetCurrentRankIdx();
        change.prevXp = skinData.totalXp;

        change.newRankIdx = change.prevRankIdx;
        change.newXp = change.prevXp + xp;
        change.newRankDef = currentRankDef;
        // Carries spare XP over: with xpToNext 100 and 250 XP, rank 0 goes to rank 1 with 150
        // left, then checks rank 1's threshold. XP equal to the threshold ranks up with 0 left.
        while (change.newXp >= currentRankDef.xpToNext)
        {
            int nextRankIdx = change.newRankIdx + 1;
            EaterRank nextRankDef = this.metaDef.GetRank(nextRankIdx);
            // At the last rank there is no next definition, so the loop stops and the excess stays
            // in newXp; for example, at the last rank with xpToNext 100 and 130 XP, newXp stays
            // 130.
            if (nextRankDef != null)
            {
                change.newRankIdx = nextRankIdx;
                change.newRankDef = nextRankDef;
                change.newXp -= currentRankDef.xpToNext;
                currentRankDef = nextRankDef;
            }
            else
            {
                break;
            }
        }

        // Saved data is not changed here; the save only writes what was already there.
        this.pendingRankChange = change;
        savedDataController.SaveData();
    }

    public bool IsRankMax(Eater eater)
    {
        // The last rank is the last one of MetaDef, where AddXp stops ranking up.
        return this.metaDef.GetRank(GetSkinData(eater).lastRank + 1) == null;
    }

    public bool IsRankMax()
    {
        return IsRankMax(GetCurrentSkin());
    }

    /// <summary>
    /// Commits the pending XP and rank and resets forcedRank so the newest rank is shown. The
    /// events fire whenever a change is pending, whether or not RankUp() is true.
    /// </summary>
    public void ApplyRankChange()
    {
        if (this.pendingRankChange != null)
        {
            SkinData skinData = GetCurrentSkinData();
            skinData.totalXp = this.pendingRankChange.newXp;
            skinData.lastRank = this.pendingRankChange.newRankIdx;
            skinData.forcedRank = skinData.lastRank;
            savedDataController.SaveData();

            ApplyRank();
            onRankChange.Invoke(skinData.lastRank);
            onForcedRankChange.Invoke(skinData.forcedRank);
            onSkinRankUp.Invoke(GetCurrentSkin());
            this.pendingRankChange = null;
        }
    }

    void ApplyRank()
    {
        // Passes the real rank index, its MetaDef definition and the visual rank index chosen for
        // the skin.
        coreGame.SetRank(GetCurrentRankIdx(), GetCurrentRankDef(), GetCurrentSkinForcedRankIdx());
    }
    #region Debug

    public void DebugNextRank()
    {
        SkinData skinData = GetCurrentSkinData();

        EaterRank currentRankDef = this.metaDef.GetRank(skinData.lastRank);

        EaterRank nextRankDef = this.metaDef.GetRank(skinData.lastRank + 1);
        if (nextRankDef != null)
        {
            // Jumps one rank if a next rank exists. totalXp becomes the old rank's threshold,
            // forcedRank is left unchanged, and onForcedRankChange does not fire.
            skinData.totalXp = currentRankDef.xpToNext;
            skinData.lastRank = skinData.lastRank + 1;
            ApplyRank();
            onRankChange.Invoke(skinData.lastRank);
        }

        savedDataController.SaveData();
    }
    #endregion

    #endregion

    #region  RV

    public class WonCurrencyEvent : UnityEvent<int> { }

    /// <summary>
    /// Currency gained in the current run: reset at game start, increased by eaten currency and by
    /// the ad multiplier.
    /// </summary>
    public int WonCurrency { get; private set; }

    void OnWinCurrency(int count)
    {
        WonCurrency += count;
    }

    void ResetWonCurrency()
    {
        WonCurrency = 0;
        wonCurrencyDoubled = false;
    }

    // Currency is saved as it is eaten; WonCurrency only shows the run's total at the end of the level. If the user quits
    // during the animation, ApplyPendingCurrency is called from EndController.QuitClicked(): it only clears the total, so the
    // currency is not paid twice and double clicks on the quit button are not double registered.
    public void ApplyPendingCurrency()
    {
        WonCurrency = 0;
    }

    public bool CanDoubleCurrency()
    {
        // At most one multiplier per run, and only when the run earned something.
        return !wonCurrencyDoubled && WonCurrency > 0;
    }

    public void DoubleCurrency(Action<bool> result)
    {
        GloutonAdsController.Instance.DoActionWithRewardedAd(() =>
        {
            wonCurrencyDoubled = true;
            // The base amount is already saved, so only the extra is granted. With endRVMultiplier
            // 3 and WonCurrency 40, 80 is added and saved, and WonCurrency shows 120.
            int duplicated = WonCurrency * (metaDef.endRVMultiplier - 1);
            WinCurrencies(duplicated);
            WonCurrency += duplicated;
            result.Invoke(true);
        },
        () =>
        {
            // didn't finish Ad
            result.Invoke(false);
        });
    }

    #endregion

    #region Currency

    void WinCurrencies(int count)
    {
        savedDataController.SavedData.inventory.AddReward(SavedDataTUType.CURRENCY, count);
        savedDataController.SaveData();
        onCurrenciesChanged.Invoke();
    }

    public int GetCurrencies()
    {
        return (int) savedDataController.SavedData.inventory.GetCount(SavedDataTUType.CURRENCY);
    }

    #region RV Currency

    public bool CanWinCurrencyWithRV()
    {
        // Always true in the editor, where GloutonAdsController treats ads as ready.
        return GloutonAdsController.Instance.IsRewaredVideoReady();
    }

    public void WinCurrencyWithRV(Action<int> result)
    {
        GloutonAdsController.Instance.DoActionWithRewardedAd(() =>
        {
            // A watched ad grants metaDef.currencyRVCount and reports it; an unfinished ad reports
            // 0.
            WinCurrencies(metaDef.currencyRVCount);
            onWonCurrencyWithRV.Invoke(metaDef.currencyRVCount);
            result.Invoke(metaDef.currencyRVCount);
        },
        () =>
        {
            result.Invoke(0);
        });
    }

    #endregion

    #region Debug

    public void Rich()
    {
        savedDataController.SavedData.inventory.AddReward(SavedDataTUType.CURRENCY, 100000);
        savedDataController.SaveData();
        onCurrenciesChanged.Invoke();
    }

    public void Poor()
    {
        // Sets the balance to exactly zero instead of subtracting from it.
        savedDataController.SavedData.inventory.SetCount(SavedDataTUType.CURRENCY, 0);
        savedDataController.SaveData();
        onCurrenciesChanged.Invoke();
    }
    #endregion
    #endregion

    #region Rating
    public bool ShouldAskRate()
    {
        // rateAskedLevel is -1 when the player was never asked, -2 once the player accepted (never
        // ask again), and otherwise the level at the last ask. Example: min level 5, delta 10,
        // asked at 6: asked again from level 16.
        int askedLevel = savedDataController.SavedData.rateAskedLevel;
        if (askedLevel == -2 || GetPlayerLevel() < metaDef.askRateMinLevel)
            return false;

        return askedLevel == -1 || GetPlayerLevel() >= askedLevel + metaDef.askRateAgainDeltaLevel;
    }

    public void RateAsked()
    {
        savedDataController.SavedData.rateAskedLevel = GetPlayerLevel();
        savedDataController.SaveData();
    }

    public void RateAccepted()
    {
        savedDataController.SavedData.rateAskedLevel = -2;
        savedDataController.SaveData();
    }
    #endregion

    /// <summary>
    /// Called by the cohort provider when the cohort changes. It saves the cohort, notifies
    /// listeners such as analytics, and clears the ABFeaturesController cache when that instance
    /// exists.
    /// </summary>
    private void SaveCohortDelegate(string newCohort)
    {
        savedDataController.SavedData.abCohort = newCohort;
        savedDataController.SaveData();

        onABCohortChanged.Invoke();

        if (ABFeaturesController.Instance != null)
        {
            ABFeaturesController.Instance.ClearCache();
        }
    }

    private string GetSavedCohortDelegate()
    {
        return savedDataController.SavedData.abCohort;
    }

	/// <summary>
	/// Non-generic subclasses of UnityEvent&lt;T&gt; give Unity concrete event types for these
	/// fields.
	/// </summary>
	public class SkinEvent : UnityEvent<Eater> { }
    public class WeaponEvent : UnityEvent<WeaponDef> { }

    public class RankupChangeEvent : UnityEvent<int> { }
}
