using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the device for a test: a fresh data folder, the engine reset, and the boot scene started
/// the way Unity starts it. Settings are environment variables that the engine stand-in reads.
/// </summary>
public sealed class GameHost : IDisposable
{
    /// <summary>
    /// One data folder for the whole run, emptied for each test: like the device's, the save paths
    /// are fixed for the life of the process.
    /// </summary>
    public static readonly string DataPath = NewFolder();
    public readonly List<string> Log = new List<string>();
    readonly StringWriter console = new StringWriter();
    readonly TextWriter original = Console.Out;

    public GameHost(string cdnUrl = null, string streamingAssets = null)
    {
        foreach (var file in Directory.GetFiles(DataPath))
        {
            File.Delete(file);
        }
        Environment.SetEnvironmentVariable("FARM_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("FARM_CDN_URL", cdnUrl);
        Environment.SetEnvironmentVariable("FARM_STREAMING_ASSETS", streamingAssets);
        Console.SetOut(console);
        EngineHost.Reset();
        EngineHost.RegisterScene("MainMenu", () => { });
    }

    public static string NewFolder()
    {
        var path = Path.Combine(Path.GetTempPath(), "farm-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    public static string StreamingAssets => Path.Combine(EngineHost.RepoRoot, "src", "Assets", "StreamingAssets");

    /// <summary>A copy of the shipped bundles and data, for a test to break.</summary>
    public static string CopyOfStreamingAssets()
    {
        var copy = NewFolder();
        foreach (var file in Directory.GetFiles(StreamingAssets, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(copy, Path.GetRelativePath(StreamingAssets, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        return copy;
    }

    public string Output => console.ToString();

    public StartupController Startup { get; private set; }

    public StartupController Boot(bool startLogin = false)
    {
        return Startup = BootScene.Build(startLogin);
    }

    /// <summary>Boots, lets configure set inspector values, and runs frames until the Start Game button shows.</summary>
    public bool BootToStartButton(bool startLogin = false, System.Action configure = null)
    {
        Boot(startLogin);
        configure?.Invoke();
        return EngineHost.RunUntil(() => Startup && Startup.ShowStartGameButton, 3000);
    }

    /// <summary>Boots, presses Start Game and runs until the MainMenu scene is active.</summary>
    public void StartGame(bool startLogin = false, System.Action configure = null)
    {
        Xunit.Assert.True(BootToStartButton(startLogin, configure), Output);
        Startup.StartGame.Execute();
        Xunit.Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 300), Output);
        EngineHost.RunFrames(2);
    }

    /// <summary>Quits as the device does, then resets the engine for the next start.</summary>
    public void Restart()
    {
        Application.Quit();
        EngineHost.RunFrame();
        EngineHost.Reset();
        EngineHost.RegisterScene("MainMenu", () => { });
    }

    public void Dispose()
    {
        if (!EngineHost.QuitRequested)
        {
            Application.Quit();
            EngineHost.RunFrame();
        }
        EngineHost.Reset();
        Console.SetOut(original);
        Environment.SetEnvironmentVariable("FARM_CDN_URL", null);
        Environment.SetEnvironmentVariable("FARM_STREAMING_ASSETS", null);
    }
}
