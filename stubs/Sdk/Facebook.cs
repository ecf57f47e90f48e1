// Plain stand-in for the Facebook SDK (Facebook.Unity.FB): Init completes on the next frame, as the native
// side would answer, then calls back; ActivateApp logs.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete)
        {
            Debug.Log("Facebook: Init");
            EngineHost.Post(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp()
        {
            Debug.Log("Facebook: ActivateApp");
        }
    }
}
