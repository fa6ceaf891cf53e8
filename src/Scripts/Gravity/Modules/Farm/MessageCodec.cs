using Lidgren.Network;

namespace Gravity.Farm
{
    /// <summary>
    /// Last step before a request is sent. Messages travel as written, so the receiving side has
    /// nothing to undo.
    /// </summary>
    public class MessageCodec
    {
        public MessageCodec(NetClient client)
        {
        }

        public void EncodeMessage(NetOutgoingMessage msg)
        {
        }
    }
}
