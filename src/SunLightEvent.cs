/*
 * Plays the sunshine sound each time it is enabled. When the 2-second Timer ends, it deactivates
 * itself and, 0.8 s later, reports curTakeCareType to the garden as complete.
 */
using UnityEngine;
using DG.Tweening;

public class SunLightEvent : MonoBehaviour {
    /// <summary>
    /// 阳光播放的持续时间
    /// </summary>
    private Timer intervalTime;
    public Garden garden;
    public Garden.TakeCareAni curTakeCareType;

    void Awake()
    {
        intervalTime = new Timer(2f, false);
    }
    void OnEnable()
    {
        intervalTime.Reset();
        FruiterManager.Instance.PlayAudio("SunShine");
    }
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        intervalTime.Update();
        if (intervalTime.IsEnd)
        {
            // The timer is reset here and in OnEnable, so each activation runs a full interval.
            intervalTime.Reset();
            gameObject.SetActive(false);
            FarmHelper.DelayCallBack(() =>
            {
                garden.TakeCareAniComplete(curTakeCareType);
            }, 0.8f);
        }
    }
}
