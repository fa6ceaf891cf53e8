/*
 * Holds an account's user ID, username and icon as a network message that sends only changed
 * fields. Setters record each change through SetProperty and raise PropertyChanged. Serialize
 * writes a one-byte flag mask, then the flagged strings, then clears the mask. Deserialize reads
 * the same layout back through the setters.
 */
using System;
using Gravity.DataBinding;
using Lidgren.Network;

namespace Gravity.Farm
{
	[MessageCodeGeneration(true, true)]
	public class AccountMessage : MarkableObject, IMessage, INotifyPropertyChanged
	{
		private string	userID;
		public string UserID
		{
			get {return userID;}
			// The third argument is the field's index: index 0 pairs with mask 1 in Serialize, and
			// 1 and 2 pair with 2 and 4. PropertyChanged fires on every set, even when the value
			// is unchanged.
			set {SetProperty(ref userID, value, 0); NotifyPropertyChanged("UserID");}
		}

		private string	username;
		public string Username
		{
			get {return username;}
			set {SetProperty(ref username, value, 1); NotifyPropertyChanged("Username");}
		}

		private string	icon;
		public string Icon
		{
			get {return icon;}
			set {SetProperty(ref icon, value, 2); NotifyPropertyChanged("Icon");}
		}

		public void Serialize(NetBuffer buffer) {
			// Casting to byte keeps eight flag bits, which is enough for these three. Example: if
			// only Username was set, the mask is 2 and only that string follows it.
			buffer.Write((byte)dirtyFlags);
			if ((dirtyFlags & 1) != 0) {
				buffer.Write(UserID);
			}
			if ((dirtyFlags & 2) != 0) {
				buffer.Write(Username);
			}
			if ((dirtyFlags & 4) != 0) {
				buffer.Write(Icon);
			}
			dirtyFlags = 0;
		}

		public void Deserialize(NetBuffer buffer) {
			var messageFlags = buffer.ReadByte();
			if ((messageFlags & 1) != 0) {
				UserID = buffer.ReadString();
			}
			if ((messageFlags & 2) != 0) {
				Username = buffer.ReadString();
			}
			if ((messageFlags & 4) != 0) {
				Icon = buffer.ReadString();
			}
		}

		public event Action<object, string> PropertyChanged;

		protected void NotifyPropertyChanged(string propertyName) {
			if (PropertyChanged != null)
				PropertyChanged(this, propertyName);
		}
	}
}
