using UnityEngine;

namespace TORVEVIK.UnityToolkit.UI
{
	/// <summary>
	/// Sits on the UI root and hides the menus under it, shown or not.
	/// </summary>
	public class UIMenusController : MonoBehaviour
	{
		/// <summary>
		/// Hides every shown menu under this object but menu, which is left as it is.
		/// </summary>
		public void HideAllExcept(UIMenuBase menu)
		{
			foreach (var m in GetComponentsInChildren<UIMenuBase>(true))
			{
				if (m != menu && m.gameObject.activeSelf)
					m.Hide();
			}
		}

		public void HideAll()
		{
			HideAllExcept(null);
		}
	}
}
