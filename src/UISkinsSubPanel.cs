/*
 * Generic base for a grid of skin slots. Setup stores the app, builds one slot per definition from
 * GetSkinList and wires the purchase and apply buttons to the currently selected slot. Clicking a
 * slot goes through SelectSkin, which marks exactly that slot as selected and updates the buttons
 * through RefreshSelection. Refresh re-reads every slot, optionally rebuilding them first.
 * Subclasses supply the list and the select, apply and purchase actions.
 */
using System.Collections.Generic;
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.Pooling;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TORVEVIK.UnityToolkit.UI;

public abstract class UISkinsSubPanel<SkinDefType, SlotType> : UISkinsSubPanelBase where SkinDefType : class
                                                                                   where SlotType : UISkinSlot<SkinDefType>
{
    [SerializeField] private SlotType slotPrefab;
    [SerializeField] private Transform cont;
    [SerializeField] protected Button applyButton;
    [SerializeField] protected Button purchaseButton;
    [SerializeField] protected Animator purchaseButtonAnim;
    [SerializeField] protected UIIncrementableCounter purchaseCost;
    [SerializeField] protected GameObject selectedTick;
    [SerializeField] private GameObject buttonNotif;
    [SerializeField] private Animator buttonAnim;

    /// <summary>
    /// addRandomSlot puts a slot with a null definition first; addEmptySlots appends blank layout
    /// cells that are not added to slots.
    /// </summary>
    [SerializeField] private bool addRandomSlot;
    [SerializeField] private int addEmptySlots;

    protected AppController app;
    /// <summary>
    /// Holds only real slots, in display order, not the empty filler cells.
    /// </summary>
    protected List<SlotType> slots;

    public SlotType CurrentSelection { get; protected set; }

    public UnityEvent onSelectionChanged;

    protected abstract List<SkinDefType> GetSkinList(AppController app);

    protected abstract void OnSelectSkin(SkinDefType skin);
    protected abstract void OnApplySkin(SkinDefType skin);
    protected abstract void OnPurchaseSkin(SkinDefType skin);

    public override void Setup(AppController app)
    {
        this.app = app;

        InitSlots();

        if (purchaseButton)
        {
            // The delegates read CurrentSelection at click time, so a selection must exist before
            // either button is pressed.
            purchaseButton.onClick.AddListener(delegate { OnPurchaseSkin(CurrentSelection.skinDef); });
        }

        if (applyButton)
        {
            applyButton.onClick.AddListener(delegate { OnApplySkin(CurrentSelection.skinDef); });
        }
    }

    private void InitSlots()
    {
        // DESTROY
        foreach (Transform t in cont) Destroy(t.gameObject);

        // GET LIST
        List<SkinDefType> skinList = GetSkinList(app);

        // SPAWN NEW
        slots = new List<SlotType>();

        if (addRandomSlot)
        {
            CreateSlot(null);
        }

        foreach (SkinDefType skinDef in skinList)
        {
            CreateSlot(skinDef);
        }

        for (int i = 0; i < addEmptySlots; i++)
        {
            // A bare RectTransform is enough to take a cell in the layout without any content.
            GameObject emptyGo = new GameObject();
            emptyGo.AddComponent<RectTransform>();
            emptyGo.transform.SetParent(cont);
        }
    }

    private void CreateSlot(SkinDefType skinDef)
    {
        SlotType slot = PoolsManager.InstantiatePrefab(slotPrefab, cont);
        slot.gameObject.SetActive(true);
        // Each slot reports clicks back through OnSlotClick.
        slot.Setup(app, skinDef, OnSlotClick);
        slots.Add(slot);
    }

    /// <summary>
    /// With full set, the slots are rebuilt first. The last slot reporting itself selected becomes
    /// CurrentSelection; if none does, the previous value is kept.
    /// </summary>
    public override void Refresh(bool full = false)
    {
        if (full)
        {
            InitSlots();
        }
        
        foreach (SlotType slot in slots)
        {
            slot.Refresh();
            if (slot.selected)
            {
                CurrentSelection = slot;
            }
        }

        if (buttonNotif)
        {
            buttonNotif.SetActive(HasNotif());
        }
        
        RefreshSelection();
    }

    /// <summary>
    /// Apply is shown only for an unlocked skin that is not the current one; purchase is shown only
    /// while the skin is locked, with its animator "on" flag set when the skin can be bought; the
    /// tick marks the current skin.
    /// </summary>
    protected virtual void RefreshSelection()
    {
        if (CurrentSelection == null)
        {
            return;
        }

        bool currentPicked = CurrentSelection.IsCurrent();
        bool locked = !CurrentSelection.IsUnlocked();

        if (applyButton)
        {
            applyButton.gameObject.SetActive(!locked && !currentPicked);
        }

        if (purchaseButton)
        {
            long cost = CurrentSelection.GetPurchaseCost();
            purchaseButton.gameObject.SetActive(locked);

            purchaseCost.Init(cost);
            purchaseButton.gameObject.SetActive(!CurrentSelection.IsUnlocked());

            if (purchaseButtonAnim && purchaseButton.gameObject.activeSelf)
            {
                purchaseButtonAnim.SetBool("on", CurrentSelection.CanPurchase());
            }
        }

        if (selectedTick)
        {
            selectedTick.gameObject.SetActive(currentPicked);
        }
    }

    public override void OnShow()
    {
        if (buttonAnim)
        {
            buttonAnim.SetBool("On", true);
        }

        RefreshSelection();
    }

    public override void OnHide()
    {
        // The notification badge is recomputed on hide, so it reflects what was seen while the
        // panel was open.
        if (buttonNotif)
        {
            buttonNotif.SetActive(HasNotif());
        }

        if (buttonAnim)
        {
            buttonAnim.SetBool("On", false);
        }
    }

    protected void OnSlotClick(SkinDefType skin)
    {
        SelectSkin(skin);
    }

    /// <summary>
    /// The subclass hook runs first. Slots are then matched by reference, so null selects the
    /// random slot, and RefreshSelection and onSelectionChanged run last.
    /// </summary>
    public void SelectSkin(SkinDefType skin)
    {
        OnSelectSkin(skin);
        foreach (SlotType slot in slots)
        {
            if (slot.skinDef == skin)
            {
                slot.SetSelected(true);
                CurrentSelection = slot;
            }
            else
            {
                slot.SetSelected(false);
            }
        }
        
        RefreshSelection();
        onSelectionChanged.Invoke();
    }
}
