using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
	/// <summary>
	/// A visual effect made of the particle systems under it.
	/// </summary>
	public class FX : MonoBehaviour
	{
		/// <summary>
		/// How long a one-shot instance lives before it is destroyed.
		/// </summary>
		[SerializeField] private float lifetime = 2f;

		public void PlayParticles()
		{
			foreach (var system in GetComponentsInChildren<ParticleSystem>(true))
				system.Play();
		}

		public void StopParticles()
		{
			foreach (var system in GetComponentsInChildren<ParticleSystem>(true))
				system.Stop();
		}

		/// <summary>
		/// Plays a one-shot copy of prefab under parent, placed on at; a null prefab does nothing.
		/// </summary>
		public static void TryPlayInstance(FX prefab, Transform at, Transform parent)
		{
			if (prefab == null) return;

			var fx = Instantiate(prefab, parent);
			fx.transform.position = at.position;
			fx.transform.rotation = at.rotation;
			fx.gameObject.SetActive(true);
			fx.PlayParticles();
			Destroy(fx.gameObject, fx.lifetime);
		}
	}
}
