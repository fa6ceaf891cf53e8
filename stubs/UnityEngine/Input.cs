// Stands in for UnityEngine.Input, KeyCode and the IMGUI calls (GUI, GUILayout). Key states and button
// presses come from EngineHost; what OnGUI draws is recorded in EngineHost.GuiText.
namespace UnityEngine
{
    /// <summary>
    /// Only Escape is defined here; Unity's KeyCode has many more keys.
    /// </summary>
    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => EngineHost.keys.Contains(key) && !EngineHost.keysLastFrame.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !EngineHost.keys.Contains(key) && EngineHost.keysLastFrame.Contains(key);
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        /// <summary>
        /// Does nothing here, whereas Unity lets the user drag the window.
        /// </summary>
        public static void DragWindow() { }
    }

    public static class GUILayout
    {
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            EngineHost.RecordGui(text);
            func(id);
            return screenRect;
        }
        public static void Label(string text, params GUILayoutOption[] options) => EngineHost.RecordGui(text);
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            EngineHost.RecordGui(text);
            return EngineHost.ConsumePress(text);
        }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
    }
}
