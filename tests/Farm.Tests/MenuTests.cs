/*
 * Tests the main menu, message boxes, screen-state stack, splash and change-menu timing, language
 * switching and the data binding layer. Build<T> creates the objects a scene would hold, filling
 * their fields while the object is inactive. Most tests boot through StartGame or only construct a
 * GameHost, then run commands and frames and check open boxes, the top screen state and the
 * captured console output. The collection test at the end needs no host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gravity.DataBinding;
using Gravity.Platform.Android;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menus, message boxes, screen states, language and binding layer, with the objects a scene
/// would hold built here.
/// </summary>
public class MenuTests
{
    /// <summary>Adds the component to an inactive object, lets setup fill it as an inspector would, then activates it.</summary>
    internal static T Build<T>(Action<T> setup = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        // On an inactive object Unity delays Awake until activation, so setup fills the fields
        // before the component's own start-up code reads them.
        go.SetActive(false);
        go.transform.SetParent(parent);
        var component = go.AddComponent<T>();
        setup?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    static MainMenuViewModel StartMenu(GameHost game)
    {
        // Boots to MainMenu, then builds the view model and runs three frames so it can finish
        // starting.
        game.StartGame();
        var menu = Build<MainMenuViewModel>();
        EngineHost.RunFrames(3);
        return menu;
    }

    static MessageBoxManager Boxes => MessageBoxManager.Instance;

    [Fact]
    public void MainMenuCommandsOpenTheirBoxesAndPushTheLevelPanel()
    {
        using var game = new GameHost();
        var menu = StartMenu(game);

        menu.SettingsCommand.Execute();
        menu.DailyRewardCommand.Execute();
        menu.DailyMissionCommand.Execute();
        menu.AdsGachaboxCommand.Execute();
        menu.ChallengeModeCommand.Execute();

        foreach (var box in new[] { MainMenuStateName.SettingMessagebox, MainMenuStateName.DailyRewardMessageBox,
                     MainMenuStateName.DailyMissionMessageBox, MainMenuStateName.AdsGachaboxMessagebox })
        {
            Assert.True(Boxes.IsOpen(box), box);
        }
        // ChallengeModeCommand pushes LevelPanel and raises ChallengeButton to 1, while the other
        // four commands each open their box.
        Assert.Equal(MainMenuStateName.LevelPanel, ScreenManagerEx.Instance.GetPeekStateName());
        Assert.Equal(1, menu.ChallengeButton);
        // The daily reward command logs an analytics line to the console output the host captures.
        Assert.Contains("[Analytics] button-QianDao", game.Output);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EscapeOpensTheExitBoxWhoseYesQuitsAndNoStays()
    {
        using var game = new GameHost();
        StartMenu(game);

        // Escape is held for one frame and released on the next.
        EngineHost.SetKey(KeyCode.Escape, true);
        EngineHost.RunFrame();
        EngineHost.SetKey(KeyCode.Escape, false);
        EngineHost.RunFrame();
        Assert.True(Boxes.IsOpen(MainMenuStateName.ExitMessagebox));
        Assert.Contains("[Ads] open exit_game", game.Output);

        // No keeps the game running; Yes then requests quit.
        Boxes.Answer(MainMenuStateName.ExitMessagebox, MessageBoxResult.No);
        EngineHost.RunFrame();
        Assert.False(EngineHost.QuitRequested);
        Boxes.Answer(MainMenuStateName.ExitMessagebox, MessageBoxResult.Yes);
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void TheLoadingMaskClosesAtItsTimeoutCountedFromTheFirstStart()
    {
        using var game = new GameHost();
        var menu = StartMenu(game);

        // The second StartMask at frame 250 does not restart the timeout: the mask still shows 245
        // frames later (495 in all) and is gone 10 frames after that (505), so the timeout ends
        // between the two, counted from the first start.
        menu.StartMask();
        EngineHost.RunFrames(250);
        menu.StartMask();
        Assert.True(Boxes.IsOpen(MainMenuStateName.MaskMessagebox));
        EngineHost.RunFrames(245);
        Assert.True(Boxes.IsOpen(MainMenuStateName.MaskMessagebox));
        EngineHost.RunFrames(10);
        Assert.False(Boxes.IsOpen(MainMenuStateName.MaskMessagebox));
    }

    [Theory]
    [InlineData(2)]
    [InlineData(0)]
    public void PromotedAppsFillTheListOrGiveWayToTheBanner(int apps)
    {
        using var game = new GameHost();
        // Set before the menu starts so it reads the list; the finally empties it so later tests
        // start with no apps.
        WBServiceProvider.Instance.SetPromoteApps(Enumerable.Range(0, apps).Select(i => new AppInfo { id = "app" + i, icon = "icon" + i }));
        try
        {
            var menu = StartMenu(game);
            Assert.Equal(apps, menu.AppItemList.Count);
            Assert.Equal(apps > 0, menu.EnableAppItemList);
            // Without apps the banner loads instead.
            Assert.Equal(apps == 0, GlobalManager.Instance.loadBannerAd);
            if (apps > 0)
            {
                Assert.Contains("[Promote] shown app1", game.Output);
                // Selecting the first app logs a click for app0.
                menu.AppItemList[0].SelectedCommand.Execute();
                Assert.Contains("[Promote] clicked app0", game.Output);
            }

            // Moving from the main menu panel to LevelPanel hides the list and loads the banner in
            // both cases.
            ScreenManagerEx.Instance.PushState(MainMenuStateName.MainMenuPanel);
            ScreenManagerEx.Instance.PushState(MainMenuStateName.LevelPanel);
            EngineHost.RunFrames(2);
            Assert.False(menu.EnableAppItemList);
            Assert.True(GlobalManager.Instance.loadBannerAd);
        }
        finally
        {
            WBServiceProvider.Instance.SetPromoteApps(new AppInfo[0]);
        }
    }

    [Fact]
    public void PushStateRunsExitAndEnterEventsAndReturnsToAStateOnTheStack()
    {
        using var game = new GameHost();
        var screens = ScreenManagerEx.Instance;
        var log = new List<string>();
        foreach (var state in new[] { "A", "B", "C" })
        {
            // The first handler runs on entering the state and the second on leaving it, logged as
            // + and -.
            ScreenStates.RegisterStateEvent(state, () => log.Add("+" + state), () => log.Add("-" + state));
        }
        Action extra = () => log.Add("extra");
        screens.RegisterStateEvent("A", extra, null);
        // Unregistering the same delegate removes it, so extra never appears in the log.
        screens.UnregisterStateEvent("A", extra, null);

        screens.PushState("A");
        screens.PushState("B");
        // Pushing B while B is on top raises no events.
        screens.PushState("B");
        screens.PushState("C");
        // Pushing A, which is already on the stack, still exits C and enters A, as the expected
        // log shows.
        screens.PushState("A");
        screens.PushState("B");
        Assert.Equal(new[] { "+A", "-A", "+B", "-B", "+C", "-C", "+A", "-A", "+B" }, log);
        Assert.Equal("B", screens.GetPeekStateName());
    }

    [Fact]
    public void AMessageBoxShowsItsViewAnswersThroughItsCallbackAndCloses()
    {
        using var game = new GameHost();
        var view = new GameObject("Box");
        // Registering hides the view until the box is opened.
        Boxes.Register("Box", view);
        Assert.False(view.activeSelf);
        var answers = new List<MessageBoxResult>();

        Boxes.Open("Box", new MessageBoxManager.MessageBoxArgs { resultCallback = answers.Add });
        Assert.True(view.activeSelf);
        Boxes.Answer("Box", MessageBoxResult.No);
        Boxes.Close("Box");
        // After Close the answer no longer reaches the callback, so only No is recorded.
        Boxes.Answer("Box", MessageBoxResult.Yes);
        Assert.Equal(new[] { MessageBoxResult.No }, answers);
        Assert.False(view.activeSelf);
        Assert.False(Boxes.IsOpen("Box"));
    }

    /// <summary>
    /// A splash action that pushes the given state and waits duration seconds before the next
    /// action.
    /// </summary>
    static SplashController.Action Menu(float duration, string state) =>
        new SplashController.Action { duration = duration, stringValue = state, function = SplashController.Function.ChangeMenu };

    [Fact]
    public void TheSplashPushesItsMenusInTurnThenLoadsStart()
    {
        using var game = new GameHost();
        var started = -1f;
        EngineHost.RegisterScene("Start", () => started = Time.time);
        var pushed = new List<(string, float)>();
        foreach (var state in new[] { "Logo", "Title" })
        {
            ScreenStates.RegisterStateEvent(state, () => pushed.Add((state, Time.time)));
        }
        Build<SplashController>(splash => splash.actions = new[] { Menu(1f, "Logo"), Menu(0.5f, "Title") });

        Assert.True(EngineHost.RunUntil(() => started > 0, 200));
        Assert.Equal(new[] { "Logo", "Title" }, pushed.Select(p => p.Item1));
        // Logo is pushed at about 0.02 s, Title after Logo's 1 s, and Start loads 0.5 s after
        // Title, at about 1.5.
        Assert.Equal(0.02f, pushed[0].Item2, 3);
        Assert.Equal(1.02f, pushed[1].Item2, 1);
        Assert.Equal(1.5f, started, 1);
    }

    [Fact]
    public void ChangeMenuTasksPushOneStateEachNoSoonerThanThePreviousDuration()
    {
        using var game = new GameHost();
        var controller = Build<ChangeMenuTaskController>(c => c.actions = new List<ChangeMenuTaskController.Action>
        {
            new ChangeMenuTaskController.Action { duration = 1f, menuStateName = "Logo" },
            new ChangeMenuTaskController.Action { duration = 0.5f, menuStateName = "Title" },
        });
        // Three tasks share the controller, which holds only two actions.
        var tasks = Enumerable.Range(0, 3).Select(i => Build<ChangeMenuTask>(t => t.owner = controller)).ToArray();
        EngineHost.RunFrame();

        tasks[0].StartTask();
        // The first task pushes Logo at once.
        Assert.True(tasks[0].IsDone);
        Assert.Equal("Logo", ScreenManagerEx.Instance.GetPeekStateName());
        tasks[1].StartTask();
        // The second waits out Logo's 1 s before pushing Title.
        Assert.True(EngineHost.RunUntil(() => tasks[1].IsDone, 100));
        Assert.Equal("Title", ScreenManagerEx.Instance.GetPeekStateName());
        Assert.Equal(1f, Time.time, 1);
        tasks[2].StartTask();
        // With no third action left, the third task completes at once.
        Assert.True(tasks[2].IsDone);
    }

    [Fact]
    public void AChosenLanguageSwitchesTheTextsAndIsRestoredAtTheNextStart()
    {
        using var game = new GameHost();
        try
        {
            var languages = Build<GameLanguageManager>();
            EngineHost.RunFrame();
            Assert.Equal(Language.CHS, languages.currentType);
            Assert.Equal("简体中文", Localization.Instance.Get(0));

            // NextLanguage from CHS gives ENU.
            languages.NextLanguage(languages.currentType);
            Assert.Equal("English", Localization.Instance.Get(0));
            Assert.Equal("English", languages.currentName);
            Assert.Equal(Language.ENU, languages.GetCurrenttype(Language.CHS));
            languages.LastLanguage(languages.currentType);
            Assert.Equal("简体中文", languages.currentName);
            languages.NextLanguage(languages.currentType);

            game.Restart();
            // Forcing the language back to CHS after the restart means the ENU read below must
            // come from the choice saved before quitting.
            Localization.Instance.Language = Language.CHS;
            languages = Build<GameLanguageManager>();
            EngineHost.RunFrame();
            Assert.Equal(Language.ENU, languages.currentType);
            Assert.Equal("English", languages.currentName);
            Assert.Equal("Tap to start", Localization.Instance.Get("Tutorial.ClickStart"));
            // An unknown key yields an empty string.
            Assert.Equal("", Localization.Instance.Get("No.Such.Key"));
        }
        finally
        {
            // Puts the shared Localization language back to CHS for later tests.
            Localization.Instance.Language = Language.CHS;
        }
    }

    [Theory]
    [InlineData(Language.CHS, -1, Language.JPN)]
    [InlineData(Language.JPN, 1, Language.CHS)]
    public void LanguageControllerStepsThroughItsLanguagesRoundTheEnds(Language current, int step, Language expected)
    {
        using var game = new GameHost();
        try
        {
            Localization.Instance.Language = current;
            var controller = Build<LanguageController>(c => c.languages = new[] { Language.CHS, Language.ENU, Language.JPN });
            // Stepping wraps round the ends: -1 from the first (CHS) gives the last (JPN), and +1
            // from the last gives the first.
            Assert.Equal(expected, controller.GetNextLanguage(step));
        }
        finally
        {
            Localization.Instance.Language = Language.CHS;
        }
    }

    /// <summary>
    /// A binding target with a settable Command property for the button binding below.
    /// </summary>
    public class CommandButton : MonoBehaviour
    {
        public ICommand Command { get; set; }
    }

    [Fact]
    public void AViewBoundToTheMainMenuFollowsItsPropertiesAndRunsItsCommands()
    {
        using var game = new GameHost();
        game.StartGame();
        // The bindings are added before the view model exists, so the context must find it when it
        // is built.
        var view = Build<DataContext>(c => c.sourceName = "MainMenuViewModel");
        var label = Build<Text>(parent: view.transform);
        var button = Build<CommandButton>(parent: view.transform);
        var context = BindingUtility.FindDataContext(label.transform);
        context.AddBinding(new IBinding[] { new Binding("ChallengeButton", label, "text"), new Binding("ChallengeModeCommand", button, "Command") });
        var menu = Build<MainMenuViewModel>();
        EngineHost.RunFrames(2);
        Assert.Same(menu, context.Source);
        Assert.Equal("0", label.text);

        button.Command.Execute();
        button.Command.Execute();
        // Each execute raises ChallengeButton, and the label follows it to 2.
        Assert.Equal("2", label.text);

        // Destroying the source unbinds the context; a new instance rebinds with its own count of
        // 0.
        UnityEngine.Object.Destroy(menu.gameObject);
        EngineHost.RunFrame();
        Assert.False(context.IsBound);
        menu = Build<MainMenuViewModel>();
        EngineHost.RunFrame();
        Assert.Same(menu, context.Source);
        Assert.Equal("0", label.text);
    }

    [Theory]
    [InlineData("Name")]
    [InlineData("NoSuchMember")]
    [InlineData("ClickCommand.NoSuchMember")]
    public void ABindingKeepsItsTargetWhenThePathCannotGiveAValue(string path)
    {
        using var game = new GameHost();
        var label = Build<Text>(text => text.text = "kept");
        // No item data: the localized Name getter fails.
        new Binding(path, label, "text").Bind(new UnlockItemModel(null));
        // Each path fails to give a value: the Name getter fails, or a member is missing directly
        // or after ClickCommand. The text stays "kept" and no exception is logged.
        Assert.Equal("kept", label.text);
        Assert.Empty(EngineHost.Exceptions);
    }

    class Modifier : IDataModifier
    {
        readonly Func<float, float> change;
        public Modifier(Func<float, float> change) { this.change = change; }
        /// <summary>
        /// Changes GoldScale on the source object passed to Modify.
        /// </summary>
        public void Modify(GameDataSourceModel source) { source.GoldScale = change(source.GoldScale); }
    }

    [Fact]
    public void DataModifiersApplyInOrderToAFreshCopyAtEveryRefreshAndRemovingOneUndoesIt()
    {
        using var game = new GameHost();
        game.StartGame();
        var global = GlobalManager.Instance;
        var label = Build<Text>();
        var binding = new Binding("dataSource.GoldScale", label, "text");
        binding.Bind(global);
        var doubled = new Modifier(x => x * 2);
        var plusTen = new Modifier(x => x + 10);

        global.AddModifier(plusTen);
        global.AddModifier(doubled);
        // Applied in the order added from a GoldScale of 0: (0 + 10) * 2 = 20.
        Assert.Equal("20", label.text);
        global.AddModifier(plusTen);
        global.Refresh();
        // Adding plusTen a second time changes nothing; a second copy would give 30.
        Assert.Equal(20f, global.dataSource.GoldScale);
        global.RemoveModifier(plusTen);
        // With plusTen removed only doubling is left: 0 * 2 = 0.
        Assert.Equal("0", label.text);
        global.AddModifier(plusTen);
        // Added again, plusTen now runs after doubling: 0 * 2 + 10 = 10.
        Assert.Equal("10", label.text);
    }

    [Fact]
    public void ObservableCollectionsReportEachChange()
    {
        var changes = new List<string>();
        Action<object, NotifyCollectionChangedEventArgs> record = (sender, e) => changes.Add(
            e.Action + " " + string.Join(",", e.NewItems?.Cast<object>() ?? new object[0]) + "/" + string.Join(",", e.OldItems?.Cast<object>() ?? new object[0]) + " " + e.NewStartingIndex + " " + e.OldStartingIndex);
        // Each change is recorded as the action, new items / old items, then the new and old
        // starting index.
        var list = new ObservableList<string> { "a" };
        list.CollectionChanged += record;
        // Inserting b at 0 leaves a at index 1, which the setter then replaces with c.
        list.Insert(0, "b");
        list[1] = "c";
        list.Remove("b");
        list.Clear();
        var dictionary = new ObservableDictionary<int, string>();
        dictionary.CollectionChanged += record;
        dictionary[1] = "x";
        dictionary[1] = "y";
        // The dictionary reports -1 for both indexes; removing a pair whose value does not match,
        // or a missing key, returns false and raises no event.
        Assert.False(dictionary.Remove(new KeyValuePair<int, string>(1, "x")));
        Assert.False(dictionary.Remove(2));
        dictionary.Remove(1);
        Assert.Equal(new[]
        {
            "Add b/ 0 -1", "Replace c/a 1 1", "Remove /b -1 0", "Reset / -1 -1",
            "Add [1, x]/ -1 -1", "Replace [1, y]/[1, x] -1 -1", "Remove /[1, y] -1 -1",
        }, changes);
    }
}
