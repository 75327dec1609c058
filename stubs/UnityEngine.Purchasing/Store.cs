// Stand-in for Unity IAP (UnityEngine.Purchasing): the store controller and its listener.
// Every purchase fails as unpaid; no purchase ever reaches ProcessPurchase.
using System;

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    class StoreController : IStoreController
    {
        public IStoreListener listener;
        public ProductCollection products { get; set; }

        public void InitiatePurchase(Product product)
        {
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }

    // no store-specific extensions here
    class ExtensionProvider : IExtensionProvider
    {
        public T GetExtension<T>()
        {
            // Every extension comes back as null in this stub, so GetExtension<IAppleExtensions>()
            // is null, whereas Unity IAP gives the Apple extension when running on Apple stores.
            return default(T);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseFailureReason { PaymentDeclined }

    public enum PurchaseProcessingResult { Complete }

    public enum InitializationFailureReason { }
}
