/*
 * Shows the main-menu banner ad once, using a flag on the persistent GlobalManager so that
 * returning to a scene does not show it again.
 */
using Gravity.Farm;
using Gravity.Platform;
using UnityEngine;
using UnityEngine.UI;

public class BannerController : MonoBehaviour
{

    private AdvertisementManager adManager;

    private void Start()
    {
        this.adManager = AdvertisementManager.Instance;
        OpenBanner();
    }

    private void OnDestroy()
    {
    }

    private void OpenBanner()
    {
        // The flag lives on the persistent manager, so any later instance skips the banner until
        // CloseBanner clears it.
        if (GlobalManager.Instance.loadBannerAd == true)
        {
            return;
        }
        var itemAds = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.MainMenuBanner);
        GlobalManager.Instance.loadBannerAd = true;

        this.adManager.ShowImmediately(itemAds.AdSceneID, itemAds.ItemAdsType);
    }
    private void CloseBanner()
    {
        // Clearing the flag lets the next OpenBanner show the banner again.
        GlobalManager.Instance.loadBannerAd = false;
        var itemAds = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.MainMenuBanner);

        this.adManager.CloseImmediately(itemAds.AdSceneID);
    }
}
