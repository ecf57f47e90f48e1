/*
 * Deactivates every listed object in Awake; nothing here activates them again.
 */
using System.Collections.Generic;
using UnityEngine;

public class DalmevanSauceEnabler : MonoBehaviour
{
    public List<GameObject> objetsToEnable;

    void Awake()
    {
        foreach (var go in objetsToEnable)
            go.SetActive(false);
    }
}
