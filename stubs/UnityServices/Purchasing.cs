// Stand-in for Unity IAP: a store that lists the products it has a price for and answers every purchase unpaid, unless a test pays one.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        NonConsumable = 1
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    // Stand-in only (the store's side, set by tests alone): the catalogue's prices by product id, and the
    // one product id whose next purchase is paid.
    public static class StoreHost
    {
        public static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
        public static string paysOnce;
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; } = new ProductDefinition();
        public ProductMetadata metadata { get; } = new ProductMetadata();
    }

    public class ProductCollection
    {
        internal readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        public Product WithID(string id)
        {
            byId.TryGetValue(id, out Product p);
            return p;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule first)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ids.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        class Controller : IStoreController
        {
            public ProductCollection products { get; } = new ProductCollection();
            public IStoreListener listener;

            /// <summary>
            /// The answer comes within this call, and the value ProcessPurchase returns is ignored;
            /// in Unity IAP the store answers later, and a Pending result keeps the transaction
            /// open.
            /// </summary>
            public void InitiatePurchase(string productId)
            {
                Product p = products.WithID(productId);
                if (p != null && StoreHost.paysOnce == productId)
                {
                    StoreHost.paysOnce = null;
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
                }
                else
                {
                    listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined);
                }
            }
        }

        // Products the store has no price for are not offered; the answer comes at once.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Controller c = new Controller { listener = listener };
            foreach (string id in builder.ids)
            {
                if (StoreHost.prices.TryGetValue(id, out string price))
                {
                    Product p = new Product();
                    p.definition.id = id;
                    p.metadata.localizedPriceString = price;
                    c.products.byId[id] = p;
                }
            }
            listener.OnInitialized(c);
        }
    }
}
