// Plain stand-in for the Tenjin SDK: getInstance hands back one instance, and each call logs.
using System.Collections.Generic;
using UnityEngine;

public class Tenjin
{
    /// <summary>
    /// Names sent through SendEvent, in order, and the last Connect/OptIn/OptOut state, for tests.
    /// </summary>
    public static readonly List<string> SentEvents = new List<string>();
    public static bool Connected;
    public static bool OptedIn;

    private static Tenjin instance;

    public static Tenjin getInstance(string apiKey)
    {
        return instance ?? (instance = new Tenjin());
    }

    public void SendEvent(string eventName)
    {
        Debug.Log("[Tenjin] SendEvent " + eventName);
        SentEvents.Add(eventName);
    }

    public void Connect()
    {
        Debug.Log("[Tenjin] Connect");
        Connected = true;
    }

    public void OptIn()
    {
        Debug.Log("[Tenjin] OptIn");
        OptedIn = true;
    }

    public void OptOut()
    {
        Debug.Log("[Tenjin] OptOut");
        OptedIn = false;
    }
}
