using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AssetBundles;
using FarmGameServer;
using Gravity.Farm;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// A game whose CDN config enables the game server stand-in, started in the test on a free
/// loopback port. Frames are paced with a short sleep so that the network, which runs on real
/// time, keeps up with the engine clock's timeouts.
/// </summary>
sealed class Online : IDisposable
{
    /// <summary>
    /// Null when the constructor is given a port, and set to null by tests that stop the server, so
    /// Dispose only stops a server still running here.
    /// </summary>
    public GameServer Server;
    public readonly GameHost Game;

    /// <summary>
    /// With no port, a server is started and the game is pointed at the Port it reports after
    /// Start. With a port, no server is started, so the game talks to whatever listens there, or to
    /// nothing when FreePort supplied it.
    /// </summary>
    public Online(int version = 1, int? port = null)
    {
        if (port == null)
        {
            // Port 0 leaves the choice of port to the socket layer; a Version of 2 is what the
            // version-mismatch test uses.
            Server = new GameServer(0) { Version = version };
            Server.Start();
        }
        Game = new GameHost(Cdn("{\"enableGameServer\": true, \"gameServer\": \"127.0.0.1\", \"gameServerPort\": " + (port ?? Server.Port) + "}"));
        // Set after the GameHost is built; tests that want the network off override it before
        // calling Boot.
        EngineHost.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
    }

    public static string Cdn(string config)
    {
        var cdn = GameHost.NewFolder();
        Directory.CreateDirectory(Path.Combine(cdn, "config"));
        File.WriteAllText(Path.Combine(cdn, "config", "serverConfig.json"), config);
        return "file://" + cdn;
    }

    /// <summary>A loopback port that nothing listens on.</summary>
    public static int FreePort()
    {
        // Binding to port 0 takes an unused port; the socket is disposed on return, so that port
        // is left with no listener and connection attempts to it go unanswered.
        using var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        return ((IPEndPoint)socket.Client.LocalEndPoint).Port;
    }

    /// <summary>
    /// Checks the condition before each frame and sleeps 1 ms after it so real-time network I/O
    /// keeps pace. The loop stops early if the engine asks to quit; with maxFrames 0 it just
    /// evaluates the condition once.
    /// </summary>
    public static bool Pump(Func<bool> condition, int maxFrames = 1000)
    {
        for (int i = 0; i < maxFrames && !EngineHost.QuitRequested; i++)
        {
            if (condition())
            {
                return true;
            }
            EngineHost.RunFrame();
            Thread.Sleep(1);
        }
        // Rechecked after the loop so a condition met on the last frame, or when a quit cut the
        // loop short, still counts.
        return condition();
    }

    public bool BootToStartButton()
    {
        Game.Boot();
        return WaitForStartButton();
    }

    public bool WaitForStartButton()
    {
        // Startup is tested for truthiness first so the button flag is not read before the startup
        // object exists; 3000 frames leave room for connection and login timeouts.
        return Pump(() => Game.Startup && Game.Startup.ShowStartGameButton, 3000);
    }

    public void StartGame()
    {
        // Game.Output as the message prints the game's log when booting fails.
        Assert.True(BootToStartButton(), Game.Output);
        Game.Startup.StartGame.Execute();
        // Starting counts as done when the active scene becomes MainMenu within 300 frames.
        Assert.True(Pump(() => SceneManager.GetActiveScene().name == "MainMenu", 300), Game.Output);
    }

    public static SessionController Session => ConnectionController.Instance.SessionController;

    /// <summary>The requests received, less the cloud documents' (CloudSyncTests follow those).</summary>
    public NetMsgCode[] Received => Server.Received.Where(code => code < NetMsgCode.Download_CloudDocument).ToArray();

    /// <summary>
    /// The game is shut down while its server still runs; Server may be null when a test took it
    /// over.
    /// </summary>
    public void Dispose()
    {
        Game.Dispose();
        if (Server != null)
        {
            Server.Stop();
        }
    }
}

/// <summary>
/// Each test builds its own Online fixture under using, so its server is stopped when the test
/// ends.
/// </summary>
public class OnlineTests
{
    /// <summary>
    /// The three requests a device whose account already exists sends while booting, in this order.
    /// </summary>
    static readonly NetMsgCode[] LoggedIn = { NetMsgCode.Get_ServerVersion, NetMsgCode.Login, NetMsgCode.Set_PlatformInfo };

    [Fact]
    public void ANewDeviceCreatesItsAccountLogsInAndPlaysThroughTheLocalServer()
    {
        using var online = new Online();
        online.StartGame();

        // A device unknown to the server sends Login, then Create_Account, then Login again, and
        // only then Set_PlatformInfo.
        Assert.Equal(new[] { NetMsgCode.Get_ServerVersion, NetMsgCode.Login, NetMsgCode.Create_Account, NetMsgCode.Login, NetMsgCode.Set_PlatformInfo }, online.Received);
        // The server's account is looked up by the device identifier the client runs with.
        var account = online.Server.Find(SystemInfo.deviceUniqueIdentifier);
        Assert.Equal(DevicePlatform.Android, account.Platform.devicePlatform);
        Assert.False(ConnectionController.Instance.DisableNetwork);
        Assert.Equal(ConnectionController.NetworkState.Connected, ConnectionController.Instance.CurrentState);
        // The local server began the game.
        Assert.Equal(Gravity.TimeUtility.Now().Date, DatabaseService.Instance.FindPlayer().LastLogin.Date);
        // 1000 gold and two farm states are the values the test expects for a newly begun game.
        Assert.Equal(1000, PlayerCharacter.Instance.PlayerMsg.Gold);
        Assert.Equal(2, GameStateManager.Instance.StateMsg.FarmStates.Count);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AKnownDeviceLogsStraightInAndKeepsItsToken()
    {
        using var online = new Online();
        Assert.True(online.BootToStartButton(), online.Game.Output);
        // Restart leaves the server and its accounts in place, so the second boot meets a device
        // the server already knows.
        online.Game.Restart();
        var before = online.Received.Length;

        Assert.True(online.BootToStartButton(), online.Game.Output);
        // Only the requests after the restart are compared; they must lack Create_Account.
        Assert.Equal(LoggedIn, online.Received.Skip(before));
        Assert.Equal(SessionController.SessionState.Login, Online.Session.CurrentState);
        // The client keeps the same token the server holds for the account.
        Assert.Equal(online.Server.Find(SystemInfo.deviceUniqueIdentifier).LoginToken, Online.Session.LoginToken);
        Assert.NotNull(Online.Session.LoginToken);
    }

    [Theory]
    [InlineData(MessageBoxResult.Yes)]
    [InlineData(MessageBoxResult.No)]
    public void AnotherServerVersionAsksToPlayOfflineOrQuit(MessageBoxResult answer)
    {
        using var online = new Online(version: 2);
        online.Game.Boot();
        // The question box opens after a single Get_ServerVersion request, before any login.
        Assert.True(Online.Pump(() => MessageBoxManager.Instance.IsOpen(BootScene.YesNoBox)), online.Game.Output);
        Assert.Equal(new[] { NetMsgCode.Get_ServerVersion }, online.Received);

        MessageBoxManager.Instance.Answer(BootScene.YesNoBox, answer);
        // No asks the engine to quit; Yes carries on offline.
        if (answer == MessageBoxResult.No)
        {
            Assert.True(EngineHost.QuitRequested);
            return;
        }
        Assert.True(online.WaitForStartButton(), online.Game.Output);
        // Offline after Yes: the network is disabled and no request follows the version check.
        Assert.True(ConnectionController.Instance.DisableNetwork);
        Assert.Equal(new[] { NetMsgCode.Get_ServerVersion }, online.Received);
        // The login's network timeout does not fall back to offline a second time.
        EngineHost.RunFrames(600);
        Assert.DoesNotContain("Network Timeout", online.Game.Output);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WithoutAnAnsweringServerOrWithTheNetworkOffTheGameGoesOffline(bool networkOff)
    {
        // The port has no listener, so the connection attempt has nothing to answer it.
        using var online = new Online(port: Online.FreePort());
        if (networkOff)
        {
            // Turned off before Boot so the game sees no network from the start.
            EngineHost.SetInternetReachability(NetworkReachability.NotReachable);
        }
        online.Game.Boot();
        Assert.True(online.WaitForStartButton(), online.Game.Output);

        Assert.True(ConnectionController.Instance.DisableNetwork);
        // The log names a connection timeout only when the game tried to connect, that is, when
        // the network was left on.
        Assert.Equal(!networkOff, online.Game.Output.Contains("Connection Timeout"));
        Assert.Equal(SessionController.SessionState.Invalid, Online.Session.CurrentState);
        online.Game.Startup.StartGame.Execute();
        Assert.True(Online.Pump(() => SceneManager.GetActiveScene().name == "MainMenu", 300), online.Game.Output);
        // The offline game still begins with the expected 1000 gold.
        Assert.Equal(1000, PlayerCharacter.Instance.PlayerMsg.Gold);
    }

    [Fact]
    public void TheConnectionReportsItsChangesAndFailsAfterItsRetries()
    {
        using var online = new Online();
        online.Game.Boot();
        var connection = ConnectionController.Instance;
        var events = new List<string>();
        // The handlers are attached after Boot, yet "Connected" is still recorded, so the
        // connection completes during the later frames.
        connection.Connected += () => events.Add("Connected");
        connection.Disconnected += () => events.Add("Disconnected");
        connection.Reconnected += () => events.Add("Reconnected");
        connection.ReconnectionFailed += () => events.Add("ReconnectionFailed");
        Assert.True(online.WaitForStartButton(), online.Game.Output);
        Assert.Equal(new[] { "Connected" }, events);

        // Dropping the device on the server side yields Disconnected and then Reconnected.
        online.Server.Drop(SystemInfo.deviceUniqueIdentifier);
        Assert.True(Online.Pump(() => events.Contains("Reconnected")), online.Game.Output);
        Assert.Equal(ConnectionController.NetworkState.Connected, connection.CurrentState);

        // The port is kept so that a new server can listen on the same one later.
        var port = online.Server.Port;
        online.Server.Stop();
        // Cleared so that Dispose does not stop an already stopped server.
        online.Server = null;
        // 2000 frames leave room for every retry to fail.
        Assert.True(Online.Pump(() => events.Contains("ReconnectionFailed"), 2000), online.Game.Output);
        Assert.Equal(new[] { "Connected", "Disconnected", "Reconnected", "Disconnected", "ReconnectionFailed" }, events);
        Assert.Equal(ConnectionController.NetworkState.Disconnected, connection.CurrentState);

        // Connected by hand after the failed retries, a later drop is retried again.
        online.Server = new GameServer(port);
        online.Server.Start();
        // Disconnect puts the controller into a known state before Connect starts a fresh
        // connection.
        connection.Disconnect();
        connection.Connect();
        Assert.True(Online.Pump(() => connection.CurrentState == ConnectionController.NetworkState.Connected), online.Game.Output);
        online.Server.Stop();
        online.Server = null;
        // The second failure must come from a new round of retries, so only the events after the
        // first five are compared.
        Assert.True(Online.Pump(() => events.Count(e => e == "ReconnectionFailed") == 2, 2000), online.Game.Output);
        Assert.Equal(new[] { "Connected", "Disconnected", "ReconnectionFailed" }, events.Skip(5));
    }

    [Fact]
    public void TheSessionRefusesRequestsWhileInvalidOrAlreadyThereAndResumesWithItsToken()
    {
        using var online = new Online();
        online.Game.Boot();
        // Login and Logout are called right after Boot, before the connection is up, and leave the
        // session Invalid.
        Online.Session.Login();
        Online.Session.Logout();
        Assert.Equal(SessionController.SessionState.Invalid, Online.Session.CurrentState);
        Assert.True(online.WaitForStartButton(), online.Game.Output);
        // Two requests beyond the boot's three reach the server by the time the start button
        // shows.
        Assert.Equal(LoggedIn.Length + 2, online.Received.Length);

        // Login while already logged in sends nothing; the later comparison starts with the
        // Logout.
        Online.Session.Login();
        Assert.Equal(SessionController.SessionState.Login, Online.Session.CurrentState);
        Online.Session.Logout();
        Assert.True(Online.Pump(() => Online.Session.CurrentState == SessionController.SessionState.Logout), online.Game.Output);
        // A logout sent while the login waits for its reply: the login's timeout ends with it.
        Online.Session.Login();
        Online.Session.Logout();
        Assert.True(Online.Pump(() => Online.Session.CurrentState == SessionController.SessionState.Logout), online.Game.Output);
        // A second Logout while already logged out sends nothing, so five calls yield the four
        // requests checked below.
        Online.Session.Logout();
        Online.Session.Login();
        Assert.True(Online.Pump(() => Online.Session.CurrentState == SessionController.SessionState.Login), online.Game.Output);
        Assert.Equal(new[] { NetMsgCode.Logout, NetMsgCode.Login, NetMsgCode.Logout, NetMsgCode.Login }, online.Received.Skip(LoggedIn.Length + 2));
        // 600 frames outlast any pending timeout, and the session must still be logged in.
        EngineHost.RunFrames(600);
        Assert.Equal(SessionController.SessionState.Login, Online.Session.CurrentState);

        var token = Online.Session.LoginToken;
        // After the drop, the session passes through Invalid and comes back through a Reconnect
        // request that keeps the same token on both sides.
        online.Server.Drop(SystemInfo.deviceUniqueIdentifier);
        Assert.True(Online.Pump(() => Online.Session.CurrentState == SessionController.SessionState.Invalid), online.Game.Output);
        Assert.True(Online.Pump(() => Online.Session.CurrentState == SessionController.SessionState.Login), online.Game.Output);
        Assert.Equal(NetMsgCode.Reconnect, online.Received.Last());
        Assert.Equal(token, Online.Session.LoginToken);
        Assert.Equal(token, online.Server.Find(SystemInfo.deviceUniqueIdentifier).LoginToken);

        // The connection ends while a logout waits for its reply: no timeout settles the session
        // while there is no connection.
        online.Server.Stop();
        online.Server = null;
        Online.Session.Logout();
        Assert.True(Online.Pump(() => Online.Session.CurrentState == SessionController.SessionState.Invalid), online.Game.Output);
        // 600 frames pass with no connection, and the session must stay Invalid.
        EngineHost.RunFrames(600);
        Assert.Equal(SessionController.SessionState.Invalid, Online.Session.CurrentState);
    }

    [Fact]
    public void TheDebugWindowsButtonsDriveTheControllersAndItsLabelsShowTheirStates()
    {
        using var online = new Online();
        online.StartGame();
        var connection = ConnectionController.Instance;
        // The debug component sits on the controller's object and is aimed at the running server.
        var debug = connection.gameObject.AddComponent<NetworkDebug>();
        debug.serverHost = "127.0.0.1";
        debug.serverPort = online.Server.Port;

        // Presses a button, then pumps until both states match. It runs one more frame so the GUI
        // redraws, then checks that the first five labels show both states.
        void Press(string button, ConnectionController.NetworkState network, SessionController.SessionState session)
        {
            EngineHost.PressButton(button);
            EngineHost.RunFrame();
            Assert.True(Online.Pump(() => connection.CurrentState == network && Online.Session.CurrentState == session), button + "\n" + online.Game.Output);
            EngineHost.RunFrame();
            Assert.Equal(new[] { "Network Debug", "Network State", network.ToString(), "Session State", session.ToString() }, EngineHost.GuiText.Take(5));
        }
        Press("Logout", ConnectionController.NetworkState.Connected, SessionController.SessionState.Logout);
        Press("Disconnect", ConnectionController.NetworkState.Disconnected, SessionController.SessionState.Invalid);
        Press("Connect", ConnectionController.NetworkState.Connected, SessionController.SessionState.Logout);
        Press("Login", ConnectionController.NetworkState.Connected, SessionController.SessionState.Login);
        // The states already match before the request arrives, so the count is pumped separately
        // until the Reconnect reaches the server.
        var before = online.Received.Length;
        Press("Reconnect", ConnectionController.NetworkState.Connected, SessionController.SessionState.Login);
        Assert.True(Online.Pump(() => online.Received.Length > before));
        Assert.Equal(new[] { NetMsgCode.Reconnect }, online.Received.Skip(before));

        // A second Reconnect while the first still connects: the first's timeout ends with it.
        connection.Reconnect();
        Press("Reconnect", ConnectionController.NetworkState.Connected, SessionController.SessionState.Login);
        // 300 frames let the first reconnect's timeout pass, and the connection must survive it.
        EngineHost.RunFrames(300);
        Assert.Equal(ConnectionController.NetworkState.Connected, connection.CurrentState);
    }

    [Theory]
    [InlineData("[100]", true, "/AssetBundles/v100/")]
    [InlineData("[100]", false, null)]
    [InlineData("[99]", true, null)]
    public void WithThePatchServerOnTheBundlesComeFromTheCdnWhenTheirVersionIsListedAndPublished(string versions, bool published, string remote)
    {
        // Only version 100 is ever published, so listing [99] or leaving the files unpublished
        // must keep the local bundles.
        var cdnUrl = Online.Cdn("{\"enablePatchServer\": true, \"patchVersions\": " + versions + "}");
        var bundles = Path.Combine(GameHost.StreamingAssets, "AssetBundles");
        // The filter is all or nothing: every bundle file is copied when published is true, and
        // none when it is false.
        foreach (var file in Directory.GetFiles(bundles, "*", SearchOption.AllDirectories).Where(file => published))
        {
            var target = Path.Combine(cdnUrl.Substring(7), "AssetBundles", "v100", Path.GetRelativePath(bundles, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        using var game = new GameHost(cdnUrl);
        EngineHost.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);

        Assert.True(game.BootToStartButton(), game.Output);
        // The CDN's versioned folder is expected only in the listed-and-published case; otherwise
        // the download URL is the local StreamingAssets bundles folder.
        var expected = remote == null ? Application.streamingAssetsPath + "/AssetBundles/" : cdnUrl + remote;
        Assert.Equal(expected, AssetBundleManager.BaseDownloadingURL);
    }
}
