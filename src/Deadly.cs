/*
 * Empty marker component with no data or behaviour of its own.
 */
using UnityEngine;

public class Deadly : MonoBehaviour
{
}
