using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the stack of screen states (menus and panels). Pushing a state already on the stack
/// returns to it; the state left gets its exit event and the state shown its enter event. Lives
/// in the boot scene and across scene loads.
/// </summary>
public class ScreenManagerEx : MonoBehaviour
{
    /// <summary>
    /// A saved screen state kept outside the manager across scene changes.
    /// </summary>
    public class StateMemento
    {
    }

    private static ScreenManagerEx instance;
    public static ScreenManagerEx Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ScreenManagerEx>();
                if (instance == null)
                {
                    instance = new GameObject("ScreenManagerEx").AddComponent<ScreenManagerEx>();
                }
            }
            return instance;
        }
    }

    private readonly List<string> stateStack = new List<string>();
    private readonly Dictionary<string, Action> enterEvents = new Dictionary<string, Action>();
    private readonly Dictionary<string, Action> exitEvents = new Dictionary<string, Action>();

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void PushState(string stateName)
    {
        var current = GetPeekStateName();
        if (current == stateName)
        {
            return;
        }

        int index = stateStack.IndexOf(stateName);
        if (index >= 0)
        {
            stateStack.RemoveRange(index + 1, stateStack.Count - index - 1);
        }
        else
        {
            stateStack.Add(stateName);
        }

        if (current != null)
        {
            Raise(exitEvents, current);
        }
        Raise(enterEvents, stateName);
    }

    /// <summary>
    /// The state on top of the stack, or null when none was pushed.
    /// </summary>
    public string GetPeekStateName()
    {
        return stateStack.Count > 0 ? stateStack[stateStack.Count - 1] : null;
    }

    public void RegisterStateEvent(string stateName, Action onEnter, Action onExit)
    {
        Add(enterEvents, stateName, onEnter);
        Add(exitEvents, stateName, onExit);
    }

    public void UnregisterStateEvent(string stateName, Action onEnter, Action onExit)
    {
        Remove(enterEvents, stateName, onEnter);
        Remove(exitEvents, stateName, onExit);
    }

    private static void Add(Dictionary<string, Action> events, string stateName, Action action)
    {
        Action current;
        events.TryGetValue(stateName, out current);
        events[stateName] = current + action;
    }

    private static void Remove(Dictionary<string, Action> events, string stateName, Action action)
    {
        Action current;
        if (events.TryGetValue(stateName, out current))
        {
            events[stateName] = current - action;
        }
    }

    private static void Raise(Dictionary<string, Action> events, string stateName)
    {
        Action action;
        if (events.TryGetValue(stateName, out action) && action != null)
        {
            action();
        }
    }
}
