// Stands in for the platform bridge Gravity.Platform.ServiceProviderManager (store, billing, exit
// dialog). No payment service is reachable here: every purchase answers PurchaseFailed on the
// next frame, and nothing is restored. Prices come from the registered product data. The platform
// has no exit dialog of its own, so ExitGame asks the game to show its one.
using System;
using System.Collections.Generic;
using System.Globalization;
using Gravity.Platform.IAP;

namespace Gravity.Platform
{
    public class ServiceProviderManager
    {
        /// <summary>The store's products, read from the game's product rows (fields productID and defaultPrice).</summary>
        public class ProductCollection
        {
            internal readonly Dictionary<string, decimal> prices = new Dictionary<string, decimal>();

            public void AddProductData(object product)
            {
                var type = product.GetType();
                var id = type.GetField("productID").GetValue(product) as string;
                var price = type.GetField("defaultPrice").GetValue(product);
                prices[id] = Convert.ToDecimal(price, CultureInfo.InvariantCulture);
            }
        }

        public static ServiceProviderManager Instance { get { return Nested.instance; } }

        public ProductCollection Products { get; private set; }

        public event Action<PurchaseArgs> PurchaseSucceeded;
        public event Action<PurchaseArgs, string> PurchaseFailed;
        public event Action<PurchaseArgs> RestoreProductItem;
        public event Action<bool> OnGameExitComplete;
        public event Action OnShowGameExitComplete;

        ServiceProviderManager()
        {
            Products = new ProductCollection();
        }

        /// <summary>No store connection to open: there is no payment service.</summary>
        public void Init()
        {
        }

        public void Purchase(PurchaseArgs args)
        {
            PlatformCallbacks.Post(() =>
            {
                if (PurchaseFailed != null)
                {
                    PurchaseFailed(args, "Payment service unavailable");
                }
            });
        }

        /// <summary>The product's default price in yuan, e.g. "¥6.00"; empty for an unknown product.</summary>
        public string GetLocalizedPriceString(string productID)
        {
            decimal price;
            if (productID == null || !Products.prices.TryGetValue(productID, out price))
            {
                return "";
            }
            return "¥" + price.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public void ExitGame()
        {
            if (OnShowGameExitComplete != null)
            {
                OnShowGameExitComplete();
            }
        }

        class Nested
        {
            static Nested() { }
            internal static readonly ServiceProviderManager instance = new ServiceProviderManager();
        }
    }
}
