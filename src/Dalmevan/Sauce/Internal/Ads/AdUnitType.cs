/*
 * Enumerates the three ad unit kinds: banner, interstitial and rewarded video.
 */
namespace Dalmevan.Sauce.Internal.Ads
{
  public enum AdUnitType
  {
    Banner,
    Interstitial,
    RewardedVideo
  }
}
