/*
 * Serializable RandomPoolElement specialisation whose values are EatableType entries.
 */
using TORVEVIK.UnityToolkit;
using UnityEngine;

[System.Serializable]
public class EatablePoolElem : RandomPoolElement<EatableType>
{
}
