/*
 * Manages the login session on top of ConnectionController's events. The state starts as Invalid,
 * becomes Logout once a connection is made and returns to Invalid on any disconnect. Login and
 * Logout are refused while Invalid, or when the session is already in or heading to the requested
 * state. Each request sends a device-ID message through ClientNetworkService and arms a single
 * timeout, and a reply handler or the timeout then settles the state. After a reconnect, a session
 * that was logged in is resumed with the stored login token instead of a fresh login.
 */
using System;
using Gravity;
using Gravity.Farm;
using System.Reflection;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class SessionController : MonoBehaviour
{
    private static readonly Gravity.ILogger logger = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);
    public enum SessionState
    {
        Invalid,
        Logout,
        Login,
        LoggingIn,
        LoggingOut,
    }

    public float timeout = 10.0f;

    ConnectionController connectionController;
    /// <summary>
    /// Defaults to Invalid, the first enum member, so Login and Logout are refused until Connected
    /// has fired.
    /// </summary>
    SessionState currentState;
    IEnumerator timeoutTask;
    /// <summary>
    /// Set by a successful login or resume and cleared only by a successful logout. A disconnect
    /// keeps it, so OnReconnected can resume the session.
    /// </summary>
    bool hasLoggedIn;
    /// <summary>
    /// Set by a successful login; DoReconnect sends its request only while this is true.
    /// </summary>
    bool startGameLoggedIn;

    /// <summary>
    /// Token from the last successful login reply, sent back when resuming.
    /// </summary>
    string loginToken;

    LoginType currentLoginType;

    public event System.Action LoggedIn;
    public event System.Action LoggedOut;
    
    public SessionState CurrentState {
        get {
            return currentState;
        }
    }

    public LoginType CurrentLoginType {
        get {
            return currentLoginType;
        }
        set {
            currentLoginType = value;
        }
    }

    public string LoginToken {
        get {
            return loginToken;
        }
    }

    void Awake()
    {
        connectionController = GetComponent<ConnectionController>();
        // Requires a ConnectionController on the same GameObject; the handlers, and the reply
        // handlers on ClientNetworkService, are detached again in OnDestroy.
        connectionController.Connected += OnConnected;
        connectionController.Disconnected += OnDisconnected;
        connectionController.Reconnected += OnReconnected;
        ClientNetworkService.Instance.ReplyLoginEvent += OnReplyLoginEvent;
        ClientNetworkService.Instance.ReplyLogoutEvent += OnReplyLogoutEvent;
        ClientNetworkService.Instance.ReplyReconnectEvent += OnReplyReconnectEvent;
    }

    void OnDestroy()
    {
        connectionController.Connected -= OnConnected;
        connectionController.Disconnected -= OnDisconnected;
        connectionController.Reconnected -= OnReconnected;
        ClientNetworkService.Instance.ReplyLoginEvent -= OnReplyLoginEvent;
        ClientNetworkService.Instance.ReplyLogoutEvent -= OnReplyLogoutEvent;
        ClientNetworkService.Instance.ReplyReconnectEvent -= OnReplyReconnectEvent;
    }

    public void Login()
    {
        if (currentState == SessionState.Invalid)
        {
            logger.Warn ("Login failed. invalid state {0}", currentState);
            return;
        }

        // LoggingIn counts as logged in, so a second request cannot start while one is waiting for
        // its reply.
        if (currentState == SessionState.Login || currentState == SessionState.LoggingIn)
        {
            logger.Warn("Already login");
            return;
        }

        DoLogin();
    }

    public void Logout()
    {
        if (currentState == SessionState.Invalid)
        {
            logger.Warn("Logout failed. invalid state {0}", currentState);
            return;
        }

        if (currentState == SessionState.Logout || currentState == SessionState.LoggingOut)
        {
            logger.Warn("Already logout");
            return;
        }

        DoLogout();
    }

    void DoReconnect()
    {
        logger.Info("DoReconnect");

        if (!startGameLoggedIn)
            return;

        var args = new ReconnectArgs();
        args.loginToken = connectionController.SessionController.LoginToken;
        // Resumes with the stored token plus the device identifier, the same identifier DoLogin
        // uses.
        args.loginType = LoginType.DeviceID;
        args.deviceID = SystemInfo.deviceUniqueIdentifier;

        ClientNetworkService.Instance.ServerService.Reconnect(args);

        StartTimeout(() => {
            OnReconnectTimeout();
        });
    }

    void DoLogin()
    {
        logger.Info("DoLogin");
        var args = new AccountArgs();
        args.loginType = LoginType.DeviceID;
        args.deviceID = SystemInfo.deviceUniqueIdentifier;

        // Set before sending, so a repeated Login call during the wait is rejected.
        currentState = SessionState.LoggingIn;

        ClientNetworkService.Instance.ServerService.Login(args);

        StartTimeout(() => {
            OnLoginTimeout();
        });
    }

    void DoLogout()
    {
        logger.Info("DoLogout");
        currentState = SessionState.LoggingOut;

        ClientNetworkService.Instance.ServerService.Logout();

        StartTimeout(() => {
            OnLogoutTimeout();
        });
    }

    /// <summary>
    /// Each timeout falls back to the state held before its request: Logout after a reconnect or
    /// login timeout, Login after a logout timeout.
    /// </summary>
    void OnReconnectTimeout()
    {
        logger.Info("OnReconnectTimeout");
        currentState = SessionState.Logout;
        timeoutTask = null;
    }

    void OnLoginTimeout()
    {
        logger.Info("OnLoginTimeout");
        currentState = SessionState.Logout;
        timeoutTask = null;
    }

    void OnLogoutTimeout()
    {
        logger.Info("OnLogoutTimeout");
        currentState = SessionState.Login;
        timeoutTask = null;
    }

    void OnDisconnected()
    {
        logger.Info("OnDisconnected");
        // The state becomes Invalid and a pending request's timeout is stopped; hasLoggedIn and
        // loginToken are kept for the next reconnect.
        currentState = SessionState.Invalid;
        StopTimeout();
        if (LoggedOut != null)
        {
            LoggedOut();
        }
    }

    void OnConnected()
    {
        logger.Info("OnConnected");
        currentState = SessionState.Logout;
    }

    void OnReconnected()
    {
        logger.Info("OnReconnected");
        // Trace: the player logs in, the connection drops (Invalid), the reconnect succeeds, and
        // DoReconnect sends the stored token. A client that never logged in just becomes ready to
        // log in.
        if (hasLoggedIn)
        {
            logger.Info("Re-Reconnect");
            DoReconnect();
        }
        else
        {
            currentState = SessionState.Logout;
        }
    }

    void OnReplyReconnectEvent(LoginResult result)
    {
        logger.Info ("Onreconnect: {0}", result);
        if (result == LoginResult.Success)
        {
            currentState = SessionState.Login;
            hasLoggedIn = true;
            if (LoggedIn != null)
            {
                LoggedIn();
            }
        }
        else
        {
            currentState = SessionState.Logout;
        }
        // Stopping the timeout after any reply keeps the timeout callback from overwriting the
        // state the reply set.
        StopTimeout();
    }


    void OnReplyLoginEvent(LoginResult result, LoginReplyMessage replyMsg)
    {
        logger.Info("OnLogin: {0}", result);
        if (result == LoginResult.Success)
        {
            currentState = SessionState.Login;
            hasLoggedIn = true;
            startGameLoggedIn = true;
            loginToken = replyMsg.loginToken;
            if (LoggedIn != null)
            {
                LoggedIn();
            }
        }
        else
        {
            currentState = SessionState.Logout;
        }
        StopTimeout();
    }

    void OnReplyLogoutEvent(LoginResult result)
    {
        logger.Info("OnLogout: {0}", result);

        if (result == LoginResult.Success)
        {
            currentState = SessionState.Logout;
            hasLoggedIn = false;
            if (LoggedOut != null)
            {
                LoggedOut();
            }
        }
        else
        {
            currentState = SessionState.Login;
        }
        StopTimeout();
    }





    /// <summary>
    /// Uses one shared timeout slot for all requests: it logs an error and stops a task that is
    /// still pending, then schedules action after timeout seconds.
    /// </summary>
    void StartTimeout(Action action)
    {
        logger.Info("StartTimeout");
        if (timeoutTask != null)
        {
            logger.Error("Task is already started");
            TimeService.Instance.StopTask(timeoutTask);
        }

        timeoutTask = TimeService.Instance.CreateScheduledAction(action, TimeSpan.FromSeconds(timeout));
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
}
