/*
 * Picks the scene's ambiance from the player level and the eater's fire state, then writes it into
 * a private sky material and the fog colour. It also owns one cloned material per special id,
 * which it recolours on each change so every renderer sharing it updates at once. Level and fire
 * events from the app call SetAmbianceIndex, and ForceAmbiance can pin one ambiance.
 * OnAmbianceChange tells listeners after each change.
 */
using System.Collections.Generic;
using TORVEVIK.UnityToolkit;
using UnityEngine;
using UnityEngine.Events;

public class AmbianceController : UniqueInstance<AmbianceController>
{
    [SerializeField]
    private AmbiancesDef ambiancesDef;

    [SerializeField]
    private Light dirLight;

    [SerializeField]
    private Material skyMatRef;

    [SerializeField]
    private AppController app;

    public Material SkyMat { get; private set; }

    public AmbianceDef CurrentAmbiance { get; private set; }
    public Dictionary<string, Material> SpecialMats { get; private set; }

    private AmbianceDef forcedAmbiance;

    public UnityEvent OnAmbianceChange;

    protected override void AwakeInstance()
    {
        // sky
        SkyMat = new Material(skyMatRef);
        RenderSettings.skybox = SkyMat;

        // listener
        app.onLevelChanged.AddListener(OnLevelChanged);
        app.coreGame.onFireChange.AddListener(OnFireChange);

        // special mat
        SpecialMats = new Dictionary<string, Material>();

        // Clones each reference material under its id; a repeated id keeps the last clone.
        foreach (var specialMatDef in ambiancesDef.specialsMatRef)
        {
            var mat = new Material(specialMatDef.materialRef);
            mat.name = mat.name + "_" + specialMatDef.id;
            SpecialMats[specialMatDef.id] = mat;
        }

        // Runs after the special materials exist, because applying an ambiance looks them up by
        // id.
        OnLevelChanged();
    }

    public void ForceAmbiance(AmbianceDef amb)
    {
        // While set, it overrides the level choice; passing null returns to level-based selection.
        forcedAmbiance = amb;

        SetAmbianceIndex(app.GetPlayerLevel(), app.coreGame.CurrentEater.OnFire);
    }

    public void OnLevelChanged()
    {
        // A level change always shows the non-fire variant.
        SetAmbianceIndex(app.GetPlayerLevel(), false);
    }

    private void OnFireChange()
    {
        SetAmbianceIndex(app.GetPlayerLevel(), app.coreGame.CurrentEater.OnFire);
    }

    public void SetAmbianceIndex(int index, bool onFire)
    {
        if (forcedAmbiance != null)
        {
            SetAmbiance(forcedAmbiance, onFire);
        }
        else
        {
            // Levels wrap around the list: with 5 ambiances, level 7 uses index 2.
            var i = index % ambiancesDef.ambiances.Count;
            SetAmbiance(ambiancesDef.ambiances[i], onFire);
        }
    }

    //For debug with AmbianceDef gameobjet
    public void TryAmbiance(AmbianceDef ambianceDef, bool onFire)
    {
        SetAmbiance(ambianceDef, onFire);
    }

    public void Update()
    {
    }

    public Material GetSpecialMat(string id)
    {
        if (SpecialMats == null)
            return null;
        if (!SpecialMats.ContainsKey(id))
            return null;
        return SpecialMats[id];
    }

    private void SetAmbiance(AmbianceDef def, bool fire)
    {
        // Stores the base definition even when its fire variant is shown, so readers of
        // CurrentAmbiance see the non-fire colours.
        CurrentAmbiance = def;

        // Only one level of fire variant is followed; the variant's own fireAmbiance is not used.
        var amb = fire && def.fireAmbiance != null ? def.fireAmbiance : def;

        SkyMat.SetColor("_SkyColor1", amb.skyColor1);
        SkyMat.SetColor("_SkyColor2", amb.skyColor2);
        SkyMat.SetColor("_SkyColor3", amb.skyColor3);
        SkyMat.SetFloat("_Middle", amb.middle);

        RenderSettings.fogColor = amb.fogColor;
        ApplySpecialColor(amb);

        OnAmbianceChange.Invoke();
    }

    private void ApplySpecialColor(AmbianceDef def)
    {
        // Materials are shared, so each change reaches every renderer using that id.
        foreach (var sc in def.specialColors)
        {
            var mat = GetSpecialMat(sc.id);
            if (mat != null)
            {
                mat.color = sc.color;
                // Each optional shader property is written only if the material's shader has it.
                if (mat.HasProperty("_TintColor"))
                    mat.SetColor("_TintColor", sc.color);
                if (mat.HasProperty("_ColorAdd"))
                    mat.SetColor("_ColorAdd", sc.colorAdd);
                if (mat.HasProperty("_EmissionColor"))
                {
                    mat.EnableKeyword("_EMISSION");
                    mat.SetColor("_EmissionColor", sc.colorEmission);
                }

                if (sc.texture != null)
                    mat.mainTexture = sc.texture;
                else
                {
                    // Without an override texture, the reference material's texture is restored so
                    // an earlier ambiance's texture does not linger.
                    var mdef = ambiancesDef.specialsMatRef.Find(d => d.id == sc.id);
                    if (mdef != null)
                        mat.mainTexture = mdef.materialRef.mainTexture;
                }
            }
            else
            {
                Debug.LogErrorFormat("Ambiance {0} is trying to set undefined special material {1}. Please check ambiance or define it in AmbianceController ", def.name,
                    sc.id);
            }
        }
    }
}
