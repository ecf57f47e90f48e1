using System;

namespace TORVEVIK.UnityToolkit.Inventory
{
	/// <summary>
	/// The key of an inventory counter: a category and an id within it. Keys are equal by value, so
	/// a key read back from a save finds its counter.
	/// </summary>
	[Serializable]
	public class TUTypeStrId<TCategory>
	{
		public TCategory category;
		public string id;

		public TUTypeStrId(TCategory category, string id)
		{
			this.category = category;
			this.id = id;
		}

		public override bool Equals(object obj)
		{
			var other = obj as TUTypeStrId<TCategory>;
			return other != null && Equals(category, other.category) && id == other.id;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(category, id);
		}
	}
}
