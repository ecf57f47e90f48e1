using UnityEngine;

namespace TORVEVIK.UnityToolkit.Ads
{
	/// <summary>
	/// Hands every ad request to the provider; callbacks come back from it, possibly frames later.
	/// </summary>
	public class AdsController : MonoBehaviour
	{
		public IAdsProvider provider;

		public void ShowBanner()
		{
			provider.ShowBanner();
		}

		public void HideBanner()
		{
			provider.HideBanner();
		}

		public void ShowVideoAd(AdCallback callback)
		{
			provider.ShowInterstitialAd(callback);
		}

		public void ShowRewardedAd(AdCallback callback)
		{
			provider.ShowRewardedAd(callback);
		}

		public bool RewardedVideoReady()
		{
			return provider.RewardedReady();
		}
	}
}
