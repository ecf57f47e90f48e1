using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORVEVIK.UnityToolkit.ABTests
{
	/// <summary>
	/// Gives the player's A/B cohort. The cohort is kept by the game through the delegates of Setup;
	/// a player with none saved yet is put in one of the available cohorts at random.
	/// </summary>
	public class ToolkitABCohortProvider : MonoBehaviour
	{
		[SerializeField] private List<string> cohorts = new List<string>();

		private Func<string> getSavedCohort;
		private Action<string> saveCohort;

		/// <summary>
		/// A null saved cohort means a new player (an empty one means no cohort).
		/// </summary>
		public void Setup(Func<string> getSavedCohort, Action<string> saveCohort)
		{
			this.getSavedCohort = getSavedCohort;
			this.saveCohort = saveCohort;

			if (getSavedCohort() == null)
				SetCurrentCohort(new System.Random().ListElem(cohorts));
		}

		public string GetPlayerCohort()
		{
			return getSavedCohort();
		}

		public void SetCurrentCohort(string cohort)
		{
			saveCohort(cohort);
		}

		public List<string> GetAvailableCohorts()
		{
			return cohorts;
		}
	}
}
