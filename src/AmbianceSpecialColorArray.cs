/*
 * Like AmbianceSpecialColor, but takes its id from an array indexed by an
 * AmbianceSpecialAltArrayIndex found on this object or a parent.
 */
using UnityEngine;
using TORVEVIK.UnityToolkit;

public class AmbianceSpecialColorArray : AmbianceSpecialBase
{
    [SerializeField]
    private string[] ids;

    public override void Apply()
    {
        var rend = GetComponent<Renderer>();
        if (rend == null)
            return;

        var altIndex = GetComponentInParent<AmbianceSpecialAltArrayIndex>();
        // With no index component, the first id is used; a high index is clamped to the last
        // entry, so index 5 with 3 ids gives 2.
        var i = Mathf.Min(ids.Length - 1, altIndex != null ? altIndex.index : 0);

        var id = ids[i];
        var mat = UniqueInstance<AmbianceController>.Instance.GetSpecialMat(id);
        if (mat == null)
        {
            Debug.LogErrorFormat("AmbianceSpecialColorArray failed to find special material id {0}", id);
            return;
        }

        rend.sharedMaterial = mat;
    }
}
