/*
 * A value-type stopwatch whose elapsed time grows by the frame delta or by an explicit amount.
 * Whether the frame delta follows the game time scale is fixed at construction. Elapsed is
 * compared against a set duration or against any given time. Being a struct, each copy keeps its
 * own elapsed value.
 */
using UnityEngine;

public struct Timer
{
    public float Elapsed => elapsed;

    public float Duration { set => duration = value;
        get => duration;
    }

    public float RemainTime => duration - elapsed;

    float elapsed;
    float duration;

    /// <summary>
    /// With duration 4 and elapsed 1 this is 0.25, and RemainTime is 3.
    /// </summary>
    public float NormalizedTime => Mathf.Clamp01(elapsed / duration);
    public bool IsEnd => elapsed >= duration;

    bool ignoreTimeScale;

    /// <param name="duration">持续时间</param>
    /// <param name="ignoreScale">是否忽略游戏的TimeScale</param>
    public Timer(float duration, bool ignoreScale=false)
    {
        this.elapsed = 0;
        this.duration = duration;
        this.ignoreTimeScale = ignoreScale;
    }

    public void Update(float deltaTime)
    {
        this.elapsed += deltaTime;
    }

    public void Update()
    {
        this.elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
    }

    public void Reset()
    {
        this.elapsed = 0f;
    }

    public void IncreaseTimer(float time)
    {
        this.elapsed += time;
    }

    public bool Exceed(float time)
    {
        return this.elapsed >= time;
    }

    public bool NormalizedExceed(float time)
    {
        return this.NormalizedTime > time;
    }
}
