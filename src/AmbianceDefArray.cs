/*
 * Lists the ambiances chosen by level, modulo their count, and the reference materials cloned per
 * id.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AmbiancesDef", menuName = "GuidedMissile/New Ambiances Def")]
public class AmbiancesDef : ScriptableObject
{
    public List<AmbianceDef> ambiances;
    public List<SpecialMatDef> specialsMatRef;
}

[System.Serializable]
public class SpecialMatDef
{
    public string id;
    public Material materialRef;
}
