using Lidgren.Network;

namespace Gravity.Farm
{
    /// <summary>
    /// The client's copy of the player, kept up to date from the server's player pushes.
    /// </summary>
    public class PlayerCharacter
    {
        public static PlayerCharacter Instance
        {
            get { return Nested.instance; }
        }

        public PlayerMessage PlayerMsg { get; private set; }

        public long Gold
        {
            get { return PlayerMsg != null ? PlayerMsg.Gold : 0; }
        }

        public void CreateInstance()
        {
            PlayerMsg = new PlayerMessage();
            ClientService.Instance.PushPlayerDataEvent -= OnPushPlayerData;
            ClientService.Instance.PushPlayerDataEvent += OnPushPlayerData;
        }

        public void ClearInstance()
        {
            ClientService.Instance.PushPlayerDataEvent -= OnPushPlayerData;
            PlayerMsg = null;
        }

        /// <summary>
        /// Sprite name of a currency's icon, e.g. Icon_Gold.
        /// </summary>
        public static string ConvertCurrenyTypeToIconName(CurrencyType currencyType)
        {
            return string.Format("Icon_{0}", currencyType);
        }

        private void OnPushPlayerData(NetBuffer buffer)
        {
            PlayerMsg.Deserialize(buffer);
        }

        private class Nested
        {
            static Nested() { }
            internal static readonly PlayerCharacter instance = new PlayerCharacter();
        }
    }
}
