namespace Gravity.Farm
{
    /// <summary>
    /// The server's inventory document.
    /// </summary>
    public class Inventory : InventoryMessageEx
    {
        /// <summary>
        /// The skin's entry, or null when the inventory does not hold it.
        /// </summary>
        public SkinState GetSkinState(string skinID)
        {
            SkinState skinState;
            if (skinID == null || !SkinItems.TryGetValue(skinID, out skinState))
            {
                return null;
            }
            return skinState;
        }
    }
}
