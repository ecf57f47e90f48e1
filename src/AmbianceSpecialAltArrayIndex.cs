/*
 * Lets AmbianceSpecialColorArray choose which of its ids to use.
 */
using UnityEngine;

public class AmbianceSpecialAltArrayIndex : MonoBehaviour
{
    public int index;
}
