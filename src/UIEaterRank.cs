/*
 * Draws a skin's rank panel: thumbnails for the current and next rank, a rank number, and three XP
 * gauges (before, after and mask). Setup must run first because every other method reads the
 * stored controller. InitForSkinSelection shows a still snapshot taken from the skin's saved data.
 * InitForRankup resets the gauges to the pending change's previous state and starts a coroutine
 * that animates them toward the new state. On a rank-up the coroutine fills the gauges to full,
 * waits, then applies the change to the controller and refreshes the thumbnails and the max-rank
 * display.
 */
using System.Collections;
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.UI;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class UIEaterRank : MonoBehaviour
{
    [SerializeField] private UIIncrementableCounter rankNum;
    [SerializeField] private UIIncrementableGauge xpBefore;
    [SerializeField] private UIIncrementableGauge xpAfter;
    [SerializeField] private UIIncrementableGauge xpMask;
    [SerializeField] private Image rankThumb;
    [SerializeField] private Image rankNextThumb;

    [SerializeField] private GameObject rankMax;
    
    [SerializeField] private float xpDelay;
    [SerializeField] private float applyRankUpDelay;
    [SerializeField] private GameObject lenghtUp;

    private AppController appController;
    
    public void Setup(AppController app)
    {
        appController = app;
    }
    
    /// <summary>
    /// Thumbnails are indexed by the skin's saved lastRank. The next thumbnail is hidden when
    /// lastRank + 1 runs past the list, e.g. lastRank 4 in a list of 5 ranks.
    /// </summary>
    private void SetSkin(Eater skin)
    {
        var lastRank = appController.GetSkinData(skin).lastRank; 
        rankThumb.sprite = skin.ranks[lastRank].thumb;

        var nextRank = lastRank + 1;
        if (skin.ranks.Count > nextRank)
        {
            var rank = skin.ranks[nextRank];
            rankNextThumb.sprite = rank.thumb;
            rankNextThumb.gameObject.SetActive(true);
        }
        else
        {
            rankNextThumb.gameObject.SetActive(false);
        }
    }

    public void InitForSkinSelection(Eater skin)
    {        
        SetSkin(skin);
        
        var skinData = appController.GetSkinData(skin);
        var rank = skinData.lastRank;
        
        var rankDef = appController.metaDef.GetRank(rank);
        rankNum.Init(rank + 1);
        // Fill is totalXp over the rank's xpToNext, e.g. 30 of 120 gives 0.25. The rank definition
        // comes from metaDef, not from the skin's own rank list.
        xpBefore.QuickResetToLevel(rank, (float)skinData.totalXp / rankDef.xpToNext);

        // In selection mode only the before gauge and the mask are used. The after gauge belongs
        // to the rank-up animation.
        xpAfter.gameObject.SetActive(false);
        
        xpMask.QuickResetToLevel(rank, (float)skinData.totalXp / rankDef.xpToNext);

        lenghtUp.SetActive(false);
        
        rankMax.SetActive(appController.IsRankMax(skin));
        rankNum.gameObject.SetActive(!appController.IsRankMax(skin));
        
    }
    
    public void InitForRankup()
    {        
        SetSkin(appController.GetCurrentSkin());
        rankNum.Init(appController.pendingRankChange.prevRankIdx + 1);

        // All three gauges start at the previous rank and its previous XP fraction, so the
        // animation begins where the player stood before this game.
        xpBefore.QuickResetToLevel(appController.pendingRankChange.prevRankIdx, (float)appController.pendingRankChange.prevXp / appController.pendingRankChange.prevRankDef.xpToNext);

        xpAfter.gameObject.SetActive(true);
        xpAfter.QuickResetToLevel(appController.pendingRankChange.prevRankIdx, (float) appController.pendingRankChange.prevXp / appController.pendingRankChange.prevRankDef.xpToNext);
        xpMask.QuickResetToLevel(appController.pendingRankChange.prevRankIdx, (float) appController.pendingRankChange.prevXp / appController.pendingRankChange.prevRankDef.xpToNext);

        lenghtUp.SetActive(false);

        rankMax.SetActive(appController.IsRankMax());
        rankNum.gameObject.SetActive(!appController.IsRankMax());
        
        // The coroutine reads pendingRankChange again after each delay.
        StartCoroutine(XpRoutine());
    }

    private IEnumerator XpRoutine()
    {
        yield return new WaitForSeconds(xpDelay);
        // On a rank-up the gauges first fill to 1 at the previous level, which closes out the old
        // rank before the switch.
        if (appController.pendingRankChange.RankUp())
        {
            xpAfter.SetTargetValue(1, appController.pendingRankChange.prevRankIdx);
            xpMask.SetTargetValue(1, appController.pendingRankChange.prevRankIdx);
        }
        else
        {
            // Without a rank-up the gauges go straight to newXp over the new rank's xpToNext.
            xpAfter.SetTargetValue((float)appController.pendingRankChange.newXp / appController.pendingRankChange.newRankDef.xpToNext, appController.pendingRankChange.newRankIdx);
            xpMask.SetTargetValue((float)appController.pendingRankChange.newXp / appController.pendingRankChange.newRankDef.xpToNext, appController.pendingRankChange.newRankIdx);
        }

        yield return new WaitForSeconds(applyRankUpDelay);

        if (appController.pendingRankChange.RankUp())
        {
            xpAfter.SetTargetValue((float)appController.pendingRankChange.newXp / appController.pendingRankChange.newRankDef.xpToNext, appController.pendingRankChange.newRankIdx);
            xpMask.SetTargetValue((float)appController.pendingRankChange.newXp / appController.pendingRankChange.newRankDef.xpToNext, appController.pendingRankChange.newRankIdx);
            // After the pause the gauges move on to the new rank's fraction, and the before gauge
            // empties at the previous level.
            xpBefore.QuickResetToLevel(appController.pendingRankChange.prevRankIdx, 0);
            
            // The length badge shows only when the max tongue length differs between the two
            // ranks.
            lenghtUp.SetActive(appController.pendingRankChange.newRankDef.maxTongueLenght != appController.pendingRankChange.prevRankDef.maxTongueLenght);
            
            rankNum.SetTargetValue(appController.pendingRankChange.newRankIdx + 1);
            // ApplyRankChange runs before SetSkin and IsRankMax so that both read the new rank. In
            // the other order they would show the old rank's thumbnails.
            appController.ApplyRankChange();
            SetSkin(appController.GetCurrentSkin());
            rankMax.SetActive(appController.IsRankMax());
            rankNum.gameObject.SetActive(!appController.IsRankMax());
        }
    }
}
