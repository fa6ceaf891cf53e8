// Not a Unity type: the host that plays the engine's part for the stand-in. It runs frames in Unity's
// order, keeps the live objects, loads registered scenes, and holds the input, network and GUI state
// that a device would give.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroys = new List<Object>();
        internal static int suspend;
        static bool inFrame, quitDone;
        static float fixedAccumulator;

        /// <summary>Seconds per frame; Time advances by exactly this much every frame.</summary>
        public static float FrameTime = 0.02f;
        /// <summary>Set by Application.Quit; RunFrames and RunUntil stop on it.</summary>
        public static bool QuitRequested { get; private set; }
        /// <summary>The repository's root folder, under which the default data folders lie.</summary>
        public static string RepoRoot => Settings.Repo;
        /// <summary>Exceptions thrown by scripts (messages, coroutines, scene builders); they are also logged.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>What Debug.LogError/LogException wrote since the last Reset.</summary>
        public static readonly List<string> Errors = new List<string>();

        internal static NetworkReachability reachability = DefaultReachability();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysLastFrame = new HashSet<KeyCode>();
        static readonly HashSet<string> pressedButtons = new HashSet<string>();
        static List<string> guiText = new List<string>(), guiDrawing;

        public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
        public static void SetInternetReachability(NetworkReachability value) => reachability = value;
        /// <summary>The next OnGUI pass answers true to a GUILayout.Button with this label.</summary>
        public static void PressButton(string label) => pressedButtons.Add(label);
        /// <summary>Labels, buttons and window titles drawn by the last OnGUI pass, in order.</summary>
        public static IReadOnlyList<string> GuiText => guiText;
        /// <summary>Sends OnApplicationPause(paused) to every active behaviour, as the device does.</summary>
        public static void SetApplicationPaused(bool paused) { foreach (var b in Behaviours()) b.Send("OnApplicationPause", paused); }

        /// <summary>Runs the scene's builder when the scene is activated (as Unity loads a scene file).</summary>
        public static void RegisterScene(string name, Action builder) => SceneManager.Register(name, builder);

        static NetworkReachability DefaultReachability()
        {
            try { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
            catch (Exception) { return NetworkReachability.NotReachable; }
        }

        /// <summary>Destroys every object and clears time, scenes, input, GUI and quit state.</summary>
        public static void Reset()
        {
            foreach (var t in roots.ToArray()) DestroyNow(t.gameObject);
            objects.Clear(); roots.Clear(); coroutines.Clear(); destroys.Clear();
            suspend = 0; inFrame = false; quitDone = false; QuitRequested = false; fixedAccumulator = 0;
            Time.Reset();
            SceneManager.Reset();
            keys.Clear(); keysLastFrame.Clear(); pressedButtons.Clear(); guiText = new List<string>();
            reachability = DefaultReachability();
            Exceptions.Clear(); Errors.Clear();
            PlayerPrefs.Unload();
            Resources.Unload();
            Random.InitState(0);
        }

        public static void RunFrames(int n) { for (int i = 0; i < n && !QuitRequested; i++) RunFrame(); }

        /// <summary>Runs frames until the condition holds (true), or maxFrames ran or the game quit (false).</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !QuitRequested; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        public static void RunFrame()
        {
            inFrame = true;
            try
            {
                Time.Advance(FrameTime);
                SceneManager.Process();
                foreach (var b in Behaviours())
                    if (!b.started && b.isActiveAndEnabled) { b.started = true; b.Send("Start"); }
                for (fixedAccumulator += FrameTime * Time.timeScale; fixedAccumulator >= Time.fixedDeltaTime - 1e-6f; fixedAccumulator -= Time.fixedDeltaTime)
                {
                    Time.inFixedUpdate = true;
                    Each("FixedUpdate");
                    Time.inFixedUpdate = false;
                }
                Each("Update");
                ResumeCoroutines(false);
                Each("LateUpdate");
                guiDrawing = new List<string>();
                Each("OnGUI");
                guiText = guiDrawing;
                guiDrawing = null;
                pressedButtons.Clear();
                ResumeCoroutines(true);
                keysLastFrame.Clear();
                keysLastFrame.UnionWith(keys);
                var due = destroys.ToArray();
                destroys.Clear();
                foreach (var d in due) DestroyNow(d);
            }
            finally { inFrame = false; }
            if (QuitRequested) FinishQuit();
        }

        static IEnumerable<Behaviour> Behaviours() =>
            objects.ToArray().Where(go => go.applied).SelectMany(go => go.components.ToArray()).OfType<Behaviour>().ToArray();

        static void Each(string message)
        {
            foreach (var b in Behaviours())
                if (b.started && b.isActiveAndEnabled) b.Send(message);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed) { coroutines.Remove(c); continue; }
                if (c.AtEndOfFrame == endOfFrame && c.Ready) c.Step();
            }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            roots.Add(go.transform);
        }

        internal static void ScheduleDestroy(Object obj) => destroys.Add(obj);

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case Transform t: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return;
                case Component c: c.Dispose(); c.gameObject.components.Remove(c); return;
                case GameObject go:
                    var all = new List<GameObject>();
                    Subtree(go, all);
                    foreach (var g in all) { foreach (var c in g.components.ToArray()) c.Deactivate(); g.applied = false; }
                    foreach (var g in all) foreach (var c in g.components.ToArray()) c.Dispose(false);
                    go.transform.Siblings().Remove(go.transform);
                    foreach (var g in all) { foreach (var c in g.components) c.destroyed = true; g.destroyed = true; objects.Remove(g); }
                    return;
                default: obj.destroyed = true; return;
            }
        }

        static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var c in go.transform.children.ToArray()) Subtree(c.gameObject, into);
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void RecordGui(string text) => guiDrawing?.Add(text);
        internal static bool ConsumePress(string label) => guiDrawing != null && pressedButtons.Remove(label);

        // Unity quits at the end of the frame: OnApplicationQuit, then every object is destroyed.
        internal static void RequestQuit()
        {
            QuitRequested = true;
            if (!inFrame) FinishQuit();
        }

        static void FinishQuit()
        {
            if (quitDone) return;
            quitDone = true;
            foreach (var b in Behaviours()) b.Send("OnApplicationQuit");
            PlayerPrefs.Save();
            foreach (var t in roots.ToArray()) DestroyNow(t.gameObject);
        }
    }
}
