/*
 * A task step that asks its owner controller to push the next menu; the controller sets done when
 * the push happens, and Progress stays zero.
 */
using UnityEngine;

/// <summary>
/// 需要按顺序切换菜单时用到的异步操作
/// </summary>
public class ChangeMenuTask : MonoBehaviour, ITask
{
    #region Fields
    public ChangeMenuTaskController owner;

    float progress;
    internal bool done = false;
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
        owner.ExecuteAction(this);
    }
    #endregion
}
