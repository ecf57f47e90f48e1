using System;
using System.Collections.Generic;

namespace TORVEVIK.UnityToolkit
{
	public static class RandomExtensions
	{
		/// <summary>
		/// A random element, or default(T) for an empty list.
		/// </summary>
		public static T ListElem<T>(this Random random, IList<T> list)
		{
			if (list.Count == 0) return default(T);
			return list[random.ListIndex(list.Count)];
		}

		/// <summary>
		/// A random index in [0, count).
		/// </summary>
		public static int ListIndex(this Random random, int count)
		{
			return random.Next(count);
		}

		public static bool Bool(this Random random)
		{
			return random.Next(2) == 0;
		}

		/// <summary>
		/// A random value in [min, max], max included.
		/// </summary>
		public static float MinMax(this Random random, float min, float max)
		{
			return min + (max - min) * (float)(random.Next() / (double)(int.MaxValue - 1));
		}

		/// <summary>
		/// A random value in [min, max], max included.
		/// </summary>
		public static int MinMax(this Random random, int min, int max)
		{
			return random.Next(min, max + 1);
		}
	}
}
