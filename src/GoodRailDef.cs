/*
 * Serializable holder for a single CircularRailDef field, spawnDef.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[System.Serializable]
public class GoodRailDef
{
	public CircularRailDef spawnDef;
}
