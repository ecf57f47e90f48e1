namespace Dalmevan.Sauce.Internal.Analytics
{
  /// <summary>
  /// Ad shows are reported to Tenjin as custom events.
  /// </summary>
  internal static class DalmevanAnalytics
  {
    internal static void OnFsShown()
    {
      TenjinWrapper.TrackTenjinCustomEvent("fs_shown");
    }

    internal static void OnRvShown()
    {
      TenjinWrapper.TrackTenjinCustomEvent("rv_shown");
    }
  }
}
