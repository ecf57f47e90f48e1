/*
 * Zone listener that keeps a target object and behaviour disabled from Awake until its zone
 * becomes next, then enables them. If disableCurrent is set, they are disabled again when the zone
 * becomes current. The other zone notifications change nothing.
 */
using UnityEngine;

public class EnableIfNextZone : MonoBehaviour, IZoneListener
{
    [SerializeField] GameObject target;
    [SerializeField] Behaviour targetBehaviour;
    [SerializeField] bool disableCurrent;

    public void SetCleared()
    {
    }

    public void SetCurrent()
    {
        if (disableCurrent)
            SetEnabled(false);
    }

    public void SetLater()
    {
    }

    public void SetNext()
    {
        SetEnabled(true);
    }

    public void SetPast()
    {
    }

    private void Awake()
    {
        SetEnabled(false);
    }

    void SetEnabled(bool enabled)
    {
        if (target)
            target.SetActive(enabled);

        if (targetBehaviour)
            targetBehaviour.enabled = enabled;
    }
}
