/*
 * Plays a fixed timeline of actions set in the inspector. Start places the actions end to end by
 * their durations and runs the first one at once. Update moves to the next action each time the
 * running timer passes the current action's end. Running an action pushes its string onto the
 * screen manager as a new state. When no action is left, the Start scene is loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashController : MonoBehaviour
{
    public bool enableDebug = true;

    [System.Serializable]
    public class Action
    {
        public float duration;
        public string stringValue;
        public Function function;

        /// <summary>
        /// Start offset of the action on the timeline, filled in by ResetAction rather than set
        /// from the inspector.
        /// </summary>
        internal float time;
    }

    public enum Function
    {
        ChangeMenu,
    }

    public Action[] actions;
    private Timer timer;
    private Action current;
    private List<Action> pendingActionList;
    private float totalTimer;
    private bool end;


    // Start is called before the first frame update
    void Start()
    {
        pendingActionList = new List<Action>();
        ResetAction();
    }

    // Update is called once per frame
    void Update()
    {
        timer.Update();
        // A loop rather than a single check, so one long frame can run through several actions,
        // including any of zero duration.
        while (current != null)
        {
            if (timer.Exceed(current.time + current.duration))
            {
                Advance();
            }
            else
            {
                break;
            }
        }
    }

    void ResumeGame()
    {
        if (!end)
            return;

        SceneManager.LoadScene("Start");
    }

    void ResetAction()
    {
        pendingActionList.Clear();
        foreach (var action in actions)
        {
            // Each action starts where the ones before it end: durations 1 and 2 give times 0 and
            // 1, and the sequence ends once elapsed reaches 3.
            action.time = totalTimer;
            totalTimer += action.duration;
            pendingActionList.Add(action);
        }
        pendingActionList.Sort((lhs, rhs) => lhs.time.CompareTo(rhs.time));
        current = null;
        Advance();
    }

    void Advance()
    {
        // On the first call current is null, so nothing is removed.
        pendingActionList.Remove(current);
        current = GetCurrentAction();
        if (current == null)
        {
            OnEnd();
            return;
        }
        ExecuteAction(current);
    }

    void OnEnd()
    {
        if (enableDebug)
        {
            Debug.LogFormat("OnEnd, elapsed={0}", timer.Elapsed);
        }
        end = true;
        ResumeGame();
    }

    Action GetCurrentAction()
    {
        if (pendingActionList.Count == 0)
        {
            return null;
        }
        return pendingActionList[0];
    }

    void ExecuteAction(Action action)
    {
        switch (action.function)
        {
            case Function.ChangeMenu:
                ScreenManagerEx.Instance.PushState(action.stringValue);
                break;
            default:
                Debug.LogErrorFormat("Unhandled function {0}", action.function);
                break;
        }

        if (enableDebug)
        {
            Debug.LogFormat("Execute action={0}, value={1}, elapsed={2}", action.function, action.stringValue, timer.Elapsed);
        }
    }
}
