/*
 * Slot for one rank of the current skin. Ranks are never bought, so the cost is -1, and the
 * unlocked and current states come from the app.
 */
using UnityEngine;

public class UIColorSlot : UISkinSlot<Eater.Rank>
{
    public override bool CanPurchase()
    {
        return false;
    }

    public override long GetPurchaseCost()
    {
        return -1;
    }

    public override Sprite GetThumb()
    {
        return skinDef.thumb;
    }

    public override bool IsCurrent()
    {
        // Compared with the forced rank rather than the earned one, so the highlight follows the
        // rank applied through the color panel.
        return skinDef == app.GetCurrentSkinForcedRank();
    }

    public override bool IsNew()
    {
        return false;
    }

    public override bool IsUnlocked()
    {
        return app.IsCurrentSkinRankUnlocked(skinDef);
    }
}
