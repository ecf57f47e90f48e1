namespace Dalmevan.Sauce.Internal.Ads
{
  /// <summary>
  /// Base for banners. Subclasses hook SDK events and report a shown banner, with its height,
  /// through OnAdShownCallback.
  /// </summary>
  public class BannerAd
  {
    public System.Action<float> OnAdShown;

    public virtual void Show()
    {
    }

    public virtual void Hide()
    {
    }

    /// <summary>
    /// Also drops every listener delegate through UnregisterEvents.
    /// </summary>
    public void Destroy()
    {
      UnregisterEvents();
    }

    protected virtual void UnregisterEvents()
    {
      OnAdShown = null;
    }

    protected void OnAdShownCallback(float height)
    {
      if (OnAdShown != null)
      {
        OnAdShown.Invoke(height);
      }
    }
  }
}
