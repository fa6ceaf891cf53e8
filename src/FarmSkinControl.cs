/*
 * Runs the skin panel of the current farm. Start builds decoration and rail item lists from the
 * skin data for FarmManager's farm type, while panel toggling, tab switching and drag events
 * arrive through bound commands and item callbacks. Dropping an item on a registered SkinLoad's
 * position sends a set-skin request; a successful reply, like any gold change, updates every
 * item's state, and the reply also makes each SkinLoad redraw. SkinLoad objects join through
 * AddSkinLoad.
 */
using Gravity.DataBinding;
using Gravity.Farm;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class FarmSkinControl : BindableMonoBehaviour
{
    private const string sourceName = "FarmSkinControl";

    /// <summary>
    /// Stays null until the first AddSkinLoad call, which the loops in the reply and drag handlers
    /// rely on having happened.
    /// </summary>
    private List<SkinLoad> skinLoadItems;

    public ObservableList<SkinItemModel> DecorateList { get; private set; }     // 装饰列表
    public ObservableList<SkinItemModel> RailList { get; private set; }         // 装饰轨列表

    private bool enableSkin      = false;
    private SkinCategory tab = SkinCategory.Decorate;

    public bool EnableSkin
    {
        get { return enableSkin; }
        set { SetProperty(ref enableSkin, value); }
    }

    public SkinCategory Tab
    {
        get { return tab; }
        set { SetProperty(ref tab, value); }
    }

    private static FarmSkinControl instance;
    public static FarmSkinControl Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<FarmSkinControl>();
            }
            return instance;
        }
    }

    #region ICommand
    public ICommand RailCommand { get; private set; }           // 打开装饰轨界面
    public ICommand DecorateCommand { get; private set; }       // 打开装饰界面
    public ICommand OpenSkinCommand { get; private set; }       // 打开皮肤界面
    #endregion ICommand

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // FarmManager.Instance must resolve here because the skin data is chosen by its farm type;
        // items of any category other than Decorate or Rail go into neither list.
        this.RailList      = new ObservableList<SkinItemModel>();
        this.DecorateList = new ObservableList<SkinItemModel>();

        // 列表数据
        List<FarmSkinItemData> dataList = GameDataSet.Instance.GetFarmSkinData(FarmManager.Instance.farmSystemType);
        foreach (var data in dataList)
        {
            SkinItemModel itemModel = new SkinItemModel(data);
            itemModel.DragStartEvent = OnItemDragStart;
            itemModel.DragEndEvent   = OnItemDragEnd;

            if (data.category == SkinCategory.Decorate)
                this.DecorateList.Add(itemModel);
            else if (data.category == SkinCategory.Rail)
                this.RailList.Add(itemModel);
        }

        this.RailCommand      = new RelayCommand(OnRailClick);
        this.DecorateCommand = new RelayCommand(OnDecorateClick);
        this.OpenSkinCommand  = new RelayCommand(OpenSkin);

        BindingManager.Instance.AddSource(this, sourceName);

        ClientService.Instance.ReplySetSkinEvent      += OnReplySetSkinEvent;
        PlayerCharacter.Instance.PlayerMsg.PropertyChanged += OnPlayerMsgPropertyChanged;
    }

    void OnDestroy()
    {
        instance = null;

        BindingManager.Instance.RemoveSource(this);

        ClientService.Instance.ReplySetSkinEvent      -= OnReplySetSkinEvent;
        PlayerCharacter.Instance.PlayerMsg.PropertyChanged -= OnPlayerMsgPropertyChanged;
    }

    /// <summary>
    /// Gold changes re-evaluate every item's state.
    /// </summary>
    void OnPlayerMsgPropertyChanged(object obj, string property)
    {
        if (property == "Gold")
        {
            UpdateSkinState();
        }
    }

    void OpenSkin()
    {
        this.EnableSkin = !this.EnableSkin;
    }

    /// <summary>
    /// Failed replies are ignored; on success item states update and every registered SkinLoad
    /// redraws, whatever farm or skin ID the reply carries.
    /// </summary>
    void OnReplySetSkinEvent(FarmResult result, FarmSystemType farmSystem, string id)
    {
        if (result != FarmResult.Success)
            return;
        UpdateSkinState();

        foreach (var load in skinLoadItems)
        {
            load.UpdateSkin();
        }
    }

    /// <summary>
    /// 装饰轨数据
    /// </summary>
    void OnRailClick()
    {
        this.Tab = SkinCategory.Rail;
    }

    /// <summary>
    /// 装饰物数据
    /// </summary>
    void OnDecorateClick()
    {
        this.Tab = SkinCategory.Decorate;
    }

    void OnItemDragStart(SkinItemModel skinItem)
    {
        foreach (var loadItem in this.skinLoadItems)
        {
            SkinPosition pos = loadItem.pos;
        }
    }

    /// <summary>
    /// A drop sends at most one SetSkin request, and only when some registered SkinLoad sits at the
    /// item's Position; the pointer data is not used.
    /// </summary>
    void OnItemDragEnd(SkinItemModel skinItem, PointerEventData eventData)
    {
        foreach (var loadItem in this.skinLoadItems)
        {
            if (loadItem.pos == skinItem.Position)
            {
                ClientService.Instance.ServerService.SetSkin(FarmManager.Instance.farmSystemType, skinItem.ID);
                break;
            }
        }
    }

    /// <summary>
    /// 更新皮肤状态
    /// </summary>
    private void UpdateSkinState()
    {
        foreach (var skinItem in this.RailList)
        {
            skinItem.UpdateState();
        }

        foreach (var skinItem in this.DecorateList)
        {
            skinItem.UpdateState();
        }
    }

    /// <summary>
    /// Duplicates are not filtered, so a SkinLoad added twice redraws twice per reply.
    /// </summary>
    public void AddSkinLoad(SkinLoad load)
    {
        if (this.skinLoadItems == null)
        {
            this.skinLoadItems = new List<SkinLoad>();
        }
        this.skinLoadItems.Add(load);
    }
}
