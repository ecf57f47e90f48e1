using UnityEngine;
using UnityEngine.EventSystems;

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
		/// Whether the pointer, at screenPos, is over UI: a touch on a button or another UI element
		/// goes to that UI and does not reach the game.
		/// </summary>
		public static bool IsInputBlocked(Vector3 screenPos)
		{
			return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
		}
	}
}
