/*
 * Static facade that sets up the Appodeal SDK and the VidCoin placements, then routes banner,
 * interstitial and rewarded-video requests to the right ad object. Init picks a mediation order,
 * initializes Appodeal, and only then creates the Appodeal ad objects through SetAdUnit, which
 * does nothing until _isSdkInitialized is true. InitVidcoinPlacements creates the VidCoin
 * interstitial and rewarded objects separately. The show methods try the first network in the
 * chosen order and fall back to the other. Every interstitial or rewarded display feeds the shared
 * InterstitialAdDisplayConditions, which gates later interstitials. A banner requested before Init
 * is remembered and shown once Init has created the banner.
 */
using UnityEngine;
using Dalmevan.Sauce.Internal.Ads.AppodealMediation;
using Dalmevan.Sauce.Internal.Ads.VidCoinMediation;
using VidCoinInterstitial = Dalmevan.Sauce.Internal.Ads.VidCoinMediation.VidCoinInterstitial;


namespace Dalmevan.Sauce.Internal.Ads
{
  internal static class DalmevanAds
  {
    /// <summary>
    /// Appodeal-backed ad objects. The UpdateBannerAdUnit, UpdateInterstitialAdUnit and
    /// UpdateRewardedVideoAdUnit methods destroy the previous instance before assigning a new one.
    /// </summary>
    private static BannerAd _bannerAd;
    private static InterstitialAd _interstitialAd;
    private static RewardedVideoAd _rewardedVideoAd;
    /// <summary>
    /// VidCoin ad objects, set by InitVidcoinPlacements only when the matching placement id is
    /// non-empty. Otherwise they stay null, and the fallback in the show methods simply skips them.
    /// </summary>
    private static VidCoinInterstitial _vidcoinInterstitialAd;
    private static RewardedVideoAd _vidcoinRewardedVideoAd;

    /// <summary>
    /// Shared interstitial throttle. It is checked before each interstitial and notified when an
    /// interstitial or rewarded video completes and when a game is played. It can be null until
    /// Init or SetInterstitialAdsDisplayConditions creates it.
    /// </summary>
    private static InterstitialAdDisplayConditions _interstitialAdDisplayConditions;

    /// <summary>
    /// Set by Init right after Appodeal.initialize. SetAdUnit, ShowBanner and HideBanner all take a
    /// different branch until it is true.
    /// </summary>
    private static bool _isSdkInitialized;

    /// <summary>
    /// _bannerShown rejects a second Show while a banner is visible. _bannerShouldShow and
    /// _bannerCallback hold a ShowBanner request made before Init so that Init can replay it.
    /// </summary>
    private static bool _bannerShown, _bannerShouldShow;
    private static System.Action<float> _bannerCallback;

    private static string _bannerAdUnit;
    private static string _interstitialAdUnit;
    private static string _rewardedVideoAdUnit;

    /// <summary>
    /// PlayerPrefs key for the chosen MediationType, so the choice made on first launch is reused
    /// on later launches.
    /// </summary>
    private const string kMediationType   = "DalmevanAds_MediationType";
    private static MediationType _currentMediationType;
    private const string TAG = "DalmevanAds";

    /*
     * INIT
     */

    public static void Init(DalmevanSettings settings, bool consent)
    {
      DalmevanLog.Log(TAG, "Initializing Ads ...");

      // Created only when missing, so conditions set earlier through
      // SetInterstitialAdsDisplayConditions survive Init.
      if (_interstitialAdDisplayConditions == null)
      {
        _interstitialAdDisplayConditions = new InterstitialAdDisplayConditions();
      }
      
      // Reset to Default so that SetupCurrentMediation reloads the stored choice instead of
      // keeping a value from an earlier Init.
      _currentMediationType = MediationType.Default;
      SetupCurrentMediation();

      DalmevanLog.Log(TAG, "Initializing Appodeal");
      AppodealAds.Unity.Api.Appodeal.disableLocationPermissionCheck();
      
      string appKey = settings.MediationAppKey;
      
      AppodealAds.Unity.Api.Appodeal.setSmartBanners(false);

      // Bitwise OR of the three ad-type flags, so a single initialize call enables interstitials,
      // banners and rewarded videos together.
      int adType = AppodealAds.Unity.Api.Appodeal.INTERSTITIAL | AppodealAds.Unity.Api.Appodeal.BANNER | AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO;
      AppodealAds.Unity.Api.Appodeal.initialize(appKey, adType, consent);
      
      // Debug builds get Verbose SDK logging; other builds get the Debug level.
      if (Debug.isDebugBuild)
      {
        AppodealAds.Unity.Api.Appodeal.setLogLevel(AppodealAds.Unity.Api.Appodeal.LogLevel.Verbose);
      }
      else
      {
        AppodealAds.Unity.Api.Appodeal.setLogLevel(AppodealAds.Unity.Api.Appodeal.LogLevel.Debug);
      }

      // Must be set before the SetAdUnit calls below. Otherwise they only log and create no ad
      // objects.
      _isSdkInitialized = true;

      // Create ad units as soon as Ad SDK is initialized
      SetAdUnit(AdUnitType.Banner, "123456789");
      SetAdUnit(AdUnitType.Interstitial, "123456789");
      SetAdUnit(AdUnitType.RewardedVideo, "123456789");

      // Replayed only after the ad units exist, because ShowBanner needs _bannerAd. The pending
      // flag and callback are then cleared so the replay runs once.
      if (_bannerShouldShow)
      {
        DalmevanLog.Log(TAG, "Showing banner called before initialization ...");
        ShowBanner(_bannerCallback);
        _bannerShouldShow = false;
        _bannerCallback   = null;
      }
    }
    
    /// <summary>
    /// Creates each VidCoin ad object from the placement id in settings. A null or empty id only
    /// logs and leaves that field as it was.
    /// </summary>
    public static void InitVidcoinPlacements(System.Collections.Generic.Dictionary<string, object> infos, DalmevanSettings settings)
    {
      string interstitialPlacementId = settings.AdNetworkPlacementIdFs;
      string rewardedPlacementId = settings.AdNetworkPlacementIdRv;
      
      if (string.IsNullOrEmpty(interstitialPlacementId))
      {
        DalmevanLog.Log(TAG, "Vidcoin Interstitial ad unit is empty, no interstitial ad will be fetched or displayed.");
      }
      else
      {
        _vidcoinInterstitialAd = new VidCoinInterstitial(interstitialPlacementId);
      }

      if (string.IsNullOrEmpty(rewardedPlacementId))
      {
        DalmevanLog.Log(TAG, "Vidcoin Rewarded video ad unit is empty, no rewarded video ad will be fetched or displayed.");
      }
      else
      {
        _vidcoinRewardedVideoAd = new VidcoinRewardedVideo(rewardedPlacementId);
      }

      // Asks the VidCoin SDK for ads now that the placements are wired.
      VidCoin.RequestAd(null);
    }

    /* 
     * MEDIATION SWITCH
     */

    public static void SetupCurrentMediation()
    {
      
      // Runs only while the type is Default. Once it is resolved, later calls do nothing until
      // Init resets it.
      if (_currentMediationType == MediationType.Default)
      {
        if (!PlayerPrefs.HasKey(kMediationType))
        {
          DalmevanLog.Log(TAG, "DalmevanAds: First time app launch, selecting mediation...");
          // Random.value lies in [0, 1]. A value of 0.05 or above stores AppodealFirst, and a
          // lower value stores VidcoinFirst. For example, 0.4 gives AppodealFirst and 0.03 gives
          // VidcoinFirst, so roughly one first launch in twenty puts VidCoin first.
          var percentage = UnityEngine.Random.value;
          PlayerPrefs.SetInt(kMediationType, percentage >= 0.05f ? (int) MediationType.AppodealFirst : (int) MediationType.VidcoinFirst);
        }

        // The AppodealFirst default applies only when the key is absent, and the block above has
        // just written it.
        var mediationType = (MediationType) PlayerPrefs.GetInt(kMediationType, (int) MediationType.AppodealFirst);
        DalmevanLog.Log(TAG, "DalmevanAds: Current mediation: " + mediationType);

        _currentMediationType = mediationType;
      }
    }

    /// <summary>
    /// Dispatches to the update method for the given unit type. Before Init sets _isSdkInitialized,
    /// it only logs, so early calls are dropped rather than queued.
    /// </summary>
    internal static void SetAdUnit(AdUnitType adUnitType, string adUnit)
    {
      if (_isSdkInitialized)
      {
        DalmevanLog.Log(TAG, string.Format("Mopub is initialized - Setting {0} adunit {1}", adUnitType.ToString(), adUnit));

        if (adUnitType == AdUnitType.Banner)
        {
          UpdateBannerAdUnit(adUnit);
        }
        else if (adUnitType == AdUnitType.Interstitial)
        {
          UpdateInterstitialAdUnit(adUnit);
        }
        else if (adUnitType == AdUnitType.RewardedVideo)
        {
          UpdateRewardedVideoAdUnit(adUnit);
        }
      }
      else
      {
        DalmevanLog.Log(TAG, string.Format("Mopub is not initialized. Ignoring ad unit {0} {1}", adUnitType.ToString(), adUnit));
      }
    }

    /*
     * INTERSTITIALS
     */

    public static void SetInterstitialAdsDisplayConditions(int delayInSecondsBeforeFirstInterstitialAd, int delayInSecondsBetweenInterstitialAds, int maxGamesBetweenInterstitialAds)
    {
      // Replaces the tracker object outright, so any state held by the previous one is discarded.
      _interstitialAdDisplayConditions = new InterstitialAdDisplayConditions(delayInSecondsBeforeFirstInterstitialAd, delayInSecondsBetweenInterstitialAds, maxGamesBetweenInterstitialAds);
    }

    /*
     * BANNER
     */
    
    public static void ShowBanner(System.Action<float> onBannerDisplayed)
    {
      // Before Init, only the latest request and callback are stored, and Init calls back into
      // this method later.
      if (!_isSdkInitialized)
      {
        DalmevanLog.Log(TAG, "Banner will show after MoPub init");

        _bannerShouldShow = true;
        _bannerCallback   = onBannerDisplayed;
      }
      else if (_bannerAd == null)
      {
        DalmevanLog.Log(TAG, "No registered banner ad unit.");
      }
      else if (_bannerShown)
      {
        DalmevanLog.Log(TAG, "Banner is already showing"); 
      }
      else
      {
        // Marked shown before Show is called so that a repeated call is rejected by the branch
        // above.
        _bannerShown = true;

        if (onBannerDisplayed != null)
        {
          // The caller's callback is added to the banner's OnAdShown event, which passes it a
          // float.
          _bannerAd.OnAdShown += onBannerDisplayed;
        }

        DalmevanLog.Log(TAG, "Showing banner ...");
        _bannerAd.Show();
      }
    }

    /// <summary>
    /// Before Init, this cancels a pending ShowBanner instead of hiding anything.
    /// </summary>
    public static void HideBanner()
    {
      if (!_isSdkInitialized)
      {
        DalmevanLog.Log(TAG, "Banner will no longer show after MoPub init");

        _bannerShouldShow = false;
        _bannerCallback   = null;
      }
      else if (_bannerAd == null)
      {
        DalmevanLog.Log(TAG, "No registered banner ad unit.");
      }
      else if (!_bannerShown)
      {
        DalmevanLog.Log(TAG, "Banner is not displayed");
      }
      else
      {
        _bannerShown = false;

        DalmevanLog.Log(TAG, "Hiding banner ...");
        _bannerAd.Hide();
      }
    }

    /*
     * INTERSTITIALS
     */

    internal static bool IsInterstitialAvailable()
    {
      // Reports only on the Appodeal interstitial. ShowInterstitial may still show the VidCoin one
      // when this returns false.
      return _interstitialAd != null && _interstitialAd.IsLoaded();
    }

    /*
     * This methods handles the fallback mechanism between appodeal and vidcoin.
     * Specific functions are created to show an interstitial depending on the mediation.
     * This function handles the fallback, by trying to show the ad in the order of the enum defined in the top '_currentMediationType'.
     * If we have Appodeal first and appodeal is not available, it will try vidcoin.
     */
    public static void ShowInterstitial(System.Action onComplete)
    {
      // Appodeal goes first by default, and the order is swapped only for VidcoinFirst. Default
      // and AppodealFirst therefore behave the same.
      InterstitialAd firstAd = _interstitialAd;
      InterstitialAd secondAd = _vidcoinInterstitialAd;

      if (_currentMediationType == MediationType.VidcoinFirst)
      {
        firstAd = _vidcoinInterstitialAd;
        secondAd = _interstitialAd;
      }

      DalmevanLog.Log(TAG, "Trying first interstitial");
      // Each attempt returns true only if it actually called Show. When both attempts fail,
      // onComplete runs immediately so the caller still gets its callback.
      if (!ShowInterstitial(onComplete, firstAd))
      {
        DalmevanLog.Log(TAG, "No interstitial ad for first, trying second");
        if (!ShowInterstitial(onComplete, secondAd))
        {
          DalmevanLog.Log(TAG, "No interstitial ad for second");
          if (onComplete != null)
          {
            onComplete.Invoke();
          }
        }
      }

      // Runs after every attempt, whether or not an ad was shown, to ask VidCoin for fresh ads.
      VidCoin.RequestAd(null);
    }

    /// <summary>
    /// Shows one interstitial if it exists, is loaded and the display conditions allow it; a null
    /// ad means that network has no placement. The conditions are checked on each attempt, so if
    /// they block the first ad they also block the fallback.
    /// </summary>
    private static bool ShowInterstitial(System.Action onComplete, InterstitialAd interstitialAd)
    {
      if (interstitialAd == null)
      {
        DalmevanLog.Log(TAG, "No registered interstitial ad unit.");
      }
      else if (!interstitialAd.IsLoaded())
      {
        DalmevanLog.Log(TAG, "Interstitial ad is not loaded yet.");
      }
      else if (!_interstitialAdDisplayConditions.AreConditionsMet())
      {
        DalmevanLog.Log(TAG, "Interstitial ad display conditions not met.");
      }
      else
      {
        DalmevanLog.Log(TAG, "Displaying an interstitial ad ...");

        // Track conditions
        interstitialAd.OnComplete += _interstitialAdDisplayConditions.InterstitialDisplayed;

        // User listeners
        if (onComplete != null)
        {
          interstitialAd.OnComplete += onComplete;
        }

        // Analytics is notified before Show is called.
        Analytics.DalmevanAnalytics.OnFsShown();

        interstitialAd.Show();
        return true;
      }

      return false;
    }

    /*
     * REWARDED VIDEOS
     */

    public static bool IsRewardedVideoAvailable()
    {
      // Same rule as IsInterstitialAvailable: only the Appodeal rewarded unit is consulted, not
      // the VidCoin fallback.
      return _rewardedVideoAd != null && _rewardedVideoAd.IsLoaded();
    }

    /*
     * This methods handles the fallback mechanism between appodeal and vidcoin.
     * Specific functions are created to show a rewarded depending on the mediation.
     * This function handles the fallback, by trying to show the ad in the order of the enum defined in the top '_currentMediationType'.
     * If we have Appodeal first and appodeal is not available, it will try vidcoin.
     */
    public static void ShowRewardedVideo(System.Action<bool> onComplete)
    {
      // Same ordering rule as ShowInterstitial. Rewarded videos, however, are not gated by the
      // interstitial display conditions.
      RewardedVideoAd firstAd = _rewardedVideoAd;
      RewardedVideoAd secondAd = _vidcoinRewardedVideoAd;

      if (_currentMediationType == MediationType.VidcoinFirst)
      {
        firstAd = _vidcoinRewardedVideoAd;
        secondAd = _rewardedVideoAd;
      }

      DalmevanLog.Log(TAG, "Trying first rewarded");
      // If neither ad shows, onComplete receives false, the same value a closed or failed video
      // reports.
      if (!ShowRewardedVideo(onComplete, firstAd))
      {
        DalmevanLog.Log(TAG, "No rewarded ad for first, trying second");
        if (!ShowRewardedVideo(onComplete, secondAd))
        {
          DalmevanLog.Log(TAG, "No rewarded ad for second");
          if (onComplete != null)
          {
            onComplete.Invoke(false);
          }
        }
      }

      VidCoin.RequestAd(null);
    }

    /// <summary>
    /// Shows a rewarded ad if it exists and is loaded, with no display conditions. For
    /// RewardedVideoAd, the handlers added to OnComplete run once, because Complete clears the
    /// delegate after invoking it.
    /// </summary>
    private static bool ShowRewardedVideo(System.Action<bool> onComplete, RewardedVideoAd rewardedVideoAd)
    {
      if (rewardedVideoAd == null)
      {
        DalmevanLog.Log(TAG, "No registered rewarded video ad unit.");
      }
      else if (!rewardedVideoAd.IsLoaded())
      {
        DalmevanLog.Log(TAG, "Rewarded video ad is not loaded yet.");
      }
      else
      {
        DalmevanLog.Log(TAG, "Displaying a rewarded video ad ...");

        // Track conditions regardless of successful reward video playback
        rewardedVideoAd.OnComplete += _interstitialAdDisplayConditions.RewardedVideoDisplayed;

        // User listeners
        if (onComplete != null)
        {
          rewardedVideoAd.OnComplete += onComplete;
        }

        Analytics.DalmevanAnalytics.OnRvShown();
        rewardedVideoAd.Show();
        return true;
      }

      return false;
    }

    /*
     * TRACKING
     */

    public static void OnGamePlayed()
    {
      // The null check covers games played before Init or SetInterstitialAdsDisplayConditions has
      // created the tracker.
      if (_interstitialAdDisplayConditions != null)
      {
        _interstitialAdDisplayConditions.GamePlayed();
      }
    }

    /*
     * INTERNAL
     */

    private static void UpdateBannerAdUnit(string adUnit)
    {
      // The previous banner is destroyed before replacement, so only one banner object is kept.
      if (_bannerAd != null)
      {
        _bannerAd.Destroy();
        _bannerAd = null;
      }

      // An empty unit leaves _bannerAd null. ShowBanner and HideBanner then log that no unit is
      // registered.
      if (string.IsNullOrEmpty(adUnit))
      {
        DalmevanLog.Log(TAG, "Banner ad unit is empty, no banners will be fetched or displayed.");
      }
      else
      {
        _bannerAd = new AppodealBanner();
      }
    }

    /// <summary>
    /// Unlike the banner, there is no empty check here: every call destroys the old
    /// AppodealInterstitial and creates a new one.
    /// </summary>
    private static void UpdateInterstitialAdUnit(string adUnit)
    {
      if (_interstitialAd != null)
      {
        _interstitialAd.Destroy();
        _interstitialAd = null;
      }

      _interstitialAd = new AppodealInterstitial();
    }

    /// <summary>
    /// Like the interstitial, this always creates a new AppodealRewardedVideo after destroying the
    /// old one.
    /// </summary>
    private static void UpdateRewardedVideoAdUnit(string adUnit)
    {
      if (_rewardedVideoAd != null)
      {
        _rewardedVideoAd.Destroy();
        _rewardedVideoAd = null;
      }

      _rewardedVideoAd = new AppodealRewardedVideo();
    }
  }
}
