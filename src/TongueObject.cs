/*
 * Empty component type for the prefab that Tongue instantiates as its optional visual object.
 */
using UnityEngine;
using UnityEngine.Events;
using TORVEVIK.UnityToolkit;

public class TongueObject: MonoBehaviour
{
	
}
