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
			// A negative elapsed time means the clock has started over (a new run of the engine).
			if (elapsed >= 0 && elapsed < MinDelay) return;

			lastVibrationTime = Time.unscaledTime;
			Handheld.Vibrate();
		}
	}
}
