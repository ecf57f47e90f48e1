using UnityEngine;

namespace TORVEVIK.UnityToolkit.Vibration
{
	/// <summary>
	/// Vibrates the device, unless switched off or within MinDelay of the last vibration.
	/// </summary>
	public static class VibrationManager
	{
		public enum VibrationType
		{
			HEAVY,
			LIGHT,
			Success,
			Error,
			BreakShort,
			BreakBig
		}

		public static bool Enabled = true;

		/// <summary>
		/// Shortest time between two vibrations, in unscaled seconds.
		/// </summary>
		public static float MinDelay;

		static float lastVibrationTime = float.NegativeInfinity;

		/// <summary>
		/// Every type gives the device's one vibration (Handheld.Vibrate).
		/// </summary>
		public static void Vibrate(VibrationType type)
		{
			if (!Enabled) return;

			var elapsed = Time.unscaledTime - lastVibrationTime;
			// Skipped only within MinDelay after the last vibration; a last time ahead of the clock (a
			// negative elapsed time) does not hold the next one back.
			if (elapsed >= 0 && elapsed < MinDelay) return;

			lastVibrationTime = Time.unscaledTime;
			Handheld.Vibrate();
		}
	}
}
