// The game server stand-in: a Lidgren NetServer on loopback that answers the requests the game's
// ServerNetworkServiceProxy sends (a NetMsgCode, then the payload written with the NetBuffer
// extensions) with ClientNetworkServiceMsgType replies. It keeps accounts by device ID, their login
// tokens, platform info and cloud documents (whole uploads, then JSON diffs) in memory. Messages
// are handled on its own thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Gravity;
using Gravity.Farm;
using JsonDiffPatchDotNet;
using Lidgren.Network;

namespace FarmGameServer
{
    public class Account
    {
        public string DeviceID;
        public string LoginToken;
        public PlatformInfo Platform;
        /// <summary>The cloud documents last stored; null until the first upload.</summary>
        public CloudDocumentPackage Documents;
    }

    public class GameServer
    {
        readonly NetServer server;
        readonly object sync = new object();
        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        readonly Dictionary<NetConnection, Account> sessions = new Dictionary<NetConnection, Account>();
        readonly List<NetMsgCode> received = new List<NetMsgCode>();
        readonly JsonDiffPatch jdp = new JsonDiffPatch();
        Thread thread;
        volatile bool running;

        /// <summary>The version GetServerVersion answers; the game's client version is 1.</summary>
        public int Version = 1;
        public Action<string> Log = text => { };

        /// <summary>Port 0 binds a free port; Port tells which once started.</summary>
        public GameServer(int port)
        {
            var config = new NetPeerConfiguration(NetworkCore.AppIdentifier);
            config.Port = port;
            config.LocalAddress = IPAddress.Loopback;
            server = new NetServer(config);
        }

        public int Port => server.Port;

        /// <summary>The request codes received so far, in order.</summary>
        public NetMsgCode[] Received
        {
            get { lock (sync) return received.ToArray(); }
        }

        public Account Find(string deviceID)
        {
            lock (sync)
            {
                Account account;
                return accounts.TryGetValue(deviceID, out account) ? account : null;
            }
        }

        public void Start()
        {
            server.Start();
            running = true;
            thread = new Thread(Run) { IsBackground = true, Name = "GameServer" };
            thread.Start();
        }

        /// <summary>Disconnects every client and waits (a few seconds at most) until the port is free.</summary>
        public void Stop()
        {
            running = false;
            thread.Join();
            // Lidgren 1.0.2 fails on its own thread when a peer shuts down while acknowledgements
            // are queued on a connection, so the connections are ended first.
            foreach (var connection in server.Connections)
            {
                connection.Disconnect("Server stopped");
            }
            for (int i = 0; i < 100 && server.ConnectionsCount > 0; i++)
            {
                Thread.Sleep(2);
            }
            server.Shutdown("Server stopped");
            for (int i = 0; i < 200 && server.Status != NetPeerStatus.NotRunning; i++)
            {
                Thread.Sleep(10);
            }
            lock (sync) sessions.Clear();
        }

        /// <summary>Drops a device's connection from the server side, as a network failure would.</summary>
        public void Drop(string deviceID)
        {
            lock (sync)
            {
                foreach (var session in sessions)
                {
                    if (session.Value.DeviceID == deviceID)
                    {
                        session.Key.Disconnect("Dropped");
                    }
                }
            }
        }

        void Run()
        {
            while (running)
            {
                server.MessageReceivedEvent.WaitOne(10);
                NetIncomingMessage msg;
                while ((msg = server.ReadMessage()) != null)
                {
                    try
                    {
                        lock (sync) Handle(msg);
                    }
                    catch (Exception ex)
                    {
                        Log("Bad request: " + ex.Message);
                    }
                    server.Recycle(msg);
                }
            }
        }

        void Handle(NetIncomingMessage msg)
        {
            var connection = msg.SenderConnection;
            if (msg.MessageType == NetIncomingMessageType.StatusChanged)
            {
                var status = (NetConnectionStatus)msg.ReadByte();
                Log(string.Format("{0} {1}", connection.RemoteEndPoint, status));
                if (status == NetConnectionStatus.Disconnected)
                {
                    sessions.Remove(connection);
                }
                return;
            }
            if (msg.MessageType != NetIncomingMessageType.Data)
            {
                return;
            }

            var code = (NetMsgCode)msg.ReadUInt16();
            received.Add(code);
            Log(string.Format("{0} {1}", connection.RemoteEndPoint, code));
            Account account;
            sessions.TryGetValue(connection, out account);
            NetOutgoingMessage reply;
            switch (code)
            {
                case NetMsgCode.Get_ServerVersion:
                    reply = Reply(ClientNetworkServiceMsgType.ReplyGetServerVersion);
                    reply.Write(Version);
                    break;
                case NetMsgCode.Create_Account:
                    reply = Reply(ClientNetworkServiceMsgType.ReplyCreateAccount);
                    reply.Write((int)CreateAccount((AccountArgs)msg.ReadObject(typeof(AccountArgs))));
                    break;
                case NetMsgCode.Login:
                    var args = (AccountArgs)msg.ReadObject(typeof(AccountArgs));
                    account = args == null || args.deviceID == null ? null : Find(args.deviceID);
                    reply = Reply(ClientNetworkServiceMsgType.ReplyLogin);
                    reply.Write((int)(account == null ? LoginResult.InvalidLoginToken : LoginResult.Success));
                    if (account != null)
                    {
                        account.LoginToken = Guid.NewGuid().ToString("N");
                        sessions[connection] = account;
                    }
                    reply.WriteObject(new LoginReplyMessage { loginToken = account == null ? null : account.LoginToken });
                    break;
                case NetMsgCode.Reconnect:
                    var resume = (ReconnectArgs)msg.ReadObject(typeof(ReconnectArgs));
                    account = resume == null || resume.deviceID == null ? null : Find(resume.deviceID);
                    var valid = account != null && account.LoginToken != null && account.LoginToken == resume.loginToken;
                    if (valid)
                    {
                        sessions[connection] = account;
                    }
                    reply = Reply(ClientNetworkServiceMsgType.ReplyReconnect);
                    reply.Write((int)(valid ? LoginResult.Success : LoginResult.InvalidLoginToken));
                    break;
                case NetMsgCode.Logout:
                    if (account != null)
                    {
                        account.LoginToken = null;
                        sessions.Remove(connection);
                    }
                    reply = Reply(ClientNetworkServiceMsgType.ReplyLogout);
                    reply.Write((int)(account == null ? LoginResult.InvalidLoginToken : LoginResult.Success));
                    break;
                case NetMsgCode.Set_PlatformInfo:
                    var info = (PlatformInfo)msg.ReadObject(typeof(PlatformInfo));
                    reply = Reply(ClientNetworkServiceMsgType.ReplySetPlatformInfo);
                    reply.Write((int)(account == null ? AccountResult.NeedOnline : info == null ? AccountResult.InvalidPlatformInfo : AccountResult.Success));
                    if (account != null && info != null)
                    {
                        account.Platform = info;
                    }
                    break;
                case NetMsgCode.Download_CloudDocument:
                    reply = Reply(ClientNetworkServiceMsgType.ReplyDownloadCloudDocument);
                    reply.Write((int)(account == null ? CloudStorageResult.InvalidArgument : CloudStorageResult.Success));
                    reply.WriteObject(account == null ? null : account.Documents);
                    break;
                case NetMsgCode.Upload_CloudDocument:
                    reply = Reply(ClientNetworkServiceMsgType.ReplyUploadCloudDocument);
                    reply.Write((int)Upload(account, (CloudDocumentPackage)msg.ReadObject(typeof(CloudDocumentPackage))));
                    break;
                case NetMsgCode.Sync_CloudDocument:
                    reply = Reply(ClientNetworkServiceMsgType.ReplySyncCloudDocument);
                    reply.Write((int)Sync(account, (CloudPatchPackage)msg.ReadObject(typeof(CloudPatchPackage))));
                    break;
                default:
                    Log("Not answered: " + code);
                    return;
            }
            server.SendMessage(reply, connection, NetDeliveryMethod.ReliableOrdered);
        }

        NetOutgoingMessage Reply(ClientNetworkServiceMsgType type)
        {
            var reply = server.CreateMessage();
            reply.Write((UInt16)type);
            return reply;
        }

        static CloudDocument[] Documents(CloudDocumentPackage package)
        {
            return new[] { package.player, package.inventory, package.state, package.version };
        }

        /// <summary>Stores a whole package whose every document matches its MD5 hash.</summary>
        CloudStorageResult Upload(Account account, CloudDocumentPackage package)
        {
            if (account == null || package == null || Documents(package).Any(doc => doc == null || doc.data == null))
            {
                return CloudStorageResult.InvalidArgument;
            }
            if (Documents(package).Any(doc => doc.hash != HashUtility.GetMD5Hash(doc.data)))
            {
                return CloudStorageResult.InvalidHash;
            }
            account.Documents = package;
            return CloudStorageResult.Success;
        }

        /// <summary>
        /// Applies each document's diff to the stored document, which must be of the patch's source
        /// version; the result must match the patch's hash. Nothing is stored unless all four pass.
        /// </summary>
        CloudStorageResult Sync(Account account, CloudPatchPackage package)
        {
            if (account == null || account.Documents == null || package == null)
            {
                return CloudStorageResult.InvalidArgument;
            }
            var stored = Documents(account.Documents);
            var patches = new[] { package.player, package.inventory, package.state, package.version };
            var result = new CloudDocumentPackage();
            var updated = Documents(result);
            for (int i = 0; i < patches.Length; i++)
            {
                var patch = patches[i];
                if (patch == null)
                {
                    return CloudStorageResult.InvalidArgument;
                }
                if (patch.sourceDocVersion != stored[i].docVersion)
                {
                    return CloudStorageResult.InvalidVersion;
                }
                updated[i].docVersion = patch.targetDocVersion;
                updated[i].data = stored[i].data;
                updated[i].hash = stored[i].hash;
                if (patch.diff == null)
                {
                    continue;
                }
                try
                {
                    // Normalized as the client does after its own patch.
                    updated[i].data = CloudStorageService.FormatString(jdp.Patch(stored[i].data, patch.diff));
                }
                catch (Exception)
                {
                    return CloudStorageResult.InvalidPatch;
                }
                updated[i].hash = HashUtility.GetMD5Hash(updated[i].data);
                if (updated[i].hash != patch.hash)
                {
                    return CloudStorageResult.InvalidHash;
                }
            }
            account.Documents = result;
            return CloudStorageResult.Success;
        }

        AccountResult CreateAccount(AccountArgs args)
        {
            if (args == null || string.IsNullOrEmpty(args.deviceID))
            {
                return AccountResult.InvalidArgument;
            }
            if (accounts.ContainsKey(args.deviceID))
            {
                return AccountResult.AccountAlreadyExists;
            }
            accounts.Add(args.deviceID, new Account { DeviceID = args.deviceID });
            return AccountResult.Success;
        }
    }
}
