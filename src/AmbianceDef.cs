/*
 * Asset holding one ambiance: three sky colours with a blend value, fog colour, per-id special
 * colours and an optional fire variant. Context menu entries preview it through the running
 * AmbianceController.
 */
using System.Collections.Generic;
using TORVEVIK.UnityToolkit;
using UnityEngine;

[CreateAssetMenu(fileName = "AmbianceDef", menuName = "GuidedMissile/New Ambiance Def")]
public class AmbianceDef : ScriptableObject
{
    [Header("Skybox")]
    public Color skyColor1;

    public Color skyColor2;
    public Color skyColor3;

    [Range(-1, 1)]
    public float middle;

    public Color fogColor;

    [Header("Special Color")]
    public List<SpecialColorDef> specialColors;

    [Header("FIRE")]
    public AmbianceDef fireAmbiance;

    [ContextMenu("Try default")]
    private void Try()
    {
        AmbianceController.Instance.TryAmbiance(this, false);
    }

    [ContextMenu("Try on fire")]
    private void TryFire()
    {
        AmbianceController.Instance.TryAmbiance(this, true);
    }

    /// <summary>
    /// Returns null when no entry has that id.
    /// </summary>
    public SpecialColorDef GetSpecialColor(string id)
    {
        return specialColors.Find(c => c.id == id);
    }
}

[System.Serializable]
public class SpecialColorDef
{
    public string id;
    public Color color;
    public Color colorAdd;
    /// <summary>
    /// HDR colour, written to _EmissionColor when the shader has it.
    /// </summary>
    [ColorUsage(true, true)] public Color colorEmission;

    public Texture texture;
}
