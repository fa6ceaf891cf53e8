/*
 * Pushes menu states in list order, one per ChangeMenuTask call, keeping each at least its
 * configured duration after the previous one. Awake turns the durations into cumulative times.
 * Each call waits until the timer has passed the previous action's time, then pushes the next
 * state and marks the task done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChangeMenuTaskController : MonoBehaviour
{
    #region Nested Types
    [System.Serializable]
    public class Action
    {
        public float duration;
        public string menuStateName;

        internal float time;
    }
    #endregion

    #region Fields
    public List<Action> actions;
    public bool enableDebug;

    Action lastAction;
    ChangeMenuTask currentTask;
    int stepIndex = 0;

    bool updateTimer = false;
    Timer timer;
    #endregion

    void Awake()
    {
        // Example: durations 1, 2 and 0.5 give cumulative times 1, 3 and 3.5.
        var t = 0.0f;
        foreach (var i in actions)
        {
            t += i.duration;
            i.time = t;
        }
    }
    void Update()
    {
        if (updateTimer)
        {
            timer.Update();
        }
    }

    public void ExecuteAction(ChangeMenuTask task)
    {
        updateTimer = true;

        currentTask = task;
        currentTask.done = false;
        // Calls made after the last action finish at once, so extra tasks never block.
        if (stepIndex >= actions.Count)
        {
            if (enableDebug)
            {
                Debug.LogFormat("All done");
            }

            currentTask.done = true;
            return;
        }

        StartCoroutine(ExecuteAction());
    }
    IEnumerator ExecuteAction()
    {
        if (lastAction != null && !timer.Exceed(lastAction.time))
        {
            // wait for last action
            var t = lastAction.time - timer.Elapsed;
            if (enableDebug)
            {
                Debug.LogFormat("Wait for last action for {0}s", t);
            }
            // Example: a last action time of 3 with 2.2 s elapsed waits 0.8 s.
            yield return new WaitForSeconds(t);
        }

        if (enableDebug)
        {
            Debug.LogFormat("Execute action step {0}, t={1}", stepIndex, timer.Elapsed);
        }

        var action = actions[stepIndex];
        ScreenManagerEx.Instance.PushState(action.menuStateName);
        lastAction = action;
        // The index advances only after the push, so each call uses exactly one action.
        stepIndex++;

        currentTask.done = true;
        currentTask = null;
    }
}
