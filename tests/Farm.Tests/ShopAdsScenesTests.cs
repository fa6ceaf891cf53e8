/*
 * Exercises ad scenes, analytics and the shop, ad, skin and unlock item models in a started
 * offline game, largely by reading the game's log. AdCalls takes the log after a mark, keeps the
 * lines starting with "[Ads] " and strips that 6-character prefix, so "[Ads] open banner" becomes
 * "open banner". Build puts a component on a new GameObject and runs two frames so its start-up
 * code has run. Each test notes the log length before acting so only its own output is compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gravity.Farm;
using UnityEngine;
using Xunit;

/// <summary>Ad scenes, analytics and the shop, ad, skin and unlock item models, from a started offline game.</summary>
public class ShopAdsScenesTests
{
    /// <summary>Ad scenes opened and closed on the SDK stand-in since the mark.</summary>
    static string[] AdCalls(GameHost game, int mark) =>
        game.Output.Substring(mark).Split('\n').Where(l => l.StartsWith("[Ads] ")).Select(l => l.Substring(6).Trim()).ToArray();

    static T Build<T>() where T : Component
    {
        var component = new GameObject(typeof(T).Name).AddComponent<T>();
        EngineHost.RunFrames(2);
        return component;
    }

    [Fact]
    public void TheBannerSplashAndResumeAdsOpenAndClose()
    {
        using var game = new GameHost();
        game.StartGame();
        int mark = game.Output.Length;

        // Two banner controllers produce a single "open banner" call, and the shared loadBannerAd
        // flag is set.
        Build<BannerController>();
        Build<BannerController>();
        Assert.True(GlobalManager.Instance.loadBannerAd);
        var splash = Build<SplashAdController>();
        // Destroying the splash object is what produces "close splash".
        UnityEngine.Object.Destroy(splash.gameObject);
        Build<ResumeAdController>();
        // A pause followed by a resume opens the resume ad.
        EngineHost.SetApplicationPaused(true);
        EngineHost.SetApplicationPaused(false);
        EngineHost.RunFrames(2);

        Assert.Equal(new[] { "open banner", "open splash", "close splash", "open resume" }, AdCalls(game, mark));
    }

    [Fact]
    public void EscapeOpensTheMenuAdsExitAdWhichItCloses()
    {
        using var game = new GameHost();
        game.StartGame();
        int mark = game.Output.Length;
        var menuAd = Build<MenuAd>();
        // Escape held over two frames opens the exit ad, and CloseSplash closes it.
        EngineHost.SetKey(KeyCode.Escape, true);
        EngineHost.RunFrames(2);
        menuAd.CloseSplash();
        Assert.Equal(new[] { "open exit_game", "close exit_game" }, AdCalls(game, mark));
        // Closing the exit ad leaves the quit message box open and the menu ad no longer
        // clickable.
        Assert.True(MessageBoxManager.Instance.IsOpen("QuitMessagebox"));
        Assert.False(menuAd.canClick);
    }

    public class Harvest
    {
        public string fruit;
        public int count;
    }

    [Fact]
    public void AnalyticsForwardValidEventsAndSendsOnlyWhatChangedSinceTheLastSend()
    {
        using var game = new GameHost();
        game.StartGame();
        var analytics = AnalyticsManager.Instance;
        int mark = game.Output.Length;

        analytics.SendEvent("button-QianDao");
        // An int is not a valid event; it is rejected with a logged error instead of being sent.
        analytics.SendEvent(5);
        // Each round posts count 0 and then the real count before SendAll. Only count=1 and
        // count=2 appear in the log, so the later post replaces the earlier one, and round two,
        // which repeats 1, sends nothing.
        foreach (var count in new[] { 1, 1, 2 })
        {
            analytics.PostEvent(new Harvest { fruit = "Mango", count = 0 });
            analytics.PostEvent(new Harvest { fruit = "Mango", count = count });
            analytics.SendAll();
        }

        // Substring(12) strips the "[Analytics] " prefix.
        var sent = game.Output.Substring(mark).Split('\n').Where(l => l.StartsWith("[Analytics] ")).Select(l => l.Substring(12).Trim());
        Assert.Equal(new[] { "button-QianDao", "Harvest fruit=Mango, count=1", "Harvest fruit=Mango, count=2" }, sent);
        Assert.Contains(EngineHost.Errors, e => e.Contains("Invalid event type System.Int32"));
    }

    [Fact]
    public void TheItemModelsShowPricesCountsAndStatesAndFollowTheirState()
    {
        using var game = new GameHost();
        game.StartGame();
        var data = GameDataSet.Instance;
        var language = Localization.Instance.Language;
        // English is set so that prices and names have fixed text; the finally block restores the
        // player's language.
        Localization.Instance.Language = Language.ENU;
        try
        {
            var cny = data.GetShopItemData("Shop_Diamond60_CNY");
            var diamonds = new ShopCurrencyItemModel("Shop_Diamond60_CNY", cny, data.GetCurrencyItemData(cny.ItemRef.ItemID));
            // AllAmount, at 66, exceeds the 60 in the item name.
            Assert.Equal(("¥6.00", 66, "60 Diamonds"), (diamonds.CostCurrencyCount, diamonds.AllAmount, diamonds.ItemName));
            var gold = data.GetShopItemData("Shop_Diamond10_Gold");
            var forGold = new ShopCurrencyItemModel("Shop_Diamond10_Gold", gold, data.GetCurrencyItemData(gold.ItemRef.ItemID));
            // The gold-priced item shows a 500 cost with the gold icon and no extra amount.
            Assert.Equal(("500", "Icon_Gold", 0), (forGold.CostCurrencyCount, forGold.CostCurrencyName, forGold.ExtraAmount));
            Assert.Equal("the lobster", new UnlockItemModel(new UnlockItem { nameKey = "Unlock_Lobster" }).Name);
        }
        finally
        {
            Localization.Instance.Language = language;
        }

        var ad = new AdvertisementItemModel(AdCategory.FreeGacahbox);
        // The model is bound to the free-diamond ad state, and changes to that state are what
        // raise PropertyChanged.
        ad.SetItemState(GameStateManager.Instance.StateMsg.AdItemStates["Ad_FreeDiamond"]);
        var changed = new List<string>();
        ad.PropertyChanged += (sender, property) => changed.Add(property);
        Assert.True(ad.CanViewAd);
        Assert.Equal(new[] { ViewAdResult.Success }, ShopAdsTests.PlayAd(AdCategory.FreeGacahbox));
        // After one play the ad can't be viewed, is counting down and has been viewed once.
        Assert.Equal((false, true, 1), (ad.CanViewAd, ad.IsCountDown, ad.ViewAdCount));
        Assert.Contains("CanViewAd", changed);

        var rail = new SkinItemModel(data.GetSkinData("Skin_Pond_Rail_Wood"));
        var coral = new SkinItemModel(data.GetSkinData("Skin_Pond_Deco_Coral"));
        // At the start, the rail is locked but affordable and the coral is already unlocked.
        Assert.Equal((false, true, true), (rail.IsUnlock, rail.CanAfford, coral.IsUnlock));
        var server = ClientService.Instance.ServerService;
        server.SetSkin(FarmSystemType.Fishpond, "Skin_Pond_Rail_Wood");
        server.BuyShopItem("Shop_Diamond10_Gold");
        server.SetSkin(FarmSystemType.Fishpond, "Skin_Pond_Deco_Coral");
        server.SetSkin(FarmSystemType.Fishpond, "Skin_Pond_Deco_Coral");
        // Three frames pass so the server calls take effect before the gold and the models are
        // read.
        EngineHost.RunFrames(3);
        // 1000 gold less 200 (rail), 500 (shop), 100 and 100 (coral): the rail stays unlocked but no longer affordable.
        Assert.Equal(100, PlayerCharacter.Instance.Gold);
        Assert.Equal((true, false, true), (rail.IsUnlock, rail.CanAfford, coral.IsUnlock));
    }
}
