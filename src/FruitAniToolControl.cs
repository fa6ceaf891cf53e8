/*
 * Plays a care tool's Spine animation sequence once each time the object is enabled, with the
 * tool's sound and particles, then reports to the Garden. OnEnable arms a one-shot flag. Update
 * waits for the skeleton's AnimationState before starting. The completion handler on the last
 * queued animation calls Garden.TakeCareAniComplete, which acts only if the garden still expects
 * this care type.
 */
using Spine.Unity;
using Spine;
using UnityEngine;

public class FruitAniToolControl : MonoBehaviour
{
    [SpineAnimation()]
    public string[] animationName;
    public Garden garden;

    public Garden.TakeCareAni curTakeCareType;

    private bool canPlayAni;

    private Spine.AnimationState animationState;

    private TrackEntry lastTrackEntry;

    public bool isDelay;

    public SkeletonGraphic skeletonGraphic;

    [Header("Effects")]
    public ParticleSystem particleSystem;

    private string audioName;
    /// <summary>
    /// Sun has no case here, so for that type audioName keeps whatever value it already held.
    /// </summary>
    void OnEnable()
    {
        canPlayAni = true;
        if (curTakeCareType == Garden.TakeCareAni.Fertilization)
        {
            audioName = "Fertilization";
        }
        else if (curTakeCareType == Garden.TakeCareAni.Shovel)
        {
            audioName = "Shovel";
        }
        else if (curTakeCareType == Garden.TakeCareAni.Water)
        {
            audioName = "Water";
        }
    }

    void Update()
    {
        // The AnimationState may not exist on the first frames after enabling, so the start is
        // retried each frame and the flag is cleared only once it exists.
        if (canPlayAni && skeletonGraphic != null && skeletonGraphic.AnimationState != null)
        {
            canPlayAni = false;
            SetAnimation();
        }
    }

    void SetAnimation()
    {
        animationState = skeletonGraphic.AnimationState;
        animationState.ClearTracks();
        // For Water, the sound and particles start 0.4 s after the animation begins instead of
        // when the first animation completes.
        if (curTakeCareType == Garden.TakeCareAni.Water)
        {
            animationState.SetAnimation(0, animationName[0], false);
            FarmHelper.DelayCallBack(() =>
            {
                FruiterManager.Instance.PlayAudio(audioName);
                if (particleSystem != null)
                {
                    particleSystem.Play();
                }
            },0.4f);
        }
        else
        {
            animationState.SetAnimation(0, animationName[0], false).Complete += Show_Complete;
        }
        // The remaining names queue on track 0 with no delay, and only the final entry signals
        // completion. With a single name, no entry gets Temp_Complete, so the garden is not
        // notified from here.
        for (int i = 1; i < animationName.Length; i++)
        {
            lastTrackEntry = animationState.AddAnimation(0, animationName[i], false, 0);
            if (i == animationName.Length - 1)
            {
                lastTrackEntry.Complete += Temp_Complete;
            }
        }
    }

  

    void Show_Complete(TrackEntry trackEntry)
    {
        trackEntry.Complete -= Show_Complete;
        FruiterManager.Instance.PlayAudio(audioName);
        // For Shovel, the sound plays a second time 0.5 s after the first.
        if (curTakeCareType == Garden.TakeCareAni.Shovel)
        {
            FarmHelper.DelayCallBack(()=>{
                FruiterManager.Instance.PlayAudio(audioName);
            },0.5f);
        }
        if (particleSystem != null)
        {
            particleSystem.Play();
        }
    }

    void Temp_Complete(TrackEntry trackEntry)
    {
        lastTrackEntry.Complete -= Temp_Complete;
        if (particleSystem != null && particleSystem.isPlaying)
        {
            particleSystem.Stop();
        }

        // When isDelay is set, the garden notification is held back 0.8 s.
        if (isDelay)
        {
            FarmHelper.DelayCallBack(() =>
            {
                garden.TakeCareAniComplete(curTakeCareType);
            }, 0.8f);
        }
        else
        {
            garden.TakeCareAniComplete(curTakeCareType);
        }
    }
}
