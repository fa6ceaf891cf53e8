using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the game's message boxes by name. A box view registers under its name; Open records the
/// arguments, marks the box open and shows its view; Answer passes the player's choice to the
/// box's resultCallback; Close hides it again. Lives in the boot scene and across scene loads.
/// </summary>
public class MessageBoxManager : MonoBehaviour
{
    public class MessageBoxArgs
    {
        public string titleText;
        public string messageText;
        public string yesText;
        public string noText;
        public Action<MessageBoxResult> resultCallback;
    }

    private static MessageBoxManager instance;
    public static MessageBoxManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<MessageBoxManager>();
                if (instance == null)
                {
                    instance = new GameObject("MessageBoxManager").AddComponent<MessageBoxManager>();
                }
            }
            return instance;
        }
    }

    private readonly Dictionary<string, GameObject> views = new Dictionary<string, GameObject>();
    private readonly Dictionary<string, MessageBoxArgs> openBoxes = new Dictionary<string, MessageBoxArgs>();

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

    /// <summary>
    /// Registers the view shown while the box of that name is open.
    /// </summary>
    public void Register(string name, GameObject view)
    {
        views[name] = view;
        if (view)
        {
            view.SetActive(openBoxes.ContainsKey(name));
        }
    }

    public void Open(string name, MessageBoxArgs args = null)
    {
        openBoxes[name] = args ?? new MessageBoxArgs();
        SetViewActive(name, true);
    }

    /// <summary>
    /// Boxes here have no closing animation, so an immediate close and a normal one are the same.
    /// </summary>
    public void Close(string name, bool immediate = false)
    {
        openBoxes.Remove(name);
        SetViewActive(name, false);
    }

    public bool IsOpen(string name)
    {
        return openBoxes.ContainsKey(name);
    }

    public MessageBoxArgs GetArgs(string name)
    {
        MessageBoxArgs args;
        openBoxes.TryGetValue(name, out args);
        return args;
    }

    /// <summary>
    /// The player's choice on an open box; the callback decides whether the box closes.
    /// </summary>
    public void Answer(string name, MessageBoxResult result)
    {
        var args = GetArgs(name);
        if (args != null && args.resultCallback != null)
        {
            args.resultCallback(result);
        }
    }

    private void SetViewActive(string name, bool active)
    {
        GameObject view;
        if (views.TryGetValue(name, out view) && view)
        {
            view.SetActive(active);
        }
    }
}
