/*
 * Carries one character item's ID and its new-item flag as a delta message. A one-byte mask tells
 * which of the two fields follow, and Serialize clears the mask after writing. Deserialize applies
 * the flagged values through the setters, so PropertyChanged listeners hear about them.
 */
using System;
using Gravity.DataBinding;
using Lidgren.Network;

namespace Gravity.Farm
{
	[MessageCodeGeneration(true, true)]
	public class CharacterItem : MarkableObject, IMessage, INotifyPropertyChanged
	{
		private string	itemID;
		public string ItemID
		{
			get {return itemID;}
			set {SetProperty(ref itemID, value, 0); NotifyPropertyChanged("ItemID");}
		}

		private bool	isNewFlag;
		public bool IsNewFlag
		{
			get {return isNewFlag;}
			set {SetProperty(ref isNewFlag, value, 1); NotifyPropertyChanged("IsNewFlag");}
		}

		public void Serialize(NetBuffer buffer) {
			buffer.Write((byte)dirtyFlags);
			if ((dirtyFlags & 1) != 0) {
				buffer.Write(ItemID);
			}
			if ((dirtyFlags & 2) != 0) {
				// IsNewFlag is written as a boolean only under bit 2. A false sent this way
				// differs from an absent value, because when the bit is clear Deserialize leaves
				// the current value untouched.
				buffer.Write(IsNewFlag);
			}
			dirtyFlags = 0;
		}

		public void Deserialize(NetBuffer buffer) {
			var messageFlags = buffer.ReadByte();
			if ((messageFlags & 1) != 0) {
				ItemID = buffer.ReadString();
			}
			if ((messageFlags & 2) != 0) {
				IsNewFlag = buffer.ReadBoolean();
			}
		}

		public event Action<object, string> PropertyChanged;

		protected void NotifyPropertyChanged(string propertyName) {
			if (PropertyChanged != null)
				PropertyChanged(this, propertyName);
		}
	}
}
