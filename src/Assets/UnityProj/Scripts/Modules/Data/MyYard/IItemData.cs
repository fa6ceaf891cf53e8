namespace Gravity.Farm
{
    /// <summary>
    /// An item row or reference: which table (ItemType) and which row in it (ItemID).
    /// </summary>
    public interface IItemData
    {
        ItemType ItemType { get; }
        string ItemID { get; }
    }
}
