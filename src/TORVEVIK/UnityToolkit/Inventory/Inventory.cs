using System;
using System.Collections.Generic;

namespace TORVEVIK.UnityToolkit.Inventory
{
	/// <summary>
	/// Counts per key; a key never set counts 0.
	/// </summary>
	[Serializable]
	public class Inventory<TType>
	{
		public List<TransactionUnit<TType>> units = new List<TransactionUnit<TType>>();

		public long GetCount(TType type)
		{
			var unit = Find(type);
			return unit != null ? unit.count : 0;
		}

		public void SetCount(TType type, long count)
		{
			var unit = Find(type);
			if (unit == null)
				units.Add(new TransactionUnit<TType>(type, count));
			else
				unit.count = count;
		}

		/// <summary>
		/// Adds count to the key's count.
		/// </summary>
		public void AddReward(TType type, long count)
		{
			SetCount(type, GetCount(type) + count);
		}

		TransactionUnit<TType> Find(TType type)
		{
			return units.Find(u => u.type.Equals(type));
		}
	}
}
