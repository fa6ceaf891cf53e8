/*
 * Backs the main menu bindings. Start creates the button commands, registers the object as a
 * binding source, subscribes to the service provider's exit callbacks and to entry and exit of the
 * MainMenuPanel screen state, and requests promoted apps one frame later. The promoted-app list
 * and the main menu banner ad are kept opposite each other, and
 * GlobalManager.Instance.loadBannerAd records whether the banner is shown, so it is neither shown
 * nor closed twice. Escape starts an exit flow that is ignored while pressEscapeKey is set, until
 * one of the exit callbacks clears it.
 */
using Gravity.DataBinding;
using Gravity.Farm;
using System.Collections;
using Gravity.Platform;
using Gravity.Platform.Android;
using UnityEngine;

public class MainMenuViewModel : BindableMonoBehaviour
{
    const string BindingName = "MainMenuViewModel";

    public string newPlayerAvatarID = "Character_1";

    private ServiceProviderManager providerManager;

    private ScreenManagerEx screenManagerEx;

    /// <summary>
    /// Read on every access: looks up the FreeGacahbox ad entry and asks whether a reward video is
    /// available for its scene id.
    /// </summary>
    public bool EnableFreeAdGacahbox {
        get {

            AdvertisementItem item = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.FreeGacahbox);
            return AdvertisementManager.Instance.IsRewardVideoAvailable(item.AdSceneID);
        }
    }

    #region Properties

    private int challengeButton;
    /// <summary>
    /// A counter rather than a flag: OpenChallengeMode increments it, so each click raises a
    /// property change.
    /// </summary>
    public int ChallengeButton {
        get { return challengeButton; }

        set { SetProperty(ref challengeButton, value); }
    }

    private int tutorialAvatarBtn;

    public int TutorialAvatarBtn {
        get { return tutorialAvatarBtn; }

        set { SetProperty(ref tutorialAvatarBtn, value); }
    }

    private ObservableList<PromoteAppItemModel> appItemList = new ObservableList<PromoteAppItemModel>();
    public ObservableList<PromoteAppItemModel> AppItemList {
        get { return appItemList; }

        set { SetProperty(ref appItemList, value); }
    }

    private bool enableAppItemList;
    public bool EnableAppItemList {
        get { return enableAppItemList;}

        set { SetProperty(ref enableAppItemList, value); }
    }

    private bool enableAvatarRedPoint;
    public bool EnableAvatarRedPoint
    {
        get { return enableAvatarRedPoint; }

        set { SetProperty(ref enableAvatarRedPoint, value); }
    }

    #endregion


    #region Command

    public ICommand StartGameCommand { get; private set; }
    public ICommand SettingsCommand { get; private set; }

    public ICommand RemoveAdsCommand { get; private set; }

    public ICommand AchievementCommand { get; private set; }

    public ICommand RateCommand { get; private set; }

    public ICommand EndlessModeCommand { get; private set; }

    public ICommand ChallengeModeCommand { get; private set; }

    public ICommand RaceModeCommand { get; private set; }

    public ICommand AvaterCommand { get; private set; }

    public ICommand RankCommand { get; private set; }

    public ICommand MoreGameCommand { get; private set; }

    public ICommand GachaboxCommand { get; private set; }

    public ICommand AdsGachaboxCommand { get; private set; }

    public ICommand DailyRewardCommand { get; private set; }

    public ICommand DailyMissionCommand { get; private set; }


    #endregion


    #region Unity callback functions

    private void Start()
    {
        // The list starts hidden and is shown only once promoted apps are known.
        EnableAppItemList = false;

        StartGameCommand = new RelayCommand(TapStartGame);
        SettingsCommand = new RelayCommand(OpenSettings);
        RemoveAdsCommand = new RelayCommand(OpenRemoveAds);
        ChallengeModeCommand = new RelayCommand(OpenChallengeMode);
        RankCommand = new RelayCommand(OpenRankPanel);
        MoreGameCommand = new RelayCommand(OpenMoreGame);
        GachaboxCommand = new RelayCommand(OpenGachabox);
        AdsGachaboxCommand = new RelayCommand(() => {
            MessageBoxManager.Instance.Open("AdsGachaboxMessagebox");
        });

        DailyRewardCommand = new RelayCommand(() => {
            AnalyticsManager.Instance.SendEvent("button-QianDao");
            MessageBoxManager.Instance.Open("DailyRewardMessagebox");
        });

        DailyMissionCommand = new RelayCommand(() => {
            MessageBoxManager.Instance.Open("DailyMissionMessagebox");
        });

        BindingManager.Instance.AddSource(this, BindingName);

        providerManager = ServiceProviderManager.Instance;

        // Subscriptions are made only when the provider exists, and OnDestroy removes them under
        // the same check.
        if (providerManager != null)
        {
            providerManager.OnGameExitComplete += OnGameExitComplete;
            providerManager.OnShowGameExitComplete += OnShowGameExitComplete;
        }

        screenManagerEx = ScreenManagerEx.Instance;

        screenManagerEx.RegisterStateEvent("MainMenuPanel", EnterMainMenu, ExitMainMenu);

        StartCoroutine(DelayStartGetPromoteApps());
    }

    private void OnDestroy()
    {
        if (screenManagerEx != null)
        {
            screenManagerEx.UnregisterStateEvent("MainMenuPanel", EnterMainMenu, ExitMainMenu);
        }

        if (providerManager != null)
        {
            providerManager.OnGameExitComplete -= OnGameExitComplete;
            providerManager.OnShowGameExitComplete -= OnShowGameExitComplete;
        }

        BindingManager.Instance.RemoveSource(this);
    }

    private void Update()
    {
        // Repeated Escape presses are ignored while an exit request is pending.
        if (Input.GetKeyUp(KeyCode.Escape) && !pressEscapeKey)
        {
            GameExit();
        }
    }

    /// <summary>
    /// Yields one frame so the first fetch happens after Start has finished rather than during it.
    /// </summary>
    IEnumerator DelayStartGetPromoteApps() {
        yield return null;
        GetPromoteApps();
    }
    #endregion

    /// <summary>
    /// Runs on each entry into the panel; a cached list is reused without a new request.
    /// </summary>
    private void EnterMainMenu() {
        GetPromoteApps();


    }

    private void ExitMainMenu() {
        // The banner is restored and the list hidden only when the list was showing.
        if (enableAppItemList)
        {
            OpenBannerAds();
            EnableAppItemList = false;
        }
    }

    private void GetPromoteApps() {

        // A non-empty cache shows the list and closes the banner at once; an empty one triggers a
        // new request on every entry.
        if (appItemList.Count > 0) {
            EnableAppItemList = true;
            CloseBannerAds();
            return;
        }
        WBServiceProvider.Instance.GetPromoteApps(OnGetPromoteApps);
    }

    private void OnGetPromoteApps(PromoteAppInfo apps) {
        // Replaces the list contents and calls ShowTargetApp on each new item. Example: two apps
        // give Count 2, so the list is enabled and the banner closed; zero apps disable the list
        // and open the banner.
        appItemList.Clear();
        foreach (AppInfo info in apps.appInfoList)
        {
            PromoteAppItemModel item = new PromoteAppItemModel(info);
            appItemList.Add(item);
            item.ShowTargetApp();
        }

        EnableAppItemList = appItemList.Count > 0;
        if (enableAppItemList)
        {
            CloseBannerAds();
        }
        else {
            OpenBannerAds();
        }
    }

    #region private method

    private void TapStartGame()
    {
    }

    private void OpenSettings()
    {
        MessageBoxManager.Instance.Open("SettingMessagebox");

        PlayButtonAudio();
    }

    private void OpenRemoveAds()
    {
        PlayButtonAudio();
    }

    private void OpenChallengeMode()
    {

		AnalyticsManager.Instance.SendEvent("ClickChallengeMode");
        ChallengeButton++;
        ScreenManagerEx.Instance.PushState("LevelPanel");
        PlayButtonAudio();
    }

    private void OpenRankPanel()
    {

        PlayButtonAudio();
    }

    private void OpenMoreGame()
    {
        PlayButtonAudio();
    }

    private void OpenGachabox() {


    }
    #endregion

   

    #region mask
    [SerializeField]
    private float maskTimeout = 10f;

    System.Collections.IEnumerator timeoutTask;

    public void StartMask()
    {
        // Only one mask runs at a time: a second call while timeoutTask is set does nothing.
        if (timeoutTask != null) return;
        MessageBoxManager.Instance.Open("MaskMessagebox");

        // Schedules StopMaskTask after maskTimeout seconds, 10 by default, so the mask closes even
        // if nothing else stops it.
        timeoutTask = TimeService.Instance.CreateScheduledAction(StopMaskTask, System.TimeSpan.FromSeconds(maskTimeout));
        TimeService.Instance.StartTask(timeoutTask);
    }

    public void StopMaskTask()
    {
        // Calling it early closes the mask and cancels the scheduled call; later calls find
        // timeoutTask null and do nothing.
        if (timeoutTask != null)
        {
            MessageBoxManager.Instance.Close("MaskMessagebox", true);
            TimeService.Instance.StopTask(timeoutTask);
            timeoutTask = null;
        }
    }
    #endregion

    #region GameExit

    private bool pressEscapeKey = false;

    private void GameExit()
    {
        // The flag is set before the exit ad and the provider call, so Update ignores further
        // Escape presses meanwhile.
        pressEscapeKey = true;
        OpenExitGameAd();
        ServiceProviderManager.Instance.ExitGame();
    }

    private void OnGameExitComplete(bool isExit)
    {
        // Quits only when the provider reports isExit; either way Escape is enabled again.
        if (isExit)
        {
            Application.Quit();
        }
        pressEscapeKey = false;
    }

    private void OnShowGameExitComplete()
    {
        // Escape is re-enabled, and the game's own exit box quits only on a Yes result.
        pressEscapeKey = false;
        MessageBoxManager.MessageBoxArgs args = new MessageBoxManager.MessageBoxArgs();
        args.resultCallback = (MessageBoxResult result) =>
        {
            if (result == MessageBoxResult.Yes)
            {
                Application.Quit();
            }
        };

        MessageBoxManager.Instance.Open("ExitMessagebox", args);
    }

    #endregion

    #region Audio

    private void PlayButtonAudio()
    {
        var audioManager = GameAudioManager.Instance;
    }
    #endregion

    #region advertisement
    private void OpenExitGameAd()
    {
        var adManager = AdvertisementManager.Instance;
        var ad = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.ExitGame);
        // Shows the ExitGame ad entry immediately with its configured ad type.
        adManager.ShowImmediately(ad.AdSceneID, ad.ItemAdsType);
    }

    private void OpenBannerAds()
    {
        // The banner is shown only when the manager exists and loadBannerAd says it is not already
        // shown; the flag is then set so later calls skip.
        bool isLoadBannerAd = GlobalManager.Instance.loadBannerAd;

        AdvertisementManager adManager = AdvertisementManager.Instance;
        if (adManager != null && !isLoadBannerAd)
        {
            var ad = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.MainMenuBanner);
            adManager.ShowImmediately(ad.AdSceneID, ad.ItemAdsType);

            GlobalManager.Instance.loadBannerAd = true;
        }
    }

    private void CloseBannerAds()
    {
        // Mirrors OpenBannerAds: it closes the banner only when the flag says it is shown, then
        // clears the flag.
        bool isLoadBannerAd = GlobalManager.Instance.loadBannerAd;

        AdvertisementManager adManager = AdvertisementManager.Instance;
        if (adManager != null && isLoadBannerAd)
        {
            var ad = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.MainMenuBanner);
            adManager.CloseImmediately(ad.AdSceneID);

            GlobalManager.Instance.loadBannerAd = false;
        }
    }
    #endregion
}
