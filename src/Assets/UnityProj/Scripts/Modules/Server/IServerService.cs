/*
 * Declares the game server's requests for accounts, player data, inventory, shop, ads, tutorial
 * and farms; the callers shown reach it as ClientService.Instance.ServerService, and since every
 * method returns void, a result only comes back as an event.
 */
namespace Gravity.Farm
{
    /// <summary>
    /// The game server's requests; each answers through ClientService's reply and push events.
    /// </summary>
    public interface IServerService
    {
        void CreateAccount(string username, string password);
        void Login(string username, string password);
        void Logout();
        void SetUsername(string username);
        void SetUserIcon(string icon);
        void GetPlayerData();
        void GetInventoryData();
        void GetStateData();
        void BuyShopItem(string id);
        void BuyItem(ItemType itemType, string itemID, bool isViewAds);
        void GetViewAdCountDown();
        /// <summary>
        /// AdvertisementViewModel.PlayAd forwards its category here unchanged.
        /// </summary>
        void ViewAd(AdCategory category);
        void SetTutorialState(int stateCount);
        void GetTutorialState();
        void SetTutorialFlag(uint flag);
        void GetTutorialFlag();
        /// <summary>
        /// CompleteCurrentAction, ChooseSpeciesType and SellSpecies pick the species by an int,
        /// while DoubleHarvest names a SpeciesType instead.
        /// </summary>
        void CompleteCurrentAction(int species);
        void ChooseSpeciesType(int species, SpeciesType speciesType);
        void SellProduct(FarmSellMessage message);
        void UnlockFarm(FarmSystemType farmType);
        void UnlockSpecies(FarmSystemType farmType);
        void SellSpecies(int species);
        void SetSkin(FarmSystemType farmType, string skinID);
        void EnterRest();
        void EndRest();
        void UnlockSpeciesByVideo(FarmSystemType farmType);
        /// <summary>
        /// DoubleMessageViewModel calls this only after a finished reward video, passing the
        /// species mapped from its gain type.
        /// </summary>
        void DoubleHarvest(SpeciesType speciesType);
    }
}
