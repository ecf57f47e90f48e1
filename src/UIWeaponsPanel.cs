/*
 * Weapon tab of the skins panel. It lists every weapon not marked debugOnly and refreshes its
 * slots without rebuilding them whenever a weapon is purchased or changed. A successful purchase
 * immediately equips the weapon, and apply equips it only if the selected slot is unlocked.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class UIWeaponsPanel : UISkinsSubPanel<WeaponDef, UIWeaponSlot>
{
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
        // Refresh(false) keeps the existing slots and only updates their state and the buttons.
        app.onWeaponPurchased.AddListener(delegate (WeaponDef w) { Refresh(false); });
        app.onWeaponChanged.AddListener(delegate { Refresh(false); });
    }

    protected override System.Collections.Generic.List<WeaponDef> GetSkinList(AppController app)
    {
        return app.metaDef.weapons.Where(w => !w.debugOnly).ToList();
    }
    protected override void OnSelectSkin(WeaponDef skin)
    {
    }

    protected override void OnPurchaseSkin(WeaponDef skin)
    {
        bool success = app.PurchaseWeapon(skin);
        if (success)
        {
            // The weapon is equipped only when PurchaseWeapon reports success.
            app.SetCurrentWeapon(skin);
        }
    }

    protected override void OnApplySkin(WeaponDef skin)
    {
        // The selected slot's rule: a free weapon counts as unlocked.
        if (CurrentSelection.IsUnlocked())
        {
            app.SetCurrentWeapon(skin);
        }
    }
}
