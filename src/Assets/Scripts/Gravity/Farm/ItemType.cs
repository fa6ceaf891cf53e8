/*
 * Kinds of item, which IItemData pairs with an ItemID; None is 0 and so the default.
 */
namespace Gravity.Farm
{
    public enum ItemType
    {
        None = 0,
        Currency = 1,
        Package = 2,
        Fragment = 3,
        SpecialItem = 4,
        Character = 5,
    }
}
