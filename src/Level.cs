/*
 * Holds an ordered list of zones and answers which zone follows a given one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level: MonoBehaviour
{
    public List<Zone> zones = new List<Zone>();

    public void Setup()
    {
     
    }
    //----------------------------------------------------------------------------------------------------------------
    public void AddZone(Zone zone)
    {
        zones.Add(zone);
    }
    //----------------------------------------------------------------------------------------------------------------
    public Zone GetNextZone(Zone current)
    {
        // IndexOf returns the first match, so a zone added twice resolves to its first position.
        var index = zones.IndexOf(current);
        if(index == -1)
        {
            Debug.LogError("GetNextZone called with invalid current zone");
            return null;
        }

        // With three zones, index 2 is the last and yields null, while indices 0 and 1 yield the
        // next entry.
        if(index >= zones.Count -1)
        {
            return null;
        }

        return zones[index + 1];
    }
}
