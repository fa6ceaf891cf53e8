/*
 * Turns incoming network messages into typed events. At construction each message type code is
 * mapped to a private handler, which reads the message's fields in a fixed order and raises the
 * matching event. The push-data handlers pass the raw message on as a NetBuffer, leaving the
 * reading to subscribers. The public Raise methods fire the same events without a network message,
 * so values decoded elsewhere reach the same subscribers. One instance is reached through
 * Instance, and ServerService only stores an object for other code to read and set.
 */
using System;
using System.Reflection;
using Lidgren.Network;

namespace Gravity.Farm {
  public class ClientNetworkService
  {
    /// <summary>
    /// The table from message type code to handler; RegisterHandlers fills it once in the
    /// constructor.
    /// </summary>
    internal NetworkMessageHandlers handlers;

    private IServerNetworkService serverService;

		/// <summary>
		/// GetCurrentMethod runs inside the static field initializer, so its DeclaringType is this
		/// class and the logger receives ClientNetworkService.
		/// </summary>
		private static readonly ILogger logger = new UnityLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		// Events for all incoming message types
		public event Action<AccountResult> ReplyCreateAccountEvent;
		/// <summary>
		/// Each event below can fire from two places: the handler for its message code, and the
		/// public Raise method of the same name.
		/// </summary>
		public event Action<LoginResult, LoginReplyMessage> ReplyLoginEvent;
		public event Action<LoginResult> ReplyLogoutEvent;
		public event Action<LoginResult> ReplyReconnectEvent;
		public event Action<int> ReplyGetServerVersionEvent;
		public event Action<AccountResult> ReplySetUsernameEvent;
		public event Action<AccountResult> ReplySetUserIconEvent;
		public event Action<GameStateResult> ReplySetPlayerLevelEvent;
		public event Action<AccountResult> ReplySetDeviceTokenEvent;
		public event Action<AccountResult> ReplySetPlatformInfoEvent;
		/// <summary>
		/// The push-data events pass the message as its NetBuffer base type, so each subscriber
		/// reads the remaining contents itself.
		/// </summary>
		public event Action<NetBuffer> PushAccountDataEvent;
		public event Action<NetBuffer> PushGameStateDataEvent;
		public event Action<NetBuffer> PushMailboxDataEvent;
		public event Action<NetBuffer> PushSocialDataEvent;
		public event Action<SystemEventMessage> PushSystemEventEvent;
		public event Action<MailResult,int> ReplyReadMailEvent;
		public event Action<ServiceMailResult> ReplySendServiceMailEvent;
		public event Action<CloudStorageResult, CloudDocumentPackage> ReplyDownloadCloudDocumentEvent;
		public event Action<CloudStorageResult> ReplyUploadCloudDocumentEvent;
		public event Action<CloudStorageResult> ReplySyncCloudDocumentEvent;

		/// <summary>
		/// Private, so the Nested singleton is the only instance.
		/// </summary>
		private ClientNetworkService ()
    {
      handlers = new NetworkMessageHandlers();
      // Registering in the constructor puts every handler in the table before Instance first
      // returns the service.
      RegisterHandlers();
    }

    private void RegisterHandler(ushort msgType, NetworkMessageDelegate handler) {
			handlers.RegisterHandler(msgType, handler);
		}

		/// <summary>
		/// Twenty codes with one handler each; a message code not registered here has no handler in
		/// this table.
		/// </summary>
		private void RegisterHandlers()
    {
			// Each enum code is cast to ushort, the key type that the handler table takes.
			RegisterHandler((ushort)ClientNetworkServiceMsgType.ReplyCreateAccount, ReplyCreateAccount);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.ReplyLogin, ReplyLogin);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.ReplyLogout, ReplyLogout);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.ReplyReconnect, ReplyReconnect);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.ReplyGetServerVersion, ReplyGetServerVersion);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.ReplySetUsername, ReplySetUsername);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.ReplySetUserIcon, ReplySetUserIcon);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.ReplySetPlayerLevel, ReplySetPlayerLevel);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.ReplySetDeviceToken, ReplySetDeviceToken);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.ReplySetPlatformInfo, ReplySetPlatformInfo);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.PushAccountData, PushAccountData);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.PushGameStateData, PushGameStateData);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.PushMailboxData, PushMailboxData);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.PushSocialData, PushSocialData);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.PushSystemEvent, PushSystemEvent);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.ReplyReadMail, ReplyReadMail);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.ReplySendServiceMail, ReplySendServiceMail);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.ReplyDownloadCloudDocument, ReplyDownloadCloudDocument);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.ReplyUploadCloudDocument, ReplyUploadCloudDocument);
			RegisterHandler((ushort)ClientNetworkServiceMsgType.ReplySyncCloudDocument, ReplySyncCloudDocument);
		}

    #region Message Handlers
    private void ReplyCreateAccount(NetIncomingMessage im) {
			// Result codes arrive as 32-bit integers and are cast to the enum; a code with no
			// named enum value is still passed on unchanged.
			var result = (AccountResult) im.ReadInt32();
			if (ReplyCreateAccountEvent != null) {
				ReplyCreateAccountEvent(result);
			}
		}

    private void ReplyLogin(NetIncomingMessage im) {
			var result = (LoginResult) im.ReadInt32();
			// The result is read before the reply object, so the fields must be read in the order
			// the sender wrote them.
			var reply = (LoginReplyMessage) im.ReadObject(typeof(LoginReplyMessage));
			// The message is read even when nobody listens, and the values are then dropped.
			if (ReplyLoginEvent != null) {
				ReplyLoginEvent(result, reply);
			}
		}

    private void ReplyLogout(NetIncomingMessage im) {
			var result = (LoginResult) im.ReadInt32();
			if (ReplyLogoutEvent != null) {
				ReplyLogoutEvent(result);
			}
		}

    private void ReplyReconnect(NetIncomingMessage im) {
			var result = (LoginResult) im.ReadInt32();
			if (ReplyReconnectEvent != null) {
				ReplyReconnectEvent(result);
			}
		}

    private void ReplyGetServerVersion(NetIncomingMessage im) {
			// The version code is passed on as a raw integer, not as an enum.
			var versionCode = im.ReadInt32();
			if (ReplyGetServerVersionEvent != null) {
				ReplyGetServerVersionEvent(versionCode);
			}
		}

    private void ReplySetUsername(NetIncomingMessage im) {
			var result = (AccountResult) im.ReadInt32();
			if (ReplySetUsernameEvent != null) {
				ReplySetUsernameEvent(result);
			}
		}

    private void ReplySetUserIcon(NetIncomingMessage im) {
			var result = (AccountResult) im.ReadInt32();
			if (ReplySetUserIconEvent != null) {
				ReplySetUserIconEvent(result);
			}
		}

    private void ReplySetPlayerLevel(NetIncomingMessage im) {
			var result = (GameStateResult) im.ReadInt32();
			if (ReplySetPlayerLevelEvent != null) {
				ReplySetPlayerLevelEvent(result);
			}
		}

    private void ReplySetDeviceToken(NetIncomingMessage im) {
			var result = (AccountResult) im.ReadInt32();
			if (ReplySetDeviceTokenEvent != null) {
				ReplySetDeviceTokenEvent(result);
			}
		}

    private void ReplySetPlatformInfo(NetIncomingMessage im) {
			var result = (AccountResult) im.ReadInt32();
			if (ReplySetPlatformInfoEvent != null) {
				ReplySetPlatformInfoEvent(result);
			}
		}

		private void PushAccountData(NetIncomingMessage im) {
			if (PushAccountDataEvent != null) {
				// The message itself is handed on undecoded; every subscriber receives the same
				// buffer object.
				PushAccountDataEvent(im);
			}
		}

    private void PushGameStateData(NetIncomingMessage im) {
			if (PushGameStateDataEvent != null) {
				PushGameStateDataEvent(im);
			}
		}

		private void PushMailboxData(NetIncomingMessage im) {
			if (PushMailboxDataEvent != null) {
				PushMailboxDataEvent(im);
			}
		}

		private void PushSocialData(NetIncomingMessage im) {
			if (PushSocialDataEvent != null) {
				PushSocialDataEvent(im);
			}
		}

		private void PushSystemEvent(NetIncomingMessage im) {
			// Decoded here into a typed object, unlike the push-data messages, which are passed on
			// raw.
			var msg = (SystemEventMessage) im.ReadObject(typeof(SystemEventMessage));
			if (PushSystemEventEvent != null) {
				PushSystemEventEvent(msg);
			}
		}

    private void ReplyReadMail(NetIncomingMessage im) {
			var result = (MailResult) im.ReadInt32();
      // The mail id follows the result in the message; reading them in the other order would swap
      // the two integers.
      var mailID = im.ReadInt32();
			if (ReplyReadMailEvent != null) {
				ReplyReadMailEvent(result, mailID);
			}
		}

    private void ReplySendServiceMail(NetIncomingMessage im) {
			var result = (ServiceMailResult) im.ReadInt32();
			if (ReplySendServiceMailEvent != null) {
				ReplySendServiceMailEvent(result);
			}
		}

		private void ReplyDownloadCloudDocument(NetIncomingMessage im) {
			var result = (CloudStorageResult) im.ReadInt32();
			// The package is read whatever the result is, and both are handed on together.
			var package = (CloudDocumentPackage) im.ReadObject(typeof(CloudDocumentPackage));
			if (ReplyDownloadCloudDocumentEvent != null) {
				ReplyDownloadCloudDocumentEvent(result, package);
			}
		}

    private void ReplyUploadCloudDocument(NetIncomingMessage im) {
			var result = (CloudStorageResult) im.ReadInt32();
			if (ReplyUploadCloudDocumentEvent != null) {
				ReplyUploadCloudDocumentEvent(result);
			}
		}

    private void ReplySyncCloudDocument(NetIncomingMessage im) {
			var result = (CloudStorageResult) im.ReadInt32();
			if (ReplySyncCloudDocumentEvent != null) {
				ReplySyncCloudDocumentEvent(result);
			}
		}
    #endregion

    #region Message Dispatchers
		/// <summary>
		/// Fires the same event as the handler, but takes an already-decoded value instead of
		/// reading one from a message.
		/// </summary>
		public void RaiseReplyCreateAccountEvent(AccountResult result)
    {
			if (ReplyCreateAccountEvent != null) {
				ReplyCreateAccountEvent(result);
			}
		}

    /// <summary>
    /// The reply is passed on as given, so subscribers receive a null reply if the caller passes
    /// one.
    /// </summary>
    public void RaiseReplyLoginEvent(LoginResult result, LoginReplyMessage reply)
    {
			if (ReplyLoginEvent != null) {
				ReplyLoginEvent(result, reply);
			}
		}

    public void RaiseReplyLogoutEvent(LoginResult result)
    {
			if (ReplyLogoutEvent != null) {
				ReplyLogoutEvent(result);
			}
		}

    public void RaiseReplyReconnectEvent(LoginResult result)
    {
			if (ReplyReconnectEvent != null) {
				ReplyReconnectEvent(result);
			}
		}


    public void RaiseReplyGetServerVersionEvent(int versionCode)
    {
			if (ReplyGetServerVersionEvent != null) {
				ReplyGetServerVersionEvent(versionCode);
			}
		}

    public void RaiseReplySetUsernameEvent(AccountResult result) {
      if (ReplySetUsernameEvent != null) {
        ReplySetUsernameEvent(result);
      }
    }

    public void RaiseReplySetUserIconEvent(AccountResult result)
    {
			if (ReplySetUserIconEvent != null) {
				ReplySetUserIconEvent(result);
			}
		}

    public void RaiseReplySetPlayerLevelEvent(GameStateResult result)
    {
			if (ReplySetPlayerLevelEvent != null) {
				ReplySetPlayerLevelEvent(result);
			}
		}

    public void RaiseReplySetDeviceTokenEvent(AccountResult result)
    {
			if (ReplySetDeviceTokenEvent != null) {
				ReplySetDeviceTokenEvent(result);
			}
		}

    public void RaiseReplySetPlatformInfoEvent(AccountResult result)
    {
			if (ReplySetPlatformInfoEvent != null) {
				ReplySetPlatformInfoEvent(result);
			}
		}

		/// <summary>
		/// Accepts any NetBuffer; subscribers read it just as they would read a pushed network
		/// message.
		/// </summary>
		public void RaisePushAccountDataEvent(NetBuffer buffer)
    {
			if (PushAccountDataEvent != null) {
				PushAccountDataEvent(buffer);
			}
		}

    public void RaisePushGameStateDataEvent(NetBuffer buffer)
    {
			if (PushGameStateDataEvent != null) {
				PushGameStateDataEvent(buffer);
			}
		}

		public void RaisePushMailboxDataEvent(NetBuffer buffer)
    {
			if (PushMailboxDataEvent != null) {
				PushMailboxDataEvent(buffer);
			}
		}

		public void RaisePushSocialDataEvent(NetBuffer buffer)
    {
			if (PushSocialDataEvent != null) {
				PushSocialDataEvent(buffer);
			}
		}

		/// <summary>
		/// Takes an already-built SystemEventMessage, which the handler would otherwise read from
		/// the message.
		/// </summary>
		public void RaisePushSystemEventEvent(SystemEventMessage msg)
    {
			if (PushSystemEventEvent != null) {
				PushSystemEventEvent(msg);
			}
		}

    /// <summary>
    /// The arguments follow the handler's order: the result first, then the mail id.
    /// </summary>
    public void RaiseReplyReadMailEvent(MailResult result, int mailID)
    {
			if (ReplyReadMailEvent != null) {
        ReplyReadMailEvent(result, mailID);
			}
		}

    public void RaiseReplySendServiceMailEvent(ServiceMailResult result)
    {
			if (ReplySendServiceMailEvent != null) {
				ReplySendServiceMailEvent(result);
			}
		}

		/// <summary>
		/// The package is passed on as given, including null.
		/// </summary>
		public void RaiseReplyDownloadCloudDocumentEvent(CloudStorageResult result, CloudDocumentPackage package)
    {
			if (ReplyDownloadCloudDocumentEvent != null) {
				ReplyDownloadCloudDocumentEvent(result, package);
			}
		}

    public void RaiseReplyUploadCloudDocumentEvent(CloudStorageResult result)
    {
			if (ReplyUploadCloudDocumentEvent != null) {
				ReplyUploadCloudDocumentEvent(result);
			}
		}

    public void RaiseReplySyncCloudDocumentEvent(CloudStorageResult result)
    {
			if (ReplySyncCloudDocumentEvent != null) {
				ReplySyncCloudDocumentEvent(result);
			}
		}

    #endregion

    /// <summary>
    /// Only stored; nothing in this class calls the server service.
    /// </summary>
    public IServerNetworkService ServerService
    {
      get { return serverService; }
      set { serverService = value; }
    }

		private class Nested {
			/// <summary>
			/// An explicit static constructor keeps the instance from being created before Instance
			/// is first read.
			/// </summary>
			static Nested() {
			}

			internal static readonly ClientNetworkService instance = new ClientNetworkService();
		}

	  /// <summary>
	  /// The first read of Instance creates the service and fills its handler table.
	  /// </summary>
	  public static ClientNetworkService Instance {
		  get { return Nested.instance; }
	  }
	}
}
