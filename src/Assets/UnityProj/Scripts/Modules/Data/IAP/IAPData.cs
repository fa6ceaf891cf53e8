namespace Gravity.Farm
{
    /// <summary>
    /// IAPs的数据
    /// </summary>
    public class IAPData  
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string ID;

        /// <summary>
        /// 商品指向的物品
        /// </summary>
        public ItemReferenceData Item;
    }
}
