using System;
using System.Collections.Generic;

namespace TORVEVIK.UnityToolkit.Inventory
{
	/// <summary>
	/// A list of transaction units.
	/// </summary>
	[Serializable]
	public class TransactionUnitList<TU> : List<TU>
	{
	}
}
