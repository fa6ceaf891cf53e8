/*
 * Sends the player's skin items, keyed by string, as a network message. Serialize writes them as a
 * delta against a second dictionary, and Deserialize reads incoming changes back into the live
 * one.
 */
using Lidgren.Network;
using System;
using System.Collections.Generic;

namespace Gravity.Farm
{
    [MessageCodeGeneration(true, true)]
    public class InventoryMessageEx : MarkableObject, IMessage, Gravity.DataBinding.INotifyPropertyChanged
    {
        private Dictionary<string, SkinState> skinItems;

        /// <summary>
        /// Second dictionary passed to the delta writer next to skinItems; only Serialize uses it,
        /// and Deserialize never touches it.
        /// </summary>
        private Dictionary<string, SkinState> _skinItems;

        public Dictionary<string, SkinState> SkinItems
        {
            get { return skinItems; }
            set { skinItems = value; }
        }

        public InventoryMessageEx()
        {
            skinItems = new Dictionary<string, SkinState>();

            _skinItems = new Dictionary<string, SkinState>();
        }

        public void Serialize(NetBuffer buffer)
        {
            dirtyFlags = 0;

            buffer.WriteMessageDictionaryDelta<string, SkinState>(skinItems, _skinItems);

        }

        public void Deserialize(NetBuffer buffer)
        {
            // Reads into the current dictionary, so whatever SkinItems was last set to receives
            // the update.
            buffer.ReadMessageDictionaryDelta<string, SkinState>(skinItems);

        }

        public event Action<object, string> PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            Action<object, string> handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }

    }
}
