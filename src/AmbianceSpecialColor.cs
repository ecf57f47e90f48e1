/*
 * Gives the renderer the controller's shared material for one id, so later ambiance changes
 * recolour it with no further calls. Objects without a Renderer are left alone.
 */
using UnityEngine;
using TORVEVIK.UnityToolkit;

public class AmbianceSpecialColor : AmbianceSpecialBase
{
    [SerializeField]
    private string id;

    public override void Apply()
    {
        var rend = GetComponent<Renderer>();
        if (rend == null)
            return;
        var mat = UniqueInstance<AmbianceController>.Instance.GetSpecialMat(id);
        if (mat == null)
        {
            Debug.LogErrorFormat("AmbianceSpecialColor failed to find special material id {0}", id);
            return;
        }

        rend.sharedMaterial = mat;
    }
}
