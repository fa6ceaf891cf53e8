/// <summary>
/// 以下名称和资源的名字保持一致。
/// </summary>
public class MainMenuStateName
{
    public const string MainMenuPanel = "MainMenuPanel";

    public const string LevelPanel = "LevelPanel";

    public const string AvatarPanel = "AvatarPanel";

    public const string RevivePanel = "RevivePanel";

    public const string StatisticsPanel = "StatisticsPanel";

    public const string InGamePanel = "InGamePanel";

    public const string EmptyPanel = "EmptyPanel";


    /// <summary>
    /// 设置
    /// </summary>
    public const string SettingMessagebox = "SettingMessagebox";

    /// <summary>
    /// 过度遮挡
    /// </summary>
    public const string MaskMessageBox = "MaskMessagebox";

    /// <summary>
    /// 关卡开始倒计时弹框。
    /// </summary>
    public const string LevelBeginMessagebox = "LevelBeginMessagebox";

    /// <summary>
    /// 商店。
    /// </summary>
    public const string ShopMessagebox = "ShopMessagebox";

    /// <summary>
    /// 预览弹窗
    /// </summary>
    public const string PreviewMessagebox = "PreviewMessagebox";

    /// <summary>
    /// 礼物盒子弹窗
    /// </summary>
    public const string GachaboxMessagebox = "GachaboxMessagebox";

    /// <summary>
    /// 退出弹窗
    /// </summary>
    public const string ExitMessagebox = "ExitMessagebox";

    /// <summary>
    /// 广告盒子弹窗
    /// </summary>
    public const string AdsGachaboxMessagebox = "AdsGachaboxMessagebox";

    /// <summary>
    /// 签到弹窗。
    /// </summary>
    public const string DailyRewardMessageBox = "DailyRewardMessagebox";

    /// <summary>
    /// 任务弹窗。
    /// </summary>
    public const string DailyMissionMessageBox = "DailyMissionMessagebox";

    /// <summary>
    /// 宝箱里程碑奖励弹窗。
    /// </summary>
    public const string LadderRewardMessagebox = "LadderRewardMessagebox";

    /// <summary>
    /// 宝箱里程碑弹窗。
    /// </summary>
    public const string LadderMessagebox = "LadderMessagebox";

    /// <summary>
    /// 退出游戏弹框
    /// </summary>
    public const string QuitMessagebox = "QuitMessagebox";

    /// <summary>
    /// 拥有双属性格子弹框
    /// </summary>
    public const string DoubleMessagebox = "DoubleMessagebox";

    public const string MaskMessagebox = "MaskMessagebox";


}
