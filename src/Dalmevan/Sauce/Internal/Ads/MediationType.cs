namespace Dalmevan.Sauce.Internal.Ads
{
  /// <summary>
  /// Stored as an int in PlayerPrefs, so the values must not move.
  /// </summary>
  public enum MediationType
  {
    Default = 0,
    AppodealFirst = 1,
    VidcoinFirst = 2
  }
}
