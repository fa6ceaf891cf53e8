/*
 * Holds the inventory singleton: CreateInstance makes an empty InventoryMessage and subscribes to
 * ClientService's inventory pushes, each of which deserializes into that same object;
 * ClearInstance unsubscribes and sets it to null.
 */
using Lidgren.Network;

namespace Gravity.Farm
{
    /// <summary>
    /// The client's copy of the inventory, kept up to date from the server's inventory pushes.
    /// </summary>
    public class BagManager
    {
        public static BagManager Instance
        {
            get { return Nested.instance; }
        }

        public InventoryMessage InventoryMsg { get; private set; }

        public void CreateInstance()
        {
            InventoryMsg = new InventoryMessage();
            // Removing the handler first means calling CreateInstance twice still leaves exactly
            // one subscription.
            ClientService.Instance.PushInventoryDataEvent -= OnPushInventoryData;
            ClientService.Instance.PushInventoryDataEvent += OnPushInventoryData;
        }

        public void ClearInstance()
        {
            ClientService.Instance.PushInventoryDataEvent -= OnPushInventoryData;
            InventoryMsg = null;
        }

        private void OnPushInventoryData(NetBuffer buffer)
        {
            InventoryMsg.Deserialize(buffer);
        }

        /// <summary>
        /// The empty static constructor makes the runtime create the instance only on the first
        /// read of Instance.
        /// </summary>
        private class Nested
        {
            static Nested() { }
            internal static readonly BagManager instance = new BagManager();
        }
    }
}
