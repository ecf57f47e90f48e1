/*
 * Forwards game, shop and A/B test events to GameAnalytics. Start subscribes handlers to the core
 * game and app events, creates the GameAnalytics object from a prefab, registers the A/B cohorts
 * as custom dimension 01, and sets the build name. The start, game over and end of a run are sent
 * as Start, Fail and Complete progression events under "game", the last two with the score. Skin
 * purchases and skin rank-ups are sent as design events.
 */
using System.Collections.Generic;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Events;
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.ABTests;
using UnityEngine;

public class AnalyticsController : MonoBehaviour
{
    [SerializeField]
    private AppController app;
    [SerializeField]
    private GameAnalytics gaPrefab;

    void Start()
    {
        this.app.coreGame.onGameStarted.AddListener(OnGameStarted);
        this.app.coreGame.onGameOver.AddListener(OnGameOver);
        this.app.coreGame.onGameEnded.AddListener(OnGameEnded);
        this.app.coreGame.onGameContinued.AddListener(OnGameContinued);

        this.app.onSkinPurchased.AddListener(OnSkinPurchased);
        this.app.onSkinRankUp.AddListener(OnSkinRankUp);

        this.app.onLevelChanged.AddListener(OnLevelUp);

        InitGameAnalytics();
        InitAbTests();

        VersionData versionData = VersionUtils.GetVersionData();
        GameAnalytics.SetBuildAllPlatforms(versionData.GetVersionName());
    }

    private void InitGameAnalytics()
    {
        // Only one GameAnalytics object may exist: a copy already in the scene throws before
        // Initialize is reached, so none of the later setup in Start runs.
        GameAnalytics gameAnalytics = GameObject.FindObjectOfType<GameAnalytics>();
        if (gameAnalytics == null)
        {
            gameAnalytics = GameObject.Instantiate(gaPrefab);
            gameAnalytics.gameObject.SetActive(true);
        }
        else
        {
            throw new System.Exception("Looks like GameAnalytics has been added manually to the scene. please remove your GameAnalytics object and let DalmevanSauce handle it.");
        }
        GameAnalytics.Initialize();
    }

    void OnSkinRankUp(Eater skin)
    {
        // Sent from ApplyRankChange after lastRank has been written, so it carries the new rank,
        // for example "SkinRankUp:<skin name>:2".
        GameAnalytics.NewDesignEvent("SkinRankUp:" + skin.name + ":" + app.GetSkinData(skin).lastRank);
    }

    void OnSkinPurchased(Eater skin)
    {
        GameAnalytics.NewDesignEvent("SkinPurchased:" + skin.name);
    }

    void InitAbTests()
    {
        List<string> cohorts = ABFeaturesController.Instance.cohortProvider.GetAvailableCohorts();
        // The cohort list must be registered as the allowed values of dimension 01 before
        // OnCohortChanged sets one of them.
        GA_Setup.SetAvailableCustomDimensions01(cohorts);

        this.app.onABCohortChanged.AddListener(OnCohortChanged);
        // Called once directly so the current cohort is reported now rather than only after the
        // first change.
        OnCohortChanged();
    }

    void OnCohortChanged()
    {
        GameAnalytics.SetCustomDimension01(ABFeaturesController.Instance.cohortProvider.GetPlayerCohort());
    }

    void OnLevelUp()
    {
    }

    void OnGameStarted()
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "game");
    }

    void OnGameOver()
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, "game", app.coreGame.Score);
    }

    void OnGameEnded()
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "game", app.coreGame.Score);
    }

    void OnGameContinued()
    {

    }
}
