/*
 * Bundles five keyed collections of game state into one message sent as dictionary deltas: ad
 * items, daily missions, farm systems, species and species products. Each observable dictionary
 * has a private plain Dictionary of the same types, which Serialize passes alongside it to
 * WriteMessageDictionaryDelta. Deserialize merges incoming data into the live dictionaries. No
 * flag mask is written, so every Serialize call emits all five sections.
 */
using System;
using System.Collections.Generic;
using Gravity.DataBinding;
using Lidgren.Network;

namespace Gravity.Farm
{
	[MessageCodeGeneration(true, true)]
	public class StateMessage : MarkableObject, IMessage, INotifyPropertyChanged
	{
		private ObservableDictionary<string, AdvertisementItemState> adItemStates;
		public ObservableDictionary<string, AdvertisementItemState> AdItemStates
		{
			get {return adItemStates;}
			set {adItemStates = value;}
		}
		private ObservableDictionary<int, MissionMessage> dailyMissions;
		public ObservableDictionary<int, MissionMessage> DailyMissions
		{
			get {return dailyMissions;}
			set {dailyMissions = value;}
		}
		private ObservableDictionary<int, FarmSystemState> farmStates;
		public ObservableDictionary<int, FarmSystemState> FarmStates
		{
			get {return farmStates;}
			set {farmStates = value;}
		}
		private ObservableDictionary<int, SpeciesState> speciesStates;
		public ObservableDictionary<int, SpeciesState> SpeciesStates
		{
			get {return speciesStates;}
			set {speciesStates = value;}
		}
		private ObservableDictionary<string, SpeciesProductState> productStates;
		public ObservableDictionary<string, SpeciesProductState> ProductStates
		{
			get {return productStates;}
			set {productStates = value;}
		}
		/// <summary>
		/// These five companions are created in the constructor and only ever passed to
		/// WriteMessageDictionaryDelta. Nothing here exposes them, and the property setters do not
		/// replace them.
		/// </summary>
		private Dictionary<string, AdvertisementItemState> _adItemStates;
		private Dictionary<int, MissionMessage> _dailyMissions;
		private Dictionary<int, FarmSystemState> _farmStates;
		private Dictionary<int, SpeciesState> _speciesStates;
		private Dictionary<string, SpeciesProductState> _productStates;

		public void Serialize(NetBuffer buffer) {
			dirtyFlags = 0;
			// Deserialize must read the five sections in this same order. Swapping two lines in
			// only one of the methods would feed one dictionary's data into another with a
			// different key or value type.
			buffer.WriteMessageDictionaryDelta(adItemStates, _adItemStates);
			buffer.WriteMessageDictionaryDelta(dailyMissions, _dailyMissions);
			buffer.WriteMessageDictionaryDelta(farmStates, _farmStates);
			buffer.WriteMessageDictionaryDelta(speciesStates, _speciesStates);
			buffer.WriteMessageDictionaryDelta(productStates, _productStates);
		}

		public void Deserialize(NetBuffer buffer) {
			buffer.ReadMessageDictionaryDelta(adItemStates);
			buffer.ReadMessageDictionaryDelta(dailyMissions);
			buffer.ReadMessageDictionaryDelta(farmStates);
			buffer.ReadMessageDictionaryDelta(speciesStates);
			buffer.ReadMessageDictionaryDelta(productStates);
		}

		public event Action<object, string> PropertyChanged;

		protected void NotifyPropertyChanged(string propertyName) {
			if (PropertyChanged != null)
				PropertyChanged(this, propertyName);
		}

		/// <summary>
		/// All ten dictionaries exist from construction, so Deserialize can merge into the
		/// observable ones at once and Serialize always has a companion to pass.
		/// </summary>
		public StateMessage() : base() {
			adItemStates = new ObservableDictionary<string, AdvertisementItemState>();
			dailyMissions = new ObservableDictionary<int, MissionMessage>();
			farmStates = new ObservableDictionary<int, FarmSystemState>();
			speciesStates = new ObservableDictionary<int, SpeciesState>();
			productStates = new ObservableDictionary<string, SpeciesProductState>();
			_adItemStates = new Dictionary<string, AdvertisementItemState>();
			_dailyMissions = new Dictionary<int, MissionMessage>();
			_farmStates = new Dictionary<int, FarmSystemState>();
			_speciesStates = new Dictionary<int, SpeciesState>();
			_productStates = new Dictionary<string, SpeciesProductState>();
		}
	}
}
