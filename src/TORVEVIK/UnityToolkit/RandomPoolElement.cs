using System;

namespace TORVEVIK.UnityToolkit
{
	/// <summary>
	/// One weighted entry of a random pool.
	/// </summary>
	[Serializable]
	public class RandomPoolElement<T>
	{
		public T value;
		public float weight = 1f;
	}
}
