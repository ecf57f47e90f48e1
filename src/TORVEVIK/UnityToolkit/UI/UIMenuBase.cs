using UnityEngine;

namespace TORVEVIK.UnityToolkit.UI
{
	/// <summary>
	/// A menu is shown and hidden by switching its object on and off.
	/// </summary>
	public class UIMenuBase : MonoBehaviour
	{
		public virtual void Show()
		{
			gameObject.SetActive(true);
		}

		public virtual void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
