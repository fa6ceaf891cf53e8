/*
 * Drives the double-harvest box. A caller first picks the harvest kind with SelectGainType;
 * DoubleCommand then shows a rewarded video, and the ad result decides whether the server's
 * DoubleHarvest request is sent. The commands are created in Awake, before binding, and the object
 * registers as a binding source in Start and removes itself in OnDestroy. Closing, whether by
 * command or after any ad result, shuts the message box and, for the lobster kind, also the
 * cooking panel.
 */
using Gravity.DataBinding;
using Gravity.Farm;

/// <summary>
/// The double-harvest box: watching the reward video gives the harvest of the chosen kind once
/// more. Either answer closes the box, and after cooking also the cooking panel.
/// </summary>
public class DoubleMessageViewModel : BindableMonoBehaviour
{
    const string sourceName = "DoubleMessageViewModel";
    const string messageBoxName = "DoubleMessagebox";
    const string adSceneID = "double_mfzs";

    private static DoubleMessageViewModel instance;
    public static DoubleMessageViewModel Instance
    {
        get
        {
            // Searches the scene when no instance has woken yet or the stored one was destroyed,
            // because a destroyed Unity object tests false.
            if (!instance) instance = FindObjectOfType<DoubleMessageViewModel>();
            return instance;
        }
    }

    /// <summary>
    /// Holds the kind from the last SelectGainType call; until then it is the enum's default value.
    /// </summary>
    private GainTypeEnum gainType;

    public ICommand DoubleCommand { get; private set; }
    public ICommand CloseCommand { get; private set; }

    void Awake()
    {
        instance = this;
        DoubleCommand = new RelayCommand(WatchAd);
        CloseCommand = new RelayCommand(Close);
    }

    void Start()
    {
        BindingManager.Instance.AddSource(this, sourceName);
    }

    void OnDestroy()
    {
        instance = null;
        BindingManager.Instance.RemoveSource(this);
    }

    public void SelectGainType(GainTypeEnum type)
    {
        gainType = type;
    }

    private void WatchAd()
    {
        AdvertisementManager.Instance.Show(adSceneID, AdsType.RewardedVideo, OnAdResult);
    }

    private void OnAdResult(AdsResult result)
    {
        if (result == AdsResult.Finished)
        {
            // Only Finished sends the request, for example Banana becomes BananaTree; NotReady and
            // NetworkNotReachable show a toast when a ToastController exists, and every result
            // then closes the box.
            ClientService.Instance.ServerService.DoubleHarvest(ToSpeciesType(gainType));
        }
        else if ((result == AdsResult.NotReady || result == AdsResult.NetworkNotReachable) &&
                 ToastController.Instance != null)
        {
            ToastController.Instance.Show(Localization.Instance.Get(TranslationID.ViewAdResult_NotReady));
        }
        Close();
    }

    private void Close()
    {
        MessageBoxManager.Instance.Close(messageBoxName);
        var cooking = CookingViewModel.Instance;
        // The coroutine is started on CookingViewModel itself, so it runs as long as that object
        // does, not this box.
        if (gainType == GainTypeEnum.Lubster && cooking != null)
        {
            cooking.StartCoroutine(cooking.CloseCookingPanel(0));
        }
    }

    private static SpeciesType ToSpeciesType(GainTypeEnum type)
    {
        switch (type)
        {
            case GainTypeEnum.Lubster:
                return SpeciesType.Lobster;
            case GainTypeEnum.Banana:
                return SpeciesType.BananaTree;
            case GainTypeEnum.Coconut:
                return SpeciesType.CoconutTree;
            case GainTypeEnum.Mango:
                return SpeciesType.MangoTree;
        }
        // Any gain type not matched above maps to None.
        return SpeciesType.None;
    }
}
