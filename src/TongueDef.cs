/*
 * Serializable tongue tuning: roll speeds, extra fire-mode length and a time scale.
 */
using System;
using UnityEngine;

[Serializable]
public class TongueDef
{
	public float fireModeAddLenght;
	public float rollOutSpeed;
	public float rollInSpeed;
	public float timeScale;
}
