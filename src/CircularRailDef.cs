/*
 * Serializable rail settings: one object per spawn index, a speed multiplier, and whether
 * alternating direction applies.
 */
using System;
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.Pooling;
using UnityEngine;

[Serializable]
public class CircularRailDef
{
    public int[] spawnIndexes;
    public float speedMul;
    public bool allowMirror = true;
}
