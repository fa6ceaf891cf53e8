using Gravity.ExcelSerializer;

namespace Gravity.Farm
{
    /// <summary>
    /// 一次性道具
    /// </summary>
    public class SpecialItemData : IItemData
    {
        /// <summary>
        /// 道具类型
        /// </summary>
        public ItemType ItemType { get; set; }

        /// <summary>
        /// 道具ID
        /// </summary>
        public string ItemID { get; set; }

        /// <summary>
        /// 分类
        /// </summary>
        public Category ItemCategory;

        /// <summary>
        /// 图标名称
        /// </summary>
        public string IconName;

        /// <summary>
        /// 名字
        /// </summary>
        [DisplayName("名字")]
        public string Name;

        /// <summary>
        /// 背包描述
        /// </summary>
        [DisplayName("背包描述")]
        public string BagDescription;

        /// <summary>
        /// 描述
        /// </summary>
        [DisplayName("描述")]
        public string Description;

        /// <summary>
        /// 附加信息
        /// </summary>
        [DisplayName("附加信息")]
        public ExtraValue ExtraInfo;

        public enum Category
        {
            None,
            LastAvatar
        }
    }

    public class ExtraValue
    {
        public int IntValue;
        public float FloatValue;
    }
}
