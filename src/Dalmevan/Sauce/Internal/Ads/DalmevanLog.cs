/*
 * Writes messages to the Unity console as "[tag] message".
 */
using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads
{
  internal static class DalmevanLog
  {
    internal static void Log(string tag, string message)
    {
      Debug.Log(string.Format("[{0}] {1}", tag, message));
    }
  }
}
