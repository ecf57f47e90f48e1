using TMPro;
using UnityEngine;

namespace TORVEVIK.UnityToolkit.UI
{
	/// <summary>
	/// A whole number shown by the TextMeshProUGUI on the same object, counting towards its target
	/// over duration (unscaled time).
	/// </summary>
	public class UIIncrementableCounter : MonoBehaviour
	{
		[SerializeField] private float duration = 0.5f;
		/// <summary>
		/// string.Format pattern of the shown text, e.g. "+{0}".
		/// </summary>
		[SerializeField] private string format = "{0}";

		private double startValue;
		private double currentValue;
		private long targetValue;
		private float elapsed;

		/// <summary>
		/// Shows value at once.
		/// </summary>
		public void Init(long value)
		{
			startValue = currentValue = targetValue = value;
			elapsed = duration;
			Display();
		}

		/// <summary>
		/// Counts from the shown value to value; the same target again does not restart the count.
		/// </summary>
		public void SetTargetValue(long value)
		{
			if (value == targetValue) return;

			startValue = currentValue;
			targetValue = value;
			elapsed = 0f;
		}

		private void Update()
		{
			if (currentValue == targetValue) return;

			elapsed += Time.unscaledDeltaTime;
			currentValue = elapsed >= duration ? targetValue : startValue + (targetValue - startValue) * (elapsed / duration);
			Display();
		}

		private void Display()
		{
			GetComponent<TextMeshProUGUI>().text = string.Format(format, (long)System.Math.Round(currentValue));
		}
	}
}
