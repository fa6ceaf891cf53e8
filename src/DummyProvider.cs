/*
 * An IAdProvider that always reports ready and available; Show raises CloseEvent with Finished at
 * once and plays nothing, and the immediate methods do nothing.
 */
using System;

public class DummyProvider : IAdProvider
{
    public event Action<AdsResult> CloseEvent;

    public bool IsReady { get { return true; } }

    public void Show(string adSceneID, AdsType adsType) { CloseEvent(AdsResult.Finished); }

    public void ShowImmediately(string adGroupID, AdsType adsType) { }

    public void CloseImmediately(string adSceneID) { }


    public bool IsRewardVideoAvailable(string adGroupID)
    {
        return true;
    }
}
