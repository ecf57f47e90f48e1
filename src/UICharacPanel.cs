/*
 * Character tab of the skins menu. It lists every skin from the meta definition and refreshes when
 * a skin is bought or the current skin changes. Buying or applying a skin makes it the app's
 * current skin.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICharacPanel : UISkinsSubPanel<Eater, UICharacSlot>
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

        // Purchase and skin change both trigger a refresh, so slot lock and current states stay in
        // step with the app.
        app.onSkinPurchased.AddListener(skin => { Refresh(); });
        app.onSkinChanged.AddListener(() => { Refresh(); });
    }

    protected override List<Eater> GetSkinList(AppController app)
    {
        return app.metaDef.skins;
    }

    protected override void OnSelectSkin(Eater skin)
    {
    }

    protected override void OnPurchaseSkin(Eater skin)
    {
        // The skin becomes current only when the purchase succeeds; a failed purchase changes
        // nothing here.
        var ok = app.PurchaseSkin(skin);
        if (ok)
        {
            app.SetCurrentSkin(skin);
        }
    }

    protected override void OnApplySkin(Eater skin)
    {
        // Applying a locked skin does nothing; the selected slot's rule counts a free skin as unlocked.
        if (CurrentSelection.IsUnlocked())
        {
            app.SetCurrentSkin(skin);
        }
    }
}
