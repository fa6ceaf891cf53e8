using Gravity.ExcelSerializer;

namespace Gravity.Farm
{
    /// <summary>
    /// 货币道具
    /// </summary>
    public class CurrencyItemData : IItemData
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
        /// 货币类型
        /// </summary>
        [DisplayName("货币类型")]
        public CurrencyType CurrencyType;

        /// <summary>
        /// 数量
        /// </summary>
        [DisplayName("货币数量")]
        public int Amount;

        /// <summary>
        /// 额外赠送
        /// </summary>
        [DisplayName("额外赠送(填ItemID)")]
        public string Extra;

        /// <summary>
        /// 图标名称
        /// </summary>
        [DisplayName("图标名")]
        public string IconName;

        /// <summary>
        /// 名称
        /// </summary>
        [DisplayName("物品名")]
        public string Name;

        /// <summary>
        /// 描述
        /// </summary>
        [DisplayName("描述")]
        public string Description;
    }

    /// <summary>
    /// 支付类型
    /// </summary>
    public class Payment
    {
        /// <summary>
        /// 货币类型
        /// </summary>
        public CurrencyType Currency;

        /// <summary>
        /// 价格
        /// </summary>
        public int Price;
    }

    /// <summary>
    /// 支付类型
    /// </summary>
    public class FloatPayment
    {
        /// <summary>
        /// 货币类型
        /// </summary>
        public CurrencyType Currency;

        /// <summary>
        /// 价格
        /// </summary>
        public float Price;
    }
}
