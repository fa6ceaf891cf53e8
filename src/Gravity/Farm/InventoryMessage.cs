/*
 * Sends the skin inventory as a dictionary delta. Serialize clears the dirty mask and hands the
 * live SkinItems dictionary, together with the private plain dictionary, to
 * WriteMessageDictionaryDelta. Deserialize merges incoming entries into the existing SkinItems
 * instance.
 */
using System;
using System.Collections.Generic;
using Gravity.DataBinding;
using Lidgren.Network;

namespace Gravity.Farm
{
	[MessageCodeGeneration(true, true)]
	public class InventoryMessage : MarkableObject, IMessage, INotifyPropertyChanged
	{
		private ObservableDictionary<string, SkinState> skinItems;
		public ObservableDictionary<string, SkinState> SkinItems
		{
			get {return skinItems;}
			// Replacing the dictionary here does not mark a dirty bit or raise PropertyChanged,
			// and it leaves _skinItems as it was.
			set {skinItems = value;}
		}
		private Dictionary<string, SkinState> _skinItems;

		public void Serialize(NetBuffer buffer) {
			dirtyFlags = 0;
			buffer.WriteMessageDictionaryDelta(skinItems, _skinItems);
		}

		public void Deserialize(NetBuffer buffer) {
			buffer.ReadMessageDictionaryDelta(skinItems);
		}

		public event Action<object, string> PropertyChanged;

		protected void NotifyPropertyChanged(string propertyName) {
			if (PropertyChanged != null)
				PropertyChanged(this, propertyName);
		}

		public InventoryMessage() : base() {
			skinItems = new ObservableDictionary<string, SkinState>();
			_skinItems = new Dictionary<string, SkinState>();
		}
	}
}
