/*
 * Pairs a zone prefab with a difficulty value for serialized configuration.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[System.Serializable]
public class LevelZoneDef
{
    [AssetList(Path = "/Prefabs/Zones/")]
    public Zone prefab;
    public int difficulty;
}
