using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
	public static class UIUtils
	{
		/// <summary>
		/// Puts rt on the screen point of obj as the main camera sees it (screen-space overlay UI).
		/// </summary>
		public static void AlignToWorldObject(Transform obj, RectTransform rt)
		{
			rt.position = Camera.main.WorldToScreenPoint(obj.position);
		}

		/// <summary>
		/// Whether UI under screenPos takes the touch. The UI here has no pointer raycasts: buttons
		/// are pressed directly, never through a screen touch, so a touch always reaches the game.
		/// </summary>
		public static bool IsInputBlocked(Vector3 screenPos)
		{
			return false;
		}
	}
}
