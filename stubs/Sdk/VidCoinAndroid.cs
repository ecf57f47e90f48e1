// Plain stand-in for VidCoin's Android bridge: calls log, and the native side answers one frame
// later, as UnitySendMessage would, through messages to the object named "VidCoin" (InitUpdate,
// TriggerOnCampaignsUpdate, TriggerOnViewDidDisappear with placementCode and statusCode).
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class VidCoinAndroid
{
    /// <summary>
    /// Test hooks: while NoFill is set no placement has a video; FailNext makes the next video end
    /// with statusCode 2 (error) instead of 1 (success).
    /// </summary>
    public static bool NoFill;
    public static bool FailNext;

    private static bool started;

    public static void SetVerboseTag(bool enable)
    {
        Debug.Log("[VidCoinAndroid] SetVerboseTag " + enable);
    }

    /// <summary>
    /// Reports the init, then a campaigns update after which every placement has a video.
    /// </summary>
    public static void StartWithGameId(string gameId)
    {
        Debug.Log("[VidCoinAndroid] StartWithGameId " + gameId);
        EngineHost.Post(() =>
        {
            started = true;
            Send("InitUpdate", JsonSerializer.Serialize(new Dictionary<string, object> { { "gameId", gameId } }));
            Send("TriggerOnCampaignsUpdate", "");
        });
    }

    public static void PlayAdForPlacementCode(string placementCode, int orientation)
    {
        Debug.Log("[VidCoinAndroid] PlayAdForPlacementCode " + placementCode);
        int statusCode = FailNext ? 2 : 1;
        FailNext = false;
        string payload = JsonSerializer.Serialize(new Dictionary<string, object> { { "placementCode", placementCode }, { "statusCode", statusCode } });
        EngineHost.Post(() => Send("TriggerOnViewDidDisappear", payload));
    }

    public static void UpdateUserDictionary(Dictionary<string, string> userDictionary)
    {
        Debug.Log("[VidCoinAndroid] UpdateUserDictionary");
    }

    public static bool VideoIsAvailableForPlacement(string placementCode)
    {
        return started && !NoFill;
    }

    static void Send(string method, string payload)
    {
        var target = GameObject.Find("VidCoin");
        if (target == null)
            Debug.Log("[VidCoinAndroid] no object named VidCoin for " + method);
        else
            target.SendMessage(method, payload);
    }
}
