using System;
using System.Collections.Generic;
using System.Linq;

namespace Gravity.Farm
{
    public class ServerServiceWrapper : IServerService
    {
        private IServerService serverService;

        private Queue<Action> readQueue;           // For ServerManager Reading messages
        private Queue<Action> writeQueue;          // For Scene writing messages

        private static readonly ILogger logger = new UnityLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public ServerServiceWrapper(IServerService serverService)
        {
            this.serverService = serverService;
            this.writeQueue = new Queue<Action>();
            this.readQueue = new Queue<Action>();
        }

        /// <summary>
        /// For Writer, to write messages to write that would sent in next update
        /// </summary>
        /// <param name="action"></param>
        public void SendMessage(Action action)
        {
            writeQueue.Enqueue(action);
        }

        /// <summary>
        /// Get the readQueue to send to server the outgoing messages
        /// </summary>
        /// <returns><see cref="readQueue"/></returns>
        public Queue<Action> GetQueue()
        {
            Utility.Swap(ref writeQueue, ref readQueue);
            return readQueue;
        }

        public void CreateAccount(string username, string password)
        {
            SendMessage(() =>
            {
                serverService.CreateAccount(username, password);
            });
        }

        public void Login(string username, string password)
        {
            SendMessage(() =>
            {
                serverService.Login(username, password);
            });
        }

        public void Logout()
        {
            SendMessage(() =>
            {
                serverService.Logout();
            });
        }

		/// <summary>
		/// Set username for player
		/// </summary>
		/// <param name="username"> is new username </param>
        public void SetUsername(string username)
        {
            SendMessage(() =>
            {
                serverService.SetUsername(username);
            });
        }

		/// <summary>
		/// Set icon for player
		/// </summary>
		/// <param name="icon"> is new icon</param>
        public void SetUserIcon(string icon)
        {
            SendMessage(() =>
            {
                serverService.SetUserIcon(icon);
            });
        }

		/// <summary>
		/// Request player data
		/// </summary>
        public void GetPlayerData()
        {
            SendMessage(() =>
            {
                serverService.GetPlayerData();
            });
        }

		/// <summary>
		/// Request inventory data
		/// </summary>
        public void GetInventoryData()
        {
            SendMessage(() =>
            {
                serverService.GetInventoryData();
            });
        }

		/// <summary>
		/// Request state data
		/// </summary>
        public void GetStateData()
        {
            SendMessage(() =>
            {
                serverService.GetStateData();
            });
        }

        /// <summary>
        /// Buy item by item ID from shop
        /// </summary>
        /// <param name="id"> item ID want to buy</param>
        public void BuyShopItem(string id)
        {
            SendMessage(() =>
            {
                serverService.BuyShopItem(id);
            });
        }

        public void BuyItem(ItemType itemType, string itemID, bool isViewAds)
        {
            SendMessage(() =>
            {
                serverService.BuyItem(itemType, itemID, isViewAds);
            });

        }
		/// <summary>
		/// Request count down for view ad
		/// </summary>
        public void GetViewAdCountDown()
        {
            SendMessage(() =>
            {
                serverService.GetViewAdCountDown();
            });
        }

		/// <summary>
		/// Send view ad cmd
		/// </summary>
		/// <param name="category"> is category of ad</param>
        public void ViewAd(AdCategory category)
        {
            SendMessage(() =>
            {
                serverService.ViewAd(category);
            });
        }

		/// <summary>
		/// Set tutorial state
		/// </summary>
		/// <param name="stateCount"> is state index</param>
        public void SetTutorialState(int stateCount)
        {
            SendMessage(() =>
            {
                serverService.SetTutorialState(stateCount);
            });
        }

		/// <summary>
		/// Request Tutorial State
		/// </summary>
        public void GetTutorialState()
        {
            SendMessage(() =>
            {
                serverService.GetTutorialState();
            });
        }

		/// <summary>
		/// Set Tutorial Completed Flag
		/// </summary>
		/// <param name="flag"> is tutorial flag</param>
        public void SetTutorialFlag(uint flag)
        {
            SendMessage(() =>
            {
                serverService.SetTutorialFlag(flag);
            });
        }

		/// <summary>
		/// Request Tutorial Completed Flag
		/// </summary>
        public void GetTutorialFlag() 
        {
            SendMessage(() =>
            {
                serverService.GetTutorialFlag();
            });
        }

        /// <summary>
        /// 完成某个物品的当前动作
        /// </summary>
        /// <param name="species">Species.</param>
        public void CompleteCurrentAction(int species)
        {
            SendMessage(() =>
            {
                serverService.CompleteCurrentAction(species);
            });
            
        }

        /// <summary>
        /// 选择物品类型
        /// </summary>
        /// <param name="species">Species.</param>
        /// <param name="speciesType">Species type.</param>
        public void ChooseSpeciesType(int species, SpeciesType speciesType)
        {
            SendMessage(() =>
            {
                serverService.ChooseSpeciesType(species, speciesType);
            });
        }

        /// <summary>
        /// 出售某产品
        /// </summary>
        /// <param name="message">id:商品id, count:出售该商品数量.<see cref="FarmSellMessage"/></param>
        public void SellProduct(FarmSellMessage message)
        {
            SendMessage(() =>
            {
                serverService.SellProduct(message);
            });
        }

        /// <summary>
        /// 花钱解锁农场
        /// </summary>
        /// <param name="farmType">Farm type.</param>
        public void UnlockFarm(FarmSystemType farmType)
        {
            SendMessage(() =>
            {
                serverService.UnlockFarm(farmType);
            });
        }

        /// <summary>
        /// 花钱解锁农场空位
        /// </summary>
        /// <param name="farmType">Farm type.</param>
        public void UnlockSpecies(FarmSystemType farmType)
        {
            SendMessage(() =>
            {
                serverService.UnlockSpecies(farmType);
            });
        }

        /// <summary>
        /// 丢弃某一物种的宠物。丢弃后可再次放入宠物。
        /// </summary>
        /// <param name="species">Species.</param>
        public void SellSpecies(int species)
        {
            SendMessage(() =>
            {
                serverService.SellSpecies(species);
            });
        }

        /// <summary>
        /// 设置皮肤
        /// </summary>
        /// <param name="farmType">Farm type.</param>
        /// <param name="skinID">Skin I.</param>
        public void SetSkin(FarmSystemType farmType, string skinID)
        {
            SendMessage(() =>
            {
                serverService.SetSkin(farmType, skinID);
            });
        }

        /// <summary>
        /// 进入休息状态
        /// </summary>
        public void EnterRest()
        {
            SendMessage(() =>
            {
                serverService.EnterRest();
            });
        }

        /// <summary>
        /// 结束休息状态
        /// </summary>
        public void EndRest()
        {
            SendMessage(() =>
            {
                serverService.EndRest();
            });
        }

        /// <summary>
        /// 花视频解锁一次免费的物种
        /// </summary>
        /// <param name="farmType">Farm type.</param>
        public void UnlockSpeciesByVideo(FarmSystemType farmType)
        {
            SendMessage(() =>
            {
                serverService.UnlockSpeciesByVideo(farmType);
            });
        }

        /// <summary>
        /// 货币翻倍
        /// </summary>
        /// <param name="speciesType">Species type.</param>
        public void DoubleHarvest(SpeciesType speciesType)
        {
            SendMessage(() =>
            {
                serverService.DoubleHarvest(speciesType);
            });
        }
    }
}
