// Stands in for the phone SDK bridge Gravity.Platform.Android.WBServiceProvider (ads, analytics,
// cross-promotion). Every ad scene is ready; an opened ad plays through and, on the next frame,
// reports a successful open result and then its Closed status. Opened and closed ad scenes and
// analytics events go to the log.
// The cross-promotion list is empty unless SetPromoteApps configured one.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Gravity.Platform.Android
{
    public class AdsStatusChanged
    {
        public int status;
    }

    public class AdsOpenResult
    {
        public int result;
        public int status;
    }

    public class RequestAdsAddGameCoinResult
    {
        public int result;
    }

    public class AppInfo
    {
        public string id;
        public string icon;
    }

    public class PromoteAppInfo
    {
        public List<AppInfo> appInfoList = new List<AppInfo>();
    }

    public class WBServiceProvider
    {
        /// <summary>SDK codes: open result 0 is success; statuses 7 and 9 are Opened and Closed.</summary>
        const int OpenSuccess = 0;
        const int StatusOpened = 7;
        const int StatusClosed = 9;

        readonly List<AppInfo> promoteApps = new List<AppInfo>();
        readonly HashSet<string> openingAds = new HashSet<string>();

        public static WBServiceProvider Instance { get { return Nested.instance; } }

        public event Action<AdsStatusChanged> AdsStatusChangeEvent;
        public event Action<AdsOpenResult> AdsOpenResultEvent;
        public event Action<RequestAdsAddGameCoinResult> RequestAdsAddGameCoinEvent;

        public bool CheckAdIsReady(string adSceneID)
        {
            return !string.IsNullOrEmpty(adSceneID);
        }

        public void OpenAds(string adSceneID)
        {
            Debug.Log("[Ads] open " + adSceneID);
            openingAds.Add(adSceneID);
            PlatformCallbacks.Post(() =>
            {
                // An ad closed before it played reports nothing.
                if (!openingAds.Remove(adSceneID))
                {
                    return;
                }
                if (AdsOpenResultEvent != null)
                {
                    AdsOpenResultEvent(new AdsOpenResult { result = OpenSuccess, status = StatusOpened });
                }
                if (AdsStatusChangeEvent != null)
                {
                    AdsStatusChangeEvent(new AdsStatusChanged { status = StatusClosed });
                }
            });
        }

        public void CloseAds(string adSceneID)
        {
            Debug.Log("[Ads] close " + adSceneID);
            openingAds.Remove(adSceneID);
        }

        public void SendEvent(string eventName, Dictionary<string, string> fields)
        {
            string detail = fields == null ? "" : " " + string.Join(", ", fields.Select(p => p.Key + "=" + p.Value));
            Debug.Log("[Analytics] " + eventName + detail);
        }

        /// <summary>Sets the apps that GetPromoteApps returns from now on.</summary>
        public void SetPromoteApps(IEnumerable<AppInfo> apps)
        {
            promoteApps.Clear();
            promoteApps.AddRange(apps);
        }

        public void GetPromoteApps(Action<PromoteAppInfo> callback)
        {
            var info = new PromoteAppInfo { appInfoList = new List<AppInfo>(promoteApps) };
            PlatformCallbacks.Post(() => callback(info));
        }

        public void ShowPromoteApp(string id)
        {
            Debug.Log("[Promote] shown " + id);
        }

        public void ClickPromoteApp(string id)
        {
            Debug.Log("[Promote] clicked " + id);
        }

        class Nested
        {
            static Nested() { }
            internal static readonly WBServiceProvider instance = new WBServiceProvider();
        }
    }
}
