/*
 * Tests the tutorial guide: stage guides saved on the local server, condition guides, guides of
 * several steps, the drag demonstration, highlight mode, and the effect of stages on the shop and
 * on the lobster price. Element builds each guided element as a scene holds it. It places a
 * TutorialItemBinder bound to a StepModel's Clicks under a canvas and activates the canvas, which
 * registers the binder with TutorialGuideManager. Tests advance the tutorial by setting the
 * model's counters and running frames, then read the guide's panel, hand, mask and renderRoot.
 * StartAt saves a stage and restarts, so the guide loads that stage as a later start would.
 */
using Gravity.DataBinding;
using Gravity.Farm;
using UnityEngine;
using Xunit;
using static UiBehaviourTests;

public class TutorialTests
{
    /// <summary>The counters a scene's view model gives the tutorial elements.</summary>
    public class StepModel : BindableObject
    {
        int clicks, condition;
        public int Clicks { get { return clicks; } set { SetProperty(ref clicks, value); } }
        public int Condition { get { return condition; } set { SetProperty(ref condition, value); } }
    }

    static TutorialGuideManager Guide => TutorialGuideManager.Instance;

    /// <summary>
    /// Builds an element as a scene holds it: a canvas with its camera and data context, the element
    /// in it with a binder whose counter is the model's Clicks.
    /// </summary>
    static TutorialItemBinder Element(StepModel model, GuideStageType stage, GuideStepType step, System.Action<TutorialItemBinder> setup = null)
    {
        var canvas = new GameObject("Canvas");
        // The canvas stays inactive until every binder field and the setup have been applied, so
        // the binder is enabled only once it is fully configured.
        canvas.SetActive(false);
        canvas.AddComponent<Canvas>().worldCamera = new GameObject("Camera").AddComponent<Camera>();
        canvas.AddComponent<DataContext>().Source = model;
        var element = new GameObject(step.ToString());
        element.transform.SetParent(canvas.transform);
        // Tests later expect the hand, the drag hand and a put-back element at this position (1,
        // 2, 0).
        element.transform.localPosition = new Vector3(1, 2, 0);
        var binder = element.AddComponent<TutorialItemBinder>();
        binder.stage = stage;
        binder.step = step;
        binder.valuePath = "Clicks";
        // All four target fields share one empty array, so none is null.
        binder.trueTargets = binder.falseTargets = binder.hightLightTargets = binder.conditionPanel = new GameObject[0];
        setup?.Invoke(binder);
        canvas.SetActive(true);
        // Three frames let the element register and let the guide show its text panel.
        EngineHost.RunFrames(3);
        return binder;
    }

    /// <summary>
    /// An element counts as shown when it has been reparented under renderRoot. It counts as put
    /// back once it has left renderRoot.
    /// </summary>
    static bool Lifted(TutorialItemBinder element) => element.transform.parent == Guide.renderRoot;

    /// <summary>Closes the text panel as its button does and waits out its delay.</summary>
    static void ClosePanel()
    {
        Guide.DelayExitContentPanel();
        // Thirty frames cover the panel's delayed exit, and the assertion confirms the panel has
        // closed.
        EngineHost.RunFrames(30);
        Assert.False(Guide.contentPanel.activeSelf);
    }

    /// <summary>Saves the tutorial at a stage on the local server and starts the game again.</summary>
    static void StartAt(GameHost game, GuideStageType stage, System.Action configure = null)
    {
        // The first start creates the save, and the stage is then stored on the local server. Two
        // frames let the request be handled before the restart.
        game.StartGame();
        ClientService.Instance.ServerService.SetTutorialState((int)stage);
        EngineHost.RunFrames(2);
        game.Restart();
        // configure is passed on to the second start so that it can alter the guide's data. The
        // check confirms that the guide loaded the saved stage.
        game.StartGame(configure: configure);
        Assert.Equal(stage, Guide.CurrentStage);
    }

    [Fact]
    public void ANewSaveShowsTheFirstStepAndItsCounterSavesTheStageAndShowsTheNextAfterARestartToo()
    {
        using var game = new GameHost();
        game.StartGame();
        Assert.Equal(GuideStageType.EnterFarm, Guide.CurrentStage);
        var model = new StepModel();
        var farm = Element(model, GuideStageType.EnterFarm, GuideStepType.ClickFarm);
        // An element for the next stage exists from the start and is lifted only once that stage
        // becomes current.
        var unlock = Element(new StepModel(), GuideStageType.UnlockSpecies, GuideStepType.ClickUnlockSpecies);

        Assert.True(Guide.contentPanel.activeSelf);
        Assert.Equal(Localization.Instance.Get("Tutorial.ClickFarm"), Guide.contentText.text);
        Assert.NotEmpty(Guide.contentText.text);
        // The element stays in place while the text panel shows. Closing the panel lifts it above
        // the mask and puts the hand at its position.
        Assert.False(Lifted(farm));
        ClosePanel();
        Assert.True(Lifted(farm));
        Assert.True(farm.transform.GetSiblingIndex() > Guide.mask.transform.GetSiblingIndex());
        Assert.True(Guide.mask.gameObject.activeSelf && Guide.hand.gameObject.activeSelf);
        Near(new Vector3(1, 2, 0), Guide.hand.position);

        // Completing the counter puts the element back, hides the hand, advances and saves the
        // stage, and shows the next stage's text.
        model.Clicks = 1;
        EngineHost.RunFrames(2);
        Assert.False(Lifted(farm));
        Assert.False(Guide.hand.gameObject.activeSelf);
        Assert.Equal(GuideStageType.UnlockSpecies, Guide.CurrentStage);
        Assert.Equal(Localization.Instance.Get("Tutorial.ClickUnlockSpecies"), Guide.contentText.text);
        ClosePanel();
        Assert.True(Lifted(unlock));

        game.Restart();
        game.StartGame();
        Assert.Equal(GuideStageType.UnlockSpecies, Guide.CurrentStage);
        Assert.True(Guide.CheckStageComplete(GuideStageType.EnterFarm));

        // An element whose counter is already done when it shows completes and saves its stage.
        Element(new StepModel { Clicks = 1 }, GuideStageType.UnlockSpecies, GuideStepType.ClickUnlockSpecies);
        Assert.Equal(GuideStageType.ChooseSpecies, Guide.CurrentStage);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AFinishedStepMovesToTheNextWhichShowsItsHintByTheHand()
    {
        using var game = new GameHost();
        StartAt(game, GuideStageType.ChooseSpecies);
        var model = new StepModel();
        // The ChooseSpecies stage has two steps. Completing ClickSpecies keeps the stage, lifts
        // the ChooseSpecies element, and shows that step's text as a hint instead of the content
        // panel.
        var slot = Element(model, GuideStageType.ChooseSpecies, GuideStepType.ClickSpecies);
        var choice = Element(new StepModel(), GuideStageType.ChooseSpecies, GuideStepType.ChooseSpecies);
        ClosePanel();
        Assert.True(Lifted(slot));

        model.Clicks = 1;
        EngineHost.RunFrames(2);
        Assert.Equal(GuideStageType.ChooseSpecies, Guide.CurrentStage);
        Assert.False(Lifted(slot));
        Assert.True(Lifted(choice));
        Assert.False(Guide.contentPanel.activeSelf);
        Assert.Equal(Localization.Instance.Get("Tutorial.ChooseSpecies"), Guide.hintText.text);
        Assert.True(Guide.hintText.gameObject.activeInHierarchy);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Returns a setup that marks the binder as a condition guide for the given stage and binds its
    /// extra value to the model's Condition.
    /// </summary>
    static System.Action<TutorialItemBinder> Condition(ConditionTutorialStage stage) => b =>
    {
        b.isConditionTutorial = true;
        b.conditionStage = stage;
        b.extraConditionPath = "Condition";
    };

    [Fact]
    public void AConditionGuideShowsWhenItsValueMatchesAndOnceSavedNeverShowsAgain()
    {
        using var game = new GameHost();
        game.StartGame();
        var model = new StepModel();
        var shop = Element(model, GuideStageType.None, GuideStepType.ClickShop, Condition(ConditionTutorialStage.EnterShop));
        // With Condition at 0 the guide stays hidden.
        Assert.False(Guide.contentPanel.activeSelf);

        model.Condition = 1;
        // No frames are run here, so the property change alone shows the panel.
        Assert.True(Guide.contentPanel.activeSelf);
        Assert.Equal(Localization.Instance.Get("Tutorial.ClickShop"), Guide.contentText.text);
        ClosePanel();
        Assert.True(Lifted(shop));
        model.Clicks = 1;
        EngineHost.RunFrames(2);
        Assert.False(Lifted(shop));
        Assert.True(Guide.CheckConditionStageStateComplete(ConditionTutorialStage.EnterShop));
        // Completion is saved only for the guide that ran, and SellProduct remains open.
        Assert.False(Guide.CheckConditionStageStateComplete(ConditionTutorialStage.SellProduct));

        game.Restart();
        game.StartGame();
        Assert.True(Guide.CheckConditionStageStateComplete(ConditionTutorialStage.EnterShop));
        // After a restart, a matching condition value no longer shows the saved guide or lifts its
        // element.
        shop = Element(new StepModel { Condition = 1 }, GuideStageType.None, GuideStepType.ClickShop, Condition(ConditionTutorialStage.EnterShop));
        Assert.False(Guide.contentPanel.activeSelf);
        Assert.False(Lifted(shop));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AGuideOfSeveralStepsShowsEachInTurnAndSavesOnlyAtItsLast()
    {
        using var game = new GameHost();
        game.StartGame();
        var steps = new[] { GuideStepType.ClickProduct1, GuideStepType.ClickProduct2, GuideStepType.ClickProduct3 };
        var models = new[] { new StepModel(), new StepModel(), new StepModel() };
        var items = new TutorialItemBinder[3];
        for (int i = 0; i < 3; i++)
        {
            // These binders set no extra condition path, so the SellProduct guide shows without
            // waiting for a condition value.
            items[i] = Element(models[i], GuideStageType.None, steps[i], b => { b.isConditionTutorial = true; b.conditionStage = ConditionTutorialStage.SellProduct; });
        }
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(Localization.Instance.Get("Tutorial." + steps[i]), Guide.contentText.text);
            ClosePanel();
            Assert.True(Lifted(items[i]));
            models[i].Clicks = 1;
            EngineHost.RunFrames(2);
            // Only the last step, i = 2, saves the guide as complete.
            Assert.Equal(i == 2, Guide.CheckConditionStageStateComplete(ConditionTutorialStage.SellProduct));
        }
        Assert.False(Guide.contentPanel.activeSelf);

        // A guide whose element is already done when it shows is saved without showing.
        Element(new StepModel { Clicks = 1 }, GuideStageType.None, GuideStepType.ClickStart, b => { b.isConditionTutorial = true; b.conditionStage = ConditionTutorialStage.PondCook; });
        Assert.True(Guide.CheckConditionStageStateComplete(ConditionTutorialStage.PondCook));
        Assert.False(Guide.contentPanel.activeSelf);
    }

    [Fact]
    public void TheDragDemonstrationMovesTheHandFromTheElementToItsTarget()
    {
        using var game = new GameHost();
        game.StartGame();
        // The water guide's extra value is SpeciesAction.Water, so the Condition is set to it as
        // an int.
        var model = new StepModel { Condition = (int)SpeciesAction.Water };
        var can = Element(model, GuideStageType.None, GuideStepType.Drag, b =>
        {
            Condition(ConditionTutorialStage.Water)(b);
            b.dragTarget = new GameObject("Tree").transform;
            b.dragTarget.position = new Vector3(5, 6, 0);
        });
        Guide.DelayExitContentPanel();
        // The drag hand appears after the panel's delayed exit, and the test waits up to 100
        // frames for it.
        Assert.True(EngineHost.RunUntil(() => Guide.dragHand.gameObject.activeSelf, 100));
        Assert.False(Guide.hand.gameObject.activeSelf);
        Assert.True(Lifted(can));
        // At 0.02 s a frame, the hand moves in a straight line over 50 frames: from the element at
        // (1, 2) to the midpoint (3, 4) after 25 frames, and onto the target at (5, 6) after 50.
        Near(new Vector3(1, 2, 0), Guide.dragHand.position);
        EngineHost.RunFrames(25);
        Near(new Vector3(3, 4, 0), Guide.dragHand.position);
        EngineHost.RunFrames(25);
        Near(new Vector3(5, 6, 0), Guide.dragHand.position);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void HighlightModeShowsTheElementBesideTheTextWithoutAHandAndPutsItBack()
    {
        using var game = new GameHost();
        game.StartGame();
        var model = new StepModel();
        // In highlight mode the element is lifted above the content panel while the text shows,
        // and no hand, drag hand or mask is used.
        var farm = Element(model, GuideStageType.EnterFarm, GuideStepType.ClickFarm, b => b.enableHightLight = true);
        Assert.True(Guide.contentPanel.activeSelf);
        Assert.True(Lifted(farm));
        Assert.True(farm.transform.GetSiblingIndex() > Guide.contentPanel.transform.GetSiblingIndex());
        Assert.False(Guide.hand.gameObject.activeSelf || Guide.dragHand.gameObject.activeSelf || Guide.mask.gameObject.activeSelf);

        ClosePanel();
        // Closing the panel puts the element back at its local (1, 2, 0). Its counter still
        // completes the stage.
        Assert.False(Lifted(farm));
        Near(new Vector3(1, 2, 0), farm.transform.localPosition);
        Assert.False(Guide.hand.gameObject.activeSelf);
        model.Clicks = 1;
        EngineHost.RunFrames(2);
        Assert.Equal(GuideStageType.UnlockSpecies, Guide.CurrentStage);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SavingTheClaimStageOpensTheFruitShopAndTheShopGuideShows()
    {
        using var game = new GameHost();
        StartAt(game, GuideStageType.Claim);
        var farm = new GameObject("Fruiter");
        // The fruiter is built inactive and activated only after its type and an empty species
        // list are set.
        farm.SetActive(false);
        var fruiter = farm.AddComponent<FruiterManager>();
        fruiter.farmSystemType = FarmSystemType.Fruiter;
        fruiter.speciesList = new System.Collections.Generic.List<Species>();
        farm.SetActive(true);
        var shop = Element(new StepModel(), GuideStageType.None, GuideStepType.ClickShop, b =>
        {
            Condition(ConditionTutorialStage.EnterShop)(b);
            b.extraConditionPath = "EnableShop";
            // The canvas's data source is swapped for the fruiter before activation, so the shop
            // guide's extra condition reads the fruiter's EnableShop.
            b.transform.parent.GetComponent<DataContext>().Source = fruiter;
        });
        var model = new StepModel();
        Element(model, GuideStageType.Claim, GuideStepType.Claim);
        // The shop stays closed while the Claim stage is open.
        Assert.False(fruiter.EnableShop);
        ClosePanel();

        model.Clicks = 1;
        EngineHost.RunFrames(2);
        Assert.Equal(GuideStageType.ChoosePond, Guide.CurrentStage);
        // Saving Claim moves the stage to ChoosePond and opens the shop. That satisfies the shop
        // guide's condition, so its text shows.
        Assert.True(fruiter.EnableShop);
        Assert.True(Guide.contentPanel.activeSelf);
        Assert.Equal(Localization.Instance.Get("Tutorial.ClickShop"), Guide.contentText.text);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(GuideStageType.ChoosePond, true, false)]
    [InlineData(GuideStageType.PondClaim, false, false)]
    [InlineData(GuideStageType.MaxCount, false, true)]
    public void TheLobsterIsFreeUntilThePondIsChosenAndThePondShopOpensAfterItsClaim(GuideStageType stage, bool freeLobster, bool pondShop)
    {
        using var game = new GameHost();
        StartAt(game, stage);
        Assert.Equal(pondShop, Guide.CheckStageComplete(GuideStageType.PondClaim));
        var lobster = new SpeciesSelectItemModel(GameDataSet.Instance.GetSpeciesItemData(SpeciesType.Lobster));
        Assert.Equal(freeLobster ? "0" : "100", lobster.Price);

        // Chooses the lobster for species slot 1, which charges the price shown above.
        ClientService.Instance.ServerService.ChooseSpeciesType(1, SpeciesType.Lobster);
        EngineHost.RunFrames(2);
        Assert.Equal(SpeciesType.Lobster, GameStateManager.Instance.StateMsg.SpeciesStates[1].SpeciesType);
        Assert.Equal(freeLobster ? 1000 : 900, (long)PlayerCharacter.Instance.Gold);
    }

    [Fact]
    public void ALastStageWithoutStepsEndsTheTutorialAfterItsClaimAndAtTheNextStart()
    {
        using var game = new GameHost();
        // Adds a stage with no steps as the last stage. It is given to both starts so that the
        // stage is present in the guide's data each time.
        System.Action emptyLastStage = () => Guide.tutorialConfigData.Add(new TutorialGuideManager.TutorialStageState(GuideStageType.MaxCount));
        StartAt(game, GuideStageType.PondClaim, emptyLastStage);
        var model = new StepModel();
        Element(model, GuideStageType.PondClaim, GuideStepType.Claim);
        ClosePanel();
        model.Clicks = 1;
        EngineHost.RunFrames(2);
        // Claiming PondClaim moves to the empty last stage without an exception.
        Assert.Equal(GuideStageType.MaxCount, Guide.CurrentStage);
        Assert.Empty(EngineHost.Exceptions);

        game.Restart();
        game.StartGame(configure: emptyLastStage);
        Assert.Equal(GuideStageType.MaxCount, Guide.CurrentStage);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AStepShownAgainLiftsItsElementAndHighlightTargetsAgain()
    {
        using var game = new GameHost();
        // The first stage and the water guide also hold a step of the same type for another extra value.
        game.StartGame(configure: () =>
        {
            // The first stage gets a second ClickFarm step with extra value 1, and the water guide
            // gets a Drag step for Food.
            Guide.tutorialConfigData[0].stepList.Add(new TutorialGuideManager.TutorialGuideStepItem { stepType = GuideStepType.ClickFarm, targetValue = 1, extraValue = 1 });
            Guide.conditionTutorialConfig.Find(g => g.stage == ConditionTutorialStage.Water).stepList.Add(new TutorialGuideManager.ConditionTutorialStepItem { stepType = GuideStepType.Drag, ralateConditionStage = ConditionTutorialStage.Water, targetValue = 1, extraValue = (int)SpeciesAction.Food });
        });
        var glow = new GameObject("Glow");
        // Glow is a root object used as a highlight target, so it has no parent before it is
        // lifted.
        var farm = Element(new StepModel(), GuideStageType.EnterFarm, GuideStepType.ClickFarm, b => b.hightLightTargets = new[] { glow });
        ClosePanel();
        Assert.Equal(Guide.renderRoot, glow.transform.parent);

        // Hidden and shown again (a panel closed and reopened): registered anew, the step shows again.
        farm.gameObject.SetActive(false);
        farm.gameObject.SetActive(true);
        // Disabling the element puts the glow back to its original null parent. Enabling it again
        // registers the element anew and shows the step's text again.
        Assert.Null(glow.transform.parent);
        Assert.True(Guide.contentPanel.activeSelf);
        ClosePanel();
        Assert.True(Lifted(farm));
        Assert.Equal(Guide.renderRoot, glow.transform.parent);

        // The same check is made for a condition guide's drag step.
        var water = Element(new StepModel { Condition = (int)SpeciesAction.Water }, GuideStageType.None, GuideStepType.Drag, Condition(ConditionTutorialStage.Water));
        ClosePanel();
        water.gameObject.SetActive(false);
        water.gameObject.SetActive(true);
        Assert.True(Guide.contentPanel.activeSelf);
        ClosePanel();
        Assert.True(Lifted(water));
        Assert.Empty(EngineHost.Exceptions);
    }
}
