/*
 * Serializable spawn settings: a ball count and a chance value for bad balls.
 */
using System;
using UnityEngine;

[Serializable]
public class SpawnDef
{
	public int ballCount;
    public int badBallChance;
}
