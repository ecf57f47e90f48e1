using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads
{
  /// <summary>
  /// Paces interstitials: the first waits delayBeforeFirst seconds after launch; later ones wait
  /// delayBetween seconds after the last interstitial or rewarded video, unless maxGamesBetween games
  /// have been played since. Times are unscaled.
  /// </summary>
  internal class InterstitialAdDisplayConditions
  {
    private const string TAG = "InterstitialAdDisplayConditions";

    private readonly int _delayInSecondsBeforeFirstInterstitialAd;
    private readonly int _delayInSecondsBetweenInterstitialAds;
    private readonly int _maxGamesBetweenInterstitialAds;

    private bool  _adDisplayed;
    private float _lastAdTime;
    private int   _gamesSinceLastAd;

    public InterstitialAdDisplayConditions() : this(30, 30, 3)
    {
    }

    public InterstitialAdDisplayConditions(int delayInSecondsBeforeFirstInterstitialAd, int delayInSecondsBetweenInterstitialAds, int maxGamesBetweenInterstitialAds)
    {
      _delayInSecondsBeforeFirstInterstitialAd = delayInSecondsBeforeFirstInterstitialAd;
      _delayInSecondsBetweenInterstitialAds = delayInSecondsBetweenInterstitialAds;
      _maxGamesBetweenInterstitialAds = maxGamesBetweenInterstitialAds;
    }

    public bool AreConditionsMet()
    {
      float now = Time.unscaledTime;
      bool met = !_adDisplayed
        ? now >= _delayInSecondsBeforeFirstInterstitialAd
        : now - _lastAdTime >= _delayInSecondsBetweenInterstitialAds || _gamesSinceLastAd >= _maxGamesBetweenInterstitialAds;
      DalmevanLog.Log(TAG, string.Format("Conditions met: {0} (time {1}, last ad {2}, games {3})", met, now, _lastAdTime, _gamesSinceLastAd));
      return met;
    }

    public void InterstitialDisplayed()
    {
      AdDisplayed();
    }

    /// <summary>
    /// A rewarded video counts as an ad, so the next interstitial waits as after one.
    /// </summary>
    public void RewardedVideoDisplayed(bool complete)
    {
      AdDisplayed();
    }

    public void GamePlayed()
    {
      _gamesSinceLastAd++;
    }

    private void AdDisplayed()
    {
      _adDisplayed = true;
      _lastAdTime = Time.unscaledTime;
      _gamesSinceLastAd = 0;
    }
  }
}
