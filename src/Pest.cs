/*
 * Controls one pest in the pond scene by its PestType: StartMove brings it in, Update runs only
 * between start and death and only the Mew type acts then, Death plays a type-specific exit, and
 * Reset puts it back under the pest parent at its starting pose. The Mew type also works with
 * FishpondManager, showing the trumpet on arrival, restoring the lobster with the same Index when
 * it dies, and finishing that pond action once it has left.
 */
using UnityEngine;
using DG.Tweening;

public class Pest : MonoBehaviour
{
    public  Animator m_Animator;
    public PestType type;
    private bool isStart;
    private bool isDeath;
    /// <summary>
    /// Index pairs this pest with a pond slot in FishpondManager calls and, through its parity,
    /// picks the route speed in GetMultiple.
    /// </summary>
    private int index;
    public int Index
    {
        get { return index; }
        set { index = value; }
    }
    private bool onRight;
    private Vector3 initPos;
    private Vector3 initRotation;
    private Timer mewIntervalTime;

    void Awake()
    {
        isStart = false;
        isDeath = false;
        // Starting local position and rotation are captured once, for Reset and GetInitPos.
        initPos = transform.localPosition;
        initRotation = transform.localRotation.eulerAngles;
        mewIntervalTime = new Timer(4, false);
    }

    void Update()
    {
        if (!isStart)
            return;
        if (isDeath)
            return;
        switch (type)
        {
            case PestType.Spider:
            case PestType.Locust:
            case PestType.Caterpillar:
                break;
            case PestType.Mew:
                MewPeck();
                break;
        }
    }

    /// <summary>
    /// 害虫出现的移动
    /// </summary>
    public void StartMove(Vector3 pos)
    {
        // Other types start at once, while the Mew flies to pos and only counts as started when
        // that tween completes; the call sound plays for every type.
        Tweener moveTweener = null;
        switch (type)
        {
            case PestType.Spider:
            case PestType.Locust:
            case PestType.Caterpillar:
                isStart = true;
                break;
            case PestType.Mew:
                moveTweener = transform.DOLocalMove(pos, 2f * GetMultiple(true)).SetEase(Ease.Linear);
                break;
        }
        //猫头鹰叫的声音
        GameAudioManager.SingleAudio("MewCall");
        if (moveTweener != null)
        {
            moveTweener.OnComplete(() =>
            {
                isStart = true;
                FishpondManager.Instance.ShowTrumpet();
                PlayAnimation("Attack");     
            });
        }
    }

    /// <summary>
    /// 重置
    /// </summary>
    public void Reset()
    {
        this.transform.SetParent(FishpondManager.Instance.pestParent);
        this.transform.localPosition = initPos;
        this.transform.rotation = Quaternion.Euler(initRotation);
        isDeath = false;
        PlayAnimation("Fly");
    }

    public bool IsDeath()
    {
        return isDeath;
    }

    public void Death(Vector3 targetPos)
    {
        // Death before the pest has started, or a second call, does nothing, since isStart is
        // cleared here.
        if (!isStart)
            return;
        //猫头鹰死亡取消叫声
        GameAudioManager.Instance.StopSingleAudio("MewCall");
        isStart = false;
        isDeath = true;
        switch (type)
        {
            case PestType.Caterpillar:
                transform.DOMove(targetPos, 0.5f).SetEase(Ease.Linear);
                break;
            case PestType.Locust:
                transform.DOLocalMove(targetPos, 1).SetEase(Ease.InQuad);
                transform.DORotate(new Vector3(0, 0, 180), 1).SetEase(Ease.Linear);
                break;
            case PestType.Spider:
                transform.DOLocalMove(targetPos, 1).SetEase(Ease.InQuad);
                transform.DORotate(new Vector3(0, 0, 180), 1).SetEase(Ease.Linear);
                break;
            case PestType.Mew:
                transform.localRotation = Quaternion.Euler(0, 0, 0);
                PlayAnimation("Die");
                FishpondManager.Instance.RecoverLobsterMove(Index);
                // The exit x is scaled by the multiplier: for an even index GetMultiple(false) is
                // 2, so it moves to twice targetPos.x over 4 seconds; for an odd index it uses
                // targetPos unchanged over 2 seconds.
                transform.DOLocalMove(targetPos + new Vector3((GetMultiple(false) - 1) * targetPos.x, 0, 0), 2 * GetMultiple(false)).SetEase(Ease.Linear).OnComplete(() =>
                {
                    Reset();
                    FishpondManager.Instance.FinishPondAction(Index);
                });
                break;
        }
    }

    /// <summary>
    /// 被夹子夹住的绑定
    /// </summary>
    /// <param name="parent"></param>
    public void BeClamped(Transform parent)
    {
        switch (type)
        {
            case PestType.Spider:
                break;
            case PestType.Locust:
                break;
            case PestType.Caterpillar:
                // Only the Caterpillar is attached to the clamp, snapped to its origin.
                transform.SetParent(parent);
                transform.localPosition = Vector3.zero;
                break;
            case PestType.Mew:
                break;
        }
    }

    private void PlayAnimation(string name)
    {
        m_Animator.SetTrigger(name);
    }

    /// <summary>
    /// 猫头鹰的移动和攻击
    /// </summary>
    private void MewPeck()
    {
        // Each time the timer ends the Mew crosses to the other perch, facing forward toward
        // mewPos2 or mirrored about Y toward mewPos1, and attacks on arrival; onRight starts
        // false, so the first trip is to mewPos2.
        mewIntervalTime.Update();
        if (mewIntervalTime.IsEnd)
        {
            if (!onRight)
            {
                transform.localRotation = Quaternion.Euler(0, 0, 0);
                transform.DOLocalMove(FishpondManager.Instance.mewPos2, 1).OnComplete(() =>
                {
                    PlayAnimation("Attack");
                });
                onRight = true;
            }
            else
            {
                transform.localRotation = Quaternion.Euler(0, 180, 0);
                transform.DOLocalMove(FishpondManager.Instance.mewPos1, 1).OnComplete(() =>
                {
                    PlayAnimation("Attack");
                });
                onRight = false;
            }
            mewIntervalTime.Reset();
        }

    }

    public Vector3 GetInitPos()
    {
        return initPos;
    }

    /// <summary>
    /// 获取路线倍率
    /// </summary>
    /// <returns></returns>
    private int GetMultiple(bool start)
    {
        // Even indices enter at multiple 1 and leave at 2, odd ones the reverse, e.g. index 3
        // enters over 4 seconds and leaves over 2.
        if ((index % 2 == 0))
        {
            if (start)
                return 1;
            return 2;
        }
        if (start)
            return 2;
        return 1;
    }
}
