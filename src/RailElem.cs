/*
 * Component that carries an eatable's index on its rail, set by Rail.AddObject.
 */
using UnityEngine;
using TORVEVIK.UnityToolkit;

public class RailElem: MonoBehaviour
{
    public int railIndex;
}
