/*
 * Holds one StateMessage that each state push from ClientService.Instance is deserialized into.
 * CreateInstance makes a fresh message and subscribes to the pushes; ClearInstance unsubscribes
 * and drops the message.
 */
using Lidgren.Network;

namespace Gravity.Farm
{
    /// <summary>
    /// The client's copy of the game state, kept up to date from the server's state pushes.
    /// </summary>
    public class GameStateManager
    {
        public static GameStateManager Instance
        {
            get { return Nested.instance; }
        }

        public StateMessage StateMsg { get; private set; }

        public void CreateInstance()
        {
            StateMsg = new StateMessage();
            // Removing before adding keeps a single subscription when CreateInstance is called
            // more than once.
            ClientService.Instance.PushStateDataEvent -= OnPushStateData;
            ClientService.Instance.PushStateDataEvent += OnPushStateData;
        }

        public void ClearInstance()
        {
            ClientService.Instance.PushStateDataEvent -= OnPushStateData;
            StateMsg = null;
        }

        private void OnPushStateData(NetBuffer buffer)
        {
            // Each push overwrites the same StateMsg object instead of making a new one.
            StateMsg.Deserialize(buffer);
        }

        /// <summary>
        /// The static constructor keeps the singleton from being created until Instance is first
        /// read.
        /// </summary>
        private class Nested
        {
            static Nested() { }
            internal static readonly GameStateManager instance = new GameStateManager();
        }
    }
}
