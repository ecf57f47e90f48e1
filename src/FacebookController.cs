/*
 * Makes sure the Facebook SDK is initialized and calls ActivateApp at awake and every time the app
 * resumes. If the SDK is not initialized yet, ActivateApp runs in the Init callback instead.
 */
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Script to control Facebook initialization and fires.
/// </summary>
public class FacebookController : MonoBehaviour
{
    void Awake()
    {
        if(FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            FB.Init(() =>
            {
                Debug.Log("FB initialized on awake");
                FB.ActivateApp();
            });
        }
    }
    
    void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus is false when the app returns from pause, so only resumes activate the app.
        if (!pauseStatus)
        {
            if(FB.IsInitialized)
            {
                Debug.Log("FB activated on resume");
                FB.ActivateApp();
            }
            else
            {
                FB.Init(() =>
                {
                    Debug.Log("FB initialized on resume");
                    FB.ActivateApp();
                });
            }
        }
    }
}
