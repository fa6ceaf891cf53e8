/*
 * Drives one farm scene as a data-binding source. Awake pairs this farm type's species states from
 * the game state with the scene's Species objects and caches the farm's state and config, and
 * Start wires server replies, player gold changes and UI commands. Unlocking a species goes
 * through UnlockSpecies to either a paid server request or a reward ad, and the server replies
 * come back to the On… handlers, which recompute CanUnlock from the unlocked count against
 * capacity and refresh the affected species. A PlayerPrefs-backed fruit-tree tutorial limits
 * unlocking until a species reaches its Detroy action. Init, Regist and UnRegist are empty virtual
 * hooks called from Awake, Start and OnDestroy.
 */
using Gravity.Farm;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Gravity.DataBinding;

public class FarmManager : BindableMonoBehaviour
{
    public FarmSystemType farmSystemType;
    public List<Species> speciesList;
    public List<ProcessItem> processConfig;

    private FarmSystemItemData nestData;//图鉴配置
    private FarmSystemState nestState;//图鉴状态

    /// <summary>
    /// Counter raised on every unlock click so bound views get a change notification; its value is
    /// not read in this class.
    /// </summary>
    private int unlockSpeciesButton;
    public bool isFinishFruitGuide;//关闭果树新手引导
    /// <summary>
    /// True while the one guided unlock allowed during the unfinished fruit tutorial is still
    /// pending; persisted as FirstDig 0 until UnlockSpecies writes 1.
    /// </summary>
    private bool isFirstDig;

    public FarmSystemState NestState
    {
        get { return nestState; }
    }

    public int UnlockSpeciesButton
    {
        get { return unlockSpeciesButton; }
        set { SetProperty(ref unlockSpeciesButton, value); }
    }

    /// <summary>
    /// The next species' price is indexed by how many are already unlocked, e.g. with capacity 4
    /// and SpeciesCount 2 it is speciesPrice[2]; at or above capacity it is 0, which also makes
    /// CanAffordUnlock true.
    /// </summary>
    public int UnlockGold
    {
        get
        {
            if (nestState.SpeciesCount >= nestData.capacity)
                return 0;

            return nestData.speciesPrice[nestState.SpeciesCount];
        }
    }

    public bool CanAffordUnlock
    {
        get
        {
            return (PlayerCharacter.Instance.Gold >= UnlockGold);
        }
    }

    //是否可以看广告
    public bool IsOpenAd
    {
        // False without any network; otherwise true only when the reward-video placement named
        // below has an ad ready.
        get
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return false;

            if (AdvertisementManager.Instance.IsRewardVideoAvailable("dj_mfzs"))
            {
                return true;
            }
            return false;
        }
    }

    private bool canUnlock = true;

    public bool CanUnlock
    {
        get { return canUnlock; }
        set { SetProperty(ref canUnlock, value); }
    }

    private static FarmManager instance;
    /// <summary>
    /// Looks the scene object up only when the field is empty; Awake sets it directly and OnDestroy
    /// clears it.
    /// </summary>
    public static FarmManager Instance
    {
        get
        {
            if(instance == null)
                instance = FindObjectOfType(typeof(FarmManager)) as FarmManager;
            return instance;
        }
    }

    #region ICommand
    public ICommand BackCommand { get; private set; }
    public ICommand UnlockSpeciesCommand { get; private set; }
    public ICommand CloseSelectCommand { get; private set; }
    #endregion ICommand

    public virtual void Init()
    {

    }

    public virtual void Regist()
    {

    }

    public virtual void UnRegist()
    {

    }

    /// <summary>
    /// Runs after Awake, so nestState and nestData are already cached when CanUnlock is computed
    /// below, and the commands exist before AddSource registers this object with the binding
    /// manager.
    /// </summary>
    void Start()
    {
        ClientService.Instance.ReplyCompleteCurrentActionEvent += OnReplyCompleteCurrentActionEvent;
        ClientService.Instance.ReplyUnlockSpeciesEvent += OnReplyUnlockSpeciesEvent;

        BackCommand = new RelayCommand(Back);
        UnlockSpeciesCommand = new RelayCommand(UnlockSpecies);
        CloseSelectCommand = new RelayCommand(CloseSelect);

        BindingManager.Instance.AddSource(this, "FarmManager");

        PlayerCharacter.Instance.PlayerMsg.PropertyChanged += OnPlayerMsgPropertyChanged;

        Regist();

        //Tutorial
        var client = ClientService.Instance;
        if (client != null)
        {
            client.ReplySetTutorialStateEvent += Client_ReplySetTutorialStateEvent;
            client.ReplySetTutorialFlagEvent += Client_ReplySetTutorialFlagEvent;
            client.ReplyViewAdEvent += OnReplyViewAdEvent;
        }

        //判断是果树的有无新手引导
        if (farmSystemType==FarmSystemType.Fruiter)
        {
            //查找本地是否有果树新手引导key
            if (!PlayerPrefs.HasKey("newFruitGuide"))
            {
                //赋值新手key为无引导 0 无  1有
                PlayerPrefs.SetInt("newFruitGuide", 0);
                isFinishFruitGuide = false;
            }else{
                // A stored 0 means the fruit tutorial is unfinished and any other value means
                // finished; farms other than the fruit tree count it as finished.
                int state = PlayerPrefs.GetInt("newFruitGuide");
                isFinishFruitGuide = state == 0 ? false:true;
            }
        }else
            isFinishFruitGuide = true;

        // With the tutorial finished, unlocking is allowed while fewer species than capacity are
        // unlocked; during the tutorial it is allowed only while the guided first unlock is
        // pending, i.e. FirstDig is absent or 0.
        if (isFinishFruitGuide)//引导已完成
        {
            if (nestState.SpeciesCount<nestData.capacity)
                CanUnlock = true;
            else
                CanUnlock = false;

        }else
        {
            //引导未完成
            if (!PlayerPrefs.HasKey("FirstDig"))
            {
                //引导手没拉过
                //标记拉过
                PlayerPrefs.SetInt("FirstDig", 0);
                isFirstDig = true;
            }else
            {
                int state = PlayerPrefs.GetInt("FirstDig");
                isFirstDig = state == 0 ? true : false;
            }
            if (isFirstDig)
                CanUnlock = true;
            else
                CanUnlock = false;
        }
    }

    /// <summary>
    /// Both tutorial replies only re-raise a change notification for the EnableShop binding key so
    /// bound views re-read it; the result and value are ignored.
    /// </summary>
    private void Client_ReplySetTutorialStateEvent(MissionResult result, int state)
    {
        NotifyPropertyChanged("EnableShop");
    }

    private void Client_ReplySetTutorialFlagEvent(MissionResult result, uint flag)
    {
        NotifyPropertyChanged("EnableShop");
    }

    void Awake()
    {
        instance = this;
        // States of this farm type fill speciesList slots in the dictionary's enumeration order;
        // states beyond the list's length are dropped after logging an error, and slots beyond the
        // state count are not given data.
        ObservableDictionary<int, SpeciesState> dictionary = GameStateManager.Instance.StateMsg.SpeciesStates;
        int index = 0;
        foreach (KeyValuePair<int, SpeciesState> kvp in dictionary)
        {
            if (kvp.Value.Farm == farmSystemType)
            {
                if (index >= speciesList.Count)
                {
                    Debug.LogError("Species count is not enough");
                    break;
                }

                speciesList[index].SetData(kvp.Value);
                ++index;
            }
        }

        // Only the first farm state of this type is kept; nestState and nestData feed UnlockGold
        // and every CanUnlock computation.
        foreach (KeyValuePair<int, FarmSystemState> kvp in GameStateManager.Instance.StateMsg.FarmStates)
        {
            if (kvp.Value.FarmType == farmSystemType)
            {
                nestState = kvp.Value;
                break;
            }
        }
        nestData = GameDataSet.Instance.GetFarmSystemData(farmSystemType);

        // The Init hook runs only after species and farm data are assigned.
        Init();
    }

    /// <summary>
    /// Removes every subscription made in Start, so a destroyed manager is detached from the
    /// client, binding and player events.
    /// </summary>
    void OnDestroy()
    {
        instance = null;
        ClientService.Instance.ReplyCompleteCurrentActionEvent -= OnReplyCompleteCurrentActionEvent;
        ClientService.Instance.ReplyUnlockSpeciesEvent -= OnReplyUnlockSpeciesEvent;

        BindingManager.Instance.RemoveSource(this);

        PlayerCharacter.Instance.PlayerMsg.PropertyChanged -= OnPlayerMsgPropertyChanged;

        UnRegist();

        //Tutorial
        var client = ClientService.Instance;
        if (client != null)
        {
            client.ReplySetTutorialStateEvent -= Client_ReplySetTutorialStateEvent;
            client.ReplySetTutorialFlagEvent -= Client_ReplySetTutorialFlagEvent;
            client.ReplyViewAdEvent -= OnReplyViewAdEvent;
        }
    }

    /// <summary>
    /// Only a successful ad of the Unlock category leads to a video-based unlock request for this
    /// farm type; failures and other categories are ignored.
    /// </summary>
    void OnReplyViewAdEvent(ViewAdResult result, ViewAdReplyMessage replyMsg)
    {
        //判断是否播放成功
        if (result!=ViewAdResult.Success)
        {
            return;
        }
        if (replyMsg.Category == AdCategory.Unlock)
        {
            ClientService.Instance.ServerService.UnlockSpeciesByVideo(farmSystemType);
        }
    }

    /// <summary>
    /// 返回MainMenu主界面
    /// </summary>
    private void Back()
    {
        SceneManager.LoadSceneAsync("MainMenu");
    }

    /// <summary>
    /// 图鉴界面关闭图鉴选择
    /// </summary>
    private void CloseSelect()
    {
        // Hides the skin panel as well as every species selection panel.
        FarmSkinControl.Instance.EnableSkin = false;
        CloseSpeciesSelect();
    }

    /// <summary>
    /// Using the guided unlock first persists FirstDig as 1, so a later Start during the tutorial
    /// leaves CanUnlock false.
    /// </summary>
    void UnlockSpecies()
    {
        //是否为受引导的第一次解锁
        if (isFirstDig)
        {
            //已拉过引导手
            PlayerPrefs.SetInt("FirstDig", 1);
            //取消迷你引导显示
            isFirstDig = false;
        }
        UnlockSpeciesButton++;
        NotifyPropertyChanged("IsOpenAd");
        // The paid request is sent when gold suffices or when no ad can be shown, so a player
        // short of gold with no ad still sends it; only a player short of gold with an ad ready
        // gets the ad, whose success reply continues in OnReplyViewAdEvent.
        if (this.CanAffordUnlock || !this.IsOpenAd)
        {
            ClientService.Instance.ServerService.UnlockSpecies(farmSystemType);
        }
        else
        {
            //弹出广告
            AdvertisementViewModel.PlayAd(AdCategory.Unlock);
        }
    }

    /// <summary>
    /// Only gold changes matter: affordability is re-notified and each species gets OnGoldChange.
    /// </summary>
    void OnPlayerMsgPropertyChanged(object obj, string property)
    {
        if (property == "Gold")
        {
            NotifyPropertyChanged("CanAffordUnlock");
            
            foreach (var species in speciesList)
            {
                species.OnGoldChange();
            }
        }
    }

    void OnReplyCompleteCurrentActionEvent(FarmResult result, int species, SpeciesAction nextAction)
    {
        // Failed replies change nothing.
        if (result != FarmResult.Success)
            return;

        // The first Detroy action reached while the fruit tutorial is open finishes it, persists
        // that, and reopens unlocking if capacity allows.
        if (nextAction == SpeciesAction.Detroy && !isFinishFruitGuide)
        {

            isFinishFruitGuide = true;
            //存储果树引导完成状态
            PlayerPrefs.SetInt("newFruitGuide", 1);

            if (nestState.SpeciesCount >= nestData.capacity)
            {
                CanUnlock = false;
            }
            else
            {
                CanUnlock = true;
            }

        }
        
        // For a Claim step nothing is refreshed while any species is still in Invade. In the
        // fishpond, every Claim species whose Pond cannot show cooking is refreshed and the method
        // ends there; the cast expects fishpond species to be Pond.
        if (nextAction == SpeciesAction.Claim)
        {
            foreach (var item in speciesList)
            {
                //只要有一个采摘期就不刷新
                if (item.CurrentAction == SpeciesAction.Invade)
                    return;
            }
            //刷新海藻，打捞桌面显示
            if (farmSystemType==FarmSystemType.Fishpond)
            {
                foreach (var item in speciesList)
                {
                    if (item.CurrentAction == SpeciesAction.Claim &&!(item as Pond).CanShowCooking)
                    {
                        item.Refresh();
                    }
                }
                return;
            }
        }
        // For the fruit tree, all Claim species without an action hint are refreshed; every other
        // case, including Claim in other farm types, logs each species and refreshes only the one
        // with the reply's ID.
        if (farmSystemType == FarmSystemType.Fruiter && nextAction == SpeciesAction.Claim)
        {
            foreach (var item in speciesList)
            {
                if(item.CurrentAction == SpeciesAction.Claim && !item.EnableActionHint)
                    item.Refresh();
            }
        }
        else
        {
            foreach (var item in speciesList)
            {
                item.DebugInfo();
                if (item.ID == species)
                    item.Refresh();
            }
        }
    }

    /// <summary>
    /// UnlockGold is re-notified because its price index follows SpeciesCount. While the tutorial
    /// is open any successful unlock closes unlocking, so only one species can be unlocked during
    /// it; afterwards capacity decides. The reply's farm type is not checked, and only the first
    /// species with a matching ID gets OnUnlock.
    /// </summary>
    void OnReplyUnlockSpeciesEvent(FarmResult result, FarmSystemType farmType, int id)
    {
        if (result != FarmResult.Success)
            return;

        NotifyPropertyChanged("UnlockGold");
        if (isFinishFruitGuide)
        {
            if (nestState.SpeciesCount >= nestData.capacity)
            {
                CanUnlock = false;
            }
            else
            {
                CanUnlock = true;
            }
        }else
        {
            CanUnlock = false;
        }
        NotifyPropertyChanged("CanAffordUnlock");

        foreach (var item in speciesList)
        {
            if (item.ID == id)
            {
                item.OnUnlock();
                return;
            }
        }
    }

    public void CloseSpeciesSelect()
    {
        foreach (var item in speciesList)
        {
            item.SelectPanel = false;
        }
    }
}
