// Stands in for UnityEngine.SceneManagement: scenes are builders registered with EngineHost under a
// name. A load reaches progress 0.9, waits while allowSceneActivation is false, then destroys the
// root objects not kept by DontDestroyOnLoad and runs the builder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        public string name => SceneManager.Name(handle);
        public int buildIndex => SceneManager.names.IndexOf(name);
        public bool isLoaded => handle == SceneManager.activeHandle;
        public bool IsValid() => handle > 0;
        public GameObject[] GetRootGameObjects()
        {
            var h = handle;
            return EngineHost.roots.Select(t => t.gameObject).Where(g => g.sceneHandle == h && !g.keptOnLoad).ToArray();
        }
    }

    public static class SceneManager
    {
        internal static readonly List<string> names = new List<string>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<int, string> loaded = new Dictionary<int, string> { [1] = "" };
        static readonly List<(string name, AsyncOperation op)> pending = new List<(string, AsyncOperation)>();
        internal static int activeHandle = 1;
        static int lastHandle = 1;

        internal static void Register(string name, Action builder)
        {
            if (!names.Contains(name)) names.Add(name);
            builders[name] = builder;
        }

        internal static string Name(int handle) => loaded.TryGetValue(handle, out var n) ? n : null;

        internal static void Reset()
        {
            names.Clear(); builders.Clear(); pending.Clear(); loaded.Clear();
            loaded[1] = "";
            activeHandle = lastHandle = 1;
        }

        public static Scene GetActiveScene() => new Scene(activeHandle);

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
            loaded.Remove(activeHandle);
            activeHandle = ++lastHandle;
            loaded[activeHandle] = name;
            try { builders[name](); }
            catch (Exception e) { EngineHost.Report(e); }
            op.progress = 1f;
            op.isDone = true;
        }
    }
}
