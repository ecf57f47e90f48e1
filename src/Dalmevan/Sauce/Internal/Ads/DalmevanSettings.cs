using UnityEngine;

namespace Dalmevan.Sauce.Internal.Ads
{
  /// <summary>
  /// The SDK's keys: the Appodeal app key and the VidCoin placements. An empty placement leaves that
  /// VidCoin ad out.
  /// </summary>
  public class DalmevanSettings : ScriptableObject
  {
    public string MediationAppKey;
    public string AdNetworkPlacementIdFs;
    public string AdNetworkPlacementIdRv;
  }
}
