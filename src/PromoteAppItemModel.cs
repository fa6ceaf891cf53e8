/*
 * Wraps one AppInfo for data binding: UrlString exposes the app's icon value, SelectedCommand
 * reports a click on the app's id to WBServiceProvider when run, and ShowTargetApp reports a
 * display of the same id.
 */
using Gravity.DataBinding;
using Gravity.Platform.Android;
using UnityEngine;

/// <summary>
/// 提取的app所需数据。
/// </summary>
public class PromoteAppItemModel : BindableObject
{
    /// <summary>
    /// 原始的app信息数据。
    /// </summary>
    private AppInfo nestAppInfo;

    public string UrlString
    {
        get
        {
            return nestAppInfo.icon;
        }
    }

    /// <summary>
    /// 指令。
    /// </summary>
    private ICommand selectedCommand;

    /// <summary>
    /// 指令。
    /// </summary>
    public ICommand SelectedCommand
    {
        get { return selectedCommand; }
        set { SetProperty(ref selectedCommand, value); }
    }

    /// <summary>
    /// info is stored without a check, so a null info makes UrlString and both report calls throw
    /// NullReferenceException when used.
    /// </summary>
    public PromoteAppItemModel(AppInfo info)
    {
        nestAppInfo = info;
        selectedCommand = new RelayCommand(ClickTargetApp);
    }

    /// <summary>
    /// 点击推荐游戏后想提供的能力。
    /// </summary>
    private void ClickTargetApp()
    {
        WBServiceProvider.Instance.ClickPromoteApp(nestAppInfo.id);
    }

    /// <summary>
    /// 显示游戏同时提供的能力。
    /// </summary>
    public void ShowTargetApp()
    {
        WBServiceProvider.Instance.ShowPromoteApp(nestAppInfo.id);
    }
}
