/*
 * Shows the ad named "splash" through AdvertisementManager when the component starts and closes it
 * when the component is destroyed.
 */
using UnityEngine;

public class SplashAdController : MonoBehaviour
{
    private void Start()
    {
        OpenSplash();
    }

    private void OnDestroy()
    {
        CloseSplash();
    }

    /// <summary>
    /// 打开Splash广告。
    /// </summary>
    private void OpenSplash()
    {
        AdvertisementManager.Instance.ShowImmediately("splash", AdsType.None);
    }

    /// <summary>
    /// 关闭Splash广告。
    /// </summary>
    private void CloseSplash()
    {
        AdvertisementManager.Instance.CloseImmediately("splash");
    }
}
