/*
 * Waits duration seconds in stepNumber equal steps, raising Progress before each wait, then
 * finishes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 用来测试的任务
/// </summary>
public class DummyTask : MonoBehaviour, ITask
{
    #region Fields
    public int stepNumber;
    public float duration;

    float progress;
    bool done = false;
    #endregion

    public float Progress
    {
        get
        {
            return progress;
        }
    }

    public bool IsDone
    {
        get
        {
            return done;
        }
    }

    #region ITask implements
    public void StartTask()
    {
        StartCoroutine(DoWork());
    }
    #endregion

    IEnumerator DoWork()
    {
        var delta = duration / stepNumber;

        for (int i = 0; i < stepNumber; i++)
        {
            // Example: 4 steps over 2 s wait 0.5 s each, with Progress at 0, 0.25, 0.5 and 0.75.
            // Zero steps skip the loop and finish at once.
            progress = (float)i / stepNumber;
            yield return new WaitForSeconds(delta);
        }

        progress = 1;
        done = true;
    }
}
