/*
 * Skins menu that spawns one SkinSlot per skin along x under a container and lets the mouse drag
 * the container, then snaps it so the selected slot sits at local x 0. Each Update drags, scales
 * slots by distance from the center and selects the centered one, opening the character panel when
 * the centered skin changes. The character, weapon and color sub-panels report selection changes,
 * which select a slot, swap weapon models on all slots, or preview a rank on the selected slot's
 * instance. Rank changes rebuild all slots. OnSetup must run before Show, because Show uses
 * allPanels and lastPanel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISkins : UIMenu
{
    [Header("UI")]
    [SerializeField]
    private UIMainMenu mainMenu;

    [SerializeField]
    private UIEaterRank selectedRank;

    [Header("World objets")]
    [SerializeField]
    private Camera cam;
    /// <summary>
    /// Spacing between slots along x. It also sets the half-width within which a slot counts as
    /// centered, and the distance over which its scale falls back to one.
    /// </summary>
    [SerializeField]
    private float skinsXDelta;

    [SerializeField]
    private Transform skinsContainer;

    [SerializeField]
    private SkinSlot slotPrefab;

    /// <summary>
    /// Scale of a slot exactly at the center; slots one skinsXDelta away or farther stay at scale
    /// one.
    /// </summary>
    [SerializeField]
    private Vector3 selectedScale;

    /// <summary>
    /// Distance along the camera ray at which the pointer is projected to a world x for dragging.
    /// </summary>
    [SerializeField]
    private float screenRayDist;

    /// <summary>
    /// Units per second the container moves toward the snap target.
    /// </summary>
    [SerializeField]
    private float snapSpeed;

    [SerializeField]
    private UICharacPanel characPanel;

    [SerializeField]
    private UIWeaponsPanel weaponPanel;

    [SerializeField]
    private UIColorPanel colorPanel;

    private List<SkinSlot> slots = new List<SkinSlot>();

    private UISkinsSubPanelBase[] allPanels;

    /// <summary>
    /// Panel shown last, reopened on Show; it starts as the first child panel found.
    /// </summary>
    private UISkinsSubPanelBase lastPanel;

    private SkinSlot currentSkinSlot;

    /// <summary>
    /// World x of the pointer on the previous frame while the button is held.
    /// </summary>
    private float lastX;

    /// <summary>
    /// Running snap coroutine, or null; while it is set, UpdateCurrentSkin does not change the
    /// selection from the center.
    /// </summary>
    private Coroutine snapRoutine;

    public override void OnSetup()
    {
        base.OnSetup();

        // Any rank change rebuilds every slot and keeps the selected skin.
        appController.onRankChange.AddListener(OnRankChange);
        appController.onForcedRankChange.AddListener(OnRankChange);
        appController.onWeaponChanged.AddListener(SetActiveWeapon);

        // Inactive children are skipped by default, so only panels on active objects are collected
        // and set up here.
        allPanels = GetComponentsInChildren<UISkinsSubPanelBase>();
        foreach (var panel in allPanels)
        {
            panel.Setup(appController);
        }

        // Assumes at least one panel was found; that panel is the one Show opens first.
        lastPanel = allPanels[0];

        characPanel.onSelectionChanged.AddListener(OnCharacSelectionChanged);
        weaponPanel.onSelectionChanged.AddListener(OnWeaponSelectionChanged);
        colorPanel.onSelectionChanged.AddListener(OnColorSelectionChanged);
    }

    public override void Show()
    {
        base.Show();

        Refresh();
        cam.enabled = true;

        OpenPanel(lastPanel);

        GotoCurrentCharac();
    }

    public override void Hide()
    {
        base.Hide();
        cam.enabled = false;
    }

    /// <summary>
    /// Rebuilds every world slot from scratch, placing new slots at 0, d, 2d and so on. Example:
    /// with skinsXDelta 3 and four skins, the slots sit at 0, 3, 6 and 9.
    /// </summary>
    private void Refresh()
    {
        selectedRank.Setup(appController);

        // Emptied before Destroy, whose removal waits until the end of the frame, so the old slots
        // no longer take part in centering or scaling.
        slots.Clear();

        Clear(skinsContainer);
        var currentX = 0f;
        foreach (var skin in appController.metaDef.skins)
        {
            CreateSkinSlot(skin, currentX);
            currentX += skinsXDelta;
        }

        foreach (var panel in allPanels)
        {
            panel.Refresh(full: false);
        }
    }

    /// <summary>
    /// Selects the slot holding the app's current skin, if there is one, then snaps the container
    /// to whichever slot is selected.
    /// </summary>
    void GotoCurrentCharac()
    {
        foreach (var slot in slots)
        {
            if (slot.skinDef == appController.GetCurrentSkin())
            {
                SelectNewSkinSlot(slot);
                break;
            }
        }

        SnapCurrentSkin();
    }

    private void OnRankChange(int rankIdx)
    {
        // Captured before Refresh rebuilds the slots. When nothing was selected, no rebuilt slot
        // matches null, and SelectNewSkinSlot ignores the null result.
        var selectedSkin = currentSkinSlot ? currentSkinSlot.skinDef : null;
        Refresh();
        // The rebuilt slots replace the selected one, so the same skin is selected on its new slot.
        SelectNewSkinSlot(slots.Find(s => s.skinDef == selectedSkin));
    }

    public void Close()
    {
        Hide();
        appController.Quit();
        mainMenu.Show();
    }

    /// <summary>
    /// Spawns a slot at the given local x and fits the app's current weapon. It then builds the
    /// skin instance, using the skin's saved forced rank as its visual rank.
    /// </summary>
    private SkinSlot CreateSkinSlot(Eater eater, float currentX)
    {
        var slot = Instantiate(slotPrefab, skinsContainer);
        slot.name = eater.name;
        slot.transform.parent = skinsContainer;
        slot.transform.localPosition = new Vector3(currentX, 0f, 0f);

        slot.SetWeapon(appController.GetCurrentWeapon());

        var currentSkinRank = appController.GetSkinData(eater).forcedRank;
        CreateSkinInSlot(slot, eater, currentSkinRank);

        slots.Add(slot);
        return slot;
    }

    /// <summary>
    /// The instance gets the saved last rank as its real rank, with that rank's data from the meta
    /// definition, while visualRankIdx only sets its look.
    /// </summary>
    private void CreateSkinInSlot(SkinSlot slot, Eater eater, int visualRankIdx)
    {
        var rankIdx = appController.GetSkinData(eater).lastRank;

        var inst = Instantiate(eater);
        inst.transform.parent = slot.skinCont;
        inst.transform.localPosition = Vector3.zero;
        // Turned 180 degrees about y within the slot.
        inst.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        inst.SetRank(rankIdx, appController.metaDef.GetRank(rankIdx), visualRankIdx);

        slot.skinInstance = inst;
        slot.skinDef = eater;
    }

    /// <summary>
    /// Dragging runs before the center check, so selection reflects this frame's container
    /// position.
    /// </summary>
    private void Update()
    {
        UpdateDrag();
        UpdateCurrentSkin();
    }

    /// <summary>
    /// Projects the mouse along the camera ray to screenRayDist and keeps only x; dragging compares
    /// these world x values between frames.
    /// </summary>
    private float GetInputWorldXPos()
    {
        var ray = cam.ScreenPointToRay(Input.mousePosition);
        return (ray.origin + ray.direction * screenRayDist).x;
    }

    /// <summary>
    /// A press records the start x, holding moves the container by the pointer's change in world x
    /// since the last frame, and a release snaps. Example: a pointer moving from 1.2 to 1.5 shifts
    /// the container 0.3 along its own x axis.
    /// </summary>
    private void UpdateDrag()
    {
        if (Input.GetMouseButtonDown(0))
        {
            lastX = GetInputWorldXPos();
        }

        if (Input.GetMouseButton(0))
        {
            var x = GetInputWorldXPos();
            var delta = x - lastX;
            lastX = x;

            skinsContainer.transform.Translate(delta, 0f, 0f);
        }

        if (Input.GetMouseButtonUp(0))
        {
            SnapCurrentSkin();
        }
    }

    /// <summary>
    /// A slot's offset from the center is the container x plus the slot's local x. Example: spacing
    /// 4, container at -7.5 and a slot at 8 give dist 0.5, which is under 2, so the slot is
    /// centered and its scale lerps 1 - 0.5 / 4 = 0.875 of the way from one toward selectedScale.
    /// </summary>
    private void UpdateCurrentSkin()
    {
        SkinSlot centeredSlot = null;

        var contX = skinsContainer.transform.localPosition.x;
        var centerThreshold = skinsXDelta * 0.5f;

        foreach (var slot in slots)
        {
            var slotX = slot.transform.localPosition.x;
            var dist = Mathf.Abs(contX + slotX);

            // With slots d apart, at most one can be under d / 2; with the container exactly
            // halfway between two slots, neither is centered and the selection stays.
            if (dist < centerThreshold)
            {
                centeredSlot = slot;
            }

            slot.transform.localScale = Vector3.Lerp(Vector3.one, selectedScale, 1f - Mathf.Clamp01(dist / skinsXDelta));
        }

        if (currentSkinSlot != null)
        {
            var previousSkin = currentSkinSlot.skinDef;
            // Selection follows the center only when no snap is running and a slot was already
            // selected; the character panel opens only when the centered slot holds a different
            // skin.
            if (snapRoutine == null && SelectNewSkinSlot(centeredSlot) && currentSkinSlot.skinDef != previousSkin)
            {
                OpenPanel(characPanel);
                characPanel.SelectSkin(centeredSlot.skinDef);
            }
        }
    }

    /// <summary>
    /// Returns true only when a non-null slot other than the current one becomes selected. The slot
    /// being left is reset to its saved forced rank, which undoes any color previewed on it.
    /// </summary>
    private bool SelectNewSkinSlot(SkinSlot newSkin)
    {
        if (newSkin != null && newSkin != currentSkinSlot)
        {
            if (currentSkinSlot != null)
            {
                currentSkinSlot.SetSelected(false);
                SetActiveColor(currentSkinSlot);
            }

            currentSkinSlot = newSkin;

            if (currentSkinSlot != null)
            {
                newSkin.SetSelected(true);
                UpdateSelection();

                return true;
            }
        }

        return false;
    }

    private void UpdateSelection()
    {
        selectedRank.InitForSkinSelection(currentSkinSlot.skinDef);
    }

    private void SnapCurrentSkin()
    {
        if (snapRoutine != null)
        {
            StopCoroutine(snapRoutine);
        }

        if (currentSkinSlot != null)
        {
            // Restarts the snap so that only one routine moves the container. The target is minus
            // the selected slot's local x, which brings that slot to the center; for example, a
            // slot at 6 gives a target of -6.
            snapRoutine = StartCoroutine(SnapRoutine(-currentSkinSlot.transform.localPosition.x));
        }
    }

    private IEnumerator SnapRoutine(float target)
    {
        // Yields once first, so a snap of zero length cannot end before snapRoutine is assigned.
        yield return null;
        var pos = skinsContainer.transform.localPosition;
        // Exact float comparison still ends the loop, because MoveTowards returns the target
        // itself once it is within one step.
        while (pos.x != target)
        {
            pos.x = Mathf.MoveTowards(pos.x, target, snapSpeed * Time.deltaTime);
            skinsContainer.transform.localPosition = pos;
            yield return new WaitForEndOfFrame();
        }

        // Cleared only on arrival, which lets UpdateCurrentSkin resume selecting from the center.
        snapRoutine = null;
    }

    /// <summary>
    /// Mirrors a pick in the character list onto the world slots, then refits every slot with the
    /// app's current weapon, which undoes any weapon previewed from the weapon panel.
    /// </summary>
    private void OnCharacSelectionChanged()
    {
        foreach (var slot in slots)
        {
            if (slot.skinDef == characPanel.CurrentSelection.skinDef)
            {
                SelectNewSkinSlot(slot);
                break;
            }
        }

        SetActiveWeapon();
    }

    void SetActiveWeapon()
    {
        SetWeapon(appController.GetCurrentWeapon());
    }

    void SetWeapon(WeaponDef def)
    {
        foreach (var slot in slots)
        {
            slot.SetWeapon(def);
        }
    }

    /// <summary>
    /// Shows the weapon picked in the weapon panel on every slot, whether or not it is the app's
    /// current weapon.
    /// </summary>
    private void OnWeaponSelectionChanged()
    {
        SetWeapon(weaponPanel.CurrentSelection.skinDef);
    }

    /// <summary>
    /// Converts the picked rank to its index in the current skin's rank list and previews it on the
    /// selected slot only; a slot must be selected.
    /// </summary>
    private void OnColorSelectionChanged()
    {
        var rank = appController.GetCurrentSkin().ranks.IndexOf(colorPanel.CurrentSelection.skinDef);

        currentSkinSlot.skinInstance.SetVisualRank(rank);
    }

    /// <summary>
    /// Restores a slot's instance to the forced rank saved for its skin.
    /// </summary>
    void SetActiveColor(SkinSlot slot)
    {
        var rankIdx = appController.GetSkinData(slot.skinDef).forcedRank;
        slot.skinInstance.SetVisualRank(rankIdx);
    }

    /// <summary>
    /// Destroy is deferred, so the children still exist until the frame ends.
    /// </summary>
    void Clear(Transform t)
    {
        foreach (Transform child in t)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Makes the selected slot's skin the app's current skin and updates the rank display; a slot
    /// must be selected.
    /// </summary>
    public void SelectCurrent()
    {
        appController.SetCurrentSkin(currentSkinSlot.skinDef);

        UpdateSelection();
    }

    public void PurchaseCurrent()
    {
        var ok = appController.PurchaseSkin(currentSkinSlot.skinDef);
        if (ok)
        {
            appController.SetCurrentSkin(currentSkinSlot.skinDef);
        }

        // The display is updated even when the purchase fails.
        UpdateSelection();
    }

    /// <summary>
    /// Deactivates every panel, calling OnHide on all but the target, then reactivates the target,
    /// fully refreshes it and shows it. Any panel other than the character one first re-centers on
    /// the current skin, so that the weapon and color panels act on it. The selected slot's look is
    /// reset to its saved rank only when switching to a different panel.
    /// </summary>
    public void OpenPanel(UISkinsSubPanelBase panel)
    {
        foreach (var p in allPanels)
        {
            p.gameObject.SetActive(false);
            if (p != panel)
            {
                p.OnHide();
            }
        }

        panel.gameObject.SetActive(true);
        panel.Refresh(true);
        panel.OnShow();

        if (panel != characPanel)
        {
            GotoCurrentCharac();
        }

        if (currentSkinSlot != null)
        {
            if (panel != lastPanel)
                SetActiveColor(currentSkinSlot);
        }

        lastPanel = panel;
    }
}

public class UISkinSlotBase : MonoBehaviour
{
}

/// <summary>
/// Generic menu slot where subclasses answer the state queries, and Setup and Refresh turn those
/// answers into thumbnails, click handling and animator flags.
/// </summary>
public abstract class UISkinSlot<SkinDefType> : UISkinSlotBase
{
    [SerializeField] private Image[] thumbnails;
    [SerializeField] private Animator animator;
    [SerializeField] private GameObject notif;

    /// <summary>
    /// May be null, which Refresh shows as an empty, unlocked slot that is not current.
    /// </summary>
    [HideInInspector] public SkinDefType skinDef;
    protected AppController app;
    public bool selected = false;

    public abstract bool IsNew();

    public abstract bool IsCurrent();

    public abstract bool IsUnlocked();

    public abstract bool CanPurchase();

    public abstract long GetPurchaseCost();

    public abstract Sprite GetThumb();

    /// <summary>
    /// Thumbnails are set only when a def is given. Each call adds another click listener, so two
    /// Setup calls on one slot invoke onClick twice per click. The click passes skinDef as it reads
    /// at click time.
    /// </summary>
    public void Setup(AppController app, SkinDefType def, System.Action<SkinDefType> onClick)
    {
        this.app = app;
        skinDef = def;

        if (skinDef != null)
        {
            foreach (Image img in thumbnails)
            {
                img.sprite = GetThumb();
            }
        }

        var btn = GetComponent<Button>();
        if (btn != null)
        {
            btn.onClick.AddListener(() => onClick(skinDef));
        }

        // Initial highlight marks the slot whose def is the current one.
        SetSelected(IsCurrent());
    }

    /// <summary>
    /// Returns true only for a non-null, unlocked def. A locked def sets only Unlocked and hides
    /// the notification, leaving Current and Selected as they were; an unlocked def shows the
    /// notification when IsNew says so.
    /// </summary>
    public bool Refresh()
    {
        if (skinDef == null)
        {
            animator.SetBool("Current", false);
            animator.SetBool("Selected", selected);
            animator.SetBool("Unlocked", true);
            if (notif)
            {
                notif.SetActive(false);
            }

            return false;
        }

        var unlocked = IsUnlocked();
        animator.SetBool("Unlocked", unlocked);

        if (!unlocked)
        {
            if (notif)
            {
                notif.SetActive(false);
            }

            return false;
        }

        var isCurrent = IsCurrent();
        animator.SetBool("Current", isCurrent);
        animator.SetBool("Selected", selected);

        if (notif)
        {
            notif.SetActive(IsNew());
        }

        return true;
    }

    public void SetSelected(bool selected)
    {
        this.selected = selected;
        animator.SetBool("Selected", selected);
        
    }
}

/// <summary>
/// Non-generic base that lets UISkins keep all its sub-panels in one array and drive setup, refresh
/// and show or hide.
/// </summary>
public abstract class UISkinsSubPanelBase : MonoBehaviour
{
    public abstract void Setup(AppController app);
    public abstract void Refresh(bool full);

    public abstract void OnShow();
    public abstract void OnHide();

    public abstract bool HasNotif();
}
