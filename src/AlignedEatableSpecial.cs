/*
 * Colours an object by how it lines up with an eater's tongue. IsAligned tests the offset and
 * SetAlignedVisual switches between the default and perfect looks. SetCatched applies the caught
 * look and freezes it.
 */
using UnityEngine;

public class AlignedEatableSpecial : MonoBehaviour
{
    [SerializeField]
    private float maxXDelta;

    [SerializeField]
    private float maxYDelta;

    [SerializeField]
    private AmbianceSpecialBase defaultColor;

    [SerializeField]
    private AmbianceSpecialBase perfectColor;

    [SerializeField]
    private AmbianceSpecialBase catchedColor;

    public bool forcePerfect;

    private bool isAligned;
    private bool catched;

    private void Start()
    {
        defaultColor.Apply();
        isAligned = false;
        catched = false;
    }

    public void SetCatched()
    {
        forcePerfect = true;
        catchedColor.Apply();
        catched = true;
    }

    /// <summary>
    /// True only when both axis offsets from the tongue are within their limits, a box rather than
    /// a circle: with maxXDelta 0.5, an x offset of 0.4 and a y offset within maxYDelta pass.
    /// </summary>
    public bool IsAligned(Eater eater)
    {
        return Mathf.Abs(transform.position.x - eater.tongue.transform.position.x) <= maxXDelta &&
               Mathf.Abs(transform.position.y - eater.tongue.transform.position.y) <= maxYDelta;
    }

    public void SetAlignedVisual(bool aligned)
    {
        // Once caught, the caught colour is kept and later alignment changes are ignored.
        if (catched)
            return;

        // Re-applies a colour only when the state changes; with forcePerfect set, the state is
        // stored as aligned and stays on the perfect colour.
        if (aligned != isAligned)
        {
            isAligned = aligned || forcePerfect;
            if (isAligned)
                perfectColor.Apply();
            else
                defaultColor.Apply();
        }
    }
}
