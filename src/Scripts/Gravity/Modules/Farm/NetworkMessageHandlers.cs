/*
 * Dispatch code looks up a handler with TryGetHandler. A code that was never registered, or that
 * ClearHandler removed, returns false with a null handler.
 */
using System.Collections.Generic;

namespace Gravity.Farm
{
    /// <summary>
    /// Message code to handler table; a later registration of the same code replaces the earlier.
    /// </summary>
    public class NetworkMessageHandlers
    {
        private readonly Dictionary<ushort, NetworkMessageDelegate> handlers = new Dictionary<ushort, NetworkMessageDelegate>();

        public void RegisterHandler(ushort msgType, NetworkMessageDelegate handler)
        {
            handlers[msgType] = handler;
        }

        public void AddHandlers(NetworkMessageHandlers other)
        {
            foreach (var entry in other.handlers)
            {
                // Each entry copied from other overwrites any handler this table already has for
                // the same code. Other is left unchanged.
                handlers[entry.Key] = entry.Value;
            }
        }

        public void ClearHandler()
        {
            handlers.Clear();
        }

        public bool TryGetHandler(ushort msgType, out NetworkMessageDelegate handler)
        {
            return handlers.TryGetValue(msgType, out handler);
        }
    }
}
