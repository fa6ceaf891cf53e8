using Gravity.ExcelSerializer;
using System;
using System.Collections.Generic;

namespace Gravity.Farm
{
    /// <summary>
    /// 广告道具
    /// </summary>
    public class AdvertisementItem  
    {
        /// <summary>
        /// 物品ID
        /// </summary>
        public string ItemID;

        /// <summary>
        /// 广告类型：中插，激励
        /// </summary>
        public AdCategory Category;

        /// <summary>
        /// 广告类型
        /// </summary>
        [DisplayName("广告类型")]
        public AdsType ItemAdsType;

        /// <summary>
        /// 广告Id，用于调用sdk
        /// </summary>
        [DisplayName("广告ID")]
        public string AdSceneID;

        /// <summary>
        /// 道具图标名称
        /// </summary>
        public string ItemIcon;

        /// <summary>
        /// 是否启动倒计时:
        ///true -> 启动倒计时，则需要判断是否还在CD中
        ///false->，则观看完广告后仍可立即再观看
        /// </summary>
        [DisplayName("是否启用倒计时")]
        public bool EnableCountdown;

        /// <summary>
        /// 观看广告的CD时间：任意大于0的值
        /// </summary>
        [DisplayName("CD时间")]
        public TimeSpan CountDown;

        /// <summary>
        /// 是否启动每日观看的次数限制
        /// true-> 启动，则需要判断当日观看次数是否还有次数可观看
        /// false->，不判断当日的观看次数 
        /// </summary>
        [DisplayName("是否启用每日次数限制")]
        public bool EnableDailyCount;

        /// <summary>
        /// 限制每天观看的次数：任意大于0的值
        /// </summary>
        [DisplayName("每天可用次数")]
        public int DailyCount;

        /// <summary>
        /// 给予玩家奖励
        /// </summary>
        [DisplayName("奖励物品")]
        public List<Reward> RewardItems;

        /// <summary>
        /// 描述
        /// </summary>
        [DisplayName("描述")]
        public string Description;
    }
}
