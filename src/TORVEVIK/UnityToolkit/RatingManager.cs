using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
	/// <summary>
	/// Opens the game's store page so the player can rate it.
	/// </summary>
	public class RatingManager : UniqueInstance<RatingManager>
	{
		[SerializeField] private string androidStoreUrl;
		[SerializeField] private string iosStoreUrl;

		public void OpenRating()
		{
			Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? iosStoreUrl : androidStoreUrl);
		}
	}
}
