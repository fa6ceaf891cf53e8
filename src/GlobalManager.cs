/*
 * Holds game-wide state that survives scene loads: level progress, ad and banner flags, and a data
 * source that modifiers reshape. It also defines the binding models that shop, ad, skin and unlock
 * views read from. The data source is snapshotted once in Awake. Every Refresh first restores that
 * snapshot and then runs each registered modifier in the order it was added, so modifier effects
 * never stack across refreshes. The models wrap fixed item data together with live player or
 * inventory state, and they raise property-change notifications by name so bound views re-read
 * values that are computed.
 */
using Gravity.Farm;
using Gravity.Platform;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 全局狀態切換處理
/// </summary>
public class GlobalManager : MonoBehaviour
{
    [SerializeField]
    public bool isPopMenuAd;

    [SerializeField]
    public bool isPopDailyReward;

    [SerializeField]
    public bool loadBannerAd;

    public GameDataSourceModel dataSource;

    /// <summary>
    /// Lazily resolves the single manager: it reuses the cached field, then searches the scene, and
    /// only then creates a new object. Init runs only on that last path, so a manager found in the
    /// scene keeps whatever levelData it was serialized with.
    /// </summary>
    public static GlobalManager Instance
    {
        get
        {
            if (instance != null)
                return instance;

            instance = GameObject.FindObjectOfType<GlobalManager>();

            if (instance == null)
            {
                GameObject newObj = new GameObject("GlobalManager");
                // Unity runs Awake inside AddComponent, so dataSource and the snapshot already
                // exist by the time Init is called on the next line.
                instance = newObj.AddComponent<GlobalManager>();
                instance.Init();
            }

            return instance;
        }
    }

    [Serializable]
    public class LevelData
    {
        //當前關卡是否需要開啟，用於玩家完成簡單or困難關卡直接進入下一個簡單or困難關卡
        public bool isNeedOpen = false;
        //紀錄上一個成功破關結果
        public bool isSuccess = false;
        /// <summary>
        /// -1 marks that no level has been recorded yet.
        /// </summary>
        public int lastLevelID = -1;
    }

    public LevelData levelData;
    public string endlessLevelID;

    /// <summary>
    /// Keeps a screen-state memento here so it outlives scene changes along with this persistent
    /// object.
    /// </summary>
    public ScreenManagerEx.StateMemento StateMementtoSave = new ScreenManagerEx.StateMemento();
    internal string nextSceneName = string.Empty;

    private static GlobalManager instance;

    /// <summary>
    /// 存放公用數據轉換者
    /// </summary>
    private List<IDataModifier> modifierList;
    /// <summary>
    /// 遊戲數據(原始)
    /// </summary>
    private GameDataSourceModel clonedDataSource;

    #region Unity

    /// <summary>
    /// Creates the data source and snapshots it before any modifier can exist, so the snapshot
    /// holds the unmodified baseline that Refresh restores.
    /// </summary>
    private void Awake()
    {
        Application.targetFrameRate = 60;
        // Keeps this manager, and with it the flags and the snapshot, alive across scene loads.
        DontDestroyOnLoad(transform.gameObject);

        modifierList = new List<IDataModifier>();
        dataSource = new GameDataSourceModel();

        SaveData();
        // Starts as true so the menu ad is allowed on the first menu visit after launch.
        isPopMenuAd = true;
    }

    private void OnDisable()
    {
        // Clearing the cache makes the next Instance access search or create again instead of
        // returning a disabled component.
        instance = null;
    }

    #endregion

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        // Creates levelData here and then creates the three singleton instances that Cleaner later
        // clears.
        levelData = new LevelData();
        PlayerCharacter.Instance.CreateInstance();
        GameStateManager.Instance.CreateInstance();
        BagManager.Instance.CreateInstance();
    }

    /// <summary>
    /// 清除處理
    /// </summary>
    private void Cleaner()
    {
        // Clears the same three singletons that Init creates.
        PlayerCharacter.Instance.ClearInstance();
        GameStateManager.Instance.ClearInstance();
        BagManager.Instance.ClearInstance();
    }

    /// <summary>
    /// 讀取原始遊戲數據
    /// </summary>
    private void LoadData()
    {
        // Resets inGamePlay before copying the baseline back in.
        dataSource.inGamePlay = false;
        // Overwrites the live dataSource from the snapshot; any object holding a reference to
        // dataSource sees the restored values.
        dataSource.CopyClone(clonedDataSource);
    }

    /// <summary>
    /// 保存原始遊戲數據
    /// </summary>
    private void SaveData()
    {
        // Snapshots the current dataSource; Refresh always starts from this copy.
        clonedDataSource = dataSource.Clone();
    }

    #region 遊戲數據加工

    /// <summary>
    /// 增加數據轉換對象
    /// </summary>
    /// <param name="modifier"></param>
    public void AddModifier(IDataModifier modifier)
    {
        // Duplicates are ignored, so a modifier is applied at most once per Refresh, but Refresh
        // still runs even when the modifier was already present.
        if (!modifierList.Contains(modifier))
        {
            modifierList.Add(modifier);
        }

        Refresh();
    }

    /// <summary>
    /// 減少數據轉換對象
    /// </summary>
    /// <param name="modifier"></param>
    public void RemoveModifier(IDataModifier modifier)
    {
        // Removing a modifier that is not registered changes nothing except triggering a Refresh.
        if (modifierList.Contains(modifier))
        {
            modifierList.Remove(modifier);
        }

        Refresh();
    }

    /// <summary>
    /// 刷新
    /// </summary>
    public void Refresh()
    {
        // Restores the baseline first so that each modifier works on clean data rather than on the
        // result of the previous refresh.
        LoadData();

        // Modifiers run in insertion order. For example, if a doubling modifier and a +10 modifier
        // are added in that order, a baseline of 5 becomes 20; added the other way round, it
        // becomes 30.
        foreach (var modifier in modifierList)
        {
            modifier.Modify(dataSource);
        }
    }
    #endregion
}

/// <summary>
/// 廣告時通知給Native的Model
/// </summary>
public class AdvertisementItemModel : Gravity.DataBinding.BindableObject
{
    private AdvertisementItem nestData;
    private AdvertisementItemState nestState;
    private string countDownFormat;

    public string CountDownFormat
    {
        get { return this.countDownFormat; }
        // FormatDescription is only re-notified when SetProperty reports that the value actually
        // changed.
        set { if (this.SetProperty(ref this.countDownFormat, value)) this.NotifyPropertyChanged("FormatDescription"); }
    }

    public AdvertisementItem NestData
    {
        get { return this.nestData; }
    }

    public AdvertisementItemState NestState
    {
        get { return this.nestState; }
    }

    /// <summary>
    /// This property and the two below are computed from nestState, so they only update in views
    /// through the notifications raised in OnStatePropertyChanged or SetItemState.
    /// </summary>
    public bool IsCountDown
    {
        get { return this.nestState.ItemState == AdsItemSate.CountDown; }
    }

    public bool CanViewAd
    {
        get { return this.nestState.ItemState == AdsItemSate.CountDownComplete; }
    }

    public int ViewAdCount
    {
        get { return this.nestState.ViewCount; }
    }


    private Gravity.DataBinding.ICommand claimCommand;

    public Gravity.DataBinding.ICommand ClaimCommand
    {
        get { return this.claimCommand; }
        set { this.SetProperty(ref this.claimCommand, value); }
    }

    public AdCategory Category
    {
        get { return this.nestData.Category; }
    }

    /// <summary>
    /// Looks up the ad data by item id; the state starts as a fresh default until SetItemState
    /// supplies the real one.
    /// </summary>
    public AdvertisementItemModel(string itemID)
    {
        this.nestData = GameDataSet.Instance.GetAdvertisementItemData(itemID);
        this.nestState = new AdvertisementItemState();
    }

    /// <summary>
    /// Same as the id constructor, but the lookup is by ad category.
    /// </summary>
    public AdvertisementItemModel(AdCategory itemCategory)
    {
        this.nestData = GameDataSet.Instance.GetAdvertisementItemData(itemCategory);
        this.nestState = new AdvertisementItemState();
    }

    public void SetItemState(AdvertisementItemState msg)
    {
        // Replaces the state and listens to the new instance only, then notifies every property because
        // all the state-derived values may have changed at once.
        this.nestState.PropertyChanged -= OnStatePropertyChanged;
        this.nestState = msg;
        this.nestState.PropertyChanged += OnStatePropertyChanged;
        this.NotifyAllPropertiesChanged();
    }

    private void OnStatePropertyChanged(object obj, string propertyName)
    {
        switch (propertyName)
        {
            // Only ItemState changes are forwarded; any other state property change raises nothing
            // here.
            case "ItemState":
                {
                    NotifyPropertyChanged("CanViewAd");
                    NotifyPropertyChanged("IsCountDown");
                    NotifyPropertyChanged("CanClaim");
                    break;
                }
        }
    }
}

/// <summary>
/// 商店廣告項目Item
/// </summary>
public class ShopAdsItemModel : ShopItemModel
{

    private AdvertisementItem itemData;

    public override string IconName
    {
        get { return this.itemData.ItemIcon; }
    }

    public override string Description
    {
        get { return this.itemData.Description; }
    }

    public ShopAdsItemModel(string shopItemID, ShopItemData shopItemData, AdvertisementItem itemData) : base(shopItemID, shopItemData)
    {
        this.itemData = itemData;
    }
}

public class ShopCurrencyItemModel : ShopItemModel
{
    /// <summary>
    /// 嵌套的貨幣物品資料，初始化時將其輸入
    /// </summary>
    private CurrencyItemData nestedCurrencyItemData;

    public CurrencyItemData NestedCurrencyItemData
    {
        get { return this.nestedCurrencyItemData; }
    }

    /// <summary>
    /// 出售時會獲得的數量
    /// </summary>
    public int SellAmount
    {
        get { return this.nestedCurrencyItemData.Amount; }
    }

    /// <summary>
    /// 贈送的數量
    /// </summary>
    public int ExtraAmount
    {
        // Extra is the id of another currency item. The bonus is that item's Amount, and it falls
        // back to 0 when the id is null, empty or not found.
        get
        {
            if (string.IsNullOrEmpty(this.nestedCurrencyItemData.Extra))
            {
                return 0;
            }

            var extraItem = GameDataSet.Instance.GetCurrencyItemData(this.nestedCurrencyItemData.Extra);
            if (extraItem == null)
            {
                return 0;
            }

            return extraItem.Amount;
        }
    }

    /// <summary>
    /// 增送的和贈送的總計
    /// </summary>
    public int AllAmount
    {
        // For example, an Amount of 100 with an Extra item whose Amount is 20 gives 120.
        get { return this.SellAmount + this.ExtraAmount; }
    }

    public override string IconName
    {
        get { return this.nestedCurrencyItemData.IconName; }
    }

    public override string ItemName
    {
        get
        {
            // The localized name is used as a format template with Amount as {0}; for example,
            // "{0} Gold" with an Amount of 100 reads "100 Gold".
            var rawName = this.nestedCurrencyItemData.Name;
            return string.Format(Localization.Instance.Get(rawName), this.nestedCurrencyItemData.Amount);
        }
    }

    public override string Description
    {
        get { return this.nestedCurrencyItemData.Description; }
    }

    public bool IsExtra
    {
        // True whenever Extra names an item; null or an empty string means no bonus.
        get { return !string.IsNullOrEmpty(this.nestedCurrencyItemData.Extra); }
    }

    public ShopCurrencyItemModel(string shopItemID, ShopItemData shopItemData, CurrencyItemData currencyItemData) : base(shopItemID, shopItemData)
    {
        this.nestedCurrencyItemData = currencyItemData;
    }
}

public abstract class ShopItemModel : Gravity.DataBinding.BindableObject
{
    private ShopItemData nestedShopItemData;
    private string shopItemID;

    protected string paymentFormatText;

    public ShopItemData NestedShopItemData
    {
        get { return this.nestedShopItemData; }
    }

    public ItemType ItemType
    {
        get { return this.nestedShopItemData.Category; }
    }

    public ShopType ItemShopType
    {
        get { return this.nestedShopItemData.Type; }
    }

    public string ShopItemID
    {
        get { return this.shopItemID; }
    }

    public string CostCurrencyName
    {
        get { return PlayerCharacter.ConvertCurrenyTypeToIconName(this.nestedShopItemData.Currency); }
    }

    /// <summary>
    /// Only CNY-priced items ask the native provider for a store-localized price by ProductID.
    /// Other currencies, a missing provider, or an empty localized string all fall back to
    /// PriceDesc.
    /// </summary>
    public virtual string CostCurrencyCount
    {
        get
        {
            var nativeProvider = ServiceProviderManager.Instance;
            if (nativeProvider != null && nestedShopItemData.Currency == CurrencyType.CNY)
            {
                var localizePrice = nativeProvider.GetLocalizedPriceString(this.nestedShopItemData.ProductID);

                if (string.IsNullOrEmpty(localizePrice))
                {
                    return this.nestedShopItemData.PriceDesc;
                }

                return localizePrice;
            }

            return this.nestedShopItemData.PriceDesc;
        }
    }

    public virtual string ItemName
    {
        get { return ""; }
    }

    public virtual string IconName
    {
        get { return ""; }
    }

    public virtual string Description
    {
        get { return ""; }
    }

    private Gravity.DataBinding.ICommand buyCommand;

    public Gravity.DataBinding.ICommand BuyCommand
    {
        get { return this.buyCommand; }
        set { this.SetProperty(ref this.buyCommand, value); }
    }

    public ShopItemModel(string shopItemID, ShopItemData shopItemData)
    {
        this.shopItemID = shopItemID;
        this.nestedShopItemData = shopItemData;
    }

    /// <summary>
    /// 觸發通知 NativeProvider 的數據已經初始化結束
    /// </summary>
    public void OnStoreInitCompleted()
    {
        NotifyPropertyChanged("CostCurrencyCount");
        NotifyPropertyChanged("PaymentFormat");
    }
}

/// <summary>
/// 皮肤
/// </summary>
public class SkinItemModel : Gravity.DataBinding.BindableObject
{
    private FarmSkinItemData nestData;

    private SkinState nestState;

    public string ID
    {
        get { return this.nestData.id; }
    }

    public string Icon
    {
        get { return this.nestData.icon; }
    }

    public int Price
    {
        get { return this.nestData.price; }
    }

    /// <summary>
    /// Decoration skins count as unlocked as soon as the player's gold covers the price. Other skins
    /// read the inventory unlock state loaded in the constructor.
    /// </summary>
    public bool IsUnlock
    {
        get {

            if (this.nestData.category == SkinCategory.Decorate)
            {
                return PlayerCharacter.Instance.Gold >= this.nestData.price;
            }
            return this.nestState.UnlockState == UnlockState.Unlock;
        }
    }

    public bool CanAfford
    {
        get
        {
            return PlayerCharacter.Instance.Gold >= this.nestData.price;
        }
    }

    private Drag drag;
    /// <summary>
    /// Wiring is set up on each assignment: the drag event goes to OnDragStart and the end of the
    /// drag goes to OnDragEnd; the previous drag's wiring is removed first.
    /// </summary>
    public Drag Drag { 
        get => drag; 
        set {
            if (drag != null)
            {
                drag.OnDragEvent.RemoveListener(OnDragStart);
                drag.OnEndDragEvent.RemoveListener(OnDragEnd);
            }
            drag = value;
            if (drag != null)
            {
                drag.OnDragEvent.AddListener(OnDragStart);
                drag.OnEndDragEvent.AddListener(OnDragEnd);
            }
        } 
    }
    public Action<SkinItemModel> DragStartEvent;
    public Action<SkinItemModel, UnityEngine.EventSystems.PointerEventData> DragEndEvent;

    public SkinPosition Position { get { return this.nestData.position; } }

    public SkinItemModel(FarmSkinItemData _nestData)
    {
        nestData = _nestData;
        // Only non-decoration skins read their state from the inventory; decoration skins never set
        // nestState, and IsUnlock does not read it for them.
        if (nestData.category != SkinCategory.Decorate)
        {
            BagManager.Instance.InventoryMsg.SkinItems.TryGetValue(this.nestData.id, out this.nestState);
        }
    }

    public void OnDragStart(UnityEngine.EventSystems.PointerEventData eventData, UnityEngine.GameObject _Object)
    {
        if (DragStartEvent != null)
        {
            this.DragStartEvent(this);
        }
    }

    public void OnDragEnd(UnityEngine.EventSystems.PointerEventData eventData, UnityEngine.GameObject _Object)
    {
        if (DragEndEvent != null)
        {
            this.DragEndEvent(this, eventData);
        }
    }

    /// <summary>
    /// IsUnlock and CanAfford are read from player gold and inventory, so callers must invoke this
    /// after those change for bound views to update.
    /// </summary>
    public void UpdateState()
    {
        this.NotifyPropertyChanged("IsUnlock");
        this.NotifyPropertyChanged("CanAfford");
    }
}

public class UnlockItemModel : Gravity.DataBinding.BindableObject
{
    private UnlockItem nestData;

    public string Icon
    {
        get { return this.nestData.icon; }
    }

    public string Name
    {
        // The name is localized on every read, so it follows the current language.
        get { return Localization.Instance.Get(this.nestData.nameKey); }
    }

    private bool selected;

    public bool Selected
    {
        get { return this.selected; }
        set { this.SetProperty(ref this.selected, value); }
    }

    public Gravity.DataBinding.ICommand ClickCommand { get; set; }

    public UnlockItemModel(UnlockItem itemData)
    {
        this.nestData = itemData;
    }
}
