// Stand-in for Unity IAP (UnityEngine.Purchasing): the products the store lists.
// A product has a receipt only when a test marked it owned (UnityPurchasing.MarkOwned).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata = new ProductMetadata();
        public bool availableToPurchase = true;
        public string transactionID;

        public bool hasReceipt { get { return UnityPurchasing.owned.Contains(definition.id); } }
        public string receipt { get { return hasReceipt ? "owned (marked by a test)" : null; } }
    }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public string localizedPriceString = "";
        public string localizedDescription = "";
        public string isoCurrencyCode = "";
        public decimal localizedPrice;
    }

    public class ProductCollection
    {
        internal List<Product> list;

        public Product WithID(string id)
        {
            return list.Find(p => p.definition.id == id);
        }
    }
}
