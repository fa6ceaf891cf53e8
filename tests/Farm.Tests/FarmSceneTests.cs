/*
 * Drives the fish pond, fruit garden, hen house, shell, skin and rest features through GameHost
 * and the FarmSceneHost helpers, then checks what the player sees and what reaches the saved
 * state. Each test creates its own GameHost in a using block, so the data folder and engine are
 * reset before it runs and torn down after it; the host's assembly attribute makes tests run one
 * at a time. RaiseLobsters carries a pond from choosing a species to Claim and is shared by two
 * tests. Products reads a product count from the saved state. NewPlayerWith edits the new-player
 * JSON in a copied assets folder before booting.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Gravity.Farm;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static FarmSceneHost;

public class FarmSceneTests
{
    /// <summary>
    /// Order of the pond's care steps; index i also picks manager.toolsDrag[i], so this array and
    /// the tool list must stay in the same order.
    /// </summary>
    static readonly SpeciesAction[] PondCare = { SpeciesAction.Clean, SpeciesAction.Sunshine, SpeciesAction.Food };

    /// <summary>Chooses the lobster and plays the pond's care steps up to Claim.</summary>
    static Pond RaiseLobsters(GameHost game)
    {
        Open(game, "Fishpond");
        var manager = FishpondManager.Instance;
        // Assumes the first species slot is a Pond; the cast throws otherwise.
        var pond = (Pond)manager.speciesList[0];
        pond.ClickCommand.Execute();
        Assert.True(pond.SelectPanel);
        // The picker must offer exactly one item; Single throws on zero or several.
        Assert.Equal(SpeciesType.Lobster, pond.SelectList.Single().ItemType);
        pond.SelectList[0].ClickCommand.Execute();
        // Choosing the species starts the cycle at Clean, with the nest now holding a lobster.
        Until(game, () => pond.CurrentAction == SpeciesAction.Clean);
        Assert.Equal(SpeciesType.Lobster, pond.NestState.SpeciesType);

        // Each pass waits for the hint, drops the i-th tool, checks the hint goes off at once,
        // then waits for the action to move on.
        for (int i = 0; i < PondCare.Length; i++)
        {
            Until(game, () => pond.EnableActionHint);
            Drop(manager.toolsDrag[i], pond);
            Assert.False(pond.EnableActionHint);
            // The step completes when the machine's animation is over, not on the drop.
            EngineHost.RunFrames(100);
            // After the animation the action is still the one just played; it changes only later,
            // which the next Until waits for.
            Assert.Equal(PondCare[i], pond.CurrentAction);
            Until(game, () => pond.CurrentAction != PondCare[i]);
            // The bar (clean, sunshine, food) moves on to the next care step, full at food.
            if (i < 2)
            {
                // With i = 0 this waits for exactly 0.5, and with i = 1 for exactly 1; the food
                // pass is not checked because the bar is already full.
                Until(game, () => pond.Process.slider.fillAmount == (i + 1) / 2f);
            }
        }
        // After the three care steps the pond is being invaded.
        Assert.Equal(SpeciesAction.Invade, pond.CurrentAction);

        // The owl flies in; once the trumpet is out, blowing it at the owl drives it away.
        Until(game, () => manager.trumpet.CanHide());
        // Touch raises the trumpet's OnTriggerEnter2D with pestList[0] as the other side of the
        // contact.
        Touch(manager.trumpet, "OnTriggerEnter2D", manager.pestList[0]);
        // A spider that comes in with the trumpet out falls when blown at.
        var spider = manager.pestList[1];
        // The second pest is forced to be a spider before ShowPest(1) brings it in, so the test
        // does not depend on the type chosen for it.
        spider.type = PestType.Spider;
        manager.ShowPest(1);
        Touch(manager.trumpet, "OnTriggerEnter2D", spider);
        Assert.True(spider.IsDeath());
        // Waits for the falling spider to reach local y -850.
        Until(game, () => spider.transform.localPosition.y == -850);
        Until(game, () => pond.CurrentAction == SpeciesAction.Claim);
        // Claim alone does not mean the pond takes clicks; callers click only after both flags
        // hold.
        Until(game, () => pond.CanShowCooking && pond.CanDoAction);
        return pond;
    }

    /// <summary>
    /// Raises lobsters, then checks the stored species state and invade count, that clicking a
    /// claimable pond pushes FishCooking, and that Back returns to MainMenu with no engine
    /// exceptions.
    /// </summary>
    [Fact]
    public void LobsterPondCareStepsEachReachTheServerAndClaimOpensCooking()
    {
        using var game = new GameHost();
        var pond = RaiseLobsters(game);
        // The state saved under this pond's ID must hold the value expected after Claim.
        Assert.Equal(5, GameStateManager.Instance.StateMsg.SpeciesStates[pond.ID].CurrentState);
        // Two pests were handled in RaiseLobsters: the owl and the spider.
        Assert.Equal(2, FishpondManager.Instance.InvadeComplete);

        pond.ClickCommand.Execute();
        Assert.Equal(ScreenStates.FishCooking, ScreenManagerEx.Instance.GetPeekStateName());

        FarmManager.Instance.BackCommand.Execute();
        Until(game, () => SceneManager.GetActiveScene().name == "MainMenu");
        // An empty EngineHost.Exceptions list means the whole flow ran without an exception.
        Assert.Empty(EngineHost.Exceptions);
    }

    static int Products(string id)
    {
        // Gives 0 when the id has no entry yet, so waits such as Products(id) == 2 also work for a
        // fresh player.
        return GameStateManager.Instance.StateMsg.ProductStates.TryGetValue(id, out var product) ? product.Count : 0;
    }

    /// <summary>
    /// Cooks the raised lobsters: collecting gives 2, the double offer brings the total to 4, and
    /// the cooking panel is replaced.
    /// </summary>
    [Fact]
    public void CookingClaimsTheLobstersThenTheDoubleOfferAddsThemAgainAndClosesThePanel()
    {
        using var game = new GameHost();
        var pond = RaiseLobsters(game);
        // FinishTimes is set to 1 before cooking opens; with it, the test expects the double offer
        // box after collecting.
        PlayerPrefs.SetInt("FinishTimes", 1);
        pond.ClickCommand.Execute();
        var cooking = CookingViewModel.Instance;
        var lobster = cooking.aquatics[0];
        // The lobster can be dropped only once its Drag reports DragMove.
        Until(game, () => lobster.GetComponent<Drag>().DragMove);
        Drop(lobster);
        // Waits for CookTrigger to reach 2 before lighting the fire.
        Until(game, () => cooking.CookTrigger == 2);
        cooking.OpenFireCommand.Execute();
        Assert.True(cooking.FireSwich);
        // After 290 frames the fire must still be on, so it does not go out early; the next wait,
        // limited to 20, checks that it stops soon after.
        EngineHost.RunFrames(290);
        Assert.True(cooking.FireSwich);
        Until(game, () => !cooking.FireSwich, 20);
        // The first steamer grid must have a CookedLobster child; Find returns null and the
        // .gameObject access throws if it is missing.
        Until(game, () => cooking.steamerGrids[0].Find("CookedLobster").gameObject.activeSelf, 5);

        cooking.CollectFoodCommand.Execute();
        // Collecting adds 2 lobsters and sends the pond straight back to ChooseSpecies.
        Until(game, () => Products("Product_Lobster") == 2);
        Assert.Equal(SpeciesAction.ChooseSpecies, pond.CurrentAction);
        Until(game, () => MessageBoxManager.Instance.IsOpen("DoubleMessagebox"));
        DoubleMessageViewModel.Instance.DoubleCommand.Execute();
        // Doubling adds the same 2 again, so 2 becomes 4.
        Until(game, () => Products("Product_Lobster") == 4);
        // Closing the cooking panel reloads the pond.
        Until(game, () => CookingViewModel.Instance != cooking);
        // Answering the double offer closes its box.
        Assert.False(MessageBoxManager.Instance.IsOpen("DoubleMessagebox"));
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Runs once per tree with the pest expected to invade it: buy, care until Invade, clear the
    /// pests, harvest with the double offer, shovel, then check where the tools reset on a moved
    /// canvas.
    /// </summary>
    [Theory]
    [InlineData(SpeciesType.MangoTree, Garden.PestType.Caterpillar)]
    [InlineData(SpeciesType.CoconutTree, Garden.PestType.Spider)]
    public void AFruitTreeIsCaredForRidOfPestsHarvestedAndShovelledForTheNextCycle(SpeciesType type, Garden.PestType pest)
    {
        using var game = new GameHost();
        Open(game, "Fruiter");
        var manager = FruiterManager.Instance;
        var garden = (Garden)manager.speciesList[0];
        // Gold is read before buying so the price deduction can be checked.
        long gold = PlayerCharacter.Instance.Gold;
        garden.ClickCommand.Execute();
        // The picker lists three prices in this order.
        Assert.Equal(new[] { "100", "150", "200" }, garden.SelectList.Select(item => item.Price));
        garden.SelectList.Single(item => item.ItemType == type).ClickCommand.Execute();
        // Buying sets the nest state to 1; the progress bar then shows five active step icons.
        Until(game, () => garden.NestState.CurrentState == 1);
        Assert.Equal(5, garden.Process.items.Count(icon => icon.transform.parent.gameObject.activeSelf));
        Assert.Equal(gold - garden.NestData.price, PlayerCharacter.Instance.Gold);

        // The tree asks for care after its idle time on the device clock; the test does not wait it out.
        float idle = garden.NestData.idleDuration;
        // Restored in the finally block even if an assertion fails, so the change does not outlast
        // this test.
        garden.NestData.idleDuration = 0;
        // Pests take turns: after spiders come caterpillars and the other way round.
        manager.CurPestType = pest == Garden.PestType.Spider ? Garden.PestType.Caterpillar : Garden.PestType.Spider;
        // The pest's tool lies where its drag in an earlier invasion ended.
        var tool = pest == Garden.PestType.Spider ? manager.KillTransform : manager.ClampTransform;
        // Drags the tool from the origin to (300, 200) so the test can later see the invasion put
        // it back at zero.
        tool.GetComponent<Drag>().OnBeginDrag(new PointerEventData { position = Vector2.zero });
        tool.GetComponent<Drag>().OnDrag(new PointerEventData { position = new Vector2(300, 200) });
        tool.GetComponent<Drag>().OnEndDrag(new PointerEventData());
        Assert.Equal(new Vector3(300, 200, 0), tool.localPosition);
        try
        {
            // Plays whatever action the tree asks for until Invade, so the loop does not fix the
            // number or order of care steps; FruitTool picks the tool for each action.
            while (garden.CurrentAction != SpeciesAction.Invade)
            {
                var action = garden.CurrentAction;
                Until(game, () => garden.EnableActionHint);
                Drop(FruitTool(action), garden);
                Assert.False(garden.EnableActionHint);
                // The drop alone does not advance the action.
                Assert.Equal(action, garden.CurrentAction);
                // The tool's animations complete the step.
                Until(game, () => garden.CurrentAction != action);
            }
            Until(game, () => manager.IsShowInvade);
            // Pest types alternate from the one set above, so the expected pest arrives.
            Assert.Equal(pest, garden.CurPestType);
            // The invasion has moved the dragged tool back to its origin.
            Assert.Equal(Vector3.zero, tool.localPosition);
            if (pest == Garden.PestType.Caterpillar)
            {
                foreach (var caterpillar in garden.caterpillars)
                {
                    // The clamp grips the caterpillar and then touches the bottle; the test waits
                    // for the caterpillar to reach the bottle, then runs one frame before the next
                    // caterpillar.
                    Touch(manager.ClampControl, "OnTriggerEnter2D", caterpillar);
                    Touch(manager.ClampControl, "OnTriggerEnter2D", FruitBottle);
                    Until(game, () => caterpillar.transform.position == FruitBottle.transform.position);
                    EngineHost.RunFrames(1);
                }
            }
            else
            {
                foreach (var spider in garden.spiders)
                {
                    Touch(manager.KillSpiderControl, "OnTriggerEnter2D", spider);
                    // Waits 150 ms of wall-clock time, then waits with a limit of 10 for the
                    // spider to be marked dead.
                    Thread.Sleep(150);
                    Until(game, () => spider.isDie, 10);
                }
            }
            Until(game, () => garden.CurrentAction == SpeciesAction.Claim);
            // The bar is full at Claim.
            Until(game, () => garden.Process.slider.fillAmount == 1f);
        }
        finally
        {
            // Puts the original idle time back even if anything above failed.
            garden.NestData.idleDuration = idle;
        }

        // Not the first harvest: the double offer follows the basket.
        PlayerPrefs.SetInt("finishFirstfruitGain", 0);
        // The first product entry gives the id and the count that one harvest adds.
        var product = garden.ProductData[0];
        Until(game, () => garden.CanDoAction);
        garden.ClickCommand.Execute();
        // Harvesting adds product.count; the double offer below adds the same count again.
        Until(game, () => Products(product.id) == product.count);
        Until(game, () => garden.IsShowFruit);
        Until(game, () => MessageBoxManager.Instance.IsOpen("DoubleMessagebox"));
        // Once the double box is open, the fruit display is hidden again.
        Assert.False(garden.IsShowFruit);
        DoubleMessageViewModel.Instance.DoubleCommand.Execute();
        Until(game, () => Products(product.id) == 2 * product.count);

        // After the harvest the tree waits for the shovel action.
        Assert.Equal(SpeciesAction.Detroy, garden.CurrentAction);
        Drop(FruitTool(SpeciesAction.Detroy), garden);
        Until(game, () => garden.CurrentAction == SpeciesAction.ChooseSpecies);

        // On a scaled, offset canvas the tool goes back to its start spot.
        var canvas = manager.transform.parent;
        // Halves the canvas scale and moves it to (540, 960) so local and world positions differ.
        canvas.localScale = new Vector3(0.5f, 0.5f, 1);
        canvas.localPosition = new Vector3(540, 960, 0);
        // The start transform for the tool that belongs to this pest.
        var start = (pest == Garden.PestType.Spider ? manager.killSpiderPos : manager.clampPos).InitTransform;
        start.localPosition = new Vector3(-300, 100, 0);
        // Comparing world positions checks that InitPosition takes the canvas scale and offset
        // into account.
        manager.InitPosition();
        Assert.Equal(start.position, tool.parent.position);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>A new player whose data differs in these values.</summary>
    static GameHost NewPlayerWith(params (string field, JToken value)[] values)
    {
        // Edits a fresh copy of the assets, so the shipped NewUserData.json stays unchanged.
        var assets = GameHost.CopyOfStreamingAssets();
        var path = Path.Combine(assets, "AssetBundles", "data", "local", "NewUserData.json");
        var data = JObject.Parse(File.ReadAllText(path));
        foreach (var (field, value) in values)
        {
            // Each value overwrites player[field], or adds it if the field is absent; a data file
            // without a player object would throw here.
            data["player"][field] = value;
        }
        File.WriteAllText(path, data.ToString());
        // The host reads the edited copy instead of the shipped assets.
        return new GameHost(streamingAssets: assets);
    }

    /// <summary>
    /// With 400 gold, the first unlock costs 300 and leaves 100, and the next price doubles to 600.
    /// </summary>
    [Fact]
    public void APlotIsUnlockedWithGoldWhileAffordableElseWithAVideo()
    {
        using var game = NewPlayerWith(("Gold", 400));
        Open(game, "Fishpond");
        var manager = FishpondManager.Instance;
        var states = GameStateManager.Instance.StateMsg.SpeciesStates;
        Assert.Equal(300, manager.UnlockGold);
        manager.UnlockSpeciesCommand.Execute();
        Until(game, () => manager.speciesList[2].IsUnlock);
        Assert.Equal(100, PlayerCharacter.Instance.Gold);
        Assert.Equal(600, manager.UnlockGold);
        Assert.False(manager.CanAffordUnlock);
        // 100 gold cannot cover 600, so this unlock takes the video path; the plot unlocks and
        // gold stays at 100.
        manager.UnlockSpeciesCommand.Execute();
        Until(game, () => manager.speciesList[3].IsUnlock);
        Assert.Equal(100, PlayerCharacter.Instance.Gold);
        // After four plots nothing more can be unlocked.
        Assert.False(manager.CanUnlock);
        Assert.Equal(4, manager.NestState.SpeciesCount);
    }

    [Fact]
    public void ThePickerShowsPricesAndOnlyWhatTheGoldAffords()
    {
        using var game = NewPlayerWith(("Gold", 150));
        Open(game, "Fruiter");
        var garden = FruiterManager.Instance.speciesList[0];
        // With 150 gold against prices 100, 150 and 200, the first two count as affordable, so a
        // price equal to the gold is affordable.
        Assert.Equal(new[] { true, true, false }, garden.SelectList.Select(item => item.CanAfford));
        garden.ClickCommand.Execute();
        // Clicking the 200 item buys nothing: the panel stays open and no species is set.
        garden.SelectList[2].ClickCommand.Execute();
        EngineHost.RunFrames(5);
        Assert.True(garden.SelectPanel);
        Assert.Equal(SpeciesType.None, garden.NestState.SpeciesType);
        // Buying the 150 item leaves 0 gold, so nothing is affordable afterwards.
        garden.SelectList[1].ClickCommand.Execute();
        Until(game, () => garden.NestState.SpeciesType == SpeciesType.BananaTree);
        Assert.False(garden.SelectPanel);
        Assert.Equal(new[] { false, false, false }, garden.SelectList.Select(item => item.CanAfford));
    }

    /// <summary>
    /// Fills every slot first with nests and then with hens, then plays music so that each slot
    /// lays once.
    /// </summary>
    [Fact]
    public void NestsAndHensFlyIntoTheHouseAndEachSlotLaysItsEgg()
    {
        using var game = new GameHost();
        game.StartGame();
        var house = BuildHenHouse();
        EngineHost.RunFrames(2);
        var slots = house.layEggsContent.GetComponentsInChildren<HenHouseItemModel>();
        // The nest hand runs first, then the hen hand; each click sends one item into a slot.
        foreach (var hand in new[] { house.NestHandRecTransform, house.HenHandRecTransform })
        {
            var landed = new System.Collections.Generic.List<HenHouseItemModel>();
            for (int i = 0; i < slots.Length; i++)
            {
                house.ClickCommand.Execute();
                // The hand hides while its item flies and shows again when it is back.
                Assert.False(hand.gameObject.activeSelf);
                Until(game, () => hand.gameObject.activeSelf, 100);
                // The new slot is the one with the hand's target type (Prepared for nests, Occupy
                // for hens) not recorded yet; Single fails unless each click fills exactly one new
                // slot.
                landed.Add(slots.Single(slot => slot.CurItemNestType == (hand == house.NestHandRecTransform ? NestType.Prepared : NestType.Occupy) && !landed.Contains(slot)));
            }
            // Each goes to the free slot nearest its hand (which then returns to its origin).
            Assert.Equal(hand == house.NestHandRecTransform ? slots[0] : slots[3], landed[0]);
            // Every slot was filled once.
            Assert.Equal(slots.Length, landed.Distinct().Count());
        }
        Assert.Equal(LayEggsViewModel.LayEggStage.CanGo, house.CurLayEggStage);

        house.PlayMusicCommond.Execute();
        // Playing music moves the house from CanGo to Lying.
        Assert.Equal(LayEggsViewModel.LayEggStage.Lying, house.CurLayEggStage);
        foreach (var slot in slots)
        {
            slot.LayEggCommand.Execute();
            // A slot lays once, and its command is disabled afterwards.
            Assert.False(slot.LayEggCommand.CanExecute());
        }
        // The house reaches Finish once the last slot has laid.
        Assert.Equal(LayEggsViewModel.LayEggStage.Finish, house.CurLayEggStage);
        Assert.All(slots, slot => Assert.Equal(NestType.Finish, slot.CurItemNestType));
    }

    [Fact]
    public void AToolHeldOnAnOccupiedShellForItsTimeMakesAPearl()
    {
        using var game = new GameHost();
        game.StartGame();
        var trigger = BuildShell();
        EngineHost.RunFrames(1);
        var shell = trigger.GetComponentInParent<ShellItemModel>();
        var tool = new GameObject("Tool", typeof(Collider2D));
        // Touching an Empty shell changes nothing.
        Touch(trigger, "OnTriggerEnter2D", tool.transform);
        Assert.Equal(ShellItemState.Empty, shell.CurShellItemState);

        shell.CurShellItemState = ShellItemState.Occupy;
        Touch(trigger, "OnTriggerEnter2D", tool.transform);
        // On an Occupy shell the tool makes it Happy, and leaving early sets it back to Occupy.
        Assert.Equal(ShellItemState.Happy, shell.CurShellItemState);
        Touch(trigger, "OnTriggerExit2D", tool.transform);
        Assert.Equal(ShellItemState.Occupy, shell.CurShellItemState);

        Touch(trigger, "OnTriggerEnter2D", tool.transform);
        // Held for 150 ms of wall-clock time before leaving, the shell turns to Gain and one pearl
        // is counted.
        Thread.Sleep(150);
        Touch(trigger, "OnTriggerExit2D", tool.transform);
        Assert.Equal(ShellItemState.Gain, shell.CurShellItemState);
        Assert.Equal(1, ShellViewModel.Instance.PearlCount);
    }

    [Fact]
    public void ASkinDroppedOnItsSlotIsBoughtOnceThenEquippedAndShown()
    {
        using var game = new GameHost();
        Open(game, "Fishpond");
        var skins = FarmSkinControl.Instance;
        skins.OpenSkinCommand.Execute();
        Assert.True(skins.EnableSkin);
        skins.RailCommand.Execute();
        Assert.Equal(SkinCategory.Rail, skins.Tab);
        var slots = skins.GetComponentsInChildren<SkinLoad>();
        var rail = SkinItemView(skins.RailList.Single());
        Assert.False(skins.RailList[0].IsUnlock);

        // Dropping a locked rail skin buys it, leaving 800 gold, unlocks it and sets the pond's
        // RailSkin.
        Drop(rail);
        Until(game, () => slots[0].transform.childCount == 1);
        Assert.Equal(800, PlayerCharacter.Instance.Gold);
        Assert.True(skins.RailList[0].IsUnlock);
        Assert.Equal("Pond_Rail_Wood", FishpondManager.Instance.NestState.RailSkin);
        // Dropping the skin again after it is owned costs nothing.
        Drop(rail);
        EngineHost.RunFrames(5);
        Assert.Equal(800, PlayerCharacter.Instance.Gold);

        skins.DecorateCommand.Execute();
        // The decorate slot is empty before the drop.
        Assert.Equal(0, slots[1].transform.childCount);
        Drop(SkinItemView(skins.DecorateList.Single()));
        Until(game, () => slots[1].transform.childCount == 1);
        // The decoration costs another 100, taking gold from 800 to 700.
        Assert.Equal(700, PlayerCharacter.Instance.Gold);
        // DecorateFlag is a set of bits; masking with Spot1 checks only that bit.
        Assert.Equal(SkinPosition.Spot1, FishpondManager.Instance.NestState.DecorateFlag & SkinPosition.Spot1);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AfterThePlayTimeTheGameRestsUntilBothNamedItemsArePicked()
    {
        using var game = new GameHost();
        game.StartGame();
        var rest = BuildRest(3, 600);
        // After 140 frames the play time has not yet run out.
        EngineHost.RunFrames(140);
        Assert.False(rest.EnableRest);
        // The play time ends: one request to rest reaches the server, not one a frame.
        int pushes = 0;
        // Counts pushes from this point on, so only those caused by the rest are seen.
        ClientService.Instance.PushPlayerDataEvent += buffer => pushes++;
        Until(game, () => rest.EnableRest, 100);
        Assert.Equal(1, pushes);
        Assert.False(rest.EnableNightRest);
        // The countdown is in hh:mm:ss form and starts in its ninth minute.
        Assert.StartsWith("00:09:", rest.Countdown);

        rest.UnlockCommand.Execute();
        Assert.True(rest.EnableUnlockPanel);
        var first = rest.UnlockItems.ToList();
        // Refreshing gives six new items, none shown before, and two of them are named in
        // UnlockHint.
        rest.RefreshQuestionCommand.Execute();
        Assert.Equal(6, rest.UnlockItems.Count);
        Assert.Empty(rest.UnlockItems.Intersect(first));
        Assert.Equal(2, rest.UnlockItems.Count(item => rest.UnlockHint.Contains(item.Name)));
        rest.CloseUnlockCommand.Execute();
        Assert.False(rest.EnableUnlockPanel);

        rest.UnlockCommand.Execute();
        var named = rest.UnlockItems.Where(item => rest.UnlockHint.Contains(item.Name)).ToList();
        Assert.Equal(2, named.Count);
        // Clicks the unnamed items first and the two named ones last; only named items become
        // selected, and the panel stays open until the second named item is picked.
        foreach (var item in rest.UnlockItems.Except(named).Concat(named))
        {
            item.ClickCommand.Execute();
            Assert.Equal(named.Contains(item), item.Selected);
            Assert.Equal(item != named[1], rest.EnableUnlockPanel);
        }
        Until(game, () => !rest.EnableRest, 100);
        // After the rest ends, LastRestStartTime lies more than 23 hours in the past.
        Assert.True(PlayerCharacter.Instance.PlayerMsg.LastRestStartTime < System.DateTime.Now.AddHours(-23));
    }

    [Fact]
    public void AtNightTheGameRestsUntilTheNightEnds()
    {
        var day = System.TimeSpan.FromDays(1);
        var now = System.DateTime.Now.TimeOfDay;
        // The night runs from an hour ago to an hour from now.
        string Clock(double hours) => System.TimeSpan.FromTicks((now + System.TimeSpan.FromHours(hours) + day).Ticks % day.Ticks).ToString(@"hh\:mm\:ss");
        // Clock adds a whole day before taking the remainder, so negative offsets wrap: at 00:30,
        // Clock(-1) gives 23:30:00.
        using var game = NewPlayerWith(("NightStartTime", Clock(-1)), ("NightEndTime", Clock(1)));
        game.StartGame();
        var rest = BuildRest(3, 600);
        EngineHost.RunFrames(2);
        // The night window contains the present, so the game rests at once as a night rest.
        Assert.True(rest.EnableRest);
        Assert.True(rest.EnableNightRest);
        // The countdown runs to the night's end, just under an hour away.
        Assert.InRange(System.TimeSpan.Parse(rest.Countdown), System.TimeSpan.FromMinutes(59), System.TimeSpan.FromHours(1));
    }
}
