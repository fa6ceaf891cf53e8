/*
 * Result codes of inventory purchases, with Success as 0 and each failure its own number.
 */
namespace Gravity.Farm
{
    public enum InventoryResult
    {
        Success = 0,
        PurchaseFailed = 1,
        InvalidItemType = 2,
        InvalidItemID = 3,
        AlreadyBought = 4,
        NotEnoughGold = 5,
        NotEnoughRuble = 6,
    }
}
