using System;

namespace Gravity.Farm
{
    /// <summary>
    /// The server's player document: the player message plus what only the server keeps.
    /// </summary>
    public class Player : PlayerMessage
    {
        public DateTime LastLogin { get; set; }
    }
}
