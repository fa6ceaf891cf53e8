/*
 * Owns the one Lidgren client of the game and the server that runs inside the client. Init creates
 * the client (once; Start and Shutdown reuse it), then the LocalServer and the ServerManager that
 * pumps it, and raises Initialized. GetMessage drains what arrived: a data message starts with its
 * 16-bit code and goes to the handler registered for that code; reading a status message is what
 * updates the client's ConnectionStatus, which ConnectionController polls.
 */
using System;
using System.Reflection;
using Lidgren.Network;

namespace Gravity.Farm
{
    public class NetworkCore
    {
        public const string AppIdentifier = "Farm";
        private const string DefaultHost = "127.0.0.1";
        private const int DefaultPort = 14242;

        private static readonly ILogger logger = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private NetClient client;
        private NetworkMessageHandlers handlers;
        private LocalServer localServer;
        private ServerManager serverManager;
        private string host;
        private int port;

        public event Action Initialized;

        public static NetworkCore Instance
        {
            get { return Nested.instance; }
        }

        public NetClient Client
        {
            get { return client; }
        }

        public NetworkMessageHandlers Handlers
        {
            get { return handlers; }
        }

        private NetworkCore()
        {
            handlers = new NetworkMessageHandlers();
        }

        public void Init()
        {
            Init(DefaultHost, DefaultPort);
        }

        public void Init(string host, int port)
        {
            this.host = host;
            this.port = port;

            if (client == null)
            {
                client = new NetClient(new NetPeerConfiguration(AppIdentifier));
            }

            // The ServerManager lives until the game quits, when it shuts its server down; a new
            // start then brings a new server.
            if (!serverManager)
            {
                localServer = new LocalServer();
                localServer.Init();
                serverManager = ServerManager.Create(localServer);
            }

            if (Initialized != null)
            {
                Initialized();
            }
        }

        public void Start()
        {
            if (client.Status == NetPeerStatus.NotRunning)
            {
                client.Start();
            }
        }

        public void Connect()
        {
            try
            {
                client.Connect(host, port);
            }
            catch (Exception ex)
            {
                logger.Error("Connect to {0}:{1} failed: {2}", host, port, ex.Message);
            }
        }

        public void Disconnect()
        {
            if (client.ServerConnection != null)
            {
                client.Disconnect("Disconnect");
            }
        }

        public void Shutdown()
        {
            if (client != null && client.Status != NetPeerStatus.NotRunning)
            {
                // Lidgren 1.0.2 fails on its own thread when a peer shuts down while acknowledgements
                // are queued on a connection, so the connection is ended first; the shutdown is then
                // waited for, so that Start may follow at once (0.2 s at most each).
                Disconnect();
                for (int i = 0; i < 100 && client.ServerConnection != null; i++)
                {
                    NetUtility.Sleep(2);
                }
                client.Shutdown("Shutdown");
                for (int i = 0; i < 100 && client.Status != NetPeerStatus.NotRunning; i++)
                {
                    NetUtility.Sleep(2);
                }
            }
        }

        public void GetMessage()
        {
            if (client == null)
            {
                return;
            }

            NetIncomingMessage msg;
            while ((msg = client.ReadMessage()) != null)
            {
                switch (msg.MessageType)
                {
                    case NetIncomingMessageType.Data:
                        Dispatch(msg);
                        break;
                    case NetIncomingMessageType.StatusChanged:
                        logger.Info("Status {0}", (NetConnectionStatus)msg.ReadByte());
                        break;
                    case NetIncomingMessageType.ErrorMessage:
                    case NetIncomingMessageType.WarningMessage:
                        logger.Warn("{0}", msg.ReadString());
                        break;
                    default:
                        break;
                }
                client.Recycle(msg);
            }
        }

        private void Dispatch(NetIncomingMessage msg)
        {
            ushort code = msg.ReadUInt16();
            NetworkMessageDelegate handler;
            if (!handlers.TryGetHandler(code, out handler))
            {
                logger.Warn("No handler for message {0}", code);
                return;
            }

            try
            {
                handler(msg);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        private class Nested
        {
            static Nested() { }
            internal static readonly NetworkCore instance = new NetworkCore();
        }
    }
}
