/*
 * Tracks the state of one interstitial unit. _loaded is set by OnAdLoadedCallback and cleared by
 * Fetch, Show and Complete. A failed play and a close both lead to Complete, which runs OnComplete
 * once, clears it and, with autofetch, fetches again. A failed load only fetches again.
 */
namespace Dalmevan.Sauce.Internal.Ads
{
  /// <summary>
  /// Base for interstitial ads, the twin of RewardedVideoAd without a reward. Subclasses hook SDK
  /// events and report through the protected callbacks.
  /// </summary>
  public class InterstitialAd
  {
    private const string TAG = "InterstitialAd";

    public System.Action OnComplete;

    protected string _adUnit;

    private string _mediation;
    private bool   _loaded;
    private bool   _autofetch;


    /// <summary>
    /// Registers no events; subclasses call RegisterEvents in their own constructors.
    /// </summary>
    public InterstitialAd(string mediation, string adUnit, bool autofetch)
    {
      DebugLog("Creating an interstitial for ad unit " + adUnit);
      _mediation = mediation;
      _adUnit = adUnit;
      _autofetch = autofetch;
    }

    /// <summary>
    /// The base version only logs and marks the unit as not loaded.
    /// </summary>
    protected virtual void Fetch()
    {
      DebugLog("Fetch");
      _loaded = false;
    }

    protected void AutoFetch()
    {
      if (_autofetch)
      {
        Fetch();
      }
    }

    public virtual void Show()
    {
      DebugLog("Show");
      _loaded = false;
    }

    /// <summary>
    /// Listeners are invoked and then cleared, so handlers added for one Show fire once.
    /// </summary>
    protected void Complete()
    {
      // Cleared before listeners run, so a handler that calls the base IsLoaded sees the shown ad
      // as gone.
      _loaded = false;
      if (OnComplete != null)
      {
        OnComplete.Invoke();
      }
      // Cleared after the call, so a handler that subscribes during the invoke is dropped as well.
      OnComplete = null;

      AutoFetch();
    }

    public virtual bool IsLoaded()
    {
      return _loaded;
    }

    public void Destroy()
    {
      DebugLog("Destroy");
      UnregisterEvents();
    }

    // Events

    protected virtual void RegisterEvents()
    {
      DebugLog("RegisterEvents");
    }

    protected virtual void UnregisterEvents()
    {
      DebugLog("UnregisterEvents");
      // Pending listeners are dropped without being called, so a show still running at Destroy
      // never reports completion.
      OnComplete = null;
    }

    protected void OnAdLoadedCallback()
    {
      DebugLog("OnAdLoadedCallback");
      _loaded = true;
    }

    protected void OnAdFailedCallback()
    {
      DebugLog("OnAdFailedCallback");
      // A load failure leaves OnComplete untouched; only a failed play or a close completes a
      // show.
      AutoFetch();
    }

    protected void OnAdFailedToPlayCallback(string errorMsg)
    {
      DebugLog("OnAdFailedToPlayCallback, error: " + errorMsg);
      Complete();
    }

    protected void OnAdClosedCallback()
    {
      DebugLog("OnAdClosedCallback");
      Complete();
    }

    protected void DebugLog(string message)
    {
      DalmevanLog.Log(TAG, string.Format("InterstitialAd - Mediation: {0} - AdUnit: {1} - {2}", _mediation, _adUnit, message));
    }
  }
}
