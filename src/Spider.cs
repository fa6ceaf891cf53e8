/*
 * Drives a Spine spider by indexes into animationName: 0 birth, 1 idle loop, 2 hurt loop, 3 and 4
 * death. OnEnable flags birth so Update plays it, and SetHurtAnimation records a start time.
 * Update switches to death once during seconds have passed, and when the last death clip
 * completes, species.KillSpider is called.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using System;
using Spine;

#pragma warning disable CS0618
public class Spider : MonoBehaviour {
    [SpineAnimation]
    public string[] animationName;
    public Transform originParent;
    public SkeletonAnimation skeletonAnimation;
    public SkeletonGraphic skeletonGraphic;
    public Garden species;
    public bool isDie = false, isBirth = false, isHurt = false;
    public float during = 1.5f;
    public DateTime startDateTime;
    private Spine.AnimationState animationState;

    void OnEnable()
    {
        isBirth = true;
        isHurt = false;
        isDie = false;
    }

    // Use this for initialization
    void Start () {
        // Only skeletonGraphic's state is cached; skeletonAnimation is not used here.
        animationState = skeletonGraphic.AnimationState;
    }

    // Update is called once per frame
    void Update () {
        if (isBirth) {
            isBirth = false;
            SetBirthAnimation();
        }
        if (!isDie && isHurt) {
            // Wall-clock time, so with during 1.5 the spider dies 1.5 real seconds after being
            // hurt; isDie keeps SetDeadAni from repeating.
            if (((System.DateTime.Now - startDateTime).TotalSeconds >= during)){
                SetDeadAni();
            }
        }
    }

    public void SetBirthAnimation() {
        isDie = false;
        animationState.SetAnimation(0, animationName[0], false);
        animationState.AddAnimation(0, animationName[1], true, 0);
    }

    public void SetHurtAnimation() {
        startDateTime = System.DateTime.Now;
        isHurt = true;
        animationState.SetAnimation(0, animationName[2], true);
    }

    void Spider_Complete(TrackEntry trackEntry)
    {
        // The handler removes itself, so each death triggers KillSpider once.
        trackEntry.Complete -= Spider_Complete;
        species.KillSpider();
    }

    public void DoAction()
    {
        species.DoCurrentAction();
    }

    public void ResetPositionAndData() {
        isDie = false;
        if (skeletonGraphic.AnimationState != null) {
            skeletonGraphic.AnimationState.ClearTracks();
        }
        transform.SetParent(originParent);
        transform.localPosition = Vector2.zero;
    }

    public void SetIdleAni() {
        isHurt = false;
        animationState.SetAnimation(0, animationName[1], true);
    }

    public void SetDeadAni() {
        isDie = true;
        animationState.SetAnimation(0, animationName[3], false);
        animationState.AddAnimation(0, animationName[4], false, 0f)
                      .Complete += Spider_Complete;
    }
}
#pragma warning restore CS0618
