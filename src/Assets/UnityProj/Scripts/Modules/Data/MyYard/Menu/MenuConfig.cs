using Gravity.Farm;
using Gravity.ExcelSerializer;

namespace Gravity.Farm
{
    /// <summary>
    /// 主菜单配置
    /// </summary>
    public class MenuConfig 
    {
        /// <summary>
        /// 渠道编号
        /// </summary>
        [DisplayName("渠道ID")]
        public string ChannelID;

        /// <summary>
        /// 是否启用快捷充值
        /// </summary>
        [DisplayName("启用快速购买")]
        public bool EnableQuickPay;
    } 
}
