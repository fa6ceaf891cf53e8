using UnityEngine;

/// <summary>
/// CanvasGroup淡入效果
/// </summary>
public class CanvasGroupFadeIn : MonoBehaviour
{
    /// <summary>
    /// CanvasGroup alpha 变化时长
    /// </summary>
    public float duration = 0.5f;
    /// <summary>
    /// CanvasGroup alpha 动画曲线
    /// </summary>
    public AnimationCurve curve;
    /// <summary>
    /// CanvasGroup 组件
    /// </summary>
    public CanvasGroup canvasGroup;
    /// <summary>
    /// 计时器
    /// </summary>
    private Timer timer;
    /// <summary>
    /// 是否开始淡入
    /// </summary>
    private bool enableFade;

    private void Awake()
    {
        timer = new Timer(duration, false);
    }

    private void OnEnable()
    {
        enableFade = true;
        timer.Reset();
        canvasGroup.alpha = 0;
    }

    private void OnDisable()
    {
    }

    private void Update()
    {
        if (!enableFade) return;

        timer.Update();

        canvasGroup.alpha = curve.Evaluate(timer.NormalizedTime);

        if (timer.IsEnd)
        {
            enableFade = false;
        }
    }


    /// <summary>
    /// 触发淡入效果
    /// 效果：先把CanvasGroup.alpha设置为0， 然后刷新调用赋值为1。
    /// 用于在一个弹窗中的子对象多次淡入
    /// </summary>
    public void TriggerFadeIn()
    {
        enableFade = true;
        timer.Reset();
        canvasGroup.alpha = 0;
    }

}
