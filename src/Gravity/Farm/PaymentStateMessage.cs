/*
 * Wraps a single PackageCategoryFlag value as a delta message; PlayerMessage holds one as its
 * nested payment state.
 */
using System;
using Gravity.DataBinding;
using Lidgren.Network;

namespace Gravity.Farm
{
	[MessageCodeGeneration(true, true)]
	public class PaymentStateMessage : MarkableObject, IMessage, INotifyPropertyChanged
	{
		private PackageCategoryFlag	packageFlag;
		public PackageCategoryFlag PackageFlag
		{
			get {return packageFlag;}
			set {SetProperty(ref packageFlag, value, 0); NotifyPropertyChanged("PackageFlag");}
		}

		public void Serialize(NetBuffer buffer) {
			buffer.Write((byte)dirtyFlags);
			if ((dirtyFlags & 1) != 0) {
				// The enum travels as a 32-bit integer, so Deserialize casts the ReadInt32 result
				// back. A number with no named member is kept as that raw value.
				buffer.Write((int)PackageFlag);
			}
			dirtyFlags = 0;
		}

		public void Deserialize(NetBuffer buffer) {
			var messageFlags = buffer.ReadByte();
			if ((messageFlags & 1) != 0) {
				PackageFlag = (PackageCategoryFlag)buffer.ReadInt32();
			}
		}

		public event Action<object, string> PropertyChanged;

		protected void NotifyPropertyChanged(string propertyName) {
			if (PropertyChanged != null)
				PropertyChanged(this, propertyName);
		}
	}
}
