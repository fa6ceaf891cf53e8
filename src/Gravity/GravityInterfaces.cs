/*
 * Core contracts for column reads, logging, dirty marking and Lidgren network messages.
 */
using System;
using Lidgren.Network;

namespace Gravity
{
    public interface IDataColumn<T>
    {
        T GetValue(long row);
    }

    public interface ILogger
    {
        void Trace(string format, params object[] args);
        void Info(string format, params object[] args);
        void Debug(string format, params object[] args);
        void Warn(string format, params object[] args);
        void Error(string format, params object[] args);
        void Fatal(string format, params object[] args);
        void Error(Exception ex);
        void Fatal(Exception ex);
    }

    public interface IMarkable
    {
        int DirtyFlags { get; set; }
    }

    public interface IMessage
    {
        /// <summary>
        /// Serialize and Deserialize must handle the same fields in the same order, because a
        /// NetBuffer is read back sequentially exactly as it was written.
        /// </summary>
        void Deserialize(NetBuffer buffer);
        void Serialize(NetBuffer buffer);
    }

    public interface INetworkObject
    {
        int InstanceID { get; set; }
    }

    /// <summary>
    /// Handler signature for a received Lidgren NetIncomingMessage.
    /// </summary>
    public delegate void NetworkMessageDelegate(NetIncomingMessage netMsg);
}
