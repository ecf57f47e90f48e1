using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
	/// <summary>
	/// Holds the switches for sound effects and music.
	/// </summary>
	public class AudioManager : MonoBehaviour
	{
		public bool SFXEnabled { get; private set; } = true;
		public bool MusicEnabled { get; private set; } = true;

		public void SetSFXEnabled(bool enabled)
		{
			SFXEnabled = enabled;
		}

		public void SetMusicEnabled(bool enabled)
		{
			MusicEnabled = enabled;
		}
	}
}
