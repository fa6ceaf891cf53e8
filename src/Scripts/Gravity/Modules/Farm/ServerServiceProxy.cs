/*
 * Implements IServerService by turning each request call into a Lidgren message sent to the
 * server. Every request method allocates a message from the client, writes its MessageKind as a
 * 16-bit value, then writes its arguments in a fixed order. It then sends the message through
 * SendMessage with ReliableOrdered delivery. SendMessage passes every outgoing message through a
 * MessageCodec bound to the same client before handing it to the client.
 */
using UnityEngine;
using Lidgren.Network;

namespace Gravity.Farm
{
    public class ServerServiceProxy : IServerService
    {
        /// <summary>
        /// Used both to allocate outgoing messages and to send them, so both steps go to the same
        /// connection.
        /// </summary>
        NetClient client;
        /// <summary>
        /// Created in the constructor for the same client; it is applied to every message in
        /// SendMessage.
        /// </summary>
        MessageCodec messageEncoder;
        private static readonly ILogger logger = new UnityLogger(
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType
        );
        #region message part
		/// <summary>
		/// The write order is the wire format: here a 16-bit kind, then the username string, then
		/// the password string, and the receiving side must read them back in that order.
		/// </summary>
		public void CreateAccount(string username, string password)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestCreateAccount);
			msg.Write(username);
			msg.Write(password);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void Login(string username, string password)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestLogin);
			msg.Write(username);
			msg.Write(password);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void Logout()
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestLogout);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void SetUsername(string username)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestSetUsername);
			msg.Write(username);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void SetUserIcon(string icon)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestSetUserIcon);
			msg.Write(icon);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void GetPlayerData()
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.GetPlayerData);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void GetInventoryData()
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.GetInventoryData);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void GetStateData()
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.GetStateData);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void BuyShopItem(string id)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestBuyShopItem);
			msg.Write(id);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void BuyItem(ItemType itemType, string itemID, bool isViewAds)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestBuyItem);
			msg.Write((int)itemType);
			msg.Write(itemID);
			// Lidgren writes a bool as a single bit; it is the last field here, so no later field
			// is shifted by it.
			msg.Write(isViewAds);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void GetViewAdCountDown()
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestGetViewAdCountDown);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void ViewAd(AdCategory category)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestViewAd);
			msg.Write((int)category);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void SetTutorialState(int stateCount)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestSetTutorialState);
			msg.Write(stateCount);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void GetTutorialState()
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestGetTutorialState);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void SetTutorialFlag(uint flag)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestSetTutorialFlag);
			msg.Write(flag);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void GetTutorialFlag()
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestGetTutorialFlag);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void CompleteCurrentAction(int species)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestCompleteCurrentAction);
			msg.Write(species);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void ChooseSpeciesType(int species, SpeciesType speciesType)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestChooseSpeciesType);
			msg.Write(species);
			msg.Write((int)speciesType);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void SellProduct(FarmSellMessage message)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestSellProduct);
			// WriteObject serializes the whole FarmSellMessage after the kind; it pairs with the
			// ReadObject call used for sell replies.
			msg.WriteObject(message);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void UnlockFarm(FarmSystemType farmType)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestUnlockFarm);
			msg.Write((int)farmType);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		/// <summary>
		/// Only the farm type is sent; no species id goes with this request.
		/// </summary>
		public void UnlockSpecies(FarmSystemType farmType)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestUnlockSpecies);
			msg.Write((int)farmType);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void SellSpecies(int species)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestSellSpecies);
			msg.Write(species);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void SetSkin(FarmSystemType farmType, string skinID)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestSetSkin);
			msg.Write((int)farmType);
			msg.Write(skinID);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void EnterRest()
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestEnterRest);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void EndRest()
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestEndRest);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void UnlockSpeciesByVideo(FarmSystemType farmType)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestUnlockSpeciesByVideo);
			msg.Write((int)farmType);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		public void DoubleHarvest(SpeciesType speciesType)
		{
			var msg = this.CreateMessage();
			msg.Write((ushort)MessageKind.RequestDoubleHarvest);
			msg.Write((int)speciesType);
			this.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
		}
		#endregion

		/// <summary>
		/// The codec is built from the same client that sends, so the encoding and the connection
		/// stay paired for the proxy's lifetime.
		/// </summary>
		public ServerServiceProxy(NetClient client)
		{
			this.client = client;
			this.messageEncoder = new MessageCodec(client);
		}
		/// <summary>
		/// Messages come from the client's own factory, which Lidgren requires for anything later
		/// sent with that client.
		/// </summary>
		public NetOutgoingMessage CreateMessage()
		{
			return this.client.CreateMessage();
		}
		/// <summary>
		/// Encoding must happen before client.SendMessage, because changes made after the message
		/// is queued would not reach the wire. The NetSendResult is returned, but the request
		/// methods above discard it.
		/// </summary>
		public NetSendResult SendMessage(NetOutgoingMessage msg,
			NetDeliveryMethod method)
		{
			this.messageEncoder.EncodeMessage(msg);
			return this.client.SendMessage(msg, method);
		}
    }
}
