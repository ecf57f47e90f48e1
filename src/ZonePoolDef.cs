/*
 * Asset listing zone choices, each pairing a zone prefab with an obstacle definition. The
 * AssetList attributes limit editor picking to the zone prefab and obstacle folders.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "ZonePoolDef", menuName = "Glouton/New ZonePool def")]
[AssetList(Path = "/Conf/ZonesPools/")]
public class ZonePoolDef : ScriptableObject
{
	[TableList]
	public List<ZonePoolElem> zonesPool;
}

[Serializable]
public class ZonePoolElem
{
	[AssetList(Path = "/Prefabs/Zones/")]
	public Zone zonePrefab;
	[AssetList(Path = "/Conf/Obstacles/")]
	public ObstacleDef obstacleDef;
}
