/*
 * Starts an ad SDK through VidCoinAndroid and passes its callbacks on to listener lists that game
 * code fills in. Init checks the GameId set in the inspector, keeps this object across scene
 * loads, and then calls StartWithGameId. The static methods log a line and forward the call to
 * VidCoinAndroid. The Trigger methods and InitUpdate each take a string, parse it as JSON if their
 * listeners need data, and call every non-null listener in their list in the order it was added.
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

public class VidCoin : MonoBehaviour
{
    //Public fields
    public string VidCoinGameId;

    // Vidcall - Custom Params
    public const string VCUserGameID = "userGameId";
    public const string VCUserBirthYear = "birthYear";
    public const string VCUserGenderKey = "gender";
    public const string VCUserGenderMale = "MALE";
    public const string VCUserGenderFemale = "FEMALE";

    public enum VCStatusCode {
        VCStatusCodeSuccess = 1,
        VCStatusCodeError = 2,
        VCStatusCodeCancel = 3
    }

    /// <summary>
    /// These lists are static, so every instance shares them and they survive scene changes.
    /// Listeners stay in a list until game code removes them.
    /// </summary>
    public static List<System.Action> OnCampaignsUpdate = new List<System.Action>();
    public static List<System.Action> OnViewWillAppear = new List<System.Action>();
    public static List<System.Action<Dictionary<string, object>>> OnViewDidDisappear = new List<System.Action<Dictionary<string, object>>>();
    public static List<System.Action<Dictionary<string, object>>> OnDidValidateView = new List<System.Action<Dictionary<string, object>>>();

    public static List<System.Action<Dictionary<string, object>>> OnVidcoinInit = new List<System.Action<Dictionary<string, object>>>();

    //Methods

    public void Init(bool userConsent, bool isGdprApplicable) {
        // This runs before the GameId check, so the object persists even when an empty id stops
        // the SDK from starting.
        DontDestroyOnLoad(gameObject);

        // An empty GameId only logs an error. StartWithGameId is never reached, so no init
        // callbacks follow.
        if (VidCoinGameId.Equals(string.Empty)) {
            Debug.LogError("[VidCoin] VidCoin was not initialized. You need to set your GameId in the inspector on the VidCoin gameObject.");
        } else {
            StartWithGameId(VidCoinGameId, userConsent, isGdprApplicable);
        }
    }

    public void InitUpdate(string args) {
        // If the JSON does not parse to an object, the as-cast gives null. Each listener is then
        // still called, with a null dictionary.
        var event_args = Json.Deserialize(args) as Dictionary<string, object>;
        foreach (var event_add in OnVidcoinInit) {
            if (event_add != null) {
                event_add (event_args);
            }
        }
    }

    public void TriggerOnCampaignsUpdate (string args)
    {
        Debug.Log("[VidCoin] Unity : TriggerOnCampaignsUpdate");
        // The args string is ignored here, because these listeners take no arguments.
        foreach (var event_add in OnCampaignsUpdate) {
            if (event_add != null) {
                event_add ();
            }
        }
    }

    public void TriggerOnViewWillAppear (string args)
    {
        Debug.Log("[VidCoin] Unity : TriggerOnViewWillAppear");
        foreach (var event_add in OnViewWillAppear) {
            if (event_add != null) {
                event_add ();
            }
        }
    }

    public void TriggerOnViewDidDisappear (string args)
    {
        Debug.Log("[VidCoin] Unity : TriggerOnViewDidDisappearWithInformation");
        // This is parsed once, and the same dictionary instance goes to every listener. A change
        // made by one listener is seen by the listeners after it.
        var event_args = Json.Deserialize(args) as Dictionary<string, object>;
        foreach (var event_add in OnViewDidDisappear) {
            if (event_add != null) {
                event_add (event_args);
            }
        }
    }

    public void TriggerOnDidValidateView (string args)
    {
        Debug.Log("[VidCoin] Unity : TriggerOnDidValidateView");
        var event_args = Json.Deserialize(args) as Dictionary<string, object>;
        foreach (var event_add in OnDidValidateView) {
            if (event_add != null) {
                event_add (event_args);
            }
        }
    }

    /// <summary>
    /// The flag goes straight to VidCoinAndroid.SetVerboseTag. The log line above it is written
    /// whatever the flag's value.
    /// </summary>
    public static void SetLoggingEnabled(bool enable) {
        Debug.Log("[VidCoin] SetLoggingEnabled");
        VidCoinAndroid.SetVerboseTag(enable);
    }
            
    public static void StartWithGameId(string gameId, bool userConsent, bool isGdprApplicable) {
        Debug.Log("[VidCoin] StartWithGameId");
        VidCoinAndroid.StartWithGameId(gameId);
    }

    public static void PlayAdForPlacementCode(string placementCode) {
        Debug.Log("[VidCoin] PlayAdForPlacementCode");
        VidCoinAndroid.PlayAdForPlacementCode(placementCode, -1);
    }

    public static void PlayAdForPlacementCode(string placementCode, bool useAnimation) {
        Debug.Log("[VidCoin] PlayAdForPlacementCode");
        VidCoinAndroid.PlayAdForPlacementCode(placementCode, -1);
    }

    public static void UpdateUserDictionary(Dictionary<string, string> userDictionary) {
        Debug.Log("[VidCoin] UpdateUserDictionary");
        VidCoinAndroid.UpdateUserDictionary(userDictionary);
    }

    /// <summary>
    /// Returns VidCoinAndroid's answer unchanged, after logging the call.
    /// </summary>
    public static bool VideoIsAvailableForPlacement(string placementCode) {
        Debug.Log("[VidCoin] VideoIsAvailableForPlacement");
        return VidCoinAndroid.VideoIsAvailableForPlacement(placementCode);
    }

    public static void RequestAd (string zoneId) {
        //Not implemented in Android yet
        Debug.Log("[VidCoin] RequestAd ndroid not implemented");
    }
}
