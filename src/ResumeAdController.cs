/*
 * Shows the back-to-game ad whenever the application resumes from pause.
 */
using Gravity.Farm;
using Gravity.Platform;
using UnityEngine;

/// <summary>
/// 返回遊戲廣告控制
/// </summary>
public class ResumeAdController : MonoBehaviour
{
    public AdCategory category;

    void OnApplicationPause(bool pause)
    {
        // Unity passes false when the application resumes, so the ad shows on resume and not when
        // the game is paused.
        if (!pause)
        {
            OpenBackGameAd();
        }
    }

    private void OpenBackGameAd()
    {
        var itemAds = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.BackGame);
        AdvertisementManager.Instance.ShowImmediately(itemAds.AdSceneID, itemAds.ItemAdsType);
    }
}
