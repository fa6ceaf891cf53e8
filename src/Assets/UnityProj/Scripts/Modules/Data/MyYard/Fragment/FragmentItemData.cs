using Gravity.ExcelSerializer;

namespace Gravity.Farm
{
    /// <summary>
    /// 碎片道具
    /// </summary>
    public class FragmentItemData : IItemData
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
        /// 图标名称
        /// </summary>
        [DisplayName("图标名")]
        public string IconName;

        /// <summary>
        /// 名字
        /// </summary>
        [DisplayName("收集物名称")]
        public string Name;

        /// <summary>
        /// 描述
        /// </summary>
        [DisplayName("收集物描述")]
        public string Description;

        /// <summary>
        /// 解锁描述
        /// </summary>
        [DisplayName("解锁描述")]
        public string UnlockDesc;
    }
}
