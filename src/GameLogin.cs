/*
 * Logs in to the game server and falls back to offline play on any failure. Login starts
 * networking, requests inventory, player and state data one frame apart, then connects. Network
 * callbacks then move through the version check and the login, plus account creation for an
 * unknown device. A ten-second timeout starts on connect. Every failure path runs ChangeToOffline,
 * which starts the local server and marks the task done; a successful login also begins the game on
 * the local server, and the tutorial flag reply marks the task done. Progress follows the state.
 */
using Gravity;
using Gravity.DataBinding;
using Gravity.Farm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// 登录游戏所需的操作
/// </summary>
public class GameLogin : BindableMonoBehaviour, ITask
{
    #region Nested Types
    /// <summary>
    /// Declaration order matters, because CurrentState turns the enum value into Progress.
    /// </summary>
    enum State
    {
        ChooseServer,
        ConnectToServer,
        CheckVersion,
        TryLogin,
        CreateAccount,
        EnterGame
    }
    #endregion

    #region Fields
    public List<string> serverList;
    int serverIndex;

    public int clientVersion = 1;
    public float chooseServerTime = 2;

    public GameObject store;
    public SceneLoadingTask loadingTask;

    public string messageBoxName = "MessageBoxYesNoPanel";

    IEnumerator timeoutTask;
    bool enableServerList;
    State currentState;
    float progress;
    bool done = false;
    #endregion

    #region Constants
    /// <summary>
    /// Must equal the number of enum members. Example: CheckVersion gives 2 / 6, about 0.33, and
    /// EnterGame gives 5 / 6, about 0.83.
    /// </summary>
    const int StateCount = 6;
    /// <summary>
    /// Seconds allowed after connecting for the version check and login to complete.
    /// </summary>
    const float NetworkTimeout = 10.0f;
    #endregion

    #region Properties
    State CurrentState
    {
        get
        {
            return currentState;
        }
        set
        {
            currentState = value;
            progress = ((int)currentState) / (float)StateCount;
        }
    }
    public int ServerIndex
    {
        get
        {
            return serverIndex;
        }
        set
        {
            this.SetProperty(ref serverIndex, value);
            // Stored under a fixed PlayerPrefs key so the choice survives restarts.
            PlayerPrefs.SetInt("DravoRo.ServerIndex", serverIndex);
        }
    }
    public List<string> ServerList
    {
        get
        {
            return serverList;
        }
        set
        {
            this.SetProperty(ref serverList, value);
        }
    }
    public bool EnableServerList
    {
        get
        {
            return enableServerList;
        }
        set
        {
            this.SetProperty(ref enableServerList, value);
        }
    }

    public float Progress
    {
        get
        {
            return progress;
        }
    }

    public bool IsDone
    {
        get
        {
            return done;
        }
    }
    #endregion

    #region MonoBehaviour Implements
    void Start()
    {
        // Subscribed here and removed in OnDestroy, so replies reach this object only while it
        // exists.
        ClientNetworkService.Instance.ReplyLoginEvent += Instance_ReplyLoginEvent;
        ClientNetworkService.Instance.ReplyCreateAccountEvent += Instance_ReplyCreateAccountEvent;
        ClientNetworkService.Instance.ReplyGetServerVersionEvent += Instance_ReplyGetServerVersionEvent;
        ClientService.Instance.ReplyGetTutorialFlagEvent += Instance_ReplyGetTutorialFlagEvent;

        ConnectionController.Instance.ConnectionTimeout += OnConnectionTimeout;
        ConnectionController.Instance.Connected += OnConnected;

        BindingManager.Instance.AddSource(this, "GameLogin");

        EnableServerList = false;
    }


    void OnDestroy()
    {
        // The binding and connection singletons may already be gone during shutdown, so they are
        // checked before use.
        var manager = BindingManager.Instance;
        if (manager != null)
        {
            manager.RemoveSource(this);
        }

        ClientNetworkService.Instance.ReplyLoginEvent -= Instance_ReplyLoginEvent;
        ClientNetworkService.Instance.ReplyCreateAccountEvent -= Instance_ReplyCreateAccountEvent;
        ClientNetworkService.Instance.ReplyGetServerVersionEvent -= Instance_ReplyGetServerVersionEvent;
        ClientService.Instance.ReplyGetTutorialFlagEvent -= Instance_ReplyGetTutorialFlagEvent;

        if (ConnectionController.Instance != null)
        {
            ConnectionController.Instance.ConnectionTimeout -= OnConnectionTimeout;
            ConnectionController.Instance.Connected -= OnConnected;
        }
    }
    #endregion

    #region Event handlers
    void ChangeToOffline()
    {
        // Shared fallback for every failure: the network timeout is stopped, the local server begins
        // the game, networking is disabled before disconnecting, and done lets the task sequence
        // continue.
        StopTimeout();
        CurrentState = State.EnterGame;
        LocalServerService.Instance.BeginGame();
        ConnectionController.Instance.DisableNetwork = true;
        ConnectionController.Instance.Disconnect();
        done = true;
    }
    void OnNetworkTimeout()
    {
        logger.Info("Network Timeout");
        ChangeToOffline();
    }
    void OnConnectionTimeout()
    {
        logger.Info("Connection Timeout");
        ChangeToOffline();
    }
    void OnConnected()
    {
        CurrentState = State.CheckVersion;
        ClientNetworkService.Instance.ServerService.GetServerVersion();
        // This timeout covers the version check and the login. A successful login or the offline
        // fallback stops it; if it expires, play switches to offline.
        StartTimeout(() =>
        {
            OnNetworkTimeout();
        });
    }
    void Instance_ReplyLoginEvent(LoginResult result, LoginReplyMessage message)
    {
        // An unrecognised login token means this device has no account yet, so one is created from
        // the device identifier.
        if (result == LoginResult.InvalidLoginToken)
        {
            var deviceID = SystemInfo.deviceUniqueIdentifier;
            Debug.LogFormat("Create new account {0}", deviceID);
            CurrentState = State.CreateAccount;
            var args = new AccountArgs();
            args.deviceID = deviceID;
            ClientNetworkService.Instance.ServerService.CreateAccount(args);
            return;
        }

        if (result != LoginResult.Success)
        {
            Debug.LogFormat("Login failed {0}", result);
            ChangeToOffline();
            return;
        }

        var info = new PlatformInfo();
        // Any platform other than the iPhone player is reported as Android.
        info.devicePlatform = Application.platform == RuntimePlatform.IPhonePlayer ? DevicePlatform.iOS : DevicePlatform.Android;
        ClientNetworkService.Instance.ServerService.SetPlatformInfo(info);
        CurrentState = State.EnterGame;
        StopTimeout();
        // The game is still played through the local server; its tutorial flag reply ends the task.
        LocalServerService.Instance.BeginGame();
        ClientService.Instance.ServerService.GetTutorialFlag();
    }
    void Instance_ReplyCreateAccountEvent(AccountResult result)
    {
        if (result != AccountResult.Success)
        {
            Debug.LogFormat("Create account failed {0}", result);
            ChangeToOffline();
            return;
        }

        // Once the account exists, login is tried again through the session controller.
        CurrentState = State.TryLogin;
        ConnectionController.Instance.SessionController.Login();
    }
    void Instance_ReplyGetTutorialFlagEvent(uint state)
    {
        loadingTask.sceneName = "MainMenu";
        done = true;
        progress = 1;
    }
    void Instance_ReplyGetServerVersionEvent(int serverVersion)
    {
        // Any mismatch, older or newer, asks the player to quit or continue offline.
        if(clientVersion != serverVersion)
        {
            MessageBoxManager.MessageBoxArgs args = new MessageBoxManager.MessageBoxArgs();
            args.titleText = "版本更新提示";
            args.messageText = "请更新游戏到最新版本";
            args.noText = "退出游戏";
            args.yesText = "离线模式";
            args.resultCallback = OnMessageBox;
            MessageBoxManager.Instance.Open(messageBoxName, args);
            return;
        }

        CurrentState = State.TryLogin;
        ConnectionController.Instance.SessionController.Login();
    }

    void OnMessageBox(MessageBoxResult result)
    {
        // Only No quits; Yes and any other result switch to offline play.
        if(result == MessageBoxResult.No)
        {
            // 退出游戏
            Application.Quit();
        }
        else
        {
            // 离线模式
            ChangeToOffline();
        }
        MessageBoxManager.Instance.Close(messageBoxName);
    }
    #endregion

    #region ITask implements
    public void StartTask()
    {
        // Unity's object truth test skips activation when no store is assigned or it has been
        // destroyed.
        if (store)
        {
            store.SetActive(true);
        }

        StartCoroutine(Login());
    }
    #endregion

    #region
    IEnumerator Login()
    {
        // change to next state
        var config = MasterServer.Instance.currentConfig;
        CurrentState = State.ConnectToServer;

        var ip = config.gameServer;
        var port = config.gameServerPort;
        // With the game server disabled, networking starts with defaults and play goes offline
        // below.
        if (config.enableGameServer)
        {
            NetworkCore.Instance.Init(ip, port);
        }
        else
        {
            NetworkCore.Instance.Init();
        }

        yield return null;

        var globalManager = GlobalManager.Instance;
        yield return null;

        var server = ClientService.Instance.ServerService;
        server.GetInventoryData();
        yield return null;
        server.GetPlayerData();
        yield return null;
        server.GetStateData();

        yield return null;

        if (config.enableGameServer)
        {
            var result = ConnectionController.Instance.Connect();
            // A connect call that fails goes offline at once; a connect that later times out
            // reaches OnConnectionTimeout instead.
            if (!result)
            {
                ChangeToOffline();
            }
        }
        else
        {
            ChangeToOffline();
        }
    }
    void StartTimeout(System.Action action)
    {
        logger.Info("StartTimeout");
        // Only one timeout is tracked; StopTimeout stops it and clears the reference.
        if (timeoutTask != null)
        {
            logger.Error("Task is already started");
        }

        timeoutTask = TimeService.Instance.CreateScheduledAction(action, TimeSpan.FromSeconds(NetworkTimeout));
        TimeService.Instance.StartTask(timeoutTask);
    }
    void StopTimeout()
    {
        logger.Info("StopTimeout");
        if (timeoutTask != null)
        {
            TimeService.Instance.StopTask(timeoutTask);
            timeoutTask = null;
        }
    }
    static readonly Gravity.ILogger logger = new Gravity.UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);
    #endregion
}
