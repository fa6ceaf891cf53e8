/*
 * A lazily created singleton that passes ad requests to the current IAdProvider and hands one
 * close result back to the caller. Show checks network reachability and provider readiness, stores
 * the caller's callback, then asks the provider to play. When the provider raises CloseEvent,
 * OnCloseEvent runs the stored callback once, clears it, and moves to the next provider in the
 * list. ShowImmediately and CloseImmediately never touch the callback. Only one provider is
 * registered, so the rotation always lands back on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdvertisementManager
{
    public enum AdProviderType
    {
        YoMob = 0,
    }

    /// <summary>
    /// 是否需要Debug（Log）
    /// </summary>
    public bool enableDebug;

    /// <summary>
    /// 提供商合集
    /// </summary>
    private List<IAdProvider> providerList;

    /// <summary>
    /// 当前广告提供商
    /// </summary>
    private IAdProvider currentProvider;


    /// <summary>
    /// 所选择的广告提供商的索引
    ///
    /// 直接跳转讀取的索引
    /// </summary>
    private int currentProviderIndex;


    /// <summary>
    /// 广告结果回调
    /// </summary>
    private Action<AdsResult> callback;

    #region Property
    /// <summary>
    /// Reading Instance is the first use of Nested, so its static field builds the single manager
    /// then; the empty static constructor keeps the type from being initialized earlier.
    /// </summary>
    public static AdvertisementManager Instance { get { return Nested.instance; } }

    public bool IsReady { get { return currentProvider.IsReady; } }

    /// <summary>
    /// Casts the list index straight to the enum, so the logged name is whichever AdProviderType
    /// member has that number.
    /// </summary>
    public AdProviderType CurrentProviderType { get { return (AdProviderType)currentProviderIndex; } }
    #endregion

    #region Public Method
    /// <summary>
    /// 构造函数
    /// </summary>
    private AdvertisementManager()
    {
        providerList = new List<IAdProvider>();

        VIGameProvider viGameProvider = new VIGameProvider();
        // Every close result reaches the caller only through this subscription; a provider added
        // to the list without it would leave Show's callback pending forever.
        viGameProvider.CloseEvent += OnCloseEvent;
        providerList.Add(viGameProvider);

        currentProviderIndex = 0;
        currentProvider = providerList[0];
        if (enableDebug)
        {
            Debug.LogFormat("Current provider {0}", CurrentProviderType);
        }
    }

    /// <summary>
    /// 广告关闭事件在 IAdProvider 实现类中调用
    /// </summary>
    /// <param name="result"></param>
    private void OnCloseEvent(AdsResult result)
    {
        if (callback != null)
        {
            callback(result);
            // Cleared after use so a later close, such as one following ShowImmediately, which
            // stores no callback, cannot call the old callback a second time.
            callback = null;
        }
        ChooseNextProvider();
    }
    #endregion

    #region Private Method
    /// <summary>
    /// 跳轉到下一個AD產商
    /// </summary>
    private void ChooseNextProvider()
    {
        // Modulo wraps the index back to the start: with one provider, (0 + 1) % 1 = 0, so the
        // same provider is chosen again.
        currentProviderIndex = (currentProviderIndex + 1) % providerList.Count;
        currentProvider = providerList[currentProviderIndex];
        if (enableDebug)
        {
            Debug.LogFormat("Current provider {0}", CurrentProviderType);
        }
    }

    #region 廣告方法
    /// <summary>
    /// 是否有奖励视频
    /// </summary>
    /// <param name="adGroupID"></param>
    /// <returns></returns>
    public bool IsRewardVideoAvailable(string adGroupID)
    {
        return currentProvider.IsRewardVideoAvailable(adGroupID);
    }

    /// <summary>
    /// 显示广告
    /// </summary>
    /// <param name="adSceneID">广告场景ID</param>
    /// <param name="adType">广告类型</param>
    /// <param name="callback">回调</param>
    public void Show(string adSceneID, AdsType adType, Action<AdsResult> callback)
    {
        if (callback == null)
        {
            Debug.LogError("callback is null");
            return;
        }
        // These early exits call the callback at once and never store it or reach the provider.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            callback(AdsResult.NetworkNotReachable);
            return;
        }
        if (!currentProvider.IsReady)
        {
            callback(AdsResult.NotReady);
            return;
        }

        // Only one pending callback is kept; calling Show again before a close replaces the
        // earlier one, which then never runs.
        this.callback = callback;

        //开始显示广告
        currentProvider.Show(adSceneID, adType);
    }

    /// <summary>
    /// 马上显示广告
    /// </summary>
    /// <param name="adSceneID">广告场景ID</param>
    /// <param name="adType">广告类型</param>
    public void ShowImmediately(string adSceneID, AdsType adType)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        if (!currentProvider.IsReady)
        {
            return;
        }

        //开始显示广告
        currentProvider.ShowImmediately(adSceneID, adType);
    }

    /// <summary>
    /// 关闭广告
    /// </summary>
    public void CloseImmediately(string adSceneID)
    {
        currentProvider.CloseImmediately(adSceneID);
    }
    #endregion
    #endregion
    /// <summary>
    /// 建立internal class Nested
    ///  用來確保該Nested中的static instance 只會被class 創建一次
    /// </summary>
    private class Nested
    {
        /// <summary>
        /// Explicit Static构造函数告诉C#编译器，除非引用Nested类，
        ///  否则不要将类型初始化。
        /// </summary>
        static Nested() { }

        /// <summary>
        /// 构造一个AdvertisementManager实体给中央函数Instance使用
        /// </summary>
        internal static readonly AdvertisementManager instance = new AdvertisementManager();
    }
}
