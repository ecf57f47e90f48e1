using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORVEVIK.UnityToolkit.ABTests
{
	/// <summary>
	/// Tells which features are on for the player's cohort.
	/// </summary>
	public class ABFeaturesController : UniqueInstance<ABFeaturesController>
	{
		[Serializable]
		public class CohortFeatures
		{
			public string cohort;
			public List<string> features = new List<string>();
		}

		public ToolkitABCohortProvider cohortProvider;

		/// <summary>
		/// The features on in each cohort; a cohort not listed has none.
		/// </summary>
		[SerializeField] private List<CohortFeatures> cohortsFeatures = new List<CohortFeatures>();

		private readonly Dictionary<string, bool> cache = new Dictionary<string, bool>();

		/// <summary>
		/// With useCache, an answer already given is given again until ClearCache.
		/// </summary>
		public bool IsFeatureActive(string feature, bool useCache)
		{
			bool active;
			if (useCache && cache.TryGetValue(feature, out active))
				return active;

			var cohort = cohortProvider.GetPlayerCohort();
			var entry = cohortsFeatures.Find(c => c.cohort == cohort);
			active = entry != null && entry.features.Contains(feature);
			cache[feature] = active;
			return active;
		}

		public void ClearCache()
		{
			cache.Clear();
		}
	}
}
