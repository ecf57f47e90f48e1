using System;

namespace TORVEVIK.UnityToolkit.Inventory
{
	/// <summary>
	/// A count of one inventory key.
	/// </summary>
	[Serializable]
	public class TransactionUnit<TType>
	{
		public TType type;
		public long count;

		public TransactionUnit(TType type, long count)
		{
			this.type = type;
			this.count = count;
		}
	}
}
