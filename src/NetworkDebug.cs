/*
 * Sets up the network layer and shows an IMGUI window for testing it by hand. Start initializes
 * NetworkCore with serverHost and serverPort, points ClientNetworkService at a proxy over the
 * client and registers its handlers. Update pumps incoming messages every frame. The window shows
 * the connection and session states and has buttons that call Connect, Disconnect, Reconnect,
 * Login and Logout on the controllers sharing this GameObject.
 */
using UnityEngine;
using Lidgren.Network;
using Gravity;
using Gravity.Farm;

public class NetworkDebug : MonoBehaviour
{
    public string serverHost;
    public int serverPort;

    public int windowID;
    public Rect windowRect = new Rect(10, 10, 500, 500);

    ConnectionController connectionController;
    SessionController sessionController;


    void Awake()
    {
        // Both controllers are expected on this same GameObject.
        connectionController = GetComponent<ConnectionController>();
        sessionController = GetComponent<SessionController>();
    }

    // Use this for initialization
    void Start()
    {
        NetworkCore.Instance.Init(serverHost, serverPort);

        var cns = ClientNetworkService.Instance;
        cns.ServerService = new ServerNetworkServiceProxy(NetworkCore.Instance.Client);

        // Registers the client service's handlers with NetworkCore so they receive incoming
        // messages.
        NetworkCore.Instance.Handlers.AddHandlers(cns.handlers);
    }

    void OnGUI()
    {
        GUILayout.Window(windowID, windowRect, DebugWindow, "Network Debug");
    }

    // Update is called once per frame
    void Update()
    {
        // Pulls pending messages from NetworkCore once per frame.
        NetworkCore.Instance.GetMessage();
    }

    void DebugWindow(int id)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label("Network State");
        GUILayout.Label(connectionController.CurrentState.ToString());
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Session State");
        GUILayout.Label(sessionController.CurrentState.ToString());
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("LocalServerService Mode");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Connect"))
        {
            connectionController.Connect();
        }
        if (GUILayout.Button("Disconnect"))
        {
            connectionController.Disconnect();
        }
        if (GUILayout.Button("Reconnect"))
        {
            connectionController.Reconnect();
        }
        if (GUILayout.Button("Login"))
        {
            sessionController.Login();
        }

        if (GUILayout.Button("Logout"))
        {
            sessionController.Logout();
        }

        GUILayout.EndHorizontal();

        // With no rectangle given, the whole window acts as the drag handle.
        GUI.DragWindow();
    }
}
