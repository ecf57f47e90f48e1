/*
 * Base rewarded-video ad that holds the load state and a one-shot completion callback. Network
 * subclasses override Show, IsLoaded and the event hooks, and call the protected callbacks from
 * SDK events. Complete delivers the result once, clears OnComplete and, when autofetch is on,
 * starts a new Fetch.
 */
using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads
{
  public class RewardedVideoAd
  {
    private const string TAG = "RewardedVideoAd";

    public System.Action<bool> OnComplete;
    public System.Action OnAdLoaded;
    public System.Action OnAdFailed;

    /// <summary>
    /// Placement or unit id, which subclasses pass to their SDK calls.
    /// </summary>
    protected string _adUnit;

    private string _mediation;
    private bool   _loaded;
    private bool   _autofetch;

    /// <summary>
    /// True from Fetch until a load or failure callback arrives.
    /// </summary>
    protected bool IsFetching;


    public RewardedVideoAd(string mediation, string adUnit, bool autofetch)
    {
      DebugLog("Creating an rewarded video for ad unit " + adUnit);
      _mediation = mediation;
      _adUnit = adUnit;
      _autofetch = autofetch;
    }

    protected virtual void Fetch()
    {
      DebugLog("Fetch");
      _loaded = false;
      IsFetching = true;
    }

    protected void AutoFetch()
    {
      if (_autofetch)
      {
        Fetch();
      }
      else
      {
        DebugLog("AUTOFETCH IS DISABLED. IF THIS IS FOR TEST PURPOSES, IGNORE THIS MESSAGE");
      }
    }

    public virtual void Show()
    {
      DebugLog("Show");
      // Clears _loaded so that IsLoaded, unless overridden, reports false until the next load
      // callback.
      _loaded = false;
    }
    
    /// <summary>
    /// Runs once per display because OnComplete is cleared after the call. A later Complete, such
    /// as the close that follows a reward, reaches no handler and only triggers a refetch.
    /// </summary>
    protected void Complete(bool complete)
    {
      _loaded = false;
      if (OnComplete != null)
      {
        OnComplete.Invoke(complete);
      }
      OnComplete = null;

      AutoFetch();
    }

    public virtual bool IsLoaded()
    {
      return _loaded;
    }

    /// <summary>
    /// Destroy only unregisters events, which also clears all three public delegates.
    /// </summary>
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

      // Cleanup events
      OnComplete = null;
      OnAdLoaded = null;
      OnAdFailed = null;
    }

    protected void OnAdLoadedCallback()
    {
      DebugLog("OnAdLoadedCallback");
      _loaded = true;
      IsFetching = false;

      if (OnAdLoaded != null)
      {
        OnAdLoaded.Invoke();
      }
    }

    protected void OnAdFailedCallback(string errorMsg)
    {
      DebugLog("OnAdFailedCallback, error: " + errorMsg);
      IsFetching = false;
      // A failed load is retried immediately when autofetch is on.
      AutoFetch();

      if (OnAdFailed != null)
        OnAdFailed.Invoke();
    }

    protected void OnAdFailedToPlayCallback(string errorMsg)
    {
      DebugLog("OnAdFailedToPlayCallback, error: " + errorMsg);
      Complete(false);
    }

    protected void OnAdExpiredCallback()
    {
      DebugLog("OnAdExpiredCallback");
      AutoFetch();
    }

    protected void OnAdClosedCallback()
    {
      DebugLog("OnAdClosedCallback");
      Complete(false);
    }

    protected void OnAdReceivedRewardCallback()
    {
      DebugLog("OnAdReceivedRewardCallback");
      Complete(true);
    }

    protected void DebugLog(string message)
    {
      DalmevanLog.Log(TAG, string.Format("RewardedVideoAd - Mediation: {0} - AdUnit: {1} - {2}", _mediation, _adUnit, message));
    }
  }
}
