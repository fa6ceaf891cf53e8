using Gravity.ExcelSerializer;
using System.Collections.Generic;
using UnityEngine;

namespace Gravity.Farm
{
    /// <summary>
    /// 每日任务
    /// </summary>
    public class DailyMissionData
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        [DisplayName("任务ID")]
        public int MissionID;

        /// <summary>
        /// 任务类型
        /// </summary>
        [DisplayName("每日任务类型")]
        public DailyMissionType MissionType;

        /// <summary>
        /// 任务描述
        /// </summary>
        [DisplayName("任务描述")]
        public string Description;

        /// <summary>
        /// 任务类型枚举
        /// </summary>
        [DisplayName("KPI类型")]
        public KPIType Type;

        /// <summary>
        /// 目标数值
        /// </summary>
        [DisplayName("目标数值")]
        public int TargetValue;

        /// <summary>
        /// 活跃度积分
        /// </summary>
        [DisplayName("活跃度积分")]
        public int ActivityScore;

        /// <summary>
        /// 任务完成奖励
        /// </summary>
        [DisplayName("奖励列表")]
        public List<Reward> Rewards;

        /// <summary>
        /// 关联的商店ID
        /// </summary>
        public string GotoWayItemID;

    }

    /// <summary>
    /// KPI配置
    /// </summary>
    public class KPIConfig
    {
        /// <summary>
        /// 度量指标类型
        /// </summary>
        [DisplayName("KPI类型")]
        public KPIType Type;

        /// <summary>
        /// KPI度量值的操作
        /// </summary>
        [DisplayName("计算方法")]
        public KPIValueOperation Operation;

        /// <summary>
        /// KPI完成判定函数
        /// </summary>
        [DisplayName("判定函数")]
        public KPICompleteFunction Function;

        /// <summary>
        /// KPI类别
        /// </summary>
        [DisplayName("类别")]
        public KPICategory Category;

        /// <summary>
        /// 关联的度量类型
        /// </summary>
        [DisplayName("关联KPI类型")]
        public KPIType RelatedType;

        /// <summary>
        /// 注释
        /// </summary>
        [DisplayName("注释")]
        public string Description;
    }

    #region 成就任务
    /// <summary>
    /// 成就任务
    /// </summary>
    public class AvatarMissionData
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        [DisplayName("任务ID")]
        public int MissionID;

        /// <summary>
        /// 成就名称
        /// </summary>
        [DisplayName("任务名字")]
        public string AchievmentName;

        /// <summary>
        /// 成就描述
        /// </summary>
        [DisplayName("任务描述")]
        public string Description;

        /// <summary>
        /// 任务类型枚举
        /// </summary>
        [DisplayName("KPI类型")]
        public KPIType Type;

        /// <summary>
        /// 初始数值
        /// </summary>
        [DisplayName("任务初始值")]
        public int InitialValue;

        /// <summary>
        /// 目标数值
        /// </summary>
        [DisplayName("目标数值")]
        public int TargetValue;

        /// <summary>
        /// 目标显示数值
        /// </summary>
        [DisplayName("显示目标数值")]
        public int DisPlayTargetValue;
    }
    #endregion
}
