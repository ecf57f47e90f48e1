using TMPro;
using UnityEngine;

namespace TORVEVIK.UnityToolkit.UI
{
	/// <summary>
	/// Gives the text of the TextMeshProUGUI on the same object.
	/// </summary>
	public class TextWrapper : MonoBehaviour
	{
		public string text
		{
			get { return GetComponent<TextMeshProUGUI>().text; }
			set { GetComponent<TextMeshProUGUI>().text = value; }
		}
	}
}
