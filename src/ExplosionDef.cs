using System.Collections.Generic;
using UnityEngine;
using TORVEVIK.UnityToolkit;

[CreateAssetMenu(fileName = "ExplosionDef", menuName = "Glouton/New ExplosionDef")]
public class ExplosionDef : ScriptableObject
{
	[SerializeField] private FX explosionFx;
	[SerializeField] private float explosionRadius;
	[SerializeField] private float explosionForce;
	[SerializeField] private Vector3 posDelta;
	[SerializeField] private bool explosionReduceWithDist;

	/// <summary>
	/// Pushes every rigidbody in the radius, and parts whose collider sits on a child of the body
	/// are found through their parent. A body with several colliders is pushed once.
	/// </summary>
	public void ExplodeAt(Vector3 explosionPos, Transform parent)
    {
		var colliders = Physics.OverlapSphere(explosionPos, explosionRadius);
		var pushed = new HashSet<Rigidbody>();

		foreach(var collider in colliders)
        {
			var body = collider.GetComponent<Rigidbody>();
			if (body == null)
				body = collider.GetComponentInParent<Rigidbody>();

			if(body != null && pushed.Add(body))
            {
				// With falloff off, a zero upwards radius gives the full force whatever the
				// distance.
				body.AddExplosionForce(explosionForce, explosionPos + posDelta, explosionReduceWithDist ? explosionRadius : 0, 0f, ForceMode.Impulse);
			}
        }
		// parent must not be null, since its own parent is read.
		FX.TryPlayInstance(explosionFx, parent, parent.parent);
	}

}
