/*
 * Wraps the player settings' version string (Application.version) in a VersionData.
 */
using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
	public static class VersionUtils
	{
		public static VersionData GetVersionData()
		{
			return new VersionData(Application.version);
		}
	}
}
