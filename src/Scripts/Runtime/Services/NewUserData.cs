namespace Gravity.Farm
{
    /// <summary>
    /// The documents a new save starts from (data table Local/NewUserData).
    /// </summary>
    public class NewUserData
    {
        public Version version;
        public Player player;
        public Inventory inventory;
        public State state;
    }
}
