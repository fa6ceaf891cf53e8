/*
 * Drives the client's server connection and reports it through events. Connect starts NetworkCore
 * and arms a timeout; Update then polls the Lidgren client status every frame and turns status
 * changes into OnConnected or OnDisconnected. Those raise Connected, Reconnected or Disconnected
 * depending on currentState. A drop after Connect triggers up to connectRetry automatic attempts
 * through DoReconnection, each guarded by its own timeout, and ReconnectionFailed fires when they
 * run out. Nothing is polled until NetworkCore raises Initialized.
 */
using System;
using System.Collections;
using System.Reflection;
using Gravity;
using Gravity.Farm;
using Lidgren.Network;
using UnityEngine;

public class ConnectionController : MonoBehaviour
{
    private static readonly Gravity.ILogger logger = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public enum NetworkState
    {
        Disconnected,
        Connected,
        Connecting,
        Reconnecting,
    }

    public float connectTimeout = 5.0f;
    public int connectRetry = 3;


    SessionController sessionController;

    IEnumerator timeoutTask;
    IEnumerator waitNetworkTask;

    NetConnectionStatus lastStatus = NetConnectionStatus.Disconnected;
    NetClient netClient;
    /// <summary>
    /// Counts failed reconnection attempts, timed out or disconnected; it is reset to 0 when a drop
    /// of a live connection begins an automatic retry cycle.
    /// </summary>
    int counter;

    /// <summary>
    /// Set by Connect and cleared by Disconnect, so only unexpected drops start automatic retries.
    /// </summary>
    bool enableReconnect;
    /// <summary>
    /// Set on the first successful connection and never cleared here; pause and resume handling is
    /// skipped until it is set.
    /// </summary>
    bool connectedFlag;
    bool initialized;

    bool disableNetwork;

    NetworkState currentState = NetworkState.Disconnected;
    public NetworkState CurrentState {
        get {
            return currentState;
        }
    }

    public event System.Action Connected;
    public event System.Action Disconnected;
    public event System.Action Reconnected;
    public event System.Action ConnectionTimeout;
    public event System.Action ReconnectionFailed;

    public bool RetryConnection {
        get {
            // With connectRetry 3 this stays true for counter 0, 1 and 2, which allows three
            // attempts.
            return enableReconnect && counter < connectRetry;
        }
    }

    public SessionController SessionController {
        get {
            return sessionController;
        }
    }

    public bool DisableNetwork {
        get {
            return disableNetwork;
        }
        set {
            disableNetwork = value;
        }
    }

    // for singleton
    static ConnectionController instance;
    public static ConnectionController Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(ConnectionController)) as ConnectionController;

                if (!instance)
                {
                    Debug.Log("Can not find ConnectionController instance");
                }
            }
            return instance;
        }
    }

    void OnDisable()
    {
        instance = null;
    }

    void Awake()
    {
        instance = this;
        sessionController = GetComponent<SessionController>();
        NetworkCore.Instance.Initialized += OnNetworkInitialized;
    }

    void Update()
    {
        if (!initialized)
            return;

        var status = netClient.ConnectionStatus;
        // lastStatus is updated every frame, so each transition fires its handler once;
        // intermediate statuses are ignored.
        if (status != lastStatus)
        {
            if (status == NetConnectionStatus.Connected)
            {
                OnConnected();
            }
            else if (status == NetConnectionStatus.Disconnected)
            {
                OnDisconnected();
            }
        }
        lastStatus = netClient.ConnectionStatus;

        // Losing device connectivity forces a disconnect, which also turns off automatic retries.
        if(Application.internetReachability == NetworkReachability.NotReachable && lastStatus != NetConnectionStatus.Disconnected)
        {
            Disconnect();
        }


    }

    void OnApplicationPause(bool pause)
    {
        if (!connectedFlag)
            return;
        logger.Debug("OnApplicationPause: {0}", pause);
        if (pause == true)
        {
            Disconnect();
            if(Disconnected!=null)
                Disconnected();
        }
        else
        {	
            Connect();
            // Set after Connect, which sets Connecting, so the eventual OnConnected raises
            // Reconnected rather than Connected.
            currentState = NetworkState.Reconnecting;
        }
    }

    public bool Connect()
    {
        logger.Info("Connect to server");

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            logger.Debug("Internet is not reachable");
            return false;
        }

        // Resetting lastStatus makes Update treat the next Connected status as a new transition.
        lastStatus = NetConnectionStatus.Disconnected;
        currentState = NetworkState.Connecting;
        enableReconnect = true;

        NetworkCore.Instance.Start();
        NetworkCore.Instance.Connect();

        
        StartTimeout(() => {
            OnConnectionTimeout();
        });

        return true;
    }

    public void Disconnect()
    {
        logger.Info("Disconnect from server");
        currentState = NetworkState.Disconnected;
        enableReconnect = false;
        NetworkCore.Instance.Disconnect();
        NetworkCore.Instance.Shutdown();
    }

    public void Reconnect()
    {
        if (disableNetwork)
            return;

		
        if (currentState != NetworkState.Disconnected)
        {
            Disconnect();

            if (Disconnected != null)
            {
                Disconnected();
            }

            // Short pause in milliseconds between shutting the network core down and starting it
            // again.
            NetUtility.Sleep (50);

        }

        if (!Connect())
        {
            if (ReconnectionFailed != null)
            {
                ReconnectionFailed();
            }
            return;
        }

        currentState = NetworkState.Reconnecting;
    }

    void DoReconnection()
    {
        logger.Info("DoReconnection: counter={0}", counter);
		
        // Unlike Reconnect, this reuses the running core without calling Shutdown and Start.
        NetworkCore.Instance.Disconnect();



        NetworkCore.Instance.Connect();

        currentState = NetworkState.Reconnecting;



        StartTimeout(() => {
            OnReconnectionTimeout();
        });
    }

    void OnConnected()
    {
        logger.Info("OnConnected");
        StopTimeout();
        connectedFlag = true;

        // Initial connection only
        if (currentState == NetworkState.Connecting)
        {
            if (Connected != null)
            {
                Connected();
            }
        }
        else if (currentState == NetworkState.Reconnecting)
        {
            if (Reconnected != null)
            {
                Reconnected();
            }
        }

        currentState = NetworkState.Connected;
    }

    void OnDisconnected()
    {
        logger.Info("OnDisconnected");
        var lastState = currentState;
        currentState = NetworkState.Disconnected;
        if (Disconnected != null)
        {
             Disconnected();
        }

        // A disconnect that ends a reconnection attempt counts like its timeout.
        if (lastState == NetworkState.Reconnecting)
        {
            StopTimeout();
            OnReconnectionTimeout();
            return;
        }

        // counter restarts at 0 when a live connection drops; later attempts come from
        // OnReconnectionTimeout. A first connect that fails is left to its connect timeout.
        if (lastState == NetworkState.Connected)
        {
            counter = 0;
        }
        if (RetryConnection && lastState != NetworkState.Connecting) {
            DoReconnection ();
            return;
        }
    }

    void OnConnectionTimeout()
    {
        logger.Info("OnConnectionTimeout");
        currentState = NetworkState.Disconnected;
        if (ConnectionTimeout != null)
        {
            ConnectionTimeout();
        }
        // Cleared because the scheduled task has already fired, so a later StartTimeout finds no
        // pending task.
        timeoutTask = null;
    }

    void OnReconnectionTimeout()
    {
        logger.Info("OnReconnectionTimeout");
        currentState = NetworkState.Disconnected;
        timeoutTask = null;
        // Trace with connectRetry 3: the first two timeouts raise counter to 1 and 2 and start a
        // new attempt each time. The third makes it 3, retries stop and ReconnectionFailed fires.
        ++counter;

        if (RetryConnection) {
            DoReconnection ();
            return;
        }

        logger.Info("Retry connection ended.");
        if (ReconnectionFailed != null)
            ReconnectionFailed();
    }

    void OnNetworkInitialized()
    {
        // Caches the client so Update can poll its status; polling starts only from here.
        netClient = NetworkCore.Instance.Client;
        lastStatus = NetConnectionStatus.Disconnected;
        initialized = true;
    }

    /// <summary>
    /// Uses one shared timeout slot: it logs an error and stops a task that is still pending, then
    /// schedules action through TimeService after connectTimeout seconds.
    /// </summary>
    void StartTimeout(Action action)
    {
        if (timeoutTask != null)
        {
            logger.Error("Task is already started");
            TimeService.Instance.StopTask(timeoutTask);
        }

        timeoutTask = TimeService.Instance.CreateScheduledAction(action, TimeSpan.FromSeconds(connectTimeout));
        TimeService.Instance.StartTask(timeoutTask);
    }

    /// <summary>
    /// Called when a connection succeeds, so the pending timeout callback does not run.
    /// </summary>
    void StopTimeout()
    {
        if (timeoutTask != null)
        {
            TimeService.Instance.StopTask(timeoutTask);
            timeoutTask = null;
        }
    }

    IEnumerator WaitNetworkInitialized()
    {
        logger.Info("WaitNetworkInitialized Started");
        // Yields one frame at a time until the client's peer is running, then connects and arms
        // the normal connection timeout.
        while (netClient.Status == NetPeerStatus.NotRunning)
        {
            logger.Info("WaitNetworkInitialized Waiting...");
            yield return null;
        }
        NetworkCore.Instance.Connect();

        StartTimeout(() => {
            OnConnectionTimeout();
        });

        waitNetworkTask = null;
        logger.Info("WaitNetworkInitialized Ended");
    }

}
