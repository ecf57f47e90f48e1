using UnityEngine;
using UnityEngine.UI;

namespace TORVEVIK.UnityToolkit.UI
{
	/// <summary>
	/// A gauge on the fillAmount of the Image on the same object. It moves towards its target at
	/// speed (fill per unscaled second); reaching a higher level fills up to 1 first, then starts the
	/// new level from 0.
	/// </summary>
	public class UIIncrementableGauge : MonoBehaviour
	{
		[SerializeField] private float speed = 1f;

		private int level;
		private float fill;
		private int targetLevel;
		private float targetFill;

		/// <summary>
		/// Sets level and fill at once.
		/// </summary>
		public void QuickResetToLevel(int level, float fill)
		{
			this.level = targetLevel = level;
			this.fill = targetFill = fill;
			GetComponent<Image>().fillAmount = fill;
		}

		/// <summary>
		/// Moves to fill on the current target level.
		/// </summary>
		public void SetTargetValue(float fill)
		{
			SetTargetValue(fill, targetLevel);
		}

		public void SetTargetValue(float fill, int level)
		{
			targetFill = fill;
			targetLevel = level;
		}

		private void Update()
		{
			if (level == targetLevel && fill == targetFill) return;

			var step = speed * Time.unscaledDeltaTime;
			if (level < targetLevel)
			{
				fill = Mathf.MoveTowards(fill, 1f, step);
				if (fill >= 1f)
				{
					level++;
					fill = 0f;
				}
			}
			else
			{
				level = targetLevel;
				fill = Mathf.MoveTowards(fill, targetFill, step);
			}
			GetComponent<Image>().fillAmount = fill;
		}
	}
}
