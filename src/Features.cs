/// <summary>
/// Holds the feature key string "AltSkinsCost" as a shared constant.
/// </summary>
public static class Features
{
    public static readonly string FEAT_ALT_SKINS_COSTS = "AltSkinsCost";
}
