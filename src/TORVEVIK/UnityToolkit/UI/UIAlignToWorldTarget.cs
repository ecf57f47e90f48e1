using UnityEngine;

namespace TORVEVIK.UnityToolkit.UI
{
	/// <summary>
	/// Keeps this UI object on the screen point of target.
	/// </summary>
	public class UIAlignToWorldTarget : MonoBehaviour
	{
		public Transform target;

		private void LateUpdate()
		{
			if (target)
				UIUtils.AlignToWorldObject(target, GetComponent<RectTransform>());
		}
	}
}
