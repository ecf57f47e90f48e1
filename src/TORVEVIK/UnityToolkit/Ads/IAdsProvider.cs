using UnityEngine;

namespace TORVEVIK.UnityToolkit.Ads
{
	/// <summary>
	/// An ad network front, an asset the scene assigns to AdsController.provider.
	/// </summary>
	public abstract class IAdsProvider : ScriptableObject
	{
		public abstract bool InterstitialReady();
		public abstract bool RewardedReady();
		public abstract void ShowInterstitialAd(AdCallback callback);
		public abstract void ShowRewardedAd(AdCallback callback);
		public abstract void ShowBanner();
		public abstract void HideBanner();
	}
}
