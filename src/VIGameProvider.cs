/*
 * Adapts WBServiceProvider's ad calls and events to IAdProvider. Show checks the scene ID with
 * CheckAdIsReady, records a rewarded video as pending in two fields, then opens the ad; the
 * service's open-result, status-change and coin-request events later resolve it and raise
 * CloseEvent. A successful open result moves the pending state to Success and SendReward raises
 * Finished; a failed result clears the fields and raises Failed. Ads opened without a pending
 * record never satisfy those checks, so only the coin-request event closes them.
 */
using System;
using Gravity.Platform.Android;
using UnityEngine;

public class VIGameProvider: IAdProvider
{
    /// <summary>
    /// The numbers are compared with the int status and result fields of the service's event
    /// objects, so they must keep these values; the two ADOpenResult members reuse 0 and 1 as a
    /// separate result code.
    /// </summary>
    private enum ADItemStatus
    {
        ADItemStaus_Loading = 1,        /**广告加载中，建议等待反馈*/
        ADItemStaus_LoadUnknow = 2,     /**广告加载中，结果发展中*/
        ADItemStaus_LoadSuccess = 3,    /**广告加载成功*/
        ADItemStaus_LoadFail = 4,       /**广告加载失败*/
        ADItemStaus_PreOpening = 5,     /**广告准备开始展现，显示之前这个阶段做预处理*/
        ADItemStaus_Opening = 6,        /**广告正在自动播放中*/
        ADItemStaus_Opened = 7,         /**广告显示完成*/
        ADItemStaus_Closing = 8,        /**广告关闭中*/
        ADItemStaus_Closed = 9,         /**广告已经关闭*/

        ADOpenResult_Success = 0,       /**广告播放成功*/
        ADOpenResult_Fail = 1,          /**广告播放失败*/
    }

    /// <summary>
    /// None means no reward is pending, Ask means a rewarded video was opened and awaits its
    /// result, and Success means it played and the reward is due.
    /// </summary>
    private enum AdsState
    {
        None = -2,
        Ask = -1,
        Success = 0,
        Failed = 1,
        Cancel = 2,
    }

    /// <summary>
    /// 广告关闭事件
    /// </summary>
    public event Action<AdsResult> CloseEvent;

    /// <summary>
    /// 广告是否准备好
    /// </summary>
    public bool IsReady { get { return true; } }

    /// <summary>
    /// 是否需要Debug（Log）
    /// </summary>
    bool enableDebug;

    /// <summary>
    /// 待完成的奖励广告的场景ID
    /// </summary>
    string pendingRewardADSceneID;

    /// <summary>
    /// 待完成的奖励广告的状态
    /// </summary>
    AdsState pendingRewardADOpenState;

    /// <summary>
    /// 页游关联的服务提供者
    /// </summary>
    WBServiceProvider serviceProvider;

    /// <summary>
    /// 构造函数
    /// </summary>
    public VIGameProvider()
    {
        if (enableDebug)
        {
            Debug.Log("==> VIGameProvider");
        }

        serviceProvider = WBServiceProvider.Instance;
        // These three service events are the only way results come back; each handler ends in
        // CloseEvent, which AdvertisementManager turns into the caller's callback.
        serviceProvider.AdsStatusChangeEvent += OnAdsStatusChangeEvent;
        serviceProvider.RequestAdsAddGameCoinEvent += OnRequestAdsAddGameCoinEvent;
        serviceProvider.AdsOpenResultEvent += OnAdsOpenResultEvent;
    }
    /// <summary>
    /// 显示广告
    /// </summary>
    /// <param name="adSceneID"></param>
    /// <param name="adsType"></param>
    public void Show(string adSceneID, AdsType adsType)
    {
        //广告场景ID为空，那么广告视频视为不Ready
        if (string.IsNullOrEmpty(adSceneID))
        {
            // Raised synchronously, so the manager's callback runs before Show returns.
            CloseEvent(AdsResult.NotReady);
            return;
        }

        //serviceProvider.CheckAdIsReady調用返回广告场景是否有效
        bool result = serviceProvider.CheckAdIsReady(adSceneID);
        if (enableDebug)
        {
            Debug.LogFormat("serviceProvider.CheckAdIsReady = {0}, {1}", adSceneID, result);
        }
        //广告场景無效，反馈关闭事件
        if (!result)
        {
            CloseEvent(AdsResult.NotReady);
            return;
        }

        //记录待处理的广告，用于处理广告播放之后的奖励问题
        if (adsType == AdsType.RewardedVideo)
        {
            // Both fields must be set for the handlers to act: OnAdsOpenResultEvent only resolves
            // a pending ad whose state is Ask and whose ID is non-empty.
            pendingRewardADOpenState = AdsState.Ask;
            pendingRewardADSceneID = adSceneID;
        }

        serviceProvider.OpenAds(adSceneID);
    }

    /// <summary>
    /// 马上显示一个广告
    /// </summary>
    /// <param name="adSceneID"></param>
    /// <param name="adsType"></param>
    public void ShowImmediately(string adSceneID, AdsType adsType)
    {
        // Opens without recording a pending reward, so the open-result and status handlers ignore
        // this ad.
        serviceProvider.OpenAds(adSceneID);
    }

    /// <summary>
    /// 马上关闭当前播放的广告
    /// </summary>
    /// <param name="adSceneID"></param>
    public void CloseImmediately(string adSceneID)
    {
        serviceProvider.CloseAds(adSceneID);
    }

    /// <summary>
    /// 是否有奖励视频
    /// </summary>
    /// <param name="adSceneID"></param>
    /// <returns></returns>
    public bool IsRewardVideoAvailable(string adSceneID)
    {
        return serviceProvider.CheckAdIsReady(adSceneID);
    }

    /// <summary>
    /// 发送奖励
    /// </summary>
    private void SendReward()
    {
        //广告完成后发送奖励
        if (pendingRewardADOpenState == AdsState.Success && !string.IsNullOrEmpty(pendingRewardADSceneID))
        {
            // Clearing before raising means a later Closed status calls SendReward again but finds
            // None and returns, so Finished is raised once per ad.
            pendingRewardADSceneID = string.Empty;
            pendingRewardADOpenState = AdsState.None;

            CloseEvent(AdsResult.Finished);
        }
    }

    /// <summary>
    /// 广告播放结果回调
    /// </summary>
    /// <param name="result"></param>
    private void OnAdsOpenResultEvent(AdsOpenResult result)
    {
        if (enableDebug)
        {
            Debug.LogFormat("OnAdsOpenResultEvent result = {0}, status = {1}", result.result, result.status);
        }
        //广告播放成功
        if (result.result == (int)ADItemStatus.ADOpenResult_Success)
        {
            if (enableDebug)
            {
                Debug.LogFormat("pendingRewardADOpenState = {0}, pendingRewardADSceneID = {1}", pendingRewardADOpenState, pendingRewardADSceneID);
            }
            //广告场景要求，広告奖励只能完成后才发给用户
            if (pendingRewardADOpenState == AdsState.Ask
                && !string.IsNullOrEmpty(pendingRewardADSceneID))
            {
                // Example: Show sets Ask for scene "a"; a result of 0 moves it to Success, then
                // SendReward raises Finished and resets to None and an empty ID.
                pendingRewardADOpenState = AdsState.Success;
                SendReward();
            }
        }
        //广告播放失败
        else
        {
            // Any nonzero result counts as failure; the pending ad is dropped before Failed is
            // raised.
            if (pendingRewardADOpenState == AdsState.Ask
                && !string.IsNullOrEmpty(pendingRewardADSceneID))
            {
                pendingRewardADSceneID = string.Empty;
                pendingRewardADOpenState = AdsState.None;

                CloseEvent(AdsResult.Failed);
            }
        }
    }

    /// <summary>
    /// 广告状态变化回调
    /// </summary>
    /// <param name="result"></param>
    private void OnAdsStatusChangeEvent(AdsStatusChanged result)
    {
        // Only status 9, Closed, is acted on; every other status is ignored.
        switch (result.status)
        {
            case (int)ADItemStatus.ADItemStaus_Closed:         /**广告已经关闭*/
                if (enableDebug)
                {
                    Debug.LogFormat("pendingRewardADOpenState = {0}, pendingRewardADSceneID = {1}", pendingRewardADOpenState, pendingRewardADSceneID);
                }
                SendReward();
                break;
        }
    }

    /// <summary>
    /// 发送奖励结果回调
    /// </summary>
    /// <param name="result"></param>
    private void OnRequestAdsAddGameCoinEvent(RequestAdsAddGameCoinResult result)
    {
        // Raised for every coin-request reply whatever the pending state: 0 gives Finished, any
        // other value Failed.
        if (result.result == 0) //成功
        {
            CloseEvent(AdsResult.Finished);
        }
        else    //失败
        {
            CloseEvent(AdsResult.Failed);
        }
    }

}
