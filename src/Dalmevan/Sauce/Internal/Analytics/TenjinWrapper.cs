/*
 * Static wrapper over the Tenjin SDK that looks up the instance for its API key on every call to
 * send an event, connect or set consent.
 */
using UnityEngine;

namespace Dalmevan.Sauce.Internal.Analytics
{
  public class TenjinWrapper
  {
    private const string TenjinApiKey = "YOUR_TENJIN_API_KEY";

    internal static void TrackTenjinCustomEvent(string eventName)
    {
      Tenjin.getInstance(TenjinApiKey).SendEvent(eventName);
    }

    internal static void Connect()
    {
      Tenjin.getInstance(TenjinApiKey).Connect();
    }


    internal static void SetConsent(bool value)
    {
      // True opts in; false opts out.
      if (value)
      {
        Tenjin.getInstance(TenjinApiKey).OptIn();
      }
      else
      {
        Tenjin.getInstance(TenjinApiKey).OptOut();
      }
    }
  }
}
