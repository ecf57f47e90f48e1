/// <summary>
/// Slot for a WeaponDef: cost and thumbnail come from the definition, purchasability and current
/// state come from the app, it never counts as new, and it is unlocked when its cost is 0 or its
/// saved data marks it unlocked.
/// </summary>
public class UIWeaponSlot : UISkinSlot<WeaponDef>
{
    public override bool CanPurchase()
    {
        return app.CanPurchaseWeapon(skinDef);
    }

    public override long GetPurchaseCost()
    {
        return skinDef.purchaseCost;
    }

    public override UnityEngine.Sprite GetThumb()
    {
        return skinDef.thumbnail;
    }

    public override bool IsCurrent()
    {
        return app.GetCurrentWeapon() == skinDef;
    }

    public override bool IsNew()
    {
        return false;
    }

    public override bool IsUnlocked()
    {
        bool unlocked = true;
        return skinDef.purchaseCost == 0 || app.GetWeaponSavedData(skinDef).unlocked == unlocked;
    }
}
