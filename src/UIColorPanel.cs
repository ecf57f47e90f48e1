/*
 * Color tab listing the ranks of the app's current skin, where applying a rank forces it as that
 * skin's visual rank. When the selected rank is locked, a gauge and a text show progress as the
 * current rank number against the selected rank's number.
 */
using System.Collections.Generic;
using TORVEVIK.UnityToolkit.UI;
using UnityEngine;
using UnityEngine.UI;

public class UIColorPanel : UISkinsSubPanel<Eater.Rank, UIColorSlot>
{
    [SerializeField] private GameObject gaugeCont;
    [SerializeField] private UIIncrementableGauge gauge;
    [SerializeField] private TextWrapper rankTxt;
    /// <summary>
    /// Composite format string that receives the current and target rank numbers as arguments 0 and
    /// 1.
    /// </summary>
    [SerializeField] private string rankFormat;

    public override bool HasNotif()
    {
        return false;
    }

    public override void OnShow()
    {
        base.OnShow();
    }

    public override void Setup(AppController app)
    {
        base.Setup(app);

        app.onSkinPurchased.AddListener(skin => { Refresh(); });
        // Only a skin change asks for a full refresh, because GetSkinList reads the current skin's
        // ranks, which differ once the skin changes.
        app.onSkinChanged.AddListener(() => { Refresh(full: true); });
        app.onForcedRankChange.AddListener(r => { Refresh();});
    }

    protected override void RefreshSelection()
    {
        base.RefreshSelection();

        var lockedRank = !CurrentSelection.IsUnlocked();
        
        gaugeCont.SetActive(lockedRank);
        if (lockedRank)
        {
            // Example: selecting the rank at index 4 gives total 5; with a current rank index of
            // 1, curr is 2, so the gauge is set to 2 / 5 = 0.4 and the text is formatted with 2
            // and 5.
            var total = app.GetCurrentSkin().ranks.IndexOf(CurrentSelection.skinDef)+1;
            var curr = app.GetCurrentRankIdx()+1;
            gauge.QuickResetToLevel(0, (float)curr / total);

            rankTxt.text = string.Format(rankFormat, curr, total);
        }
    }

    protected override List<Eater.Rank> GetSkinList(AppController app)
    {
        var skin = app.GetCurrentSkin();
        return skin.ranks;
    }

    protected override void OnSelectSkin(Eater.Rank skin)
    {
    }

    protected override void OnPurchaseSkin(Eater.Rank skin)
    {
    }

    protected override void OnApplySkin(Eater.Rank skin)
    {
        app.ForceCurrentSkinVisualRank(skin);
    }
}
