/*
 * Weighted random draw tables for gacha boxes. GachaboxConfig and the two entry classes are
 * configuration rows. Gachabox and AdsGachabox take a list of entries, write each entry's running
 * weight sum into its TotalWeight and keep the overall total. DrawNormalItem then maps a
 * caller-supplied number onto an entry using those sums, so the caller should pick a number from 0
 * to TotalWeight minus one. ItemReferenceData is a value-equality key built from an item type and
 * an ID.
 */
using Gravity.ExcelSerializer;
using System;
using System.Collections.Generic;

namespace Gravity.Farm
{
    public class GachaboxConfig  
    {
        /// <summary>
        /// 抽奖类型
        /// </summary>
        [DisplayName("抽奖类型")]
        public GachaboxType Type;

        /// <summary>
        /// 单次花费
        /// </summary>
        [DisplayName("单次花费")]
        public Payment OncePrice;

        /// <summary>
        /// 多次花费
        /// </summary>
        [DisplayName("多次花费")]
        public Payment MultiplePrice;

        /// <summary>
        /// 连抽计数
        /// </summary>
        [DisplayName("连抽计数")]
        public int MultipleCount;

        /// <summary>
        /// 必中抽奖累计次数
        /// </summary>
        [DisplayName("必中抽奖累计次数")]
        public int SpecialCount;

        /// <summary>
        /// 免费抽奖间隔
        /// </summary>
        [DisplayName("免费抽奖间隔")]
        public TimeSpan FreeInterval;

        /// <summary>
        /// 固定产出
        /// </summary>
        [DisplayName("固定产出")]
        public Reward FixedReward;
    }

    /// <summary>
    /// One row of a normal draw table. TotalWeight is not configured; the Gachabox constructor
    /// writes it as the sum of this weight and all earlier weights.
    /// </summary>
    public class GachaboxEntry
    {
        /// <summary>
        /// 抽取权重
        /// </summary>
        [DisplayName("抽奖权重")]
        public int Weight;

        /// <summary>
        /// 道具类型
        /// </summary>
        public ItemType ItemType;

        /// <summary>
        /// 道具ID
        /// </summary>
        public string ItemID;

        /// <summary>
        /// 道具数量
        /// </summary>
        public int Amount;
        
        /// <summary>
        /// 累计权重
        /// </summary>
        internal int TotalWeight;
    }

    #region 广告商店
    /// <summary>
    /// Has the same draw-row shape as GachaboxEntry plus ad-shop fields. Its TotalWeight is written
    /// by the AdsGachabox constructor.
    /// </summary>
    public class AdGachaboxEntry
    {
        /// <summary>
        /// 抽取权重
        /// </summary>
        [DisplayName("抽奖权重")]
        public int Weight;

        /// <summary>
        /// 道具类型
        /// </summary>
        public ItemType ItemType;

        /// <summary>
        /// 道具ID
        /// </summary>
        public string ItemID;

        /// <summary>
        /// 道具数量
        /// </summary>
        public int Amount;

        /// <summary>
        /// 获得商店项目索引
        /// </summary>
        public int GachaboxItemIndex;

        /// <summary>
        /// 广告是否可展现
        /// </summary>
        public bool IsNeedShowAd;

        /// <summary>
        /// 累计权重
        /// </summary>
        internal int TotalWeight;
    }

    public class AdsGachabox
    {
        public List<AdGachaboxEntry> EntryList
        {
            get { return entryList; }
        }

        public int TotalWeight
        {
            get { return totalWeight; }
        }

        private List<AdGachaboxEntry> entryList;
        private int totalWeight;

        /// <summary>
        /// Keeps the passed list itself and writes into its entries, so giving the same entry
        /// objects to another box overwrites their TotalWeight with that box's sums.
        /// </summary>
        public AdsGachabox(List<AdGachaboxEntry> list)
        {
            entryList = list;
            totalWeight = 0;
            foreach (AdGachaboxEntry entry in entryList)
            {
                totalWeight += entry.Weight;
                entry.TotalWeight = totalWeight;
            }
        }

        /// <summary>
        /// Same lookup as Gachabox.DrawNormalItem over the ad entries; returns null when frequency
        /// is not below TotalWeight.
        /// </summary>
        public AdGachaboxEntry DrawNormalItem(int frequency)
        {
            foreach (AdGachaboxEntry entry in entryList)
            {
                if (frequency < entry.TotalWeight)
                {
                    return entry;
                }
            }

            return null;
        }
    }

    #endregion

    public class Gachabox  
    {
        public List<GachaboxEntry> EntryList
        {
            get { return entryList; }
        }

        public GachaboxConfig Config
        {
            get { return config; }
        }

        public int TotalWeight
        {
            get { return totalWeight; }
        }

        private List<GachaboxEntry> entryList;
        private int totalWeight;
        private GachaboxConfig config;

        /// <summary>
        /// Builds running sums in list order: weights 5, 3, 2 give TotalWeight 5, 8, 10 and a box
        /// total of 10. The config is only stored for callers.
        /// </summary>
        public Gachabox(List<GachaboxEntry> list, GachaboxConfig config)
        {
            entryList = list;
            this.config = config;
            totalWeight = 0;
            foreach (GachaboxEntry entry in entryList)
            {
                totalWeight += entry.Weight;
                entry.TotalWeight = totalWeight;
            }
        }

        /// <summary>
        /// Returns the first entry whose running sum exceeds frequency. With sums 5, 8, 10, values
        /// 0 to 4 pick the first entry, 5 to 7 the second, and 8 or 9 the third. A value of 10 or
        /// more, or an empty list, gives null. A zero-weight entry after the first repeats the
        /// previous sum, so it is never picked.
        /// </summary>
        public GachaboxEntry DrawNormalItem(int frequency)
        {
            foreach (GachaboxEntry entry in entryList)
            {
                if (frequency < entry.TotalWeight)
                {
                    return entry;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// 道具的引用
    /// </summary>
    public class ItemReferenceData : IItemData, IEquatable<ItemReferenceData>
    {
        /// <summary>
        /// 道具类型
        /// </summary>
        private ItemType itemType;
        public ItemType ItemType
        {
            get { return itemType; }
        }

        /// <summary>
        /// 道具ID
        /// </summary>
        private string itemID;
        public string ItemID
        {
            get { return itemID; }
        }
        
        /// <summary>
        /// 道具引用初始化
        /// </summary>
        /// <param name="itemType"></param>
        /// <param name="itemID"></param>
        public ItemReferenceData(ItemType itemType, string itemID) 
        {
            this.itemType = itemType;
            this.itemID = itemID;
        }
        /// <summary>
        /// Two references are equal when both ItemType and ItemID match. This instance's ItemID
        /// must be non-null, because Equals is called on it.
        /// </summary>
        public bool Equals(ItemReferenceData other)
        {
            if (other == null)
                return false;

            if (this.itemType.Equals(other.itemType) && this.itemID.Equals(other.itemID))
                return true;
            else
                return false;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            ItemReferenceData itemRef = obj as ItemReferenceData;
            if (itemRef == null)
                return false;
            else
                return Equals(itemRef);
        }

        /// <summary>
        /// Combines the same two fields that Equals compares, so equal references hash alike. It
        /// also needs a non-null ItemID.
        /// </summary>
        public override int GetHashCode()
        {        
            return this.itemType.GetHashCode() ^ this.itemID.GetHashCode();
        }

        public static bool operator == (ItemReferenceData lhs, ItemReferenceData rhs)
        {
            // Casting to object makes these null checks compare references instead of recursing
            // into this operator. object.Equals then returns true only when both sides are null.
            if (lhs as object == null || rhs as object == null)
                return object.Equals(lhs, rhs);

            return lhs.Equals(rhs);
        }
        public static bool operator != (ItemReferenceData lhs, ItemReferenceData rhs)
        {
            if (lhs as object == null || rhs as object == null)
                return !object.Equals(lhs, rhs);

            return !lhs.Equals(rhs);
        }
        public override string ToString ()
        {
            return string.Format("[ItemReferenceData: ItemType={0}, ItemID={1}]", itemType, itemID);
        }
    }
}
