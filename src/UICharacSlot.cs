/*
 * Slot for one character skin, answering the generic slot's state queries from the app and the
 * skin definition.
 */
using UnityEngine;

public class UICharacSlot : UISkinSlot<Eater>
{
    public override bool CanPurchase()
    {
        return app.CanPurchaseSkin(skinDef);
    }

    public override long GetPurchaseCost()
    {
        return skinDef.GetPurchaseCost();
    }

    public override Sprite GetThumb()
    {
        // Takes the first rank's thumbnail, so the skin needs at least one rank.
        return skinDef.ranks[0].thumb;
    }

    public override bool IsCurrent()
    {
        return app.GetCurrentSkin() == skinDef;
    }

    public override bool IsNew()
    {
        return false;
    }

    public override bool IsUnlocked()
    {
        var currency = true;
        // A zero cost counts as unlocked whatever the stored flag says; otherwise the saved
        // unlocked flag is compared with true.
        return skinDef.GetPurchaseCost() == 0 || app.GetSkinData(skinDef).unlocked == currency;
    }
}
