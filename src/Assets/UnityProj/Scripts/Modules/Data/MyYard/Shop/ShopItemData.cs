/*
 * A shop row that points at an item through ItemRef and carries a decimal DefaultPrice. Two
 * internal views of that price are derived on every read.
 */
using Gravity.ExcelSerializer;
using System;
using UnityEngine;

namespace Gravity.Farm
{
    /// <summary>
    /// 商店道具
    /// </summary>
    public class ShopItemData  
    {
        /// <summary>
        /// 商品分类
        /// </summary>
        [DisplayName("商品分类")]
        public ItemType Category;

        /// <summary>
        /// 类型
        /// </summary>
        [DisplayName("类型")]
        public ShopType Type;

        /// <summary>
        /// 获取的货币类型
        /// </summary>
        [DisplayName("货币类型")]
        public CurrencyType Currency;

        /// <summary>
        /// 默认售价
        /// </summary>
        [DisplayName("默认售价($)")]
        public decimal DefaultPrice;

        /// <summary>
        /// 商品引用实体
        /// </summary>
        [DisplayName("物品引用")]
        public ItemReferenceData ItemRef;

        /// <summary>
        /// 商品ID
        /// </summary>
        public string ProductID;

        /// <summary>
        /// 商品价格
        /// </summary>
        internal int IntPrice
        {
            get
            {
                // Casts toward zero, so 4.99 gives 4.
                return (int)DefaultPrice;
            }
        }

        /// <summary>
        /// 商品价格文本描述
        /// </summary>
        internal string PriceDesc
        {
            get
            {
                // CNY prices keep two decimals, so 6.5 shows as 6.50. Other currencies round to a
                // whole number, so 4.99 shows as 5 while IntPrice gives 4. Both use the current
                // culture's formatting.
                if (Currency == CurrencyType.CNY)
                {
                    return DefaultPrice.ToString("0.00");
                }
                else
                {
                    return DefaultPrice.ToString("0");
                }
            }
        }
    }
}
