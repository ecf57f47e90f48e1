/*
 * Base for ambiance-driven looks; Start calls Apply unless autoApply is cleared.
 */
using UnityEngine;

public class AmbianceSpecialBase : MonoBehaviour
{
    [SerializeField]
    private bool autoApply = true;

    private void Start()
    {
        if (autoApply)
            Apply();
    }

    public virtual void Apply()
    {
    }
}
