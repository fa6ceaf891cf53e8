/*
 * Tests shop purchases, one-time packages, real-money purchases, items bought by watching an ad,
 * the ad manager, ad countdowns and daily limits, analytics and the no-ads package, each on a
 * newly started offline game. Requests go out through Client.ServerService or
 * AdvertisementViewModel, and EngineHost.RunFrames lets the local server answer. Handlers are
 * subscribed only around each call and keep just the replies for the requested id or category.
 * Balances are checked on both the server's Player and the client's PlayerMessage, so each test
 * also shows that the two agree. Tests that edit the shared GameDataSet put it back in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using Gravity.Farm;
using UnityEngine;
using Xunit;

/// <summary>Shop, packages, the store and ads, from a started offline game.</summary>
public class ShopAdsTests
{
    /// <summary>
    /// These are expression-bodied properties, so each access reads the singletons again and still
    /// works after game.Restart replaces them.
    /// </summary>
    static ClientService Client => ClientService.Instance;
    static PlayerMessage ClientPlayer => PlayerCharacter.Instance.PlayerMsg;
    static Player ServerPlayer => DatabaseService.Instance.FindPlayer();
    static AdvertisementItemState ServerAdState(string id) => DatabaseService.Instance.FindState().AdItemStates[id];

    /// <summary>Asks the server, runs the frames that answer, and returns the replies for the id.</summary>
    static List<InventoryResult> BuyShopItem(string id)
    {
        var replies = new List<InventoryResult>();
        // Only replies for this id are kept, so a reply for another item cannot be counted here.
        Action<InventoryResult, string, string> handler = (result, item, error) => { if (item == id) replies.Add(result); };
        // The handler is added before the request and removed after the frames, so repeated calls
        // never stack handlers.
        Client.ReplyBuyShopItemEvent += handler;
        Client.ServerService.BuyShopItem(id);
        EngineHost.RunFrames(5);
        Client.ReplyBuyShopItemEvent -= handler;
        // Holds no entry if no reply came within five frames and two if the reply repeated;
        // callers compare against a one-element array, so both cases fail.
        return replies;
    }

    /// <summary>
    /// Same pattern as BuyShopItem, with replies filtered by the reply message's category. Marked
    /// internal so other tests can call it.
    /// </summary>
    internal static List<ViewAdResult> PlayAd(AdCategory category)
    {
        var replies = new List<ViewAdResult>();
        Action<ViewAdResult, ViewAdReplyMessage> handler = (result, message) => { if (message.Category == category) replies.Add(result); };
        Client.ReplyViewAdEvent += handler;
        AdvertisementViewModel.PlayAd(category);
        EngineHost.RunFrames(5);
        Client.ReplyViewAdEvent -= handler;
        return replies;
    }

    /// <summary>
    /// A new save holds 1000 gold and 50 diamonds. Row 2 spends 600 gold, leaving 400 against the
    /// 500 price that row 1 pays. Row 3 spends one diamond, leaving 49 against the package's 50.
    /// </summary>
    [Theory]
    [InlineData("Shop_Diamond10_Gold", 0, 0, InventoryResult.Success, -500, 10)]
    [InlineData("Shop_Diamond10_Gold", 600, 0, InventoryResult.NotEnoughGold, 0, 0)]
    [InlineData("Shop_NoAds_Diamond", 0, 1, InventoryResult.NotEnoughRuble, 0, 0)]
    [InlineData("No_Such_Item", 0, 0, InventoryResult.InvalidItemID, 0, 0)]
    public void AShopItemIsPaidForInGoldOrDiamondsAndGranted(string id, int spendGold, int spendDiamond, InventoryResult expected, int goldChange, int diamondChange)
    {
        using var game = new GameHost();
        game.StartGame();
        LocalServerService.Instance.Spend(CurrencyType.Gold, spendGold);
        LocalServerService.Instance.Spend(CurrencyType.Diamond, spendDiamond);
        LocalServerService.Instance.SyncPlayer();
        // The baseline is read after the spends, so the expected changes in the data rows are
        // relative to the reduced balance.
        long gold = ServerPlayer.Gold, diamond = ServerPlayer.Diamond;

        Assert.Equal(new[] { expected }, BuyShopItem(id));
        Assert.Equal((gold + goldChange, diamond + diamondChange), (ServerPlayer.Gold, ServerPlayer.Diamond));
        // The client copy must match the server after the reply, whether or not the purchase
        // succeeded.
        Assert.Equal((ServerPlayer.Gold, ServerPlayer.Diamond), (ClientPlayer.Gold, ClientPlayer.Diamond));
    }

    [Fact]
    public void AOneTimePackageIsGrantedOnceAndOneOutsideItsPeriodIsRefused()
    {
        using var game = new GameHost();
        game.StartGame();

        Assert.Equal(new[] { InventoryResult.Success }, BuyShopItem("Shop_NoAds_Diamond"));
        // 50 diamonds paid, the package's 10 granted, its one-time flag set.
        Assert.Equal(10, ClientPlayer.Diamond);
        Assert.Equal(PackageCategoryFlag.ExemptAD, ClientPlayer.PaymentState.PackageFlag);

        // This brings the balance to 10 + 100 = 110, enough to pay for the package again, so the
        // refusal comes from the one-time flag and not from a lack of funds.
        LocalServerService.Instance.AddDiamond(100);
        Assert.Equal(new[] { InventoryResult.AlreadyBought }, BuyShopItem("Shop_NoAds_Diamond"));
        // The diamonds are unchanged at 110, so the refused purchase charged nothing.
        Assert.Equal(110, ServerPlayer.Diamond);

        // This item was never bought. It is refused as AlreadyBought because it is outside its
        // period, and gold stays at the starting 1000.
        Assert.Equal(new[] { InventoryResult.AlreadyBought }, BuyShopItem("Shop_Spring_Gold"));
        Assert.Equal((1000L, 110L), (ServerPlayer.Gold, ServerPlayer.Diamond));
    }

    [Fact]
    public void GoldFromAShopItemOrAnAdRewardIsCredited()
    {
        using var game = new GameHost();
        game.StartGame();
        var data = GameDataSet.Instance;
        var ad = data.GetAdvertisementItemData("Ad_FreeDiamond");
        var rewards = ad.RewardItems;
        // A temporary 100-gold currency item, a shop item selling it for 10 diamonds, and an ad
        // reward of two of it are added to the shared data set.
        data.currencyItemDataDictionary["Gold100"] = new CurrencyItemData { ItemType = ItemType.Currency, ItemID = "Gold100", CurrencyType = CurrencyType.Gold, Amount = 100 };
        data.shopItemDataDictionary["Shop_Gold100_Diamond"] = new ShopItemData { Category = ItemType.Currency, Currency = CurrencyType.Diamond, DefaultPrice = 10, ItemRef = new ItemReferenceData(ItemType.Currency, "Gold100") };
        ad.RewardItems = new List<Reward> { new Reward(ItemType.Currency, "Gold100", 2) };
        try
        {
            Assert.Equal(new[] { InventoryResult.Success }, BuyShopItem("Shop_Gold100_Diamond"));
            // 1000 + 100 gold, and 50 − 10 = 40 diamonds.
            Assert.Equal((1100L, 40L), (ClientPlayer.Gold, ClientPlayer.Diamond));
            Assert.Equal(new[] { ViewAdResult.Success }, PlayAd(AdCategory.FreeGacahbox));
            // The ad pays 2 × 100 gold, giving 1300 on the server and on the client, and the
            // diamonds stay at 40 because the ad's own reward was replaced.
            Assert.Equal((1300L, 1300L, 40L), (ServerPlayer.Gold, ClientPlayer.Gold, ClientPlayer.Diamond));
        }
        finally
        {
            ad.RewardItems = rewards;
            data.currencyItemDataDictionary.Remove("Gold100");
            data.shopItemDataDictionary.Remove("Shop_Gold100_Diamond");
        }
    }

    [Fact]
    public void ARealMoneyPurchaseIsUnpaidAndGrantsNothing()
    {
        using var game = new GameHost();
        game.StartGame();
        string error = null;
        // A second handler records the error string of any buy reply, so the failure's message can
        // be checked.
        Action<InventoryResult, string, string> onError = (r, i, e) => error = e;
        Client.ReplyBuyShopItemEvent += onError;

        Assert.Equal(new[] { InventoryResult.PurchaseFailed }, BuyShopItem("Shop_Diamond60_CNY"));
        Client.ReplyBuyShopItemEvent -= onError;
        Assert.False(string.IsNullOrEmpty(error));
        // Both copies keep the starting 1000 gold and 50 diamonds, so the failed payment granted
        // nothing.
        Assert.Equal((1000L, 50L, 1000L, 50L), (ServerPlayer.Gold, ServerPlayer.Diamond, ClientPlayer.Gold, ClientPlayer.Diamond));
    }

    [Theory]
    [InlineData(true, InventoryResult.Success)]
    [InlineData(false, InventoryResult.PurchaseFailed)]
    public void AnItemBoughtByWatchingAnAdIsGivenWhenTheAdFinishes(bool online, InventoryResult expected)
    {
        using var game = new GameHost();
        game.StartGame();
        // Reachability is set after the start. When offline, the ad is never opened and the
        // purchase fails.
        EngineHost.SetInternetReachability(online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);
        var replies = new List<(InventoryResult, ItemType, string)>();
        Action<InventoryResult, ItemType, string> handler = (result, type, item) => replies.Add((result, type, item));
        Client.ReplyBuyItemEvent += handler;
        // The last argument asks for the item to be paid for by watching an ad. The reply comes
        // only after that ad finishes.
        Client.ServerService.BuyItem(ItemType.Character, "Character_1", true);
        EngineHost.RunFrames(5);
        Client.ReplyBuyItemEvent -= handler;
        Assert.Equal(new[] { (expected, ItemType.Character, "Character_1") }, replies);
        // The ad log line is written only when the network is reachable.
        Assert.Equal(online, game.Output.Contains("[Ads] open avatar_mfzs"));
    }

    [Theory]
    [InlineData("avatar_mfzs", true, AdsResult.Finished)]
    [InlineData("", true, AdsResult.NotReady)]
    [InlineData("avatar_mfzs", false, AdsResult.NetworkNotReachable)]
    public void TheAdManagerReturnsTheSdkResultToItsCaller(string scene, bool online, AdsResult expected)
    {
        using var game = new GameHost();
        game.StartGame();
        EngineHost.SetInternetReachability(online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);

        var results = new List<AdsResult>();
        // The callback is results.Add, so each result the ad manager reports is collected. An
        // empty scene name gives NotReady, and no network gives NetworkNotReachable.
        AdvertisementManager.Instance.Show(scene, AdsType.RewardedVideo, results.Add);
        EngineHost.RunFrames(3);
        Assert.Equal(new[] { expected }, results);
    }

    [Fact]
    public void AWatchedAdGrantsItsRewardAndStartsItsCountdownUntilItIsReadyAgain()
    {
        using var game = new GameHost();
        game.StartGame();

        Assert.Equal(new[] { ViewAdResult.Success }, PlayAd(AdCategory.FreeGacahbox));
        // The ad reward adds 10 diamonds to the starting 50.
        Assert.Equal(60, ClientPlayer.Diamond);
        // A second view right away fails because the countdown is running.
        Assert.Equal(new[] { ViewAdResult.Failed }, PlayAd(AdCategory.FreeGacahbox));

        // The count and the running countdown are saved and kept at the next start.
        game.Restart();
        game.StartGame();
        // state is the client's object after the restart. The handler reads its ItemState, so each
        // countdown reply must update this same object.
        var state = GameStateManager.Instance.StateMsg.AdItemStates["Ad_FreeDiamond"];
        Assert.Equal((1, AdsItemSate.CountDown), (state.ViewCount, state.ItemState));

        // Four minutes on, the five-minute countdown still runs; six minutes on it is over.
        var replies = new List<AdsItemSate>();
        Action onCountDown = () => replies.Add(state.ItemState);
        Client.ReplyGetViewAdCountDownEvent += onCountDown;
        foreach (var minutes in new[] { 4, 2 })
        {
            // StartTime is moved back 4 minutes and then 2 more, for 6 in all. The first query
            // sees 4 < 5 minutes and reports CountDown, and the second sees 6 and reports
            // CountDownComplete.
            ServerAdState("Ad_FreeDiamond").StartTime -= TimeSpan.FromMinutes(minutes);
            Client.ServerService.GetViewAdCountDown();
            EngineHost.RunFrames(2);
        }
        Client.ReplyGetViewAdCountDownEvent -= onCountDown;
        Assert.Equal(new[] { AdsItemSate.CountDown, AdsItemSate.CountDownComplete }, replies);
        Assert.Equal(new[] { ViewAdResult.Success }, PlayAd(AdCategory.FreeGacahbox));
        Assert.Equal(2, state.ViewCount);
    }

    [Fact]
    public void TheLastViewOfTheDayFinishesTheAd()
    {
        using var game = new GameHost();
        game.StartGame();
        // The count is set on the server to 4, so the next view is the day's last.
        ServerAdState("Ad_FreeDiamond").ViewCount = 4;

        Assert.Equal(new[] { ViewAdResult.Success }, PlayAd(AdCategory.FreeGacahbox));
        Assert.Equal(AdsItemSate.Finish, GameStateManager.Instance.StateMsg.AdItemStates["Ad_FreeDiamond"].ItemState);
        Assert.Equal(new[] { ViewAdResult.Failed }, PlayAd(AdCategory.FreeGacahbox));

        // The player comes back the next day: the daily count starts again; no daily missions are configured.
        ServerPlayer.LastLogin = ServerPlayer.LastLogin.AddDays(-1);
        game.Restart();
        game.StartGame();
        var state = GameStateManager.Instance.StateMsg.AdItemStates["Ad_FreeDiamond"];
        Assert.Equal((0, AdsItemSate.CountDownComplete), (state.ViewCount, state.ItemState));
        Assert.Equal(new[] { ViewAdResult.Success }, PlayAd(AdCategory.FreeGacahbox));
        // No daily mission with id 1 exists, so the new-day reset does not depend on mission data.
        Assert.Null(GameDataSet.Instance.GetDailyMissionData(1));
    }

    [Fact]
    public void AnAnalyticsEventWithAFieldLeftNullIsSent()
    {
        using var game = new GameHost();
        game.StartGame();
        // fruit is left null, and the log shows it as an empty value after "fruit=".
        AnalyticsManager.Instance.SendEvent(new ShopAdsScenesTests.Harvest { count = 3 });
        Assert.Contains("[Analytics] Harvest fruit=, count=3", game.Output);
    }

    [Theory]
    [InlineData(AdCategory.MainMenuBanner, "banner")]
    [InlineData(AdCategory.BackGame, "resume")]
    [InlineData(AdCategory.ExitGame, "exit_game")]
    public void TheNoAdsPackageBlocksBannerInterstitialAndNativeAdsButNotRewardedOnes(AdCategory category, string scene)
    {
        using var game = new GameHost();
        game.StartGame();
        // The no-ads package is bought first, on a new save that can pay its 50 diamonds.
        Assert.Equal(new[] { InventoryResult.Success }, BuyShopItem("Shop_NoAds_Diamond"));

        Assert.Equal(new[] { ViewAdResult.Failed }, PlayAd(category));
        // No scene is opened for a blocked category, while the rewarded FreeGacahbox ad still
        // plays.
        Assert.DoesNotContain("[Ads] open " + scene, game.Output);
        Assert.Equal(new[] { ViewAdResult.Success }, PlayAd(AdCategory.FreeGacahbox));
    }
}
