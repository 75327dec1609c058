// Stand-in for Unity IAP (UnityEngine.Purchasing): setting up the store.
// The store initialises at once and lists the configured products, none with a receipt.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        internal static List<string> owned = new List<string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            listener.OnInitialized(new StoreController { listener = listener, products = new ProductCollection { list = builder.products } }, new ExtensionProvider());
        }

        // For tests only: nothing else marks a product owned (gives it a receipt), or takes it back.
        public static void MarkOwned(string productId, bool isOwned)
        {
            owned.Remove(productId);
            if (isOwned) { owned.Add(productId); }
        }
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
        internal List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public void AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id, type = type } });
        }
    }

    // store-specific product ids: { id, store name }
    public class IDs : Dictionary<string, string>
    {
    }
}
