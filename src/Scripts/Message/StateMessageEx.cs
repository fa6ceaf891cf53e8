/*
 * Bundles ad item, daily mission, farm system, species and product states into one network
 * message. Each of the five live dictionaries has an underscore-prefixed twin, and Serialize
 * passes each pair together to the delta writer. Deserialize applies incoming data only to the
 * live dictionaries. Both methods must visit the five dictionaries in the same order, or the read
 * and write streams will not line up.
 */
using Lidgren.Network;
using System;
using System.Collections.Generic;

namespace Gravity.Farm
{
    [MessageCodeGeneration(true, true)]
    public class StateMessageEx : MarkableObject, IMessage, Gravity.DataBinding.INotifyPropertyChanged
    {
        private Dictionary<string, AdvertisementItemState> adItemStates;   
        private Dictionary<int, MissionMessage> dailyMissions;
        private Dictionary<int, FarmSystemState> farmStates;
        private Dictionary<int, SpeciesState> speciesStates;
        private Dictionary<string, SpeciesProductState> productStates;

        /// <summary>
        /// The twins are passed to WriteMessageDictionaryDelta next to their live dictionaries. The
        /// constructor fills them and they have no accessors, so only Serialize uses them.
        /// </summary>
        private Dictionary<string, AdvertisementItemState> _adItemStates;
        private Dictionary<int, MissionMessage> _dailyMissions;
        private Dictionary<int, FarmSystemState> _farmStates;
        private Dictionary<int, SpeciesState> _speciesStates;
        private Dictionary<string, SpeciesProductState> _productStates;

        /// <summary>
        /// The setters replace a live dictionary without touching its twin. Deserialize fills
        /// whichever dictionary is current, so a replacement is the one later reads update.
        /// </summary>
        public Dictionary<string, AdvertisementItemState> AdItemStates
        {
            get { return this.adItemStates; }
            set { this.adItemStates = value; }
        }

        public Dictionary<int, MissionMessage> DailyMissions
        {
            get { return this.dailyMissions; }
            set { this.dailyMissions = value; }
        }

        public Dictionary<int, FarmSystemState> FarmStates
        {
            get { return this.farmStates; }
            set { this.farmStates = value; }
        }

        public Dictionary<int, SpeciesState> SpeciesStates
        {
            get { return this.speciesStates; }
            set { this.speciesStates = value; }
        }

        public Dictionary<string, SpeciesProductState> ProductStates
        {
            get { return this.productStates; }
            set { this.productStates = value; }
        }

        /// <summary>
        /// Every dictionary starts empty, so a fresh message never hands a null field to Serialize
        /// or Deserialize.
        /// </summary>
        public StateMessageEx()
        {
            this.adItemStates = new Dictionary<string, AdvertisementItemState>();
            this.dailyMissions = new Dictionary<int, MissionMessage>();
            this.farmStates = new Dictionary<int, FarmSystemState>();
            this.speciesStates = new Dictionary<int, SpeciesState>();
            this.productStates = new Dictionary<string, SpeciesProductState>();

            this._adItemStates = new Dictionary<string, AdvertisementItemState>();
            this._dailyMissions = new Dictionary<int, MissionMessage>();
            this._farmStates = new Dictionary<int, FarmSystemState>();
            this._speciesStates = new Dictionary<int, SpeciesState>();
            this._productStates = new Dictionary<string, SpeciesProductState>();
        }

        public void Serialize(NetBuffer buffer)
        {
            // dirtyFlags is inherited from MarkableObject and is set to zero at the start of every
            // write.
            this.dirtyFlags = 0;

            // This order sets the wire layout: ad items, daily missions, farm systems, species,
            // then products. Adding or moving a dictionary means changing Deserialize the same
            // way.
            buffer.WriteMessageDictionaryDelta<string, AdvertisementItemState>(this.adItemStates, this._adItemStates);
            buffer.WriteMessageDictionaryDelta<int, MissionMessage>(this.dailyMissions, this._dailyMissions);
            buffer.WriteMessageDictionaryDelta<int, FarmSystemState>(this.farmStates, this._farmStates);
            buffer.WriteMessageDictionaryDelta<int, SpeciesState>(this.speciesStates, this._speciesStates);
            buffer.WriteMessageDictionaryDelta<string, SpeciesProductState>(this.productStates, this._productStates);
        }

        public void Deserialize(NetBuffer buffer)
        {
            // Reads in exactly the order Serialize wrote; a mismatch here would misread every
            // dictionary after it.
            buffer.ReadMessageDictionaryDelta<string, AdvertisementItemState>(this.adItemStates);
            buffer.ReadMessageDictionaryDelta<int, MissionMessage>(this.dailyMissions);
            buffer.ReadMessageDictionaryDelta<int, FarmSystemState>(this.farmStates);
            buffer.ReadMessageDictionaryDelta<int, SpeciesState>(this.speciesStates);
            buffer.ReadMessageDictionaryDelta<string, SpeciesProductState>(this.productStates);
        }

        public event Action<object, string> PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber that leaves between the null
            // check and the call cannot cause a null invocation.
            Action<object, string> handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }
    }
}
