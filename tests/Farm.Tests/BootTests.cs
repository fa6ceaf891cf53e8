using System;
using System.IO;
using System.Linq;
using Gravity.Farm;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    [Fact]
    public void StartupRunsTasksInOrderWithWeightedProgressAndStartGameLoadsTheScene()
    {
        using var game = new GameHost();
        var startup = game.Boot();
        var progress = new System.Collections.Generic.List<float>();
        // Records every Progress value the startup reports, so the later asserts can check the
        // intermediate steps as well as the final value.
        startup.PropertyChanged += (sender, property) => { if (property == "Progress") progress.Add(startup.Progress); };

        // The boot log goes in as the assertion message, so a boot that never reaches the start
        // button shows what it did.
        Assert.True(EngineHost.RunUntil(() => startup.ShowStartGameButton, 3000), game.Output);
        // "Start next task " is 16 characters long, so Substring(16) keeps the task name; Trim
        // runs first to drop a trailing carriage return, e.g. "Start next task GameLogin\r" gives
        // "GameLogin".
        var started = game.Output.Split('\n').Where(line => line.StartsWith("Start next task ")).Select(line => line.Trim().Substring(16));
        Assert.Equal(new[] { "DownloadConfigTask", "CheckPatchTask", "DataPreloadTask", "VerifyGameDoc", "GameLogin", "SceneLoadingTask" }, started);
        // Weights 1, 1, 3, 1, 1, 1: each finished task adds its share of 8.
        foreach (var done in new[] { 1f, 2f, 5f, 6f, 7f })
        {
            // Traced: after DataPreloadTask, the third task with weight 3, progress is (1 + 1 + 3)
            // / 8 = 0.625, which is done = 5. The tolerance absorbs float rounding, and the last
            // step, 8 / 8, is checked separately as 1.
            Assert.Contains(progress, p => Math.Abs(p - done / 8) < 1e-4);
        }
        // Sorting the recorded values must leave them unchanged, so progress never went backwards
        // at any step.
        Assert.Equal(progress.OrderBy(p => p), progress);
        Assert.Equal(1f, startup.Progress);

        startup.StartGame.Execute();
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 300));
        // No exception may have been collected by the host during any frame of the boot or the
        // scene load.
        Assert.Empty(EngineHost.Exceptions);
    }

    static string Cdn(string config)
    {
        var cdn = GameHost.NewFolder();
        Directory.CreateDirectory(Path.Combine(cdn, "config"));
        if (config != null)
        {
            File.WriteAllText(Path.Combine(cdn, "config", "serverConfig.json"), config);
        }
        return "file://" + cdn;
    }

    [Fact]
    public void ADownloadedConfigReplacesTheDefault()
    {
        // The JSON sets patchVersions to [7] and gameServerPort to 9; the asserts check that both
        // values reached currentConfig.
        using var game = new GameHost(Cdn("{\"enablePatchServer\": false, \"patchVersions\": [7], \"gameServerPort\": 9}"));
        Assert.True(game.BootToStartButton(), game.Output);
        Assert.Equal(new[] { 7 }, MasterServer.Instance.currentConfig.patchVersions);
        Assert.Equal(9, MasterServer.Instance.currentConfig.gameServerPort);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("{ not json")]
    public void AMissingOrBrokenConfigKeepsTheDefaultAndTheBootGoesOn(string config)
    {
        using var game = new GameHost(Cdn(config));
        Assert.True(game.BootToStartButton(), game.Output);
        var current = MasterServer.Instance.currentConfig;
        Assert.False(current.enableGameServer);
        Assert.Null(current.patchVersions);
    }

    [Fact]
    public void WithoutAManifestThePatchCheckOpensTheQuitBoxAndDoesNotFinish()
    {
        var assets = GameHost.CopyOfStreamingAssets();
        // The manifest is deleted from the copy, and the copy is what this game gets as its
        // streaming assets.
        File.Delete(Path.Combine(assets, "AssetBundles", "AssetBundles.manifest"));
        using var game = new GameHost(streamingAssets: assets);
        var startup = game.Boot();
        // Looked up right after Boot so that its IsDone can be read once the frames have run.
        var patch = UnityEngine.Object.FindObjectOfType<CheckPatchTask>();

        // After 200 frames the quit box is open while the patch task and the start button are both
        // still pending: the boot stops at the patch check.
        EngineHost.RunFrames(200);
        Assert.True(MessageBoxManager.Instance.IsOpen(BootScene.YesBox));
        Assert.False(patch.IsDone);
        Assert.False(startup.ShowStartGameButton);

        // Answering Yes on the box is what asks the engine to quit.
        MessageBoxManager.Instance.Answer(BootScene.YesBox, MessageBoxResult.Yes);
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void PreloadedTablesReachDataManagerAndGameDataSet()
    {
        using var game = new GameHost();
        Assert.True(game.BootToStartButton(), game.Output);
        for (int i = 0; i < BootScene.DataList.GetLength(0); i++)
        {
            // Column 0 of each DataList row holds a table name, and every one of these names must
            // load through DataManager.
            Assert.NotNull(DataManager.Instance.Load<object>(BootScene.DataList[i, 0]));
        }
        var data = GameDataSet.Instance;
        Assert.Equal(2, data.farmSystemDictionary.Count);
        Assert.Equal(4, data.speciesDictionary.Count);
        Assert.NotEmpty(data.shopItemDataDictionary);
        Assert.NotEmpty(data.advertisementItemCategoryDictionary);
        Assert.NotEmpty(data.skinDictionary);
    }

    [Fact]
    public void AMissingTableOpensTheErrorBox()
    {
        var assets = GameHost.CopyOfStreamingAssets();
        // SkinData.json is deleted from the copy only, so the preload fails on that one table.
        File.Delete(Path.Combine(assets, "AssetBundles", "data", "common", "SkinData.json"));
        using var game = new GameHost(streamingAssets: assets);
        game.Boot();
        Assert.True(EngineHost.RunUntil(() => MessageBoxManager.Instance.IsOpen(BootScene.YesBox), 600), game.Output);
        Assert.Contains("Failed to load data Common/SkinData", game.Output);
    }

    [Fact]
    public void ASaveOfANewerVersionOpensTheVersionBox()
    {
        using var game = new GameHost();
        game.Boot();
        // A save version of 1.0.1 is newer than the 1.0.0 that the last test shows passing. It is
        // written with the game's EncryptionService and a StringEnumConverter after Boot and
        // before any frame runs, so VerifyGameDoc reads it.
        var version = new Gravity.Farm.Version { saveVersion = "1.0.1" };
        SaveHelper.Save(version, Path.Combine(GameHost.DataPath, "Version.json"), EncryptionService.Instance, new StringEnumConverter());
        var verify = UnityEngine.Object.FindObjectOfType<VerifyGameDoc>();

        Assert.True(EngineHost.RunUntil(() => MessageBoxManager.Instance.IsOpen(BootScene.YesBox), 600), game.Output);
        // Twenty more frames show that the verify task stays unfinished while the box waits for an
        // answer.
        EngineHost.RunFrames(20);
        Assert.False(verify.IsDone);
        MessageBoxManager.Instance.Answer(BootScene.YesBox, MessageBoxResult.Yes);
        Assert.True(EngineHost.QuitRequested);
    }

    static int TutorialState()
    {
        // Stays -1 when no reply arrives within the two frames, so a missing reply fails the
        // caller's assert.
        int state = -1;
        Action<int> reply = value => state = value;
        ClientService.Instance.ReplyGetTutorialStateEvent += reply;
        ClientService.Instance.ServerService.GetTutorialState();
        EngineHost.RunFrames(2);
        // The same delegate instance is removed, so nothing stays subscribed after the helper
        // returns.
        ClientService.Instance.ReplyGetTutorialStateEvent -= reply;
        return state;
    }

    [Fact]
    public void TheFirstOfflineStartCreatesEncryptedSavesThatTheNextStartLoads()
    {
        using var game = new GameHost();
        game.StartGame();
        // A first start writes the new account's defaults: 1000 gold, two farm states and a
        // non-empty set of skin items.
        Assert.Equal(1000, PlayerCharacter.Instance.PlayerMsg.Gold);
        Assert.Equal(2, GameStateManager.Instance.StateMsg.FarmStates.Count);
        Assert.NotEmpty(BagManager.Instance.InventoryMsg.SkinItems);

        // A new account starts at tutorial state 1; setting 4 and then restarting shows that the
        // value was saved and loaded again.
        Assert.Equal(1, TutorialState());
        ClientService.Instance.ServerService.SetTutorialState(4);
        EngineHost.RunFrames(2);

        game.Restart();
        foreach (var name in new[] { "Player", "Inventory", "State", "Version", "Metadata" })
        {
            var bytes = File.ReadAllBytes(Path.Combine(GameHost.DataPath, name + ".json"));
            // A save in plain JSON would start with '{', so another first byte shows that each of
            // the five files was written encrypted.
            Assert.NotEqual((byte)'{', bytes[0]);
        }
        // VerifyGameDoc passes the 1.0.0 save, and StartLogin starts the local server on it.
        game.StartGame(startLogin: true);
        Assert.Equal(4, TutorialState());
        Assert.Equal(1000, PlayerCharacter.Instance.PlayerMsg.Gold);
        Assert.Empty(EngineHost.Exceptions);
    }
}
