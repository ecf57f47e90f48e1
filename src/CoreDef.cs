/*
 * Holds the game-wide tuning asset: spawn and eater prefabs, eater growth states, scoring,
 * throwing, chest, fire-mode and background settings, plus the ordered level lists. GetLevel maps
 * a running level index onto a LevelDef by walking levels and summing each entry's levelCount.
 * Once the index passes every covered level, it cycles through levelsEnd instead.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "CoreGameDef", menuName = "Glouton/New Core Game Def")]
public class CoreDef : ScriptableObject
{
	public static readonly string ObstaclesDir = "Assets/Conf/Obstacles";

	[Header("Timing")]
	public float bulletTimeRation = 0.25f;

	[Space]
	public Eater eaterPrefab;

	/// <summary>
	/// Ordered growth stages; Eater indexes this list by its state index, entering index 0 in Setup
	/// and stepping up as it scores.
	/// </summary>
	public List<EaterState> eaterStates;

	[Space]
	public Level levelPrefab;

	public ZonePoolDef firstZonePool;
	public List<ZonePoolDef> lastZonesListPool;

	[Space]
	public Eatable eatablePrefab;

	public Eatable eatableBadPrefab;
	public Eatable eatableFinalWallPrefab;
	public Eatable eatableCurrencyPrefab;
	/// <summary>
	/// Speed that Eatable.SetupSpawned gives a spawned eatable, aimed at its parent.
	/// </summary>
	public float eatableInitSpeed;

	[Header("Scoring")]
	public int eatScore = 1;

	public int nearMissScore = 1;
	public int perfectZoneScore = 10;
	public int perfectComboInc = 1;
	public int perfectFinishScore = 10;

	public int goodPerZones;

	[Space]
	public TongueDef tongueDef;

	[Header("Throwing")]
	public Throwed throwedPrefab;

	public Vector3 throwDeltaPos;
	/// <summary>
	/// Eater spreads one throwing sequence over this time: the per-throw delay is throwDuration
	/// divided by the count still to throw when throwing first starts.
	/// </summary>
	public float throwDuration;
	public float throwingSpeed;

	[Header("Final Chest")]
	public int chestCurrencyCount;
	public float chestCurrencyEatDelay;

	[Header("Fire mode")]
	public int fireMaxScore;
	public float fireDecSpeed;

	[Header("BG")]
	public Transform bgProp;
	public float bgPropY;
	public float bgPropMinDeltaX;
	public float bgPropMaxDeltaX;
	public float bgPropMinDeltaZ;
	public float bgPropMaxDeltaZ;
	public Vector3 bgPropMinScale;
	public Vector3 bgPropMaxScale;

	[Space]
	public List<LevelDef> levels;

	public List<LevelDef> levelsEnd;

	[Header("Obstacles")]
	[Header("DO NOT MANNUALY EDIT ")]
	[Header("Right click / refresh section")]
	public List<ObstacleDef> obstacles;

	public LevelDef GetLevel(int index)
	{
		LevelDef level = null;
		// totalLevelCount starts at -1 so that after each addition it holds the last index covered
		// so far; counts 3 and 2 give 2, then 4.
		int startIndex = 0;
		int totalLevelCount = -1;
		foreach (var curLevel in levels)
		{
			totalLevelCount += curLevel.levelCount;
			// Each entry starting at or below index replaces the candidate, and the first entry
			// starting past it ends the walk; with counts 3 and 2, index 1 keeps the first entry
			// and index 3 the second.
			if (index >= startIndex)
				level = curLevel;
			else break;
			startIndex = totalLevelCount + 1;
		}
		// level stays null only when the first entry already starts past index, as for a negative
		// index, which falls back to levels[0].
		if (level != null)
		{
			// Beyond the covered range levelsEnd is cycled: with total 4 and two end levels, index
			// 5 gives 0 and index 6 gives 1. An empty levelsEnd divides by zero.
			if (totalLevelCount < index)
			{
				var i = (index - totalLevelCount - 1) % levelsEnd.Count;
				return levelsEnd[i];
			}
			else return level;
		}
		else return levels[0];
	}
}
