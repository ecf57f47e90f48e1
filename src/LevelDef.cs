/*
 * Level band asset; CoreDef.GetLevel sums levelCount across entries to pick one. It also holds
 * zone and obstacle-speed settings.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelDef", menuName = "Glouton/New Level Def")]
[AssetList(Path = "/Conf/Levels/")]
public class LevelDef : ScriptableObject
{
	public int levelCount;
	public int zoneCount;
	public List<ZonePoolDef> zonesPoolOrder;

	public float minObstaclesSpeedMult;
	public float maxObstaclesSpeedMult;
}
