/*
 * Turns incoming server messages into C# events for the rest of the client. The private
 * constructor builds a handler table keyed by each MessageKind cast to ushort and registers one
 * reader method per reply or push kind. Each reader takes fields off the NetIncomingMessage in a
 * fixed order and raises the matching event. The public Raise methods fire the same events without
 * any network message. A single shared instance is reached through Instance, and ServerService
 * holds the IServerService used to send requests.
 */
using Lidgren.Network;
using System;

namespace Gravity.Farm
{
    public class ClientService
    {
        /// <summary>
        /// Backing field for ServerService; it is only set and returned from outside and never
        /// called from within this class.
        /// </summary>
        private IServerService serverService;

        /// <summary>
        /// Handler table filled once by RegisterHandlers; it is internal so other code in the same
        /// assembly can use it to look up readers by message kind.
        /// </summary>
        internal NetworkMessageHandlers handlers;
        /// <summary>
        /// Each event is raised from two places: the private reader for its message kind, and its
        /// public Raise method; with no subscribers, the null-conditional Invoke does nothing and
        /// the decoded values are dropped.
        /// </summary>
        public event Action<ServerError> NotifyErrorEvent;
        public event Action<AccountResult, string> ReplyCreateAccountEvent;
        public event Action<LoginResult, string> ReplyLoginEvent;
        public event Action<LoginResult> ReplyLogoutEvent;
        public event Action<AccountResult> ReplySetUsernameEvent;
        public event Action<AccountResult> ReplySetUserIconEvent;
        /// <summary>
        /// The three Push events hand over the raw buffer instead of decoded values, so the layout
        /// of player, inventory and state data is known only to the subscribers.
        /// </summary>
        public event Action<NetBuffer> PushPlayerDataEvent;
        public event Action<NetBuffer> PushInventoryDataEvent;
        public event Action<NetBuffer> PushStateDataEvent;
        public event Action<InventoryResult, string, string> ReplyBuyShopItemEvent;
        public event Action<InventoryResult, ItemType, string> ReplyBuyItemEvent;
        public event Action ReplyGetViewAdCountDownEvent;
        public event Action<ViewAdResult, ViewAdReplyMessage> ReplyViewAdEvent;
        public event Action<MissionResult, int> ReplySetTutorialStateEvent;
        public event Action<int> ReplyGetTutorialStateEvent;
        public event Action<MissionResult, uint> ReplySetTutorialFlagEvent;
        public event Action<uint> ReplyGetTutorialFlagEvent;
        public event Action<FarmResult, int, SpeciesAction> ReplyCompleteCurrentActionEvent;
        public event Action<FarmResult, int, SpeciesType> ReplyChooseSpeciesTypeEvent;
        public event Action<FarmResult, FarmSellMessage> ReplySellProductEvent;
        public event Action<FarmResult, FarmSystemType> ReplyUnlockFarmEvent;
        public event Action<FarmResult, FarmSystemType, int> ReplyUnlockSpeciesEvent;
        public event Action<FarmResult, int> ReplySellSpeciesEvent;
        public event Action<FarmResult, FarmSystemType, string> ReplySetSkinEvent;

        /// <summary>
        /// Called once from the private constructor, so each kind is registered once per process; a
        /// MessageKind missing from this list has no reader in this class.
        /// </summary>
        private void RegisterHandlers()
        {
            RegisterHandler((ushort)MessageKind.NotifyError, NotifyError);
            RegisterHandler((ushort)MessageKind.ReplyCreateAccount, ReplyCreateAccount);
            RegisterHandler((ushort)MessageKind.ReplyLogin, ReplyLogin);
            RegisterHandler((ushort)MessageKind.ReplyLogout, ReplyLogout);
            RegisterHandler((ushort)MessageKind.ReplySetUsername, ReplySetUsername);
            RegisterHandler((ushort)MessageKind.ReplySetUserIcon, ReplySetUserIcon);
            RegisterHandler((ushort)MessageKind.PushPlayerData, PushPlayerData);
            RegisterHandler((ushort)MessageKind.PushInventoryData, PushInventoryData);
            RegisterHandler((ushort)MessageKind.PushStateData, PushStateData);
            RegisterHandler((ushort)MessageKind.ReplyBuyShopItem, ReplyBuyShopItem);
            RegisterHandler((ushort)MessageKind.ReplyBuyItem, ReplyBuyItem);
            RegisterHandler((ushort)MessageKind.ReplyGetViewAdCountDown, ReplyGetViewAdCountDown);
            RegisterHandler((ushort)MessageKind.ReplyViewAd, ReplyViewAd);
            RegisterHandler((ushort)MessageKind.ReplySetTutorialState, ReplySetTutorialState);
            RegisterHandler((ushort)MessageKind.ReplyGetTutorialState, ReplyGetTutorialState);
            RegisterHandler((ushort)MessageKind.ReplySetTutorialFlag, ReplySetTutorialFlag);
            RegisterHandler((ushort)MessageKind.ReplyGetTutorialFlag, ReplyGetTutorialFlag);
            RegisterHandler((ushort)MessageKind.ReplyCompleteCurrentAction, ReplyCompleteCurrentAction);
            RegisterHandler((ushort)MessageKind.ReplyChooseSpeciesType, ReplyChooseSpeciesType);
            RegisterHandler((ushort)MessageKind.ReplySellProduct, ReplySellProduct);
            RegisterHandler((ushort)MessageKind.ReplyUnlockFarm, ReplyUnlockFarm);
            RegisterHandler((ushort)MessageKind.ReplyUnlockSpecies, ReplyUnlockSpecies);
            RegisterHandler((ushort)MessageKind.ReplySellSpecies, ReplySellSpecies);
            RegisterHandler((ushort)MessageKind.ReplySetSkin, ReplySetSkin);
        }

        /// <summary>
        /// Every reader consumes fields in exactly the order and width the server wrote them,
        /// because a NetBuffer has only a moving read position; reading one field out of order
        /// shifts every later field.
        /// </summary>
        private void NotifyError(NetIncomingMessage im)
        {
            ServerError error = (ServerError)im.ReadInt32();
            this.NotifyErrorEvent?.Invoke(error);
        }
        private void ReplyCreateAccount(NetIncomingMessage im)
		{
			// For example, a ReplyCreateAccount payload is read as a 32-bit result code followed
			// by a length-prefixed uid string.
			AccountResult result = (AccountResult)im.ReadInt32();
			string uid = im.ReadString();
			this.ReplyCreateAccountEvent?.Invoke(result, uid);
		}
		private void ReplyLogin(NetIncomingMessage im)
		{
			LoginResult result = (LoginResult)im.ReadInt32();
			string sessionId = im.ReadString();
			this.ReplyLoginEvent?.Invoke(result, sessionId);
		}
		private void ReplyLogout(NetIncomingMessage im)
		{
			LoginResult result = (LoginResult)im.ReadInt32();
			this.ReplyLogoutEvent?.Invoke(result);
		}
		private void ReplySetUsername(NetIncomingMessage im)
		{
			AccountResult result = (AccountResult)im.ReadInt32();
			this.ReplySetUsernameEvent?.Invoke(result);
		}
		private void ReplySetUserIcon(NetIncomingMessage im)
		{
			AccountResult result = (AccountResult)im.ReadInt32();
			this.ReplySetUserIconEvent?.Invoke(result);
		}
		/// <summary>
		/// Nothing is read here; the message itself is passed on as a NetBuffer, so subscribers
		/// read from its current position. All subscribers share that one position, so a second
		/// subscriber only sees what the first left unread.
		/// </summary>
		private void PushPlayerData(NetIncomingMessage im)
		{
			this.PushPlayerDataEvent?.Invoke(im);
		}
		private void PushInventoryData(NetIncomingMessage im)
		{
			this.PushInventoryDataEvent?.Invoke(im);
		}
		private void PushStateData(NetIncomingMessage im)
		{
			this.PushStateDataEvent?.Invoke(im);
		}
		private void ReplyBuyShopItem(NetIncomingMessage im)
		{
			InventoryResult result = (InventoryResult)im.ReadInt32();
            string id = im.ReadString();
			string error = im.ReadString();
			this.ReplyBuyShopItemEvent?.Invoke(result, id, error);
		}
		private void ReplyBuyItem(NetIncomingMessage im)
		{
			InventoryResult result = (InventoryResult)im.ReadInt32();
			ItemType itemType = (ItemType)im.ReadInt32();
			string itemID = im.ReadString();
			this.ReplyBuyItemEvent?.Invoke(result, itemType, itemID);
		}
		private void ReplyGetViewAdCountDown(NetIncomingMessage im)
		{
			// ReplyGetViewAdCountDown carries no fields that are read, so its event has no
			// arguments.
			this.ReplyGetViewAdCountDownEvent?.Invoke();
		}
		private void ReplyViewAd(NetIncomingMessage im)
		{
			ViewAdResult result = (ViewAdResult)im.ReadInt32();
			// ReadObject fills a ViewAdReplyMessage from the buffer, and the cast assumes the
			// returned object is of that type.
			var replyMsg = (ViewAdReplyMessage)im.ReadObject(typeof(ViewAdReplyMessage));
			this.ReplyViewAdEvent?.Invoke(result, replyMsg);
		}
		private void ReplySetTutorialState(NetIncomingMessage im)
		{
			MissionResult result = (MissionResult)im.ReadInt32();
			int state = im.ReadInt32();
			this.ReplySetTutorialStateEvent?.Invoke(result, state);
		}
		private void ReplyGetTutorialState(NetIncomingMessage im)
		{
			int state = im.ReadInt32();
			this.ReplyGetTutorialStateEvent?.Invoke(state);
		}
		private void ReplySetTutorialFlag(NetIncomingMessage im)
		{
			MissionResult result = (MissionResult)im.ReadInt32();
			// The flag is read as an unsigned 32-bit value, the same width as ReadInt32, matching
			// the uint that ReplyGetTutorialFlag reads.
			uint flag = im.ReadUInt32();
			this.ReplySetTutorialFlagEvent?.Invoke(result, flag);
		}
		private void ReplyGetTutorialFlag(NetIncomingMessage im)
		{
			uint flag = im.ReadUInt32();
			this.ReplyGetTutorialFlagEvent?.Invoke(flag);
		}
		private void ReplyCompleteCurrentAction(NetIncomingMessage im)
		{
			FarmResult result = (FarmResult)im.ReadInt32();
			int species = im.ReadInt32();
            SpeciesAction nextAction = (SpeciesAction)im.ReadInt32();
            this.ReplyCompleteCurrentActionEvent?.Invoke(result, species, nextAction);
		}
		private void ReplyChooseSpeciesType(NetIncomingMessage im)
		{
			FarmResult result = (FarmResult)im.ReadInt32();
			int id = im.ReadInt32();
			SpeciesType speciesType = (SpeciesType)im.ReadInt32();
			this.ReplyChooseSpeciesTypeEvent?.Invoke(result, id, speciesType);
		}
		private void ReplySellProduct(NetIncomingMessage im)
		{
			FarmResult result = (FarmResult)im.ReadInt32();
			// Decoded with ReadObject, the same way ServerServiceProxy.SellProduct sends a
			// FarmSellMessage with WriteObject.
			var message = (FarmSellMessage)im.ReadObject(typeof(FarmSellMessage));
			this.ReplySellProductEvent?.Invoke(result, message);
		}
		private void ReplyUnlockFarm(NetIncomingMessage im)
		{
			FarmResult result = (FarmResult)im.ReadInt32();
			FarmSystemType farmType = (FarmSystemType)im.ReadInt32();
			this.ReplyUnlockFarmEvent?.Invoke(result, farmType);
		}
		private void ReplyUnlockSpecies(NetIncomingMessage im)
		{
			FarmResult result = (FarmResult)im.ReadInt32();
			FarmSystemType farmType = (FarmSystemType)im.ReadInt32();
			int id = im.ReadInt32();
			this.ReplyUnlockSpeciesEvent?.Invoke(result, farmType, id);
		}
		private void ReplySellSpecies(NetIncomingMessage im)
		{
			FarmResult result = (FarmResult)im.ReadInt32();
			int species = im.ReadInt32();
			this.ReplySellSpeciesEvent?.Invoke(result, species);
		}
		private void ReplySetSkin(NetIncomingMessage im)
		{
			FarmResult result = (FarmResult)im.ReadInt32();
			FarmSystemType farmType = (FarmSystemType)im.ReadInt32();
			string skinID = im.ReadString();
			this.ReplySetSkinEvent?.Invoke(result, farmType, skinID);
		}

		// raisers
		public void RaiseNotifyErrorEvent(ServerError error)
		{
			// These raisers let local code deliver a result through the same events the network
			// readers use, so subscribers cannot tell the two sources apart.
			this.NotifyErrorEvent?.Invoke(error);
		}
		public void RaiseReplyCreateAccountEvent(AccountResult result, string uid)
		{
			this.ReplyCreateAccountEvent?.Invoke(result, uid);
		}
		public void RaiseReplyLoginEvent(LoginResult result, string sessionId)
		{
			this.ReplyLoginEvent?.Invoke(result, sessionId);
		}
		public void RaiseReplyLogoutEvent(LoginResult result)
		{
			this.ReplyLogoutEvent?.Invoke(result);
		}
		public void RaiseReplySetUsernameEvent(AccountResult result)
		{
			this.ReplySetUsernameEvent?.Invoke(result);
		}
		public void RaiseReplySetUserIconEvent(AccountResult result)
		{
			this.ReplySetUserIconEvent?.Invoke(result);
		}
		public void RaisePushPlayerDataEvent(NetBuffer buffer)
		{
			this.PushPlayerDataEvent?.Invoke(buffer);
		}
		public void RaisePushInventoryDataEvent(NetBuffer buffer)
		{
			this.PushInventoryDataEvent?.Invoke(buffer);
		}
		public void RaisePushStateDataEvent(NetBuffer buffer)
		{
			this.PushStateDataEvent?.Invoke(buffer);
		}
		public void RaiseReplyBuyShopItemEvent(InventoryResult result, string id, string error)
		{
			this.ReplyBuyShopItemEvent?.Invoke(result, id, error);
		}
		public void RaiseReplyBuyItemEvent(InventoryResult result, ItemType itemType, string itemID)
		{
			this.ReplyBuyItemEvent?.Invoke(result, itemType, itemID);
		}
		public void RaiseReplyGetViewAdCountDownEvent()
		{
			this.ReplyGetViewAdCountDownEvent?.Invoke();
		}
		public void RaiseReplyViewAdEvent(ViewAdResult result, ViewAdReplyMessage replyMsg)
		{
			this.ReplyViewAdEvent?.Invoke(result, replyMsg);
		}
		public void RaiseReplySetTutorialStateEvent(MissionResult result, int state)
		{
			this.ReplySetTutorialStateEvent?.Invoke(result, state);
		}
		public void RaiseReplyGetTutorialStateEvent(int state)
		{
			this.ReplyGetTutorialStateEvent?.Invoke(state);
		}
		public void RaiseReplySetTutorialFlagEvent(MissionResult result, uint flag)
		{
			this.ReplySetTutorialFlagEvent?.Invoke(result, flag);
		}
		public void RaiseReplyGetTutorialFlagEvent(uint flag)
		{
			this.ReplyGetTutorialFlagEvent?.Invoke(flag);
		}
		public void RaiseReplyCompleteCurrentActionEvent(FarmResult result, int species, SpeciesAction nextAction)
		{
			this.ReplyCompleteCurrentActionEvent?.Invoke(result, species, nextAction);
		}
		public void RaiseReplyChooseSpeciesTypeEvent(FarmResult result, int id, SpeciesType speciesType)
		{
			this.ReplyChooseSpeciesTypeEvent?.Invoke(result, id, speciesType);
		}
		public void RaiseReplySellProductEvent(FarmResult result, FarmSellMessage message)
		{
			this.ReplySellProductEvent?.Invoke(result, message);
		}
		public void RaiseReplyUnlockFarmEvent(FarmResult result, FarmSystemType farmType)
		{
			this.ReplyUnlockFarmEvent?.Invoke(result, farmType);
		}
		public void RaiseReplyUnlockSpeciesEvent(FarmResult result, FarmSystemType farmType, int id)
		{
			this.ReplyUnlockSpeciesEvent?.Invoke(result, farmType, id);
		}
		public void RaiseReplySellSpeciesEvent(FarmResult result, int species)
		{
			this.ReplySellSpeciesEvent?.Invoke(result, species);
		}
		public void RaiseReplySetSkinEvent(FarmResult result, FarmSystemType farmType, string skinID)
		{
			this.ReplySetSkinEvent?.Invoke(result, farmType, skinID);
		}

        /// <summary>
        /// Set from outside and returned unchanged; it is null until some caller assigns it.
        /// </summary>
        public IServerService ServerService
        {
            get { return this.serverService; }
            set { this.serverService = value; }
        }

        /// <summary>
        /// The logger's category comes from reflection on the method running during static
        /// initialization, whose declaring type is ClientService.
        /// </summary>
        private static readonly ILogger logger = new UnityLogger(
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType
        );
        /// <summary>
        /// Returns the single shared instance, which is built on the first read of Nested.instance.
        /// </summary>
        public static ClientService Instance
        {
            get
            {
                return Nested.instance;
            }
        }
        /// <summary>
        /// The empty static constructor keeps Nested from being marked beforefieldinit, so the
        /// instance is created only when Instance is first read; the runtime runs type
        /// initialization once, even when several threads race.
        /// </summary>
        class Nested
        {
            static Nested() { }
            internal static readonly ClientService instance =
                new ClientService();
        }
        /// <summary>
        /// The handlers table must exist before RegisterHandlers runs, because RegisterHandler
        /// writes into it; reversing the two steps would throw a NullReferenceException.
        /// </summary>
        private ClientService()
        {
            this.handlers = new NetworkMessageHandlers();
            RegisterHandlers();
        }
        /// <summary>
        /// Thin wrapper so RegisterHandlers can pass only the kind and the reader method.
        /// </summary>
        void RegisterHandler(ushort msgType, NetworkMessageDelegate handler)
        {
            this.handlers.RegisterHandler(msgType, handler);
        }
    }
}
