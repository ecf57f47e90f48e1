/*
 * Exposes one public static string key on ExtraData, and it can be reassigned because it is
 * neither const nor readonly.
 */
using UnityEngine;

namespace AppodealAds.Unity.Api {
    public class ExtraData {
        public static string APPSFLYER_ID = "appsflyer_id";
    }
}
