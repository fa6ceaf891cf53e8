using System;
using Lidgren.Network;

namespace Gravity.Farm
{
    /// <summary>
    /// The server's player document: the player message plus what only the server keeps.
    /// </summary>
    public class Player : PlayerMessage
    {
        private DateTime lastLogin;
        public DateTime LastLogin
        {
            get { return lastLogin; }
            set { lastLogin = value; }
        }

        /// <summary>
        /// The fields changed since the previous call, as the client's PlayerMessage reads them.
        /// </summary>
        public NetBuffer GetMessageBuffer()
        {
            var buffer = new NetBuffer();
            Serialize(buffer);
            return buffer;
        }
    }
}
