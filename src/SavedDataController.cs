/*
 * Defines the persisted player state and its controller. SavedData holds the current skin and
 * weapon names, the A/B cohort, per-skin and per-weapon records, settings flags and the rating
 * marker. It also holds an inventory of counted items keyed by SavedDataTUType: currency, best
 * score, no-ad purchase and level index. Callers change SavedData in place and then call SaveData.
 * FillInitialData adds nothing, so new data starts from the field initializers.
 */
using System;
using System.Collections.Generic;
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.Inventory;
using TORVEVIK.UnityToolkit.Saving;
using UnityEngine;

[Serializable]
public class SavedDataTUType : TUTypeStrId<SavedDataTUCategory>
{
    public static SavedDataTUType CURRENCY = new SavedDataTUType(SavedDataTUCategory.CURRENCY);
    public static SavedDataTUType BEST_SCORE_DEFAULT = new SavedDataTUType(SavedDataTUCategory.BEST_SCORE_DEFAULT);
    public static SavedDataTUType NO_AD = new SavedDataTUType(SavedDataTUCategory.NO_AD);
    /// <summary>
    /// Stored under the PLAYER_LEVEL category; AppController adds one for each cleared level.
    /// </summary>
    public static SavedDataTUType LEVEL_IDX = new SavedDataTUType(SavedDataTUCategory.PLAYER_LEVEL);

    /// <summary>
    /// All four static types pass no id, so they are told apart by category alone.
    /// </summary>
    public SavedDataTUType(SavedDataTUCategory category, string id = "")
        : base(category, id)
    {
    }
}

[Serializable]
public class SavedDataTU : TransactionUnit<SavedDataTUType>
{
    public SavedDataTU(SavedDataTUCategory cat, string id, int count) : base(new SavedDataTUType(cat, id), count)
    {
    }

    public SavedDataTU(SavedDataTUType type, int count) : base(type, count)

    {
    }
}

[Serializable]
public class SavedDataTUList : TransactionUnitList<SavedDataTU>
{
}

[Serializable]
public class SavedDataInventory : Inventory<SavedDataTUType>
{

}

[Serializable]
public class SavedData
{
    /// <summary>
    /// Asset names, matched against Eater and WeaponDef names when looked up.
    /// </summary>
    public string currentSkin;
    public string currentWeapon;
    public string abCohort;

    [SerializeField]
    public SavedDataInventory inventory = new SavedDataInventory();
    public List<SkinData> skinsData = new List<SkinData>();
    public List<WeaponsSavedData> weaponsData = new List<WeaponsSavedData>();

    [SerializeField]
    public bool vibrationEnabled = true;
    [SerializeField]
    public bool audioEnabled = true;

    /// <summary>
    /// -1 means never asked and -2 means accepted; any other value is the player level at the last
    /// ask.
    /// </summary>
    public int rateAskedLevel = -1;
}

[Serializable]
public class SkinData
{
    public string id;
    public bool unlocked;
    public int totalXp;
    public int lastRank;
    /// <summary>
    /// -1 means not set; GetSkinData replaces it with lastRank when read.
    /// </summary>
    public int forcedRank = -1;
}

[Serializable]
public class WeaponsSavedData
{
    public string id;
    public bool unlocked;
}

public class SavedDataController : SavedDataController<SavedData>
{
    protected override void FillInitialData(SavedData initialData)
    {

    }
}
