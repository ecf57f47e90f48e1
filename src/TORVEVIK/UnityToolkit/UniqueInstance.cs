using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
	/// <summary>
	/// A component of which the scene holds one, reached through Instance once it has woken.
	/// </summary>
	public class UniqueInstance<T> : MonoBehaviour
		where T : UniqueInstance<T>
	{
		public static T Instance { get; private set; }

		private void Awake()
		{
			Instance = (T)this;
			AwakeInstance();
		}

		/// <summary>
		/// Runs in Awake, once Instance is set.
		/// </summary>
		protected virtual void AwakeInstance()
		{
		}
	}
}
