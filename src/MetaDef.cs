/*
 * Design-time tuning asset for the meta game: XP rewards, the skin and weapon catalogs, the shared
 * rank list, ad reward numbers and rating thresholds. AppController reads it; the first skin and
 * the first weapon are the defaults. GetRank returns null past the end of the list, which marks
 * the maximum rank.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "MetaDef", menuName = "Glouton/New Meta Game Def")]
public class MetaDef : ScriptableObject
{
    [Header("Ranking")]
    public int xpLevelComplete;
    public int xpPerfectZones;
    public int xpNearMiss;

    [Header("Skins")]
    public List<Eater> skins;

    [Header("Tongues")]
    [FormerlySerializedAs("tongues")] public List<WeaponDef> weapons;

    [Header("Ranks")]
    public List<EaterRank> eaterRanks;

    [Header("Continue after Game Over")]
    public float continueDuration;

    [Header("Shop")]
    public int endRVMultiplier;
    public int currencyRVCount;

    [Header("Rating")]
    public long askRateMinLevel;
    public int askRateAgainDeltaLevel;

    [Header("IAP")]
    public string premiumIapId;

    public EaterRank GetRank(int idx)
    {
        // With 4 ranks, index 3 returns the last rank and index 4 returns null.
        if (idx > this.eaterRanks.Count - 1)
            return null;
        else
            return this.eaterRanks[idx];
    }
}

[System.Serializable]
public class EaterRank
{
    /// <summary>
    /// XP needed within this rank to reach the next one; AddXp carries any excess over.
    /// </summary>
    public int xpToNext;
    public float maxTongueLenght;
}
