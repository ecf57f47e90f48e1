/*
 * Records deadly eatables that pass through this trigger, then reports and destroys them on Apply.
 * nearMissList is what onNearMissed fires for, and it keeps at most one catch-group entry per
 * group. nearMissListAll holds every deadly eatable seen. Remove drops an eatable, or its whole
 * group for catch-group eatables, from both lists. It is called on request and from each eatable's
 * destroy event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class NearMiss : MonoBehaviour
{
    private List<Eatable> nearMissList = new List<Eatable>();
    private List<Eatable> nearMissListAll = new List<Eatable>();

    public NearMissEvent onNearMissed = new NearMissEvent();

    public class NearMissEvent: UnityEvent<Eatable> {}

    //----------------------------------------------------------------------------------------------------------------
    public void Clear()
    {
        nearMissList.Clear();
        nearMissListAll.Clear();
    }
    //----------------------------------------------------------------------------------------------------------------
    public void Remove(Eatable eatable)
    {
        if(eatable.catchGroup)
        {
            // Group members are matched by group reference, and every match leaves both lists.
            nearMissList.RemoveAll(e => e.group == eatable.group);
            nearMissListAll.RemoveAll(e => e.group == eatable.group);
        }
        else
        {
            nearMissList.Remove(eatable);
            nearMissListAll.Remove(eatable);
        }
    }

    //----------------------------------------------------------------------------------------------------------------
    public void Apply()
    {
        foreach(var eatable in nearMissList)
        {
            onNearMissed.Invoke(eatable);
        }

        // Iterating a copy keeps the loop valid if Destroy leads to Remove through the listener
        // added in OnTriggerEnter.
        var currentList = new List<Eatable>(nearMissListAll);
        foreach(var eatable in currentList)
        {
            eatable.Destroy();
        }
    }

    //----------------------------------------------------------------------------------------------------------------
    public void OnTriggerEnter(Collider other)
    {
        var eatable = other.GetComponent<Eatable>();
        var deadly = other.GetComponent<Deadly>();
        if(eatable && deadly && !eatable.destroyed)
        {
            // A listener is added on every qualifying entry, so an eatable entering twice triggers
            // Remove twice. The second call finds nothing left to remove.
            eatable.OnDestroy.AddListener(() => Remove(eatable));
            if(!nearMissList.Contains(eatable))
            {
                // A catch-group eatable is skipped when any entry of its group is already listed.
                // That entry alone stands for the group in onNearMissed.
                if(!eatable.catchGroup || null == nearMissList.Find(e => e.group == eatable.group))
                {
                    nearMissList.Add(eatable);
                }
            }
            if(!nearMissListAll.Contains(eatable)){ nearMissListAll.Add(eatable); }
        }
    }
}
