/*
 * Runs the farm rules end to end in a started offline game and checks the mission counting rules
 * on bare ObjectiveManager instances. Start boots to the start button, stores the boot's
 * EncryptionService in a static field and enters MainMenu. Replies then subscribes to
 * ClientService's reply events, and Ask sends one request through the server wrapper and returns
 * the text of the replies that came within two frames. Arrange writes the server's documents
 * directly and then requests all three, so the client copies match before the next request. Saved
 * polls the encrypted file on disk until a predicate holds, since the save is written apart from
 * the frame loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Gravity.Farm;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Farm requests from a started offline game: ClientService's server wrapper, the local server run
/// by the frame loop, the reply event, the client copies and the files the worker saves.
/// </summary>
public class FarmPlayTests
{
    static IServerService Server => ClientService.Instance.ServerService;
    /// <summary>
    /// These are the local server's live documents: writing to them changes the server without a
    /// request, which Arrange and the daily mission tests rely on.
    /// </summary>
    static Player ServerPlayer => DatabaseService.Instance.playerDoc;
    static State ServerState => DatabaseService.Instance.stateDoc;
    static StateMessage ClientState => GameStateManager.Instance.StateMsg;
    static PlayerMessage ClientPlayer => PlayerCharacter.Instance.PlayerMsg;

    /// <summary>
    /// Static and overwritten by each Start; Saved decrypts with whatever the last Start stored.
    /// </summary>
    static EncryptionService encryption;

    /// <summary>Starts as GameHost.StartGame does, keeping the boot's EncryptionService to read saves.</summary>
    static void Start(GameHost game, bool startLogin = false)
    {
        Assert.True(game.BootToStartButton(startLogin), game.Output);
        encryption = EncryptionService.Instance;
        game.Startup.StartGame.Execute();
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 300), game.Output);
        EngineHost.RunFrames(2);
    }

    /// <summary>Changes the server's documents as a save would hold them, and pushes them to the client.</summary>
    static void Arrange(Action change)
    {
        // The change comes first, then the three Get requests copy player, state and inventory to
        // the client, and two frames let the replies arrive.
        change();
        Server.GetPlayerData();
        Server.GetStateData();
        Server.GetInventoryData();
        EngineHost.RunFrames(2);
    }

    /// <summary>Waits until the worker thread has written a document that holds.</summary>
    static void Saved<T>(string name, Func<T, bool> holds) where T : class
    {
        // The document name maps to name + ".json" in the game's data folder, e.g. "Player" gives
        // Player.json.
        var path = Path.Combine(GameHost.DataPath, name + ".json");
        Assert.True(SpinWait.SpinUntil(() =>
        {
            // A load that throws or returns null (a file missing or only half written) counts as
            // not yet saved; the polling gives up after 5000 ms.
            try { var doc = SaveHelper.Load<T>(path, encryption); return doc != null && holds(doc); }
            catch (Exception) { return false; }
        }, 5000), name + " was not saved");
    }

    /// <summary>Records every farm reply as text, e.g. "UnlockFarm Success Fruiter".</summary>
    sealed class Replies : IDisposable
    {
        readonly List<string> list = new List<string>();
        readonly Action<FarmResult, FarmSystemType> unlockFarm;
        readonly Action<FarmResult, FarmSystemType, int> unlockSpecies;
        readonly Action<FarmResult, int, SpeciesType> choose;
        readonly Action<FarmResult, int, SpeciesAction> complete;
        readonly Action<FarmResult, FarmSellMessage> sellProduct;
        readonly Action<FarmResult, int> sellSpecies;
        readonly Action<FarmResult, FarmSystemType, string> setSkin;
        readonly Action<MissionResult, int> setTutorial;
        readonly Action<int> getTutorial;
        readonly Action<MissionResult, uint> setFlag;
        readonly Action<uint> getFlag;

        public Replies()
        {
            var c = ClientService.Instance;
            c.ReplyUnlockFarmEvent += unlockFarm = (r, f) => Add("UnlockFarm", r, f);
            c.ReplyUnlockSpeciesEvent += unlockSpecies = (r, f, id) => Add("UnlockSpecies", r, f, id);
            c.ReplyChooseSpeciesTypeEvent += choose = (r, id, t) => Add("Choose", r, id, t);
            c.ReplyCompleteCurrentActionEvent += complete = (r, id, a) => Add("Complete", r, id, a);
            c.ReplySellProductEvent += sellProduct = (r, m) => Add("SellProduct", r);
            c.ReplySellSpeciesEvent += sellSpecies = (r, id) => Add("SellSpecies", r, id);
            c.ReplySetSkinEvent += setSkin = (r, f, id) => Add("SetSkin", r, f, id);
            c.ReplySetTutorialStateEvent += setTutorial = (r, s) => Add("SetTutorialState", r, s);
            c.ReplyGetTutorialStateEvent += getTutorial = s => Add("TutorialState", s);
            c.ReplySetTutorialFlagEvent += setFlag = (r, f) => Add("SetTutorialFlag", r, f);
            c.ReplyGetTutorialFlagEvent += getFlag = f => Add("TutorialFlag", f);
        }

        /// <summary>
        /// Values are joined with spaces, and enums print their names: Add("UnlockFarm", Fail,
        /// Fruiter) gives "UnlockFarm Fail Fruiter".
        /// </summary>
        void Add(params object[] values) => list.Add(string.Join(" ", values));

        /// <summary>Sends the request through the queue, runs the frames that answer it, returns the replies.</summary>
        public string Ask(Action request)
        {
            // Cleared first, so the result holds only this request's replies: an empty string when
            // none came, several joined with "; ".
            list.Clear();
            request();
            // Two frames are enough for every request these tests send to be answered.
            EngineHost.RunFrames(2);
            return string.Join("; ", list);
        }

        public void Dispose()
        {
            var c = ClientService.Instance;
            c.ReplyUnlockFarmEvent -= unlockFarm;
            c.ReplyUnlockSpeciesEvent -= unlockSpecies;
            c.ReplyChooseSpeciesTypeEvent -= choose;
            c.ReplyCompleteCurrentActionEvent -= complete;
            c.ReplySellProductEvent -= sellProduct;
            c.ReplySellSpeciesEvent -= sellSpecies;
            c.ReplySetSkinEvent -= setSkin;
            c.ReplySetTutorialStateEvent -= setTutorial;
            c.ReplyGetTutorialStateEvent -= getTutorial;
            c.ReplySetTutorialFlagEvent -= setFlag;
            c.ReplyGetTutorialFlagEvent -= getFlag;
        }
    }

    static FarmSystemState ClientFarm(FarmSystemType type)
    {
        // FarmStates is searched by FarmType; the result is null when no farm of that type exists.
        foreach (var farm in ClientState.FarmStates.Values)
            if (farm.FarmType == type) return farm;
        return null;
    }

    [Fact]
    public void UnlockFarmPaysItsPriceOnceAndRefusesWhatItCannot()
    {
        using var game = new GameHost();
        Start(game);
        using var replies = new Replies();
        // Fruiter is locked and the gold set to 499; the gold after a successful unlock (1000 down
        // to 500) shows that the price is 500.
        Arrange(() => { ServerState.GetFarmSystemState(FarmSystemType.Fruiter).IsUnlock = false; ServerPlayer.Gold = 499; });
        Assert.False(ClientFarm(FarmSystemType.Fruiter).IsUnlock);

        // 499 is below the price of 500, so the unlock fails.
        Assert.Equal("UnlockFarm Fail Fruiter", replies.Ask(() => Server.UnlockFarm(FarmSystemType.Fruiter)));
        Arrange(() => ServerPlayer.Gold = 1000);
        Assert.Equal("UnlockFarm Success Fruiter", replies.Ask(() => Server.UnlockFarm(FarmSystemType.Fruiter)));
        Assert.True(ClientFarm(FarmSystemType.Fruiter).IsUnlock);
        Assert.Equal(500, ClientPlayer.Gold);
        Saved<Player>("Player", p => p.Gold == 500);
        Saved<State>("State", s => s.GetFarmSystemState(FarmSystemType.Fruiter).IsUnlock);

        // An unlocked farm cannot be unlocked again, Poultry gives InvalidFarmSystem, and neither
        // attempt takes any gold.
        Assert.Equal("UnlockFarm Fail Fruiter", replies.Ask(() => Server.UnlockFarm(FarmSystemType.Fruiter)));
        Assert.Equal("UnlockFarm InvalidFarmSystem Poultry", replies.Ask(() => Server.UnlockFarm(FarmSystemType.Poultry)));
        Assert.Equal(500, ClientPlayer.Gold);
    }

    [Fact]
    public void UnlockSpeciesOpensTheNextSlotAtThePriceListsStepOrByVideoUntilTheFarmIsFull()
    {
        using var game = new GameHost();
        Start(game);
        using var replies = new Replies();

        // Fishpond: two of four slots open, prices 0, 0, 300, 600.
        Assert.Equal("UnlockSpecies Success Fishpond 3", replies.Ask(() => Server.UnlockSpecies(FarmSystemType.Fishpond)));
        // Traced against the price list in the comment above: slot 3 costs 300, so the gold goes
        // from 1000 to 700.
        Assert.Equal(700, ClientPlayer.Gold);
        Assert.True(ClientState.SpeciesStates[3].IsUnlock);
        Assert.Equal(3, ClientFarm(FarmSystemType.Fishpond).SpeciesCount);
        Arrange(() => ServerPlayer.Gold = 599);
        // The next slot costs 600 and 599 is short of it; a failed unlock reports slot id 0.
        Assert.Equal("UnlockSpecies Fail Fishpond 0", replies.Ask(() => Server.UnlockSpecies(FarmSystemType.Fishpond)));

        // The video path opens slot 4 without paying, so the gold stays at 599.
        Assert.Equal("UnlockSpecies Success Fishpond 4", replies.Ask(() => Server.UnlockSpeciesByVideo(FarmSystemType.Fishpond)));
        Assert.Equal(599, ClientPlayer.Gold);
        Assert.True(ClientState.SpeciesStates[4].IsUnlock);
        Saved<State>("State", s => s.SpeciesStates[4].IsUnlock && s.GetFarmSystemState(FarmSystemType.Fishpond).SpeciesCount == 4);
        Saved<Player>("Player", p => p.Gold == 599);
        // The gold is raised to 1000, so the failures below come from the farm being full at four
        // of four slots and not from the price.
        Arrange(() => ServerPlayer.Gold = 1000);

        Assert.Equal("UnlockSpecies Fail Fishpond 0", replies.Ask(() => Server.UnlockSpecies(FarmSystemType.Fishpond)));
        Assert.Equal("UnlockSpecies Fail Fishpond 0", replies.Ask(() => Server.UnlockSpeciesByVideo(FarmSystemType.Fishpond)));
        Assert.Equal("UnlockSpecies InvalidFarmSystem Poultry 0", replies.Ask(() => Server.UnlockSpecies(FarmSystemType.Poultry)));
        Assert.Equal(4, ClientFarm(FarmSystemType.Fishpond).SpeciesCount);
    }

    [Fact]
    public void ChoosingASpeciesPaysItsPriceExceptTheTutorialsLobster()
    {
        using var game = new GameHost();
        Start(game);
        using var replies = new Replies();

        // Lobster in slot 1 is free while the tutorial is at the state a new account starts with,
        // so the gold stays at 1000.
        Assert.Equal("Choose Success 1 Lobster", replies.Ask(() => Server.ChooseSpeciesType(1, SpeciesType.Lobster)));
        Assert.Equal(1000, ClientPlayer.Gold);
        Assert.Equal(SpeciesType.Lobster, ClientState.SpeciesStates[1].SpeciesType);

        Assert.Equal("Choose Success 5 BananaTree", replies.Ask(() => Server.ChooseSpeciesType(5, SpeciesType.BananaTree)));
        // BananaTree costs 150: 1000 - 150 = 850.
        Assert.Equal(850, ClientPlayer.Gold);
        Assert.Equal(3, ClientState.SpeciesStates[5].SeqID);

        // After the tutorial moves to state 6, a lobster is paid for like any species: 850 - 100 =
        // 750.
        replies.Ask(() => Server.SetTutorialState(6));
        Assert.Equal("Choose Success 2 Lobster", replies.Ask(() => Server.ChooseSpeciesType(2, SpeciesType.Lobster)));
        Assert.Equal(750, ClientPlayer.Gold);
        Saved<State>("State", s => s.SpeciesStates[2].SpeciesType == SpeciesType.Lobster && s.SpeciesStates[5].SpeciesType == SpeciesType.BananaTree);
        Saved<Player>("Player", p => p.Gold == 750);

        // An unknown slot id and the None species type both give InvalidSpecies and take no gold.
        Assert.Equal("Choose InvalidSpecies 99 Lobster", replies.Ask(() => Server.ChooseSpeciesType(99, SpeciesType.Lobster)));
        Assert.Equal("Choose InvalidSpecies 1 None", replies.Ask(() => Server.ChooseSpeciesType(1, SpeciesType.None)));
        Arrange(() => ServerPlayer.Gold = 199);
        // 199 gold is not enough for CoconutTree, and slot 5 keeps its BananaTree.
        Assert.Equal("Choose Fail 5 CoconutTree", replies.Ask(() => Server.ChooseSpeciesType(5, SpeciesType.CoconutTree)));
        Assert.Equal(SpeciesType.BananaTree, ClientState.SpeciesStates[5].SpeciesType);
    }

    [Fact]
    public void CompletingActionsWalksTheSequenceClaimAddsProductsAndTheSequenceStartsOver()
    {
        using var game = new GameHost();
        Start(game);
        using var replies = new Replies();
        // Slot 1 needs a species before its action sequence can be walked.
        replies.Ask(() => Server.ChooseSpeciesType(1, SpeciesType.Lobster));

        var actions = new List<string>();
        for (int i = 0; i < 5; i++)
        {
            actions.Add(replies.Ask(() => Server.CompleteCurrentAction(1)));
        }
        Assert.Equal(new[] { "Complete Success 1 Clean", "Complete Success 1 Sunshine", "Complete Success 1 Food", "Complete Success 1 Invade", "Complete Success 1 Claim" }, actions);
        Assert.Equal(5, ClientState.SpeciesStates[1].CurrentState);
        // After five completions CurrentState is 5, but no lobster product exists yet.
        Assert.False(ClientState.ProductStates.ContainsKey("Product_Lobster"));

        // The sixth completion adds two lobsters and puts CurrentState back to 0, so the sequence
        // starts over.
        Assert.Equal("Complete Success 1 ChooseSpecies", replies.Ask(() => Server.CompleteCurrentAction(1)));
        Assert.Equal(0, ClientState.SpeciesStates[1].CurrentState);
        Assert.Equal(2, ClientState.ProductStates["Product_Lobster"].Count);
        Saved<State>("State", s => s.ProductStates["Product_Lobster"].Count == 2 && s.SpeciesStates[1].CurrentState == 0);

        // An unknown slot gives InvalidSpecies and reports ChooseSpecies as its action.
        Assert.Equal("Complete InvalidSpecies 99 ChooseSpecies", replies.Ask(() => Server.CompleteCurrentAction(99)));
    }

    /// <summary>
    /// A sell list with one product id and the count to sell.
    /// </summary>
    static FarmSellMessage Sell(string id, int count) => new FarmSellMessage { sellList = new Dictionary<string, int> { { id, count } } };

    [Fact]
    public void DoubleHarvestAddsProductsThatSellForGoldAndBadSalesFail()
    {
        using var game = new GameHost();
        Start(game);
        using var replies = new Replies();

        // No lobster is held yet, so selling one gives InvalidProduct.
        Assert.Equal("SellProduct InvalidProduct", replies.Ask(() => Server.SellProduct(Sell("Product_Lobster", 1))));
        // DoubleHarvest adds two lobster products without walking the action sequence.
        replies.Ask(() => Server.DoubleHarvest(SpeciesType.Lobster));
        Assert.Equal(2, ClientState.ProductStates["Product_Lobster"].Count);

        // Selling 3 when 2 are held fails and an unknown id gives InvalidProduct; the gold stays
        // at 1000 after both.
        Assert.Equal("SellProduct Fail", replies.Ask(() => Server.SellProduct(Sell("Product_Lobster", 3))));
        Assert.Equal("SellProduct InvalidProduct", replies.Ask(() => Server.SellProduct(Sell("Nothing", 1))));
        Assert.Equal(1000, ClientPlayer.Gold);

        Assert.Equal("SellProduct Success", replies.Ask(() => Server.SellProduct(Sell("Product_Lobster", 2))));
        // Two lobsters sell for 120 in total, 60 each: 1000 + 120 = 1120.
        Assert.Equal(1120, ClientPlayer.Gold);
        // The product entry stays in ProductStates with a count of 0 instead of being removed.
        Assert.Equal(0, ClientState.ProductStates["Product_Lobster"].Count);
        Saved<Player>("Player", p => p.Gold == 1120);
        Saved<State>("State", s => s.ProductStates["Product_Lobster"].Count == 0);

        Assert.Equal("SellSpecies InvalidSpecies 99", replies.Ask(() => Server.SellSpecies(99)));
    }

    [Fact]
    public void ADecorationIsPaidEachTimeAndARailSkinIsUnlockedOnceThenEquipped()
    {
        using var game = new GameHost();
        Start(game);
        using var replies = new Replies();

        Assert.Equal("SetSkin Success Fishpond Skin_Pond_Deco_Coral", replies.Ask(() => Server.SetSkin(FarmSystemType.Fishpond, "Skin_Pond_Deco_Coral")));
        // The coral decoration costs 100 (1000 down to 900) and sets the Spot1 bit of
        // DecorateFlag.
        Assert.Equal(900, ClientPlayer.Gold);
        Assert.Equal(SkinPosition.Spot1, ClientFarm(FarmSystemType.Fishpond).DecorateFlag & SkinPosition.Spot1);
        replies.Ask(() => Server.SetSkin(FarmSystemType.Fishpond, "Skin_Pond_Deco_Coral"));
        // Setting the same decoration again is paid again: 900 - 100 = 800.
        Assert.Equal(800, ClientPlayer.Gold);

        Assert.Equal("SetSkin Success Fishpond Skin_Pond_Rail_Wood", replies.Ask(() => Server.SetSkin(FarmSystemType.Fishpond, "Skin_Pond_Rail_Wood")));
        // The wooden rail costs 200 (800 down to 600) and is stored as RailSkin without the
        // "Skin_" prefix.
        Assert.Equal(600, ClientPlayer.Gold);
        Assert.Equal("Pond_Rail_Wood", ClientFarm(FarmSystemType.Fishpond).RailSkin);
        Assert.Equal(UnlockState.Unlock, BagManager.Instance.InventoryMsg.SkinItems["Skin_Pond_Rail_Wood"].UnlockState);
        Assert.Equal("SetSkin Success Fishpond Skin_Pond_Rail_Wood", replies.Ask(() => Server.SetSkin(FarmSystemType.Fishpond, "Skin_Pond_Rail_Wood")));
        // The rail is already unlocked, so equipping it again costs nothing and the gold stays at
        // 600.
        Assert.Equal(600, ClientPlayer.Gold);
        Saved<Inventory>("Inventory", i => i.GetSkinState("Skin_Pond_Rail_Wood").UnlockState == UnlockState.Unlock);
        Saved<State>("State", s => s.GetFarmSystemState(FarmSystemType.Fishpond).RailSkin == "Pond_Rail_Wood");
        Saved<Player>("Player", p => p.Gold == 600);

        Assert.Equal("SetSkin Fail Fishpond Nothing", replies.Ask(() => Server.SetSkin(FarmSystemType.Fishpond, "Nothing")));
        Assert.Equal("SetSkin InvalidFarmSystem Poultry Skin_Pond_Deco_Coral", replies.Ask(() => Server.SetSkin(FarmSystemType.Poultry, "Skin_Pond_Deco_Coral")));
        // With 99 gold, both the fruit rail and the fruit decoration fail and the fence stays
        // locked.
        Arrange(() => ServerPlayer.Gold = 99);
        Assert.Equal("SetSkin Fail Fruiter Skin_Fruit_Rail_Fence", replies.Ask(() => Server.SetSkin(FarmSystemType.Fruiter, "Skin_Fruit_Rail_Fence")));
        Assert.Equal("SetSkin Fail Fruiter Skin_Fruit_Deco_Flower", replies.Ask(() => Server.SetSkin(FarmSystemType.Fruiter, "Skin_Fruit_Deco_Flower")));
        Assert.Equal(UnlockState.Lock, BagManager.Instance.InventoryMsg.SkinItems["Skin_Fruit_Rail_Fence"].UnlockState);
    }

    [Fact]
    public void EnterRestStartsItNowAndEndRestMovesTheStartADayBack()
    {
        using var game = new GameHost();
        Start(game);
        using var replies = new Replies();

        // The server stamps the current time, so the test brackets it between the times before and
        // after the request.
        var before = DateTime.Now;
        replies.Ask(() => Server.EnterRest());
        var started = ClientPlayer.LastRestStartTime;
        Assert.InRange(started, before, DateTime.Now);
        Saved<Player>("Player", p => p.LastRestStartTime == started);

        replies.Ask(() => Server.EndRest());
        // EndRest moves the start back exactly one day from the recorded value.
        Assert.Equal(started.AddDays(-1), ClientPlayer.LastRestStartTime);
        Saved<Player>("Player", p => p.LastRestStartTime == started.AddDays(-1));
    }

    [Fact]
    public void TutorialStateIsCappedAtSevenAndTheFlagIsKept()
    {
        using var game = new GameHost();
        Start(game);
        using var replies = new Replies();

        // A request for 9 is stored as 7, and the reply carries the stored value.
        Assert.Equal("SetTutorialState Success 7", replies.Ask(() => Server.SetTutorialState(9)));
        Assert.Equal("TutorialState 7", replies.Ask(() => Server.GetTutorialState()));
        Assert.Equal("SetTutorialFlag Success 5", replies.Ask(() => Server.SetTutorialFlag(5)));
        Assert.Equal("TutorialFlag 5", replies.Ask(() => Server.GetTutorialFlag()));
        Saved<State>("State", s => s.TutorialState == 7 && s.TutorialFlag == 5);
    }

    /// <summary>
    /// Mission 1, running with a current value of 1.
    /// </summary>
    static MissionMessage RunningMission() => new MissionMessage { MissionID = 1, CurrentValue = 1, State = MissionState.Running };

    [Fact]
    public void TheFirstStartOfANewDayResetsTheDailyMissionsAndRecordsTheLogin()
    {
        using var game = new GameHost();
        Start(game);
        // Last login is set to yesterday and a running daily mission is added directly on the
        // server's documents before the restart.
        ServerPlayer.LastLogin = DateTime.Now.AddDays(-1);
        ServerState.DailyMissions.Add(1, RunningMission());
        game.Restart();
        // Waits until the save on disk holds a last login before today, so the next start reads
        // that date.
        Saved<Player>("Player", p => p.LastLogin.Date < DateTime.Today);

        // With startLogin the login runs on that save: the daily missions are cleared and the last
        // login becomes today.
        Start(game, startLogin: true);
        Assert.Empty(ServerState.DailyMissions);
        Assert.Equal(DateTime.Today, ServerPlayer.LastLogin.Date);
        Saved<State>("State", s => s.DailyMissions.Count == 0);
        Saved<Player>("Player", p => p.LastLogin.Date == DateTime.Today);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TheScheduledTaskResetsTheDailyMissionsAtEachMidnight()
    {
        using var game = new GameHost();
        Start(game);
        // The frame and fixed step lengths are shared by the engine, so they are saved here and
        // put back in finally even when an assert fails.
        float frame = EngineHost.FrameTime, fixedStep = Time.fixedDeltaTime;
        try
        {
            // Two days in a row show that the task fires again after its first midnight.
            for (int day = 0; day < 2; day++)
            {
                Arrange(() => ServerState.DailyMissions[1] = RunningMission());
                Assert.Single(ClientState.DailyMissions);

                // The task waits from TimeUtility.Now() to the next midnight on the engine clock:
                // one long frame reaches it (fixed steps as long, so FixedUpdate runs once).
                EngineHost.RunFrame();
                // E.g. with 3600 s left until midnight, the first long frame is 3540 s and stops a
                // minute short, so the mission is still there; the 120 s frame then passes
                // midnight by 60 s.
                var toMidnight = (DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds;
                EngineHost.FrameTime = Time.fixedDeltaTime = (float)toMidnight - 60;
                EngineHost.RunFrame();
                Assert.Single(ClientState.DailyMissions);
                EngineHost.FrameTime = Time.fixedDeltaTime = 120;
                EngineHost.RunFrame();
                // The normal lengths are restored at once, so the Saved wait and the next day's
                // Arrange run on ordinary frames.
                EngineHost.FrameTime = frame;
                Time.fixedDeltaTime = fixedStep;
                Assert.Empty(ClientState.DailyMissions);
                Saved<State>("State", s => s.DailyMissions.Count == 0);
            }
        }
        finally
        {
            EngineHost.FrameTime = frame;
            Time.fixedDeltaTime = fixedStep;
        }
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(KPIValueOperation.Add, new[] { 2, 3 }, 6)]
    [InlineData(KPIValueOperation.Overwrite, new[] { 4, 2 }, 2)]
    [InlineData(KPIValueOperation.OverTop, new[] { 4, 2 }, 4)]
    [InlineData(KPIValueOperation.EqualOverwrite, new[] { 4, 5 }, 5)]
    public void AMissionCountsEventsByItsOperation(KPIValueOperation operation, int[] values, int expected)
    {
        // Every case starts from a current value of 1; target 5 with Never means the mission never
        // finishes, so every event is counted.
        var message = new MissionMessage { CurrentValue = 1, State = MissionState.Running };
        var manager = new ObjectiveManager();
        manager.AddObjective(new Mission(message, KPIType.WatchVideoAdAmount, operation, KPICompleteFunction.Never, 5));
        foreach (var value in values)
        {
            // Traced: Add gives 1 + 2 + 3 = 6, Overwrite keeps the last value 2, OverTop keeps 4
            // when 2 follows it, and EqualOverwrite ends at 5.
            manager.PostEvent(KPIType.WatchVideoAdAmount, value);
        }
        Assert.Equal(expected, message.CurrentValue);
    }

    [Theory]
    [InlineData(KPICompleteFunction.Never, 5, false)]
    [InlineData(KPICompleteFunction.Less, 4, true)]
    [InlineData(KPICompleteFunction.Less, 5, false)]
    [InlineData(KPICompleteFunction.LessEqual, 5, true)]
    [InlineData(KPICompleteFunction.LessEqual, 6, false)]
    [InlineData(KPICompleteFunction.Greater, 6, true)]
    [InlineData(KPICompleteFunction.Greater, 5, false)]
    [InlineData(KPICompleteFunction.GreaterEqual, 5, true)]
    [InlineData(KPICompleteFunction.GreaterEqual, 4, false)]
    [InlineData(KPICompleteFunction.Equal, 5, true)]
    [InlineData(KPICompleteFunction.Equal, 4, false)]
    [InlineData(KPICompleteFunction.NotEqual, 4, true)]
    [InlineData(KPICompleteFunction.NotEqual, 5, false)]
    [InlineData(KPICompleteFunction.Always, 0, true)]
    public void AMissionFinishesByItsFunctionOnceAndLeavesTheManager(KPICompleteFunction function, int value, bool completes)
    {
        var message = new MissionMessage { State = MissionState.Running };
        var manager = new ObjectiveManager();
        // Overwrite makes the current value equal the posted value, which the function then
        // compares with the target 5, e.g. Less with 4 gives 4 < 5, so the mission completes.
        var mission = new Mission(message, KPIType.WatchVideoAdAmount, KPIValueOperation.Overwrite, function, 5);
        int completed = 0, changed = 0;
        mission.MissionCompleted += () => completed++;
        manager.ObjectiveStateChanged += () => changed++;
        manager.AddObjective(mission);

        manager.PostEvent(KPIType.WatchVideoAdAmount, value);
        // A second post shows that a completed mission has left the manager: the completion and
        // state change counts stay at 1.
        manager.PostEvent(KPIType.WatchVideoAdAmount, value);
        Assert.Equal(completes ? 1 : 0, completed);
        Assert.Equal(completes ? 1 : 0, changed);
        Assert.Equal(completes, message.State == MissionState.Completed);
        Assert.Equal(completes ? null : (IObjective)mission, manager.FindWithTag(message));
    }

    [Fact]
    public void ALevelMissionReportsItsStageThenFinishesAtItsMaximum()
    {
        var message = new MissionMessage { State = MissionState.Idle };
        var manager = new ObjectiveManager();
        // With Add, the total runs 3, 9, 10: only the first post reports a stage, and the post
        // that brings the total to 10 completes the mission under GreaterEqual.
        var mission = new LevelMission(message, KPIType.WatchVideoAdAmount, KPIValueOperation.Add, KPICompleteFunction.GreaterEqual, 10, 3);
        int stages = 0, completed = 0;
        mission.CurrentLevelMissionCompleted += () => stages++;
        mission.MissionCompleted += () => completed++;
        manager.AddObjective(mission);

        manager.PostEvent(KPIType.WatchVideoAdAmount, 3);
        Assert.Equal((1, 0), (stages, completed));
        manager.PostEvent(KPIType.WatchVideoAdAmount, 6);
        Assert.Equal((1, 0), (stages, completed));
        manager.PostEvent(KPIType.WatchVideoAdAmount, 1);
        Assert.Equal((1, 1), (stages, completed));
        Assert.Null(manager.FindWithTag(message));
    }

    [Fact]
    public void ARewardedVideoPostsWatchVideoAdAmountToTheServersMissions()
    {
        using var game = new GameHost();
        game.StartGame();
        var config = GameDataSet.Instance.GetKPIConfig(KPIType.WatchVideoAdAmount);
        var message = new MissionMessage { State = MissionState.Running };
        // Reflection reads LocalServerService's private objectiveManager so that the mission is
        // added to the manager the server itself posts events to.
        var manager = (ObjectiveManager)typeof(LocalServerService).GetField("objectiveManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(LocalServerService.Instance);
        // A target of 1 with the config's own operation and function, so one watched ad is enough
        // to complete it.
        manager.AddObjective(new Mission(message, config.Type, config.Operation, config.Function, 1));

        Assert.Equal(new[] { ViewAdResult.Success }, ShopAdsTests.PlayAd(AdCategory.FreeGacahbox));
        // The single rewarded ad raised the value to 1 and completed the mission.
        Assert.Equal((1, MissionState.Completed), (message.CurrentValue, message.State));
    }
}
