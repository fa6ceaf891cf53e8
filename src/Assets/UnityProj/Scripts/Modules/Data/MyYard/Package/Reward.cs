/*
 * Describes a grant of Amount units of the item named by ItemType and ItemID. GetItemRef packs
 * that pair into a new ItemReferenceData, and the last constructor unpacks one, so the two forms
 * convert both ways.
 */
namespace Gravity.Farm
{
    public class Reward
    {
        public ItemType ItemType;
        public string ItemID;
        public int Amount;

        public ItemReferenceData GetItemRef()
        {
            return new ItemReferenceData(this.ItemType, this.ItemID);
        }

        public Reward()
        {

        }

        public Reward(ItemType itemType, string itemID, int amount)
        {
            this.ItemType = itemType;
            this.ItemID = itemID;
            this.Amount = amount;
        }

        public Reward(ItemReferenceData itemRef, int amount)
        {
            this.ItemType = itemRef.ItemType;
            this.ItemID = itemRef.ItemID;
            this.Amount = amount;
        }
    }
}
