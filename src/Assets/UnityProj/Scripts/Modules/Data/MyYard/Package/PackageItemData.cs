using Gravity.ExcelSerializer;
using System;
using System.Collections.Generic;

namespace Gravity.Farm
{
    /// <summary>
    /// 礼包道具
    /// </summary>
    public class PackageItemData : IItemData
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
        [DisplayName("分类")]
        public PackageCategoryFlag ItemCategory;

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

        /// <summary>
        /// 是否可重复购买
        /// </summary>
        [DisplayName("是否可重复购买")]
        public bool IsRepeatBuy;

        /// <summary>
        /// 是否需要有效期
        /// </summary>
        [DisplayName("是否使用有效期")]
        public bool EnablePeriod;

        /// <summary>
        /// 有效期
        /// </summary>
        [DisplayName("有效期")]
        public ValidityPeriod Period;

        /// <summary>
        /// 物品内含的数据
        /// </summary>
        public List<Reward> Data;
    
        /// <summary>
        /// 有效期
        /// </summary>
        public class ValidityPeriod
        {
            /// <summary>
            /// 开始日期
            /// </summary>
            public DateTime StartDate;

            /// <summary>
            /// 结束日期
            /// </summary>
            public DateTime EndDate;
        }
    }
}
