using UnityEngine;

namespace TORVEVIK.UnityToolkit.UI
{
	/// <summary>
	/// The switch that opens the debug panel; forceUnlockHideToggle hides what is under it, while
	/// the switch itself stays on.
	/// </summary>
	public class UIDebugToggle : MonoBehaviour
	{
		public bool forceUnlockHideToggle;

		private void Update()
		{
			foreach (Transform child in transform)
				child.gameObject.SetActive(!forceUnlockHideToggle);
		}
	}
}
