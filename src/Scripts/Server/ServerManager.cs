using UnityEngine;

namespace Gravity.Farm
{
    /// <summary>
    /// Keeps the in-client server running across scenes: pumps it every frame and shuts it down
    /// when the application quits.
    /// </summary>
    public class ServerManager : MonoBehaviour
    {
        private IServer server;

        public static ServerManager Create(IServer server)
        {
            var go = new GameObject("ServerManager");
            DontDestroyOnLoad(go);
            var manager = go.AddComponent<ServerManager>();
            manager.server = server;
            return manager;
        }

        void Update()
        {
            server.Update();
        }

        void OnApplicationQuit()
        {
            server.Shutdown();
        }
    }
}
