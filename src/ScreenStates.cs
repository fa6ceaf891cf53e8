using System;

/// <summary>
/// Names of the farm's screen states, and shortcuts to register for their events.
/// </summary>
public static class ScreenStates
{
    public const string Game = "Game";
    public const string FarmShop = "FarmShop";
    public const string FishCooking = "FishCooking";

    public static void RegisterStateEvent(string stateName, Action onEnter, Action onExit = null)
    {
        ScreenManagerEx.Instance.RegisterStateEvent(stateName, onEnter, onExit);
    }

    public static void UnregisterStateEvent(string stateName, Action onEnter, Action onExit = null)
    {
        // Looked up without creating one: during shutdown the manager may already be gone.
        var manager = UnityEngine.Object.FindObjectOfType<ScreenManagerEx>();
        if (manager != null)
        {
            manager.UnregisterStateEvent(stateName, onEnter, onExit);
        }
    }
}
