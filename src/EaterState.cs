/*
 * One growth stage: points needed to advance, visual scale range and a tongue length.
 */
using System;
using UnityEngine;

[Serializable]
public class EaterState
{
	public string name;
	public int scoreToNext;
	public float minScale;
	public float maxScale;
	public float maxTongueLenght;
}
