/*
 * Runs the end-of-level results screen: score, one-based player level, won currency, the
 * rewarded-video multiplier, a best-score flag, and a rank panel handed off to UIEaterRank. Show
 * seeds the counters from the controller and starts the rank animation. Update retargets the
 * won-currency counter every frame, so a doubled reward shows without re-initialising the counter.
 * Continue commits the rank change and may ask for a rating. It shows an end-game ad only when the
 * player did not rate, then quits and hides. A local thumbnail method and XP routine repeat the
 * rank panel's logic against this class's own fields.
 */
using System.Collections;
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.UI;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class UIFinish : UIMenu {
    [SerializeField] private UIIncrementableCounter scoreCounter;
    [SerializeField] private UIIncrementableCounter levelCounter;
    [SerializeField] private UIIncrementableCounter currencyWonCounter;
    [SerializeField] private GameObject currencyDoubleBtn;
    [SerializeField] private UIIncrementableCounter currencyMultCounter;
    [SerializeField] private GameObject best;
    [SerializeField] private UIEaterRank eaterRank;
    [SerializeField] private UIIncrementableCounter rankBefore;
    [SerializeField] private UIIncrementableGauge xpBefore;
    [SerializeField] private UIIncrementableGauge xpAfter;
    [SerializeField] private UIIncrementableGauge xpMask;
    [SerializeField] private Image rankThumb;
    [SerializeField] private Image rankNextThumb;

    [SerializeField] private GameObject rankMax;
    
    [SerializeField] private float xpDelay;
    [SerializeField] private float applyRankUpDelay;
    [SerializeField] private GameObject lenghtUp;

    [SerializeField] private UIRate uiRate;
    
    private float showTime;

    public void Start() {
    }

    /// <summary>
    /// Counter fields are null-checked and so optional. eaterRank is not checked, so it must be
    /// assigned.
    /// </summary>
    public override void Show() {
        base.Show();        
        if (scoreCounter != null) {
            // The score counts up from 0 to the game's score.
            scoreCounter.Init(0);
            scoreCounter.SetTargetValue(appController.coreGame.Score);
        }

        if (levelCounter != null) {
            // The level is shown one-based, e.g. index 2 displays 3.
            levelCounter.Init(appController.GetPlayerLevel() + 1);
        }

        if (currencyWonCounter != null)
        {
            var currencyWon = appController.WonCurrency;
            
            currencyWonCounter.Init(0);
            currencyWonCounter.SetTargetValue(currencyWon);
        }

        if (currencyMultCounter != null)
        {
            currencyMultCounter.SetTargetValue(appController.metaDef.endRVMultiplier);
        }

        if (currencyDoubleBtn != null)
        {
            // The double button shows only while the controller allows doubling. DoubleCurrency's
            // callback checks this again.
            currencyDoubleBtn.SetActive(appController.CanDoubleCurrency());
        }
        
        // Setup must come before InitForRankup, which reads the controller at once.
        eaterRank.Setup(appController);
        eaterRank.InitForRankup();
        
        if (best)
        {
             // The check uses >=, so equalling the stored best also shows the flag.
             best.gameObject.SetActive(appController.coreGame.Score >= appController.GetBestScore());
        }
    }

    /// <summary>
    /// Works like UIEaterRank.SetSkin but indexes by the current rank index. The next thumbnail is
    /// hidden once the index reaches the last rank.
    /// </summary>
    private void SetThumbs()
    {        
        rankThumb.sprite = appController.GetCurrentSkin().ranks[appController.GetCurrentRankIdx()].thumb;

        var nextRank = appController.GetCurrentRankIdx() + 1;
        if (appController.GetCurrentSkin().ranks.Count > nextRank)
        {
            var rank = appController.GetCurrentSkin().ranks[nextRank];
            rankNextThumb.sprite = rank.thumb;
            rankNextThumb.gameObject.SetActive(true);
        }
        else
        {
            rankNextThumb.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// After xpDelay the gauges go straight to the new rank's fraction. After applyRankUpDelay any
    /// rank-up is applied and the thumbnails and max-rank state are refreshed.
    /// </summary>
    private IEnumerator XpRoutine()
    {
        yield return new WaitForSeconds(xpDelay);
        xpAfter.SetTargetValue((float)appController.pendingRankChange.newXp / appController.pendingRankChange.newRankDef.xpToNext, appController.pendingRankChange.newRankIdx);
        xpMask.SetTargetValue((float)appController.pendingRankChange.newXp / appController.pendingRankChange.newRankDef.xpToNext, appController.pendingRankChange.newRankIdx);

        if (appController.pendingRankChange.RankUp())
        {
            xpBefore.QuickResetToLevel(appController.pendingRankChange.prevRankIdx, 0);
        }

        yield return new WaitForSeconds(applyRankUpDelay);

        if (appController.pendingRankChange.RankUp())
        {
            xpBefore.QuickResetToLevel(appController.pendingRankChange.prevRankIdx, 0);
            
            lenghtUp.SetActive(appController.pendingRankChange.newRankDef.maxTongueLenght != appController.pendingRankChange.prevRankDef.maxTongueLenght);
            
            rankBefore.SetTargetValue(appController.pendingRankChange.newRankIdx + 1);
            // The change is applied before SetThumbs and IsRankMax so that both read the new rank.
            appController.ApplyRankChange();
            SetThumbs();
            rankMax.SetActive(appController.IsRankMax());
            rankBefore.gameObject.SetActive(!appController.IsRankMax());
        }
    }

    /// <summary>
    /// Polling WonCurrency each frame is how a reward doubled by DoubleCurrency reaches the
    /// counter.
    /// </summary>
    private void Update()
    {
        if (currencyWonCounter != null)
        {
            currencyWonCounter.SetTargetValue(appController.WonCurrency);
        }
    }
    
    public void Continue()
    {
        if (currencyDoubleBtn != null)
        {
            currencyDoubleBtn.SetActive(false);
        }
        
        // Applying here commits the rank change even if the rank panel's coroutine has not yet
        // reached its own ApplyRankChange call.
        appController.ApplyRankChange();

        // The callback gets true only when the player chose to rate, and then the end-game ad is
        // skipped. Quit and Hide run in either case: after the prompt closes, or at once when no
        // prompt is needed.
        uiRate.ShowIfNeeded(rated =>
        {
            if (!rated)
            {
                // The ad callback is empty, so Quit runs without waiting for the ad to finish.
                UniqueInstance<GloutonAdsController>.Instance.EndGameAd(() =>
                {
                });
            }
            
            appController.Quit();
            Hide();
            
        });        
    }

    public void DoubleCurrency()
    {        
        // Button visibility is refreshed when the controller calls back, whatever the result.
        appController.DoubleCurrency(result =>
        {
            if (currencyDoubleBtn != null)
            {
                currencyDoubleBtn.SetActive(appController.CanDoubleCurrency());    
            }
        });
    }
}
