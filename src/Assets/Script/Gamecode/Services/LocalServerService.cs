/*
 * Runs the game's server logic locally inside the client. Init loads player, inventory and farm
 * state once from DatabaseService; request methods then change these objects in memory, write them
 * back with database.Update and push them to the client as message buffers through clientService
 * events. Most request methods follow one shape: validate and reply with a failure result, or
 * change the data, save, sync and reply with success. Init must run before BeginGame, and
 * clientService must be assigned before any request, because every reply and sync goes through it.
 * A scheduled midnight task, store purchase callbacks and ad result callbacks re-enter the same
 * methods later and share the same in-memory objects.
 */
using Gravity.Platform;
using Gravity.Platform.IAP;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Gravity.Farm
{
    /// <summary>
    /// Client requests arrive as calls to the public methods. Answers go back through clientService
    /// events, not return values, so a caller learns the outcome only from the raised reply.
    /// </summary>
    public class LocalServerService : IServerService
    {
        /// <summary>
        /// The instance lives in the nested class's static field, so the runtime builds it once,
        /// thread-safely, before the first read through Instance.
        /// </summary>
        public static LocalServerService Instance { get { return Nested.instance; } }

        private class Nested
        {
            internal static readonly LocalServerService instance = new LocalServerService();
        }

        /// <summary>
        /// The logger is tagged with the declaring type, found by reflection, so its messages show
        /// LocalServerService as their source.
        /// </summary>
        private static readonly ILogger logger = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Init & Shutdown

        /// <summary>
        /// The three persisted objects are set in Init from the database, and the request methods
        /// change these same instances. Save writes them back and Sync sends them to the client.
        /// </summary>
        private Player player;
        private Inventory inventory;
        private State state;
        /// <summary>
        /// Assigned from outside this class. Every reply and every Sync call dereferences it, so it
        /// must be set before the first request.
        /// </summary>
        internal ClientService clientService;
        internal IServerNetworkService remoteServerService;

        private TimeService timeService;
        private DatabaseService database;
        private GameDataSet gameData;

        private ObjectiveManager objectiveManager;

        /// <summary>
        /// Seeded once per Init with a fresh value from Utility.GenerateRandomInt32.
        /// </summary>
        private System.Random random;

        /// <summary>
        /// Order matters here. The database must be loaded before the Find calls read from it, and
        /// gameData must be initialized before InitIAP reads its product table. BeginGame called
        /// before Init dereferences a null player.
        /// </summary>
        public void Init()
        {
            int seed = Utility.GenerateRandomInt32();
            random = new System.Random(seed);

            objectiveManager = new ObjectiveManager();
            database = DatabaseService.Instance;
            var result = database.Load();
            gameData = GameDataSet.Instance;
            gameData.Init();
            timeService = TimeService.Instance;
            player = database.FindPlayer();
            inventory = database.FindInventory();
            state = database.FindState();

            InitIAP();
        }

        /// <summary>
        /// After Shutdown, objectiveManager and gameData are null, so request methods that use them
        /// throw until Init runs again. Player, inventory and state stay in memory.
        /// </summary>
        public void Shutdown()
        {
            objectiveManager = null;
            // The midnight reset ends with the game; the next BeginGame schedules its own.
            if (dailyResetTask != null)
                timeService.StopTask(dailyResetTask);
            // Clearing the handle lets DailyResetCountdownTask schedule a new task, since it
            // returns early while a handle is kept.
            dailyResetTask = null;

            gameData = null;
            database.Shutdown();
        }

        #endregion

        #region Begin & End Game

        /// <summary>
        /// Starts a session: applies a missed daily reset, rebuilds mission objectives, prepares ad
        /// states, schedules the midnight task, then stores and pushes all three objects.
        /// </summary>
        public void BeginGame()
        {
            var now = TimeUtility.Now();
            // A new calendar day since the previous login triggers the reset before missions
            // start. BeginMission below then rebuilds objectives from the newly generated daily
            // missions rather than the old ones.
            if (!TimeUtility.IsSameDay(player.LastLogin, now))
            {
                DailyReset();
            }
            // LastLogin is written only after the check, so the comparison always sees the
            // previous session's time.
            player.LastLogin = now;

            BeginMission();
            // Runs before the saves below, so ad states added or finished here are stored and sent
            // in this same pass.
            BeginInitAd();
            // Has no effect if a midnight task is already pending from an earlier call.
            DailyResetCountdownTask();

            // Update all state
            SavePlayer();
            // Saving comes first, then the same in-memory objects are pushed to the client.
            SaveState();
            SaveInventory();

            SyncPlayer();
            SyncState();
            SyncInventory();
        }

        /// <summary>
        /// Clears the mission objectives and saves, but sends nothing to the client and leaves the
        /// midnight task pending. Only Shutdown or the task itself stops it.
        /// </summary>
        public void EndGame()
        {
            EndMission();

            // Save all state
            SavePlayer();
            SaveInventory();
            SaveState();
        }

        #endregion

        #region Daily Reset

        /// <summary>
        /// Nothing is saved or synced here. BeginGame and OnDailyReset do that after calling it.
        /// </summary>
        private void DailyReset()
        {
            ResetDailyMission();
            // Each ad's daily view count restarts at zero. Items that hit their daily cap (Finish)
            // become viewable again, while items still in CountDown keep their running countdown.
            foreach (var adState in state.AdItemStates.Values)
            {
                adState.ViewCount = 0;
                if (adState.ItemState == AdsItemSate.Finish)
                    adState.ItemState = AdsItemSate.CountDownComplete;
            }
        }

        #endregion

        #region Sync & Save per state

        /// <summary>
        /// Each Sync serializes the current in-memory object with its own GetMessageBuffer and
        /// pushes it to the client. Nothing is saved, so a sync without a prior save leaves the
        /// database behind the client.
        /// </summary>
        public void SyncPlayer()
        {
            var buffer = player.GetMessageBuffer();
            clientService.RaisePushPlayerDataEvent(buffer);
        }

        public void SyncInventory()
        {
            var buffer = inventory.GetMessageBuffer();
            clientService.RaisePushInventoryDataEvent(buffer);
        }

        public void SyncState()
        {
            var buffer = state.GetMessageBuffer();
            clientService.RaisePushStateDataEvent(buffer);
        }

        /// <summary>
        /// Each Save writes only to the database and sends nothing to the client. Callers pair it
        /// with the matching Sync.
        /// </summary>
        public void SavePlayer()
        {
            database.Update(player);
        }

        public void SaveInventory()
        {
            database.Update(inventory);
        }

        public void SaveState()
        {
            database.Update(state);
        }

        #endregion

        #region Account

        /// <summary>
        /// No accounts are kept locally. The reply is Success with an empty message, and username
        /// and password are not read. Login and Logout below answer the same way.
        /// </summary>
        public void CreateAccount(string username, string password)
        {
            clientService.RaiseReplyCreateAccountEvent(AccountResult.Success, string.Empty);
        }

        public void Login(string username, string password)
        {
            clientService.RaiseReplyLoginEvent(LoginResult.Success, string.Empty);
        }

        public void Logout()
        {
            clientService.RaiseReplyLogoutEvent(LoginResult.Success);
        }

        public void SetUsername(string username)
        {
        }

        public void SetUserIcon(string icon)
        {
        }

        /// <summary>
        /// These reads resend the in-memory data; nothing is reloaded from the database.
        /// </summary>
        public void GetPlayerData()
        {
            SyncPlayer();
        }

        public void GetInventoryData()
        {
            SyncInventory();
        }

        public void GetStateData()
        {
            SyncState();
        }

        #endregion

        #region Currency

        /// <summary>
        /// The amount goes through CheckCurrencyAmount, so a negative amount adds nothing instead
        /// of subtracting. Nothing is saved or synced here; the caller does that.
        /// </summary>
        public void AddGold(int amount)
        {
            int value = CheckCurrencyAmount(amount);
            player.Gold += value;
        }

        public void AddDiamond(int amount)
        {
            int value = CheckCurrencyAmount(amount);
            player.Diamond += value;
        }

        /// <summary>
        /// No balance check is made here, and callers test CanAfford first. For example, with 50
        /// gold, SpendCoin(80) would leave -30.
        /// </summary>
        public void SpendCoin(int amount)
        {
            int value = CheckCurrencyAmount(amount);
            player.Gold -= value;
        }

        public void SpendDiamond(int amount)
        {
            int value = CheckCurrencyAmount(amount);
            player.Diamond -= value;
        }

        /// <summary>
        /// CNY is not deducted locally because it is paid through the store purchase flow. Any
        /// other unlisted currency only logs an error.
        /// </summary>
        public void Spend(CurrencyType currency, int amount)
        {
            switch (currency)
            {
                case CurrencyType.Gold:
                    SpendCoin(amount);
                    break;
                case CurrencyType.Diamond:
                    SpendDiamond(amount);
                    break;
                case CurrencyType.CNY:
                    break;
                default:
                    logger.Error("Invalid currency type {0}", currency);
                    break;
            }
        }

        /// <summary>
        /// The test is inclusive: 100 gold covers a price of 100. CNY always passes because the
        /// store settles that payment, and an unlisted currency is refused.
        /// </summary>
        public bool CanAfford(CurrencyType currency, int price)
        {
            switch (currency)
            {
                case CurrencyType.Gold:
                    return player.Gold >= price;
                case CurrencyType.Diamond:
                    return player.Diamond >= price;
                case CurrencyType.CNY:
                    return true;
                default:
                    logger.Error("Invalid currency type {0}", currency);
                    return false;
            }
        }

        /// <summary>
        /// Negative input is clamped to zero with a warning: -5 becomes 0, and 7 stays 7.
        /// </summary>
        private int CheckCurrencyAmount(int amount)
        {
            if (amount < 0)
                logger.Warn("Value is negative", null);
            return Math.Max(amount, 0);
        }

        #endregion

        #region Add Item

        /// <summary>
        /// Guard for the typed add methods. A null lookup result, or a record of the wrong item
        /// type, logs a warning and returns false, so the caller adds nothing.
        /// </summary>
        private bool CheckItemData(IItemData data, ItemType itemType)
        {
            if (data == null)
            {
                logger.Warn("ItemData is null", null);
                return false;
            }
            if (data.ItemType != itemType)
            {
                logger.Warn("Invalid ItemType {0}, required {1}", data.ItemType, itemType);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each reward amount is scaled by the factor: a reward of 3 with a factor of 2 grants 6.
        /// </summary>
        private void AddItems(IList<Reward> rewards, int amountFactor)
        {
            foreach (var reward in rewards)
            {
                AddItem(reward.GetItemRef(), reward.Amount * amountFactor);
            }
        }

        private void AddItems(IList<Reward> rewards)
        {
            foreach (var reward in rewards)
            {
                AddItem(reward.GetItemRef(), reward.Amount);
            }
        }

        /// <summary>
        /// Splits the reference into type and ID and forwards to the overload below.
        /// </summary>
        private void AddItem(ItemReferenceData itemRef, int amount)
        {
            AddItem(itemRef.ItemType, itemRef.ItemID, amount);
        }

        /// <summary>
        /// Grants a number of units of one item, by type and ID. Currency scales the record's
        /// Amount and special items pass the amount on. Types without a case of their own fall to
        /// the default branch, which repeats the single-item AddItem once per unit.
        /// </summary>
        private void AddItem(ItemType itemType, string itemID, int amount)
        {
            switch (itemType)
            {
                case ItemType.Currency:
                    {
                        var currencyItemData = gameData.GetCurrencyItemData(itemID);
                        if (currencyItemData != null)
                        {
                            // The record's Amount is the value of one unit: a currency item worth
                            // 100, granted with amount 3, adds 300. This path does not follow the
                            // record's Extra link the way AddCurrency(CurrencyItemData) does.
                            int finalAmount = currencyItemData.Amount * amount;
                            AddCurrency(currencyItemData.CurrencyType, finalAmount);
                        }
                        else
                        {
                            logger.Error("Invalid currency item {0}", itemID);
                        }
                        break;
                    }
                case ItemType.Fragment:
                    {
                        var fragmentItemData = gameData.GetFragmentItemData(itemID);
                        AddFragmentItem(fragmentItemData);
                        break;
                    }
                case ItemType.SpecialItem:
                    {
                        var specialItemData = gameData.GetSpecialItemData(itemID);
                        if (specialItemData != null)
                            AddSpecialItem(specialItemData, amount);
                        else
                            logger.Error("Invalid special item {0}", itemID);
                        break;
                    }
                case ItemType.Character:
                    break;
                default:
                    {
                        // For example, a package granted with amount 2 is opened twice, and each
                        // pass adds all of its entries. An amount of zero or less adds nothing.
                        var itemRef = new ItemReferenceData(itemType, itemID);
                        for (int i = 0; i < amount; ++i)
                        {
                            AddItem(itemRef);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Adds exactly one unit. The full record is looked up by ID and handed to the typed adder,
        /// which checks it again with CheckItemData, so an unknown ID only logs a warning. Nested
        /// packages lead back here through AddPackage and the default branch of the by-type
        /// AddItem.
        /// </summary>
        public void AddItem(IItemData itemData)
        {
            if (itemData == null)
            {
                logger.Warn("ItemData is null", null);
                return;
            }

            switch (itemData.ItemType)
            {
                case ItemType.Currency:
                    {
                        var currencyItemData = gameData.GetCurrencyItemData(itemData.ItemID);
                        AddCurrency(currencyItemData);
                        break;
                    }
                case ItemType.Package:
                    {
                        var packageItemData = gameData.GetPackageItemData(itemData.ItemID);
                        AddPackage(packageItemData);
                        break;
                    }
                case ItemType.Fragment:
                    {
                        var fragmentItemData = gameData.GetFragmentItemData(itemData.ItemID);
                        AddFragmentItem(fragmentItemData);
                        break;
                    }
                case ItemType.SpecialItem:
                    {
                        var specialItemData = gameData.GetSpecialItemData(itemData.ItemID);
                        AddSpecialItem(specialItemData);
                        break;
                    }
                // None and Character are accepted without effect. Only types with no case at all
                // reach the error log.
                case ItemType.None:
                    break;
                case ItemType.Character:
                    break;
                default:
                    logger.Error("Unhandled item type {0}", itemData.ItemType);
                    break;
            }
        }

        /// <summary>
        /// Adds the record's Amount once through AddGold or AddDiamond, so a negative Amount is
        /// clamped. If the record names an Extra currency item, that item is looked up and added
        /// the same way, and the chain goes on until a record has no Extra. An Extra ID with no
        /// record gives null, which CheckItemData stops with a warning.
        /// </summary>
        private void AddCurrency(CurrencyItemData currencyItemData)
        {
            if (!CheckItemData(currencyItemData, ItemType.Currency))
            {
                return;
            }

            switch (currencyItemData.CurrencyType)
            {
                case CurrencyType.Gold:
                    AddGold(currencyItemData.Amount);
                    break;
                case CurrencyType.Diamond:
                    AddDiamond(currencyItemData.Amount);
                    break;
                default:
                    logger.Warn("Invalid currency type {0}", currencyItemData.CurrencyType);
                    break;
            }

            // Contains extra currency data
            if (currencyItemData.Extra != null)
            {
                var extraData = gameData.GetCurrencyItemData(currencyItemData.Extra);
                AddCurrency(extraData);
            }
        }

        /// <summary>
        /// Only Gold and Diamond change a balance. Any other currency type logs a warning and adds
        /// nothing.
        /// </summary>
        private void AddCurrency(CurrencyType currencyType, int amount)
        {
            switch (currencyType)
            {
                case CurrencyType.Gold:
                    {
                        AddGold(amount);
                        break;
                    }
                case CurrencyType.Diamond:
                    {
                        AddDiamond(amount);
                        break;
                    }
                default:
                    {
                        logger.Warn("Invalid currency type {0}", currencyType);
                        break;
                    }
            }

        }

        /// <summary>
        /// Each entry is granted through the by-type AddItem with its own amount, so a nested
        /// package entry is opened once per unit. Package ownership flags are not checked here;
        /// BuyShopItem and LocalAddShopItem handle those.
        /// </summary>
        public void AddPackage(PackageItemData packageItemData)
        {
            if (!CheckItemData(packageItemData, ItemType.Package))
            {
                return;
            }

            foreach (var entry in packageItemData.Data)
            {
                AddItem(entry.GetItemRef(), entry.Amount);
            }
        }

        /// <summary>
        /// After validation, LastAvatar is the only category with its own case. Any other category
        /// logs a warning.
        /// </summary>
        public void AddSpecialItem(SpecialItemData specialItemData, int amount = 1)
        {
            if (!CheckItemData(specialItemData, ItemType.SpecialItem))
            {
                return;
            }

            var type = specialItemData.ItemCategory;
            switch (type)
            {
                case SpecialItemData.Category.LastAvatar:
                    {
                        break;
                    }
                default:
                    {
                        logger.Warn("Invalid category {0}", specialItemData.ItemCategory);
                        break;
                    }
            }
        }

        private void AddFragmentItem(FragmentItemData fragmentData, int amount = 1)
        {

        }

        #endregion

        #region Scheduled Task

        /// <summary>
        /// Handle of the scheduled midnight action. Null means none is pending, and
        /// DailyResetCountdownTask will not schedule while it is set.
        /// </summary>
        private IEnumerator dailyResetTask;

        /// <summary>
        /// Schedules one action at the next local midnight. For example, at 22:30 the next day's
        /// date is taken and its time set to 00:00, so the delay passed is 1 hour 30 minutes.
        /// </summary>
        private void DailyResetCountdownTask()
        {
            if (dailyResetTask != null)
                return;

            var now = TimeUtility.Now();
            var tomorrow = now.AddDays(1);
            var midnight = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 0, 0, 0);
            dailyResetTask = timeService.CreateScheduledAction(OnDailyReset, midnight - now);
            timeService.StartTask(dailyResetTask);
        }

        /// <summary>
        /// The handle is stopped and cleared before rescheduling, because DailyResetCountdownTask
        /// returns early while it is non-null; otherwise the next midnight would never be
        /// scheduled. State is saved and synced in between, so the client sees the reset at once.
        /// </summary>
        private void OnDailyReset()
        {
            DailyReset();
            timeService.StopTask(dailyResetTask);
            dailyResetTask = null;

            // Update all state
            SaveInventory();
            SavePlayer();
            SaveState();

            SyncInventory();
            SyncPlayer();
            SyncState();

            DailyResetCountdownTask();
        }

        #endregion

        #region IAP

        /// <summary>
        /// Every product from the game data is registered with the platform manager before its
        /// Init, so the store knows all products when it starts.
        /// </summary>
        private void InitIAP()
        {
            var iapManager = Gravity.Platform.ServiceProviderManager.Instance;
            foreach (var product in gameData.productDataDictionary.Values)
            {
                iapManager.Products.AddProductData(product);
            }
            iapManager.Init();
            // Init runs again for each new local server: subscribe once, so each store answer replies once.
            iapManager.PurchaseSucceeded -= OnPurchaseSucceeded;
            iapManager.PurchaseFailed -= OnPurchaseFailed;
            iapManager.RestoreProductItem -= OnRestoreProductItem;
            iapManager.PurchaseSucceeded += OnPurchaseSucceeded;
            iapManager.PurchaseFailed += OnPurchaseFailed;
            iapManager.RestoreProductItem += OnRestoreProductItem;
        }

        /// <summary>
        /// A restored shop item is granted again through LocalAddShopItem, with no reply to the
        /// client. For a package without IsRepeatBuy whose category flag is already set,
        /// LocalAddShopItem returns before granting. Avatar products cause no change here.
        /// </summary>
        private void OnRestoreProductItem(PurchaseArgs product)
        {
            var productData = gameData.GetProductData(product.productID);
            switch (productData.itemRef.category)
            {
                case ProductDataRef.Category.ShopItem:
                    {
                        LocalAddShopItem(productData.itemRef.itemID);
                        break;
                    }
                case ProductDataRef.Category.Avatar:
                    {
                        break;
                    }
                default:
                    {
                        logger.Error("Unhandled orderType {0}", productData.itemRef.category);
                        break;
                    }
            }
        }

        /// <summary>
        /// For shop items, the store's error text goes back to the client. Avatar products are
        /// reported through the buy-item reply as a Character.
        /// </summary>
        private void OnPurchaseFailed(PurchaseArgs product, string error)
        {
            var productData = gameData.GetProductData(product.productID);
            switch (productData.itemRef.category)
            {
                case ProductDataRef.Category.ShopItem:
                    {
                        clientService.RaiseReplyBuyShopItemEvent(InventoryResult.PurchaseFailed, productData.itemRef.itemID, error);
                        break;
                    }
                case ProductDataRef.Category.Avatar:
                    {
                        clientService.RaiseReplyBuyItemEvent(InventoryResult.PurchaseFailed, ItemType.Character, productData.itemRef.itemID);
                        break;
                    }
                default:
                    {
                        logger.Error("Unhandled orderType {0}", productData.itemRef.category);
                        break;
                    }
            }
        }

        /// <summary>
        /// Shop items are granted, saved and synced before the success reply, so the client already
        /// holds the new data when it hears of the purchase.
        /// </summary>
        private void OnPurchaseSucceeded(PurchaseArgs product)
        {
            var productData = gameData.GetProductData(product.productID);
            switch (productData.itemRef.category)
            {
                case ProductDataRef.Category.ShopItem:
                    {
                        LocalAddShopItem(productData.itemRef.itemID);
                        clientService.RaiseReplyBuyShopItemEvent(InventoryResult.Success, productData.itemRef.itemID, "");
                        break;
                    }
                case ProductDataRef.Category.Avatar:
                    {
                        clientService.RaiseReplyBuyItemEvent(InventoryResult.Success, ItemType.Character, productData.itemRef.itemID);
                        break;
                    }
                default:
                    {
                        logger.Error("Unhandled orderType {0}", productData.itemRef.category);
                        break;
                    }
            }
        }

        /// <summary>
        /// Only starts the store flow. The result arrives later through OnPurchaseSucceeded or
        /// OnPurchaseFailed, and those handlers send the client's reply.
        /// </summary>
        private void PurchaseProductItem(string productID)
        {
            PurchaseArgs product = new PurchaseArgs();
            product.productID = productID;
            ServiceProviderManager.Instance.Purchase(product);
        }

        #endregion

        #region IFarm


        /// <summary>
        /// Picks a random action sequence for the slot's species type. UnityEngine.Random.Range
        /// with ints excludes the upper bound, so with 3 sequences the index is 0, 1 or 2, and at
        /// least one sequence must exist. The slot id must be present in SpeciesStates, which both
        /// callers check first. The local name shadows the field, hence this.state.
        /// </summary>
        private void InitSpeciesSeq(int id)
        {
            var state = this.state.SpeciesStates[id];
            var data = gameData.GetSpeciesSequence(state.SpeciesType);
            int randomIndex = UnityEngine.Random.Range(0, data.Count);
            state.SeqID = data[randomIndex].id;
        }

        /// <summary>
        /// Null or empty lists add nothing. A product seen for the first time gets a new state with
        /// count zero, and counts then accumulate: 4 held plus 3 harvested gives 7, and repeated
        /// ids in one list add up.
        /// </summary>
        private void AddSpeciesProduct(List<SpeciesProductItemData> products)
        {
            if (products == null || products.Count == 0)
            {
                return;
            }

            foreach (var item in products)
            {
                if (!state.ProductStates.ContainsKey(item.id))
                {
                    SpeciesProductState speciesProductState = new SpeciesProductState();
                    speciesProductState.Id = item.id;
                    state.ProductStates.Add(item.id, speciesProductState);
                }

                state.ProductStates[item.id].Count += item.count;
            }
        }

        /// <summary>
        /// Values above 7 are capped, so 9 is stored as 7. The reply carries the stored value.
        /// </summary>
        public void SetTutorialState(int stateCount)
        {
            if (stateCount > 7)
                stateCount = 7;
            state.TutorialState = stateCount;
            SaveState();
            clientService.RaiseReplySetTutorialStateEvent(MissionResult.Success, state.TutorialState);
        }

        public void GetTutorialState()
        {
            clientService.RaiseReplyGetTutorialStateEvent(state.TutorialState);
        }

        /// <summary>
        /// The whole flag word is replaced, not merged with earlier bits.
        /// </summary>
        public void SetTutorialFlag(uint flag)
        {
            state.TutorialFlag = flag;
            SaveState();
            clientService.RaiseReplySetTutorialFlagEvent(MissionResult.Success, state.TutorialFlag);
        }

        public void GetTutorialFlag()
        {
            clientService.RaiseReplyGetTutorialFlagEvent(state.TutorialFlag);
        }

        /// <summary>
        /// CurrentState indexes the slot's action sequence. A Claim action first grants the
        /// species' products, then the slot moves one step; at the last step it wraps to 0 and
        /// draws a new random sequence. With 3 actions, step 1 moves to 2 and replies actions[2],
        /// while step 2 wraps and replies the first action of the new sequence. An unknown slot
        /// replies InvalidSpecies with ChooseSpecies.
        /// </summary>
        public void CompleteCurrentAction(int species)
        {
            if (!state.SpeciesStates.TryGetValue(species, out SpeciesState speciesState))
            {
                clientService.RaiseReplyCompleteCurrentActionEvent(FarmResult.InvalidSpecies, species, SpeciesAction.ChooseSpecies);
                return;
            }

            var data = gameData.GetSequence(speciesState.SeqID).actions;
            switch (data[speciesState.CurrentState])
            {
                case SpeciesAction.Claim:
                    {
                        var products = gameData.GetSpeciesProduct(speciesState.SpeciesType);
                        AddSpeciesProduct(products);
                        break;
                    }
            }

            if (speciesState.CurrentState >= data.Count - 1)
            {
                speciesState.CurrentState = 0;
                InitSpeciesSeq(species);
                // Reloaded because InitSpeciesSeq changed SeqID, and the reply must name an action
                // from the new sequence.
                data = gameData.GetSequence(speciesState.SeqID).actions;
            }
            else
            {
                speciesState.CurrentState++;
            }
            SaveState();
            SyncState();
            clientService.RaiseReplyCompleteCurrentActionEvent(FarmResult.Success, species, data[speciesState.CurrentState]);
        }

        /// <summary>
        /// Validates the slot and the species data, charges gold unless the tutorial exemption
        /// applies, sets the type and draws its first sequence, then saves, syncs and replies.
        /// </summary>
        public void ChooseSpeciesType(int species, SpeciesType speciesType)
        {
            // Check species state
            if (!state.SpeciesStates.TryGetValue(species, out SpeciesState speciesState))
            {
                clientService.RaiseReplyChooseSpeciesTypeEvent(FarmResult.InvalidSpecies, species, speciesType);
                return;
            }

            // Check species type
            var speciesItemData = gameData.GetSpeciesItemData(speciesType);
            if (speciesItemData == null)
            {
                clientService.RaiseReplyChooseSpeciesTypeEvent(FarmResult.InvalidSpecies, species, speciesType);
                return;
            }

            // The price is waived only for a Lobster chosen while TutorialState is 5 or lower. A
            // Lobster at state 3 is free; a Lobster at state 6, or any other type at any state, is
            // charged.
            if (state.TutorialState > 5 ||
                speciesType != SpeciesType.Lobster)
            {
                if (!CanAfford(CurrencyType.Gold, speciesItemData.price))
                {
                    clientService.RaiseReplyChooseSpeciesTypeEvent(FarmResult.Fail, species, speciesType);
                    return;
                }

                Spend(CurrencyType.Gold, speciesItemData.price);
            }

            speciesState.SpeciesType = speciesType;
            InitSpeciesSeq(species);
            SavePlayer();
            SaveState();

            SyncPlayer();
            SyncState();
            clientService.RaiseReplyChooseSpeciesTypeEvent(FarmResult.Success, species, speciesType);
        }

        /// <summary>
        /// Every entry is checked before anything changes. An unknown product, a count that is too
        /// small or missing product data replies at the first bad entry, and nothing is sold. The
        /// two lists are filled in step, so index i refers to the same entry in both.
        /// </summary>
        public void SellProduct(FarmSellMessage message)
        {
            List<SpeciesProductState> sellSpeciesProductList = new List<SpeciesProductState>();
            List<SpeciesProductItemData> sellSpeciesProductItemDataList = new List<SpeciesProductItemData>();

            foreach (var item in message.sellList)
            {
                if (!state.ProductStates.TryGetValue(item.Key, out SpeciesProductState productState))
                {
                    clientService.RaiseReplySellProductEvent(FarmResult.InvalidProduct, message);
                    return;
                }
                else
                {
                    if (productState.Count < item.Value)
                    {
                        clientService.RaiseReplySellProductEvent(FarmResult.Fail, message);
                        return;
                    }

                    var productItemData = gameData.GetSpeciesProduct(item.Key);
                    if (productItemData == null)
                    {
                        clientService.RaiseReplySellProductEvent(FarmResult.InvalidProduct, message);
                        return;
                    }

                    sellSpeciesProductItemDataList.Add(productItemData);
                    sellSpeciesProductList.Add(productState);
                }
            }

            for(int i = 0; i < sellSpeciesProductList.Count; i++)
            {
                // The quantity is read back from the message by the state's Id, which equals its
                // dictionary key because AddSpeciesProduct sets both. Gold earned is price times
                // quantity: 15 per unit for 4 units adds 60.
                sellSpeciesProductList[i].Count -= message.sellList[sellSpeciesProductList[i].Id];
                player.Gold += (sellSpeciesProductItemDataList[i].sellingPrice * message.sellList[sellSpeciesProductList[i].Id]);
            }

            SavePlayer();
            SaveState();
            SyncPlayer();
            SyncState();
            clientService.RaiseReplySellProductEvent(FarmResult.Success, message);
        }

        /// <summary>
        /// Checks run in this order: the farm state exists, it is still locked, its config exists,
        /// and the player can afford it. An already unlocked farm replies Fail. Gold is spent only
        /// after every check passes.
        /// </summary>
        public void UnlockFarm(FarmSystemType farmType)
        {
            var farmState = state.GetFarmSystemState(farmType);
            if (farmState == null)
            {
                clientService.RaiseReplyUnlockFarmEvent(FarmResult.InvalidFarmSystem, farmType);
                return;
            }

            if (farmState.IsUnlock)
            {
                clientService.RaiseReplyUnlockFarmEvent(FarmResult.Fail, farmType);
                return;
            }
            var farmSystemData = gameData.GetFarmSystemData(farmType);

            if (farmSystemData == null)
            {
                clientService.RaiseReplyUnlockFarmEvent(FarmResult.InvalidFarmSystem, farmType);
                return;
            }

            if (!CanAfford(CurrencyType.Gold, farmSystemData.price))
            {
                clientService.RaiseReplyUnlockFarmEvent(FarmResult.Fail, farmType);
                return;
            }
            Spend(CurrencyType.Gold, farmSystemData.price);

            farmState.IsUnlock = true;

            SavePlayer();
            SaveState();

            SyncPlayer();
            SyncState();
            clientService.RaiseReplyUnlockFarmEvent(FarmResult.Success, farmType);
        }

        /// <summary>
        /// Unlocks the first locked slot in the farm's order. The price depends on how many slots
        /// are already open: with SpeciesCount 2 the cost is speciesPrice[2], and the count becomes
        /// 3. The capacity check runs before the price lookup, so the index stays below capacity;
        /// speciesPrice needs capacity entries. The reply carries the new slot Id, or 0 on failure.
        /// </summary>
        public void UnlockSpecies(FarmSystemType farmType)
        {
            var farmSystemData = gameData.GetFarmSystemData(farmType);
            if(farmSystemData == null)
            {
                clientService.RaiseReplyUnlockSpeciesEvent(FarmResult.InvalidFarmSystem, farmType, 0);
                return;
            }

            var farmState = state.GetFarmSystemState(farmType);
            if (farmState == null)
            {
                clientService.RaiseReplyUnlockSpeciesEvent(FarmResult.InvalidFarmSystem, farmType, 0);
                return;
            }

            SpeciesState currentSpeciesState = null;

            foreach (var speciesState in state.GetSpeciesStates(farmType))
            {
                if (!speciesState.IsUnlock)
                {
                    currentSpeciesState = speciesState;
                    break;
                }
            }


            if (currentSpeciesState == null)
            {
                clientService.RaiseReplyUnlockSpeciesEvent(FarmResult.Fail, farmType, 0);
                return;
            }

            if(farmState.SpeciesCount >= farmSystemData.capacity)
            {
                clientService.RaiseReplyUnlockSpeciesEvent(FarmResult.Fail, farmType, 0);
                return;
            }

            if (!CanAfford(CurrencyType.Gold, farmSystemData.speciesPrice[farmState.SpeciesCount]))
            {
                clientService.RaiseReplyUnlockSpeciesEvent(FarmResult.Fail, farmType, 0);
                return;
            }


            Spend(CurrencyType.Gold, farmSystemData.speciesPrice[farmState.SpeciesCount]);

            farmState.SpeciesCount++;
            currentSpeciesState.IsUnlock = true;

            SavePlayer();
            SaveState();

            SyncPlayer();
            SyncState();
            clientService.RaiseReplyUnlockSpeciesEvent(FarmResult.Success, farmType, currentSpeciesState.Id);
        }

        /// <summary>
        /// Uses the same slot choice and capacity check as UnlockSpecies, but charges no price and
        /// leaves gold as it is.
        /// </summary>
        public void UnlockSpeciesByVideo(FarmSystemType farmType)
        {
            var farmSystemData = gameData.GetFarmSystemData(farmType);
            if (farmSystemData == null)
            {
                clientService.RaiseReplyUnlockSpeciesEvent(FarmResult.InvalidFarmSystem, farmType, 0);
                return;
            }

            var farmState = state.GetFarmSystemState(farmType);
            if (farmState == null)
            {
                clientService.RaiseReplyUnlockSpeciesEvent(FarmResult.InvalidFarmSystem, farmType, 0);
                return;
            }

            SpeciesState currentSpeciesState = null;

            foreach (var speciesState in state.GetSpeciesStates(farmType))
            {
                if (!speciesState.IsUnlock)
                {
                    currentSpeciesState = speciesState;
                    break;
                }
            }

            if (currentSpeciesState == null)
            {
                clientService.RaiseReplyUnlockSpeciesEvent(FarmResult.Fail, farmType, 0);
                return;
            }

            if (farmState.SpeciesCount >= farmSystemData.capacity)
            {
                clientService.RaiseReplyUnlockSpeciesEvent(FarmResult.Fail, farmType, 0);
                return;
            }

            farmState.SpeciesCount++;
            currentSpeciesState.IsUnlock = true;

            SavePlayer();
            SaveState();

            SyncPlayer();
            SyncState();
            clientService.RaiseReplyUnlockSpeciesEvent(FarmResult.Success, farmType, currentSpeciesState.Id);
        }

        /// <summary>
        /// Adds one more batch of the species' products, and SpeciesType.None is ignored. Only the
        /// state is saved and synced; no reply event is raised.
        /// </summary>
        public void DoubleHarvest(SpeciesType speciesType)
        {
            if (speciesType == SpeciesType.None)
            {
                return;
            }

            var products = gameData.GetSpeciesProduct(speciesType);
            AddSpeciesProduct(products);
            SaveState();
            SyncState();
        }

        public void SellSpecies(int species)
        {
            if (!state.SpeciesStates.TryGetValue(species, out SpeciesState speciesState))
            {
                clientService.RaiseReplySellSpeciesEvent(FarmResult.InvalidSpecies, species);
                return;
            }
        }

        /// <summary>
        /// Each call for a Decorate skin charges its price, and its position bits are OR'd into
        /// DecorateFlag, so earlier decorations stay set (flag 01 with position 10 gives 11). Other
        /// skins must exist in the inventory. Gold is charged only while such a skin is locked;
        /// after that, applying it again is free and just sets RailSkin to its asset path.
        /// </summary>
        public void SetSkin(FarmSystemType farmType, string skinID)
        {
            FarmSkinItemData skinData = gameData.GetSkinData(skinID);
            if (skinData == null)
            {
                clientService.RaiseReplySetSkinEvent(FarmResult.Fail, farmType, skinID);
                return;
            }

            var farmState = state.GetFarmSystemState(farmType);
            if (farmState == null)
            {
                clientService.RaiseReplySetSkinEvent(FarmResult.InvalidFarmSystem, farmType, skinID);
                return;
            }

            if (skinData.category == SkinCategory.Decorate)
            {
                if (!CanAfford(CurrencyType.Gold, skinData.price))
                {
                    clientService.RaiseReplySetSkinEvent(FarmResult.Fail, farmType, skinID);
                    return;
                }
                SpendCoin(skinData.price);
                farmState.DecorateFlag |= skinData.position;
            }
            else
            {
                var skinState = inventory.GetSkinState(skinID);
                if (skinState == null)
                {
                    clientService.RaiseReplySetSkinEvent(FarmResult.Fail, farmType, skinID);
                    return;
                }

                if(skinState.UnlockState != UnlockState.Unlock)
                {
                    if(!CanAfford(CurrencyType.Gold, skinData.price))
                    {
                        clientService.RaiseReplySetSkinEvent(FarmResult.Fail, farmType, skinID);
                        return;
                    }
                    SpendCoin(skinData.price);
                    skinState.UnlockState = UnlockState.Unlock;
                }

                farmState.RailSkin = skinData.assetPath;
            }
            SavePlayer();
            SaveState();
            SaveInventory();

            SyncPlayer();
            SyncState();
            SyncInventory();
            clientService.RaiseReplySetSkinEvent(FarmResult.Success, farmType, skinID);
        }

        #endregion


        #region Rest System

        /// <summary>
        /// Stores the current time as the rest start and pushes it to the client.
        /// </summary>
        public void EnterRest()
        {
            player.LastRestStartTime = TimeUtility.Now();
            SavePlayer();
            SyncPlayer();
        }

        /// <summary>
        /// The start time is not cleared but moved one day earlier, so a rest begun at 10:00 now
        /// reads as begun at 10:00 the day before.
        /// </summary>
        public void EndRest()
        {
            player.LastRestStartTime = player.LastRestStartTime.AddDays(-1);
            SavePlayer();
            SyncPlayer();
        }

        #endregion

        #region Mission

        /// <summary>
        /// Empties the objective list and rebuilds it from the running daily missions in state. It
        /// runs after any DailyReset in BeginGame, so the rebuilt missions are the new ones.
        /// </summary>
        private void BeginMission()
        {
            objectiveManager.Reset();
            BeginDailyMissions();
        }

        /// <summary>
        /// Clears all objectives so no mission receives events after the game ends.
        /// </summary>
        private void EndMission()
        {
            objectiveManager.Reset();
        }

        private void HandleAvatarMissionCompleted(int missionID)
        {
            SaveState();
            SavePlayer();
            SaveInventory();

            SyncState();
            SyncPlayer();
            SyncInventory();
        }

        /// <summary>
        /// Only missions in the Running state get an objective. dailyMissionData is declared inside
        /// the loop body, so each completion handler keeps the ID of its own mission.
        /// </summary>
        private void BeginDailyMissions()
        {
            foreach (var item in state.DailyMissions)
            {
                var kpiMission = item.Value;
                var dailyMissionData = gameData.GetDailyMissionData(kpiMission.MissionID);
                var config = gameData.GetKPIConfig(dailyMissionData.Type);
                if (kpiMission.State == MissionState.Running)
                {
                    var mission = new Mission(kpiMission, config.Type, config.Operation, config.Function, dailyMissionData.TargetValue);
                    objectiveManager.AddObjective(mission);
                    mission.MissionCompleted += () => HandleDailyMissionCompleted(dailyMissionData.MissionID);
                }
            }
        }

        /// <summary>
        /// Objectives of the old missions are removed first so they stop receiving events. The
        /// dictionary is then replaced, and every new mission is registered whatever its state.
        /// </summary>
        private void ResetDailyMission()
        {
            foreach (var item in state.DailyMissions)
            {
                var tag = objectiveManager.FindWithTag(item.Value);
                objectiveManager.RemoveObjective(tag);
            }
            state.DailyMissions = GenerateDailyMissions();
            foreach (var item in state.DailyMissions)
            {
                var kpiMission = item.Value;
                var dailyMissionData = gameData.GetDailyMissionData(kpiMission.MissionID);
                var config = gameData.GetKPIConfig(dailyMissionData.Type);
                var mission = new Mission(kpiMission, config.Type, config.Operation, config.Function, dailyMissionData.TargetValue);
                objectiveManager.AddObjective(mission);
                mission.MissionCompleted += () => HandleDailyMissionCompleted(dailyMissionData.MissionID);
            }

        }

        private Dictionary<int, MissionMessage> GenerateDailyMissions()
        {
            return new Dictionary<int, MissionMessage>();
        }

        private void HandleDailyMissionCompleted(int missionID)
        {
        }

        #endregion

        #region Buy Item

        /// <summary>
        /// With isViewAds, the GetAvatar ad is shown and the method returns at once; the reply
        /// comes from the callback. A finished ad posts one WatchVideoAdAmount event for the
        /// missions and replies Success, and any other result replies PurchaseFailed.
        /// </summary>
        public void BuyItem(ItemType itemType, string itemID, bool isViewAds)
        {

            if (isViewAds)
            {
                var adsData = gameData.GetAdvertisementItemData(AdCategory.GetAvatar);
                AdvertisementManager.Instance.Show(adsData.AdSceneID, adsData.ItemAdsType, result =>
                {
                    if (result == AdsResult.Finished)
                    {
                        objectiveManager.PostEvent(KPIType.WatchVideoAdAmount, 1);
                        switch (itemType)
                        {
                            default:
                                clientService.RaiseReplyBuyItemEvent(InventoryResult.Success, itemType, itemID);
                                break;
                        }
                    }
                    else
                    {
                        clientService.RaiseReplyBuyItemEvent(InventoryResult.PurchaseFailed, itemType, itemID);
                    }
                });
                return;
            }

            Payment payment = null;
            var productID = string.Empty;

            // Outside the ad path, only Character items are accepted; other types reply
            // InvalidItemType.
            if (itemType != ItemType.Character)
            {
                clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidItemType, itemType, itemID);
                return;
            }


            if (payment != null && payment.Currency == CurrencyType.CNY)
            {
                PurchaseProductItem(productID);
            }
            else
            {
                LocalBuyItem(itemType, itemID);
            }
        }

        private void LocalBuyItem(ItemType itemType, string itemID)
        {
            switch (itemType)
            {
                case ItemType.Character:
                    break;
                default:
                    {
                        clientService.RaiseReplyBuyItemEvent(InventoryResult.InvalidItemType, itemType, itemID);
                        break;
                    }
            }
        }

        #endregion

        #region Shop

        /// <summary>
        /// Checks run in this order: the shop entry exists, the price is affordable, and for
        /// packages the category flag and the sale window. CNY items then go to the store and are
        /// granted in the purchase callbacks; all others are paid, granted and answered here.
        /// </summary>
        public void BuyShopItem(string id)
        {
            // Check shop item is exist
            var shopData = gameData.GetShopItemData(id);
            if (shopData == null)
            {
                clientService.RaiseReplyBuyShopItemEvent(InventoryResult.InvalidItemID, id, "");
                return;
            }

            // Check enough gold
            int price = shopData.IntPrice;
            if (!CanAfford(shopData.Currency, price))
            {
                clientService.RaiseReplyBuyShopItemEvent(GetInventoryOutOfMoneyError(shopData.Currency, shopData.IntPrice), id, "");
                return;
            }

            // Check package purchase
            if (shopData.Category == ItemType.Package)
            {
                var packageData = gameData.GetPackageItemData(shopData.ItemRef.ItemID);

                // Does not allow buy multiple same category item
                if (CheckPackageFlag(packageData.ItemCategory))
                {
                    clientService.RaiseReplyBuyShopItemEvent(InventoryResult.AlreadyBought, id, "");
                    return;
                }

                // A window whose EndDate is at or before its StartDate, or a current time outside
                // the window, also replies AlreadyBought. Both ends are inclusive: for 10:00 to
                // 12:00, 12:00 is allowed and 12:01 is not.
                if (packageData.EnablePeriod)
                {
                    if (packageData.Period.EndDate <= packageData.Period.StartDate)
                    {
                        clientService.RaiseReplyBuyShopItemEvent(InventoryResult.AlreadyBought, id, "");
                        return;
                    }
                    var now = TimeUtility.Now();
                    if (now < packageData.Period.StartDate || now > packageData.Period.EndDate)
                    {
                        clientService.RaiseReplyBuyShopItemEvent(InventoryResult.AlreadyBought, id, "");
                        return;
                    }
                }

            }
            // For CNY no gold or diamond is spent here; the store purchase is started, and the
            // grant and reply wait for its callback.
            if (shopData.Currency == CurrencyType.CNY)
            {
                PurchaseProductItem(shopData.ProductID);
            }
            else
            {
                Spend(shopData.Currency, price);
                LocalAddShopItem(id);
                clientService.RaiseReplyBuyShopItemEvent(InventoryResult.Success, id, "");
            }
        }

        /// <summary>
        /// Shared by local purchases, store success and store restore. The package window is
        /// checked again. For a package without IsRepeatBuy, the category flag is set on the first
        /// grant, and if it is already set the method returns before granting anything. Otherwise
        /// the shop entry's item is granted as one unit, and all three objects are saved and
        /// synced.
        /// </summary>
        private void LocalAddShopItem(string id)
        {
            var shopData = gameData.GetShopItemData(id);

            if (shopData.ItemRef.ItemType == ItemType.Currency)
            {
                var currencyItemData = gameData.GetCurrencyItemData(shopData.ItemRef.ItemID);
            }
            else if (shopData.Category == ItemType.Package)
            {
                var packageItemData = gameData.GetPackageItemData(shopData.ItemRef.ItemID);
                if (packageItemData.EnablePeriod)
                {
                    if (packageItemData.Period.EndDate <= packageItemData.Period.StartDate)
                    {
                        return;
                    }
                    var now = TimeUtility.Now();
                    if (now < packageItemData.Period.StartDate || now > packageItemData.Period.EndDate)
                    {
                        return;
                    }
                }

                if(!packageItemData.IsRepeatBuy)
                {
                    if (CheckPackageFlag(packageItemData.ItemCategory))
                    {
                        return;
                    }
                    SetPackageFlag(packageItemData.ItemCategory);
                }

            }
            else
            {
            }
            if (shopData != null)
            {
                AddItem(shopData.ItemRef);
            }

            SaveInventory();
            SavePlayer();
            SaveState();

            SyncInventory();
            SyncPlayer();
            SyncState();
        }

        /// <summary>
        /// Diamond maps to NotEnoughRuble. Every other currency, Gold included, takes the default
        /// branch, which logs an error and returns NotEnoughGold.
        /// </summary>
        private InventoryResult GetInventoryOutOfMoneyError(CurrencyType currency, int price)
        {
            switch (currency)
            {
                case CurrencyType.Diamond:
                    return InventoryResult.NotEnoughRuble;
                default:
                    logger.Error("Unsupported currency type {0}", currency);
                    return InventoryResult.NotEnoughGold;
            }
        }

        /// <summary>
        /// Bit test on the player's flags: with PackageFlag 0101 and a flag of 0100, the AND is
        /// nonzero, so the result is true.
        /// </summary>
        private bool CheckPackageFlag(PackageCategoryFlag flag)
        {
            return (player.PaymentState.PackageFlag & flag) != 0;
        }

        /// <summary>
        /// Sets the bit with OR and leaves the other category bits as they are.
        /// </summary>
        private void SetPackageFlag(PackageCategoryFlag flag)
        {
            player.PaymentState.PackageFlag |= flag;
        }

        #endregion


        #region Advertisement

        /// <summary>
        /// Every ad item in the game data that has no state yet gets one with zero views and
        /// CountDownComplete, the viewable state. Then each item in CountDown with countdown
        /// enabled becomes viewable once its CountDown span has passed since StartTime: with 30
        /// minutes from 10:00, it is complete at 10:45. Unlike GetViewAdCountDown, this pass does
        /// not check the daily cap.
        /// </summary>
        private void BeginInitAd()
        {
            var AdManager = AdvertisementManager.Instance;
            var TempTime = TimeUtility.Now();
            AdvertisementItem Item = null;
            foreach (var Pair in gameData.advertisementItemDictionary)
            {
                if (!state.AdItemStates.ContainsKey(Pair.Key))
                {
                    state.AdItemStates.Add(Pair.Key,
                        new AdvertisementItemState() 
                        {   ItemID = Pair.Key, 
                            ViewCount = 0, 
                            StartTime = default,
                            ItemState = AdsItemSate.CountDownComplete 
                        });
                }
            }
            foreach (var AdState in state.AdItemStates.Values)
            {
                if (AdState.ItemState == AdsItemSate.CountDown)
                {
                    Item = gameData.GetAdvertisementItemData(AdState.ItemID);
                    if (Item.EnableCountdown)
                    {
                        if ((TempTime - AdState.StartTime) >= Item.CountDown)
                        {
                            AdState.ItemState = AdsItemSate.CountDownComplete;
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Only items in CountDown with countdown enabled are touched. One that has reached its
        /// daily cap moves to Finish and stays there until DailyReset; otherwise an elapsed
        /// countdown makes it viewable. State is saved and synced only if something changed, and
        /// the reply is sent either way.
        /// </summary>
        public void GetViewAdCountDown()
        {
            bool NeedSave = false;
            var TempTime = TimeUtility.Now();
            AdvertisementItem Item = null;
            foreach (var AdState in state.AdItemStates.Values)
            {
                if (AdState.ItemState == AdsItemSate.CountDown)
                {
                    Item = gameData.GetAdvertisementItemData(AdState.ItemID);
                    if (Item.EnableCountdown)
                    {

                        if (Item.EnableDailyCount && AdState.ViewCount >= Item.DailyCount)
                        {
                            NeedSave = true;
                            AdState.ItemState = AdsItemSate.Finish;
                            continue;
                        }
                        if ((TempTime - AdState.StartTime) >= Item.CountDown)
                        {
                            NeedSave = true;
                            AdState.ItemState = AdsItemSate.CountDownComplete;
                        }
                    }
                }
            }
            if (NeedSave)
            {
                SaveState();
                SyncState();
            }
            clientService.RaiseReplyGetViewAdCountDownEvent();
        }
        /// <summary>
        /// A missing state is created as viewable. Banner, interstitial and native ads are refused
        /// when the player owns the ExemptAD package flag. The item must also be viewable, below
        /// its daily cap and of a real ad type. Counts and rewards change only when HandleRewarded
        /// gets the ad's result.
        /// </summary>
        public void ViewAd(AdCategory category)
        {
            ViewAdReplyMessage Message = new ViewAdReplyMessage();
            Message.Category = category;


            AdvertisementItem AdItemData = gameData.GetAdvertisementItemData(category);
            if(AdItemData == null)
            {
                clientService.RaiseReplyViewAdEvent(ViewAdResult.Failed, Message);
                return;
            }
            AdvertisementItemState AdItemState = null;
            if(!state.AdItemStates.TryGetValue(AdItemData.ItemID,out AdItemState))
            {
                AdItemState = new AdvertisementItemState();
                AdItemState.ItemID = AdItemData.ItemID;
                AdItemState.ItemState = AdsItemSate.CountDownComplete;
                state.AdItemStates.Add(AdItemData.ItemID, AdItemState);
            }
            if (AdItemData.ItemAdsType == AdsType.BannerAds ||
                AdItemData.ItemAdsType == AdsType.InterstitialAds ||
                AdItemData.ItemAdsType == AdsType.NativeAd)
            {
                if (CheckPackageFlag(PackageCategoryFlag.ExemptAD))
                {
                    clientService.RaiseReplyViewAdEvent(ViewAdResult.Failed, Message);
                    return;
                }
            }

            if(AdItemState.ItemState != AdsItemSate.CountDownComplete)
            {
                clientService.RaiseReplyViewAdEvent(ViewAdResult.Failed, Message);
                return;
            }

            if (AdItemData.EnableDailyCount &&
                AdItemState.ViewCount >= AdItemData.DailyCount)
            {
                clientService.RaiseReplyViewAdEvent(ViewAdResult.Failed, Message);
                return;
            }

            AdsType type = AdItemData.ItemAdsType;

            if (type == AdsType.None)
            {
                clientService.RaiseReplyViewAdEvent(ViewAdResult.Failed, Message);
                return;
            }

            AdvertisementManager.Instance.Show(AdItemData.AdSceneID, type,
                (result) => 
                {
                    HandleRewarded(result, category);
                });
        }

        /// <summary>
        /// NotReady and NetworkNotReachable get their own results, and any other unfinished result
        /// is Failed. On Finished the view count rises by one and the next state is chosen:
        /// reaching the cap gives Finish, otherwise an enabled countdown starts from now, otherwise
        /// the item stays viewable. With DailyCount 3, the third view sets Finish.
        /// </summary>
        private void HandleRewarded(AdsResult result, AdCategory category)
        {
            ViewAdReplyMessage Message = new ViewAdReplyMessage();
            Message.Category = category;
            if (result == AdsResult.NotReady)
            {
                clientService.RaiseReplyViewAdEvent(ViewAdResult.NotReady, Message);
                return;
            }
            if (result == AdsResult.NetworkNotReachable)
            {
                clientService.RaiseReplyViewAdEvent(ViewAdResult.NetworkNotReachable, Message);
                return;
            }
            if (result != AdsResult.Finished)
            {
                clientService.RaiseReplyViewAdEvent(ViewAdResult.Failed, Message);
                return;
            }

            AdvertisementItem AdItemData = gameData.GetAdvertisementItemData(category);
            if (AdItemData == null)
            {
                clientService.RaiseReplyViewAdEvent(ViewAdResult.Failed, Message);
                return;
            }
            AdvertisementItemState AdItemState = null;
            if (!state.AdItemStates.TryGetValue(AdItemData.ItemID, out AdItemState))
            {
                clientService.RaiseReplyViewAdEvent(ViewAdResult.Failed, Message);
                return;

            }

            AdItemState.ViewCount += 1;


            if (AdItemData.EnableDailyCount &&
               AdItemState.ViewCount >= AdItemData.DailyCount)
            {
                AdItemState.ItemState = AdsItemSate.Finish;
            }
            else if (AdItemData.EnableCountdown)
            {
                AdItemState.ItemState = AdsItemSate.CountDown;
                AdItemState.StartTime = TimeUtility.Now();
            }
            else
            {
                AdItemState.ItemState = AdsItemSate.CountDownComplete;
            }


            // Rewards are granted and also listed in the reply, so the client can show what was
            // added.
            if (AdItemData.RewardItems != null)
            {
                AddItems(AdItemData.RewardItems);
                Message.EntryList.AddRange(AdItemData.RewardItems);
            }
            // Only rewarded videos count toward the WatchVideoAdAmount mission metric; other ad
            // types grant their rewards without posting it.
            if (AdItemData.ItemAdsType == AdsType.RewardedVideo)
            {
                objectiveManager.PostEvent(KPIType.WatchVideoAdAmount, 1);
            }


            SavePlayer();
            SaveState();
            SaveInventory();



            SyncPlayer();
            SyncState();
            SyncInventory();

            clientService.RaiseReplyViewAdEvent(ViewAdResult.Success, Message);
        }

        #endregion
    }
}
