/*
 * Holds a player's profile, gold and diamond balances, play and rest durations and nightly time
 * window, plus a nested payment state, as one delta message. Each setter records its field's index
 * through SetProperty and raises PropertyChanged. Serialize writes a 16-bit mask and the flagged
 * fields in index order, clears the mask, then always appends the PaymentStateMessage. Deserialize
 * reads in the same order, assigns through the setters, and finishes by filling the existing
 * payment state object.
 */
using System;
using Gravity.DataBinding;
using Lidgren.Network;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Gravity.Farm
{
	[MessageCodeGeneration(true, true)]
	public class PlayerMessage : MarkableObject, IMessage, INotifyPropertyChanged
	{
		private string	userID;
		public string UserID
		{
			get {return userID;}
			set {SetProperty(ref userID, value, 0); NotifyPropertyChanged("UserID");}
		}

		private string	username;
		public string Username
		{
			get {return username;}
			set {SetProperty(ref username, value, 1); NotifyPropertyChanged("Username");}
		}

		private string	userIcon;
		public string UserIcon
		{
			get {return userIcon;}
			set {SetProperty(ref userIcon, value, 2); NotifyPropertyChanged("UserIcon");}
		}

		[MessagePropertyType(typeof(long))]
		private ObscuredLong gold;
		public long Gold
		{
			get {return gold;}
			set {SetProperty<ObscuredLong>(ref gold, value, 3); NotifyPropertyChanged("Gold");}
		}

		[MessagePropertyType(typeof(long))]
		private ObscuredLong diamond;
		public long Diamond
		{
			get {return diamond;}
			set {SetProperty<ObscuredLong>(ref diamond, value, 4); NotifyPropertyChanged("Diamond");}
		}

		private int	gameDuration;
		public int GameDuration
		{
			get {return gameDuration;}
			set {SetProperty(ref gameDuration, value, 5); NotifyPropertyChanged("GameDuration");}
		}

		private int	restDuration;
		public int RestDuration
		{
			get {return restDuration;}
			set {SetProperty(ref restDuration, value, 6); NotifyPropertyChanged("RestDuration");}
		}

		private DateTime	lastRestStartTime;
		public DateTime LastRestStartTime
		{
			get {return lastRestStartTime;}
			set {SetProperty(ref lastRestStartTime, value, 7); NotifyPropertyChanged("LastRestStartTime");}
		}

		private TimeSpan	nightStartTime;
		public TimeSpan NightStartTime
		{
			get {return nightStartTime;}
			set {SetProperty(ref nightStartTime, value, 8); NotifyPropertyChanged("NightStartTime");}
		}

		private TimeSpan	nightEndTime;
		public TimeSpan NightEndTime
		{
			get {return nightEndTime;}
			set {SetProperty(ref nightEndTime, value, 9); NotifyPropertyChanged("NightEndTime");}
		}

		private PaymentStateMessage paymentState;

		public void Serialize(NetBuffer buffer) {
			// Ten fields use bits 1 through 512, which is more than a byte holds, so the mask is
			// sent as a short. Example: with Gold and NightEndTime set, the mask is 8 + 512 = 520,
			// written as one short followed by the long and then the TimeSpan.
			buffer.Write((short)dirtyFlags);
			if ((dirtyFlags & 1) != 0) {
				buffer.Write(UserID);
			}
			if ((dirtyFlags & 2) != 0) {
				buffer.Write(Username);
			}
			if ((dirtyFlags & 4) != 0) {
				buffer.Write(UserIcon);
			}
			if ((dirtyFlags & 8) != 0) {
				buffer.Write(Gold);
			}
			if ((dirtyFlags & 16) != 0) {
				buffer.Write(Diamond);
			}
			if ((dirtyFlags & 32) != 0) {
				buffer.Write(GameDuration);
			}
			if ((dirtyFlags & 64) != 0) {
				buffer.Write(RestDuration);
			}
			if ((dirtyFlags & 128) != 0) {
				buffer.Write(LastRestStartTime);
			}
			if ((dirtyFlags & 256) != 0) {
				buffer.Write(NightStartTime);
			}
			if ((dirtyFlags & 512) != 0) {
				buffer.Write(NightEndTime);
			}
			// The mask is cleared before the nested message is written, so PaymentState changes
			// travel under that message's own mask rather than this one.
			dirtyFlags = 0;
			buffer.WriteMessage(paymentState);
		}

		public void Deserialize(NetBuffer buffer) {
			var messageFlags = buffer.ReadInt16();
			if ((messageFlags & 1) != 0) {
				UserID = buffer.ReadString();
			}
			if ((messageFlags & 2) != 0) {
				Username = buffer.ReadString();
			}
			if ((messageFlags & 4) != 0) {
				UserIcon = buffer.ReadString();
			}
			if ((messageFlags & 8) != 0) {
				Gold = buffer.ReadInt64();
			}
			if ((messageFlags & 16) != 0) {
				Diamond = buffer.ReadInt64();
			}
			if ((messageFlags & 32) != 0) {
				GameDuration = buffer.ReadInt32();
			}
			if ((messageFlags & 64) != 0) {
				RestDuration = buffer.ReadInt32();
			}
			if ((messageFlags & 128) != 0) {
				LastRestStartTime = buffer.ReadDateTime();
			}
			if ((messageFlags & 256) != 0) {
				NightStartTime = buffer.ReadTimeSpan();
			}
			if ((messageFlags & 512) != 0) {
				NightEndTime = buffer.ReadTimeSpan();
			}
			// ReadMessage receives the instance created in the constructor or assigned through
			// PaymentState; this class never allocates a new one while reading.
			buffer.ReadMessage(paymentState);
		}

		public event Action<object, string> PropertyChanged;

		protected void NotifyPropertyChanged(string propertyName) {
			if (PropertyChanged != null)
				PropertyChanged(this, propertyName);
		}

		public PaymentStateMessage PaymentState
		{
			get {return paymentState;}
			// Assigning here raises no PropertyChanged and sets no bit in this message's mask.
			set {paymentState = value;}
		}

		public PlayerMessage() : base() {
			paymentState = new PaymentStateMessage();
		}
	}
}
