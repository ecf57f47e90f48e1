using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
	/// <summary>
	/// The build's version, as the player settings give it (Application.version).
	/// </summary>
	public class VersionData
	{
		private readonly string version;

		public VersionData(string version)
		{
			this.version = version;
		}

		/// <summary>
		/// The version as set, e.g. "1.2.0".
		/// </summary>
		public string GetVersionName()
		{
			return version;
		}

		/// <summary>
		/// The version for display, e.g. "v1.2.0".
		/// </summary>
		public string GetVersionLongName()
		{
			return "v" + version;
		}

		/// <summary>
		/// The version with platform and build kind, e.g. "v1.2.0 Android debug".
		/// </summary>
		public string GetFullDebugVersion()
		{
			return GetVersionLongName() + " " + Application.platform + (Debug.isDebugBuild ? " debug" : " release");
		}
	}
}
