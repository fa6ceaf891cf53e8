// Stands in for UnityEngine.SceneManagement: scenes are builders registered with EngineHost under a
// name. A load reaches progress 0.9, waits while allowSceneActivation is false, then destroys the
// root objects not kept by DontDestroyOnLoad and runs the builder.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(string name, AsyncOperation op)> pending = new List<(string, AsyncOperation)>();
        static string activeName = "";

        internal static void Register(string name, Action builder) => builders[name] = builder;

        internal static void Reset()
        {
            builders.Clear(); pending.Clear();
            activeName = "";
        }

        public static Scene GetActiveScene() => new Scene(activeName);

        public static void LoadScene(string sceneName) => Queue(sceneName, true);

        public static AsyncOperation LoadSceneAsync(string sceneName) => Queue(sceneName, false);

        static AsyncOperation Queue(string sceneName, bool sync)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            if (sync) op.progress = 0.9f;
            pending.Add((sceneName, op));
            return op;
        }

        // Called at the start of each frame: the first pending load moves on by one step.
        internal static void Process()
        {
            if (pending.Count == 0) return;
            var (name, op) = pending[0];
            if (op.progress < 0.9f) { op.progress = Math.Min(0.9f, op.progress + 0.3f); return; }
            if (!op.allowSceneActivation) return;
            pending.RemoveAt(0);
            foreach (var t in EngineHost.roots.ToArray())
                if (!t.gameObject.keptOnLoad) EngineHost.DestroyNow(t.gameObject);
            activeName = name;
            try { builders[name](); }
            catch (Exception e) { EngineHost.Report(e); }
            op.progress = 1f;
            op.isDone = true;
        }
    }
}
