namespace TORVEVIK.UnityToolkit
{
	/// <summary>
	/// Implemented by components of pooled objects that keep state between uses.
	/// </summary>
	public interface PooledObjectListener
	{
		/// <summary>
		/// Called when the object goes back to its pool.
		/// </summary>
		void OnRelease();

		/// <summary>
		/// Puts the object back in its starting state.
		/// </summary>
		void OnReset();
	}
}
