using Lidgren.Network;

namespace Gravity.Farm
{
    /// <summary>
    /// Last step before a request is sent. Messages travel as written, so the receiving side has
    /// nothing to undo.
    /// </summary>
    public class MessageCodec
    {
        private NetClient client;

        public MessageCodec(NetClient client)
        {
            this.client = client;
        }

        public void EncodeMessage(NetOutgoingMessage msg)
        {
        }
    }
}
