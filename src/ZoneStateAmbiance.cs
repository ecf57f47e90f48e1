/*
 * Applies ambiance presets by zone state. Current applies the done preset and later applies the
 * default one. While the zone is neither done nor cleared, Update polls the parent zone and
 * applies the cleared preset once the zone reports empty.
 */
using UnityEngine;

public class ZoneStateAmbiance : MonoBehaviour, IZoneListener
{
    [SerializeField]
    private AmbianceSpecialBase defaultState;
    [SerializeField]
    private AmbianceSpecialBase cleared;
    [SerializeField]
    private AmbianceSpecialBase done;

    private Zone parentZone;

    private bool wasDone;
    private bool wasCleared;

    private void Awake()
    {
        // Needs a Zone on this object or a parent, because Update reads it every frame.
        parentZone = GetComponentInParent<Zone>();

        wasCleared = false;
        wasDone = false;
    }

    public void SetCurrent()
    {
        // Once set, Update stops polling for the cleared state.
        wasDone = true;
        done.Apply();
    }

    public void SetLater()
    {
        // The default preset may be left unassigned, in which case nothing is applied.
        defaultState?.Apply();

        wasDone = false;
    }

    private void Update()
    {
        if (!wasDone && !wasCleared && parentZone.CheckEmpty())
        {
            cleared.Apply();

            // Only Awake resets this, so the cleared preset is applied at most once per object.
            wasCleared = true;
        }
    }

    public void SetCleared()
    {
    }

    public void SetNext()
    {
    }

    public void SetPast()
    {
    }
}
