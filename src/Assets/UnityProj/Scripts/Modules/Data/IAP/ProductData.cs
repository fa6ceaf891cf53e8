using Gravity.ExcelSerializer;

namespace Gravity.Farm
{

    /// <summary>
    /// 商品对象的分类引用
    /// </summary>
    public class ProductDataRef
    {
        /// <summary>
        /// 可通过商品索引的分类枚举。  这个枚举是代表 对应  来源s
        /// </summary>
        public enum Category
        {
            /// <summary>
            /// 商店物品
            /// </summary>
            ShopItem,

            /// <summary>
            /// 头像相关的物品
            /// </summary>
            Avatar
        }

        public Category category;
        public string itemID;
    }

    /// <summary>
    /// 产品的数据
    /// </summary>
    public class ProductData 
    {
        /// <summary>
        /// 产品的ID
        /// </summary>
        public string productID;

        /// <summary>
        /// 产品之后显示的名字   
        /// </summary>
        public string productName;

        /// <summary>
        /// 在苹果商店中注册的ID
        /// </summary>
        public string appleAppStoreID;

        /// <summary>
        /// 在谷歌商店中注册的ID
        /// </summary>
        public string googlePlayID;
       
        /// <summary>
        /// 引用对象（配置可以从哪获取这个商品，如商店 头像等地方）
        /// </summary>
        [DisplayName("物品引用")]
        public ProductDataRef itemRef;
        /// <summary>
        /// 商品备注
        /// </summary>
        [DisplayName("商品备注")]
        public string comment;

        /// <summary>
        /// 默认的价格
        /// </summary>
        [DisplayName("默认价格")]
        public decimal defaultPrice;

        /// <summary>
        /// VIGamePay verification code, we may have multiple code in one product (multiple payment channel).
        /// </summary>
        public int VIGamePayCode;
    }
}
