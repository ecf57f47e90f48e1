using System.Collections.Generic;
using UnityEngine;

namespace TORVEVIK.UnityToolkit.Pooling
{
	/// <summary>
	/// Hands out copies of prefabs and takes them back. A copy is never reused: a released object is
	/// destroyed and the next one is a fresh copy, so each copy handed out starts as the prefab is,
	/// whatever was done to the earlier ones.
	/// </summary>
	public static class PoolsManager
	{
		static readonly List<GameObject> instances = new List<GameObject>();

		public static T InstantiatePrefab<T>(T prefab, Transform parent, bool isActive = true)
			where T : Component
		{
			instances.RemoveAll(go => go == null);

			var instance = Object.Instantiate(prefab, parent);
			instance.gameObject.SetActive(isActive);
			instances.Add(instance.gameObject);
			return instance;
		}

		/// <summary>
		/// Releases every pooled object below parent: its PooledObjectListeners get OnRelease, then
		/// it is switched off, taken out of parent and destroyed.
		/// </summary>
		public static void ReleaseAllPooledChildren(Transform parent)
		{
			foreach (var go in instances.ToArray())
			{
				// Pooled objects inside another one go with it.
				if (go == null || FindPooledAncestor(go.transform.parent, parent) != parent) continue;

				foreach (var listener in go.GetComponentsInChildren<PooledObjectListener>(true))
					listener.OnRelease();

				go.SetActive(false);
				go.transform.SetParent(null);
				Object.Destroy(go);
				instances.Remove(go);
			}
		}

		/// <summary>
		/// Walks up from t: returns parent when reached first, the pooled object when met first, or
		/// null.
		/// </summary>
		static Transform FindPooledAncestor(Transform t, Transform parent)
		{
			for (; t != null; t = t.parent)
			{
				if (t == parent || instances.Contains(t.gameObject)) return t;
			}
			return null;
		}
	}
}
