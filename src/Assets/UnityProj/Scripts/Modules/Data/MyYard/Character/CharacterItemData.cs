using Gravity.ExcelSerializer;

namespace Gravity.Farm
{
    /// <summary>
    /// 角色道具
    /// </summary>
    public class CharacterItemData : IItemData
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
        /// 图标资源名称
        /// </summary>
        [DisplayName("图标名")]
        public string IconName;

        /// <summary>
        /// FBX资源名称
        /// </summary>
        [DisplayName("资源名")]
        public string AssetName;

        /// <summary>
        /// 角色名称
        /// </summary>
        [DisplayName("角色名")]
        public string Name;

        /// <summary>
        /// 角色稀有度类型
        /// </summary>
        [DisplayName("角色等级")]
        public CharacterGrade Grade;

        /// <summary>
        /// 解锁类型
        /// </summary>
        [DisplayName("解锁方式")]
        public CharacterUnlockType UnlockType;

        /// <summary>
        /// 购买价格
        /// </summary>
        [DisplayName("购买花费")]
        public Payment Payment;

        /// <summary>
        /// 配置的商品ID
        /// </summary>
        public string ProductID;

        /// <summary>
        /// 关联的每日任务物品
        /// </summary>
        public int MissionID;

        /// <summary>
        /// 广告关联ID
        /// </summary>
        [DisplayName("广告ID")]
        public string AdItemID;

        /// <summary>
        /// 道具绑定的路面颜色ID
        /// </summary>
        public string RoadColorItemID;
    }

    /// <summary>
    /// 角色稀有度物品
    /// </summary>
    public class CharacterGradeItemData
    {
        /// <summary>
        /// 角色稀有度
        /// </summary>
        public CharacterGrade Grade;

        /// <summary>
        /// 角色稀有度图标名称
        /// </summary>
        public string ItemName;

        /// <summary>
        /// 角色稀有度背景图名称
        /// </summary>
        public string ItemBgName;
    }

    /// <summary>
    /// 场景路面颜色道具
    /// </summary>
    public class RoadColorItemData
    {
        /// <summary>
        /// 道具ID
        /// </summary>
        public string ItemID;

        /// <summary>
        /// 红色路面颜色
        /// </summary>
        public string RedColor;

        /// <summary>
        /// 黄色路面颜色
        /// </summary>
        public string YellowColor;

        /// <summary>
        /// 蓝色路面颜色
        /// </summary>
        public string BlueColor;

        /// <summary>
        /// 绿色路面颜色
        /// </summary>
        public string GreenColor;
    }
}
