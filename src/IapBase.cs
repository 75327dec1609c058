using UnityEngine;
using UnityEngine.Purchasing;


/// <summary>
/// Base store listener that registers the products and routes store callbacks; a derived class
/// supplies the payout and the waiting panel by overriding the virtual hooks.
/// </summary>
public class IapBase : MonoBehaviour, IStoreListener
{
    // Unity IAP objects 
    private static IStoreController iStoreController;          // The Unity Purchasing system
    private static IExtensionProvider iExtensionProvider;   // The store-specific Purchasing subsystems


    /// <summary>
    /// Subscription purchases are routed here. The base only logs, so a derived class must override
    /// this to grant the item.
    /// </summary>
    protected virtual void SuccessSubscription(string pid)  // used for Subscription:  NonConsumable that expires
    {
        Debug.Log("In your derive you must write the processing to actually pay-out for " + pid);
    }

    protected virtual void SuccessNONConsumable(string pid)
    {
        Debug.Log("In your derive you must write the processing to actually pay-out for " + pid);
    }

    protected virtual void SuccessCONSUMABLE(string pid)
    {
        Debug.Log("In your derive you must write the processing to actually give the " + pid);
    }

    /// <summary>
    /// Purchase calls this before every attempt, and each outcome later calls WaitHide, so an
    /// override must not block.
    /// </summary>
    protected virtual void WaitShow()
    {
        Debug.Log("In your derive you must display an 'iap waiting' panel");
    }

    protected virtual void WaitHide()
    {
        Debug.Log("In your derive you must hide the 'iap waiting' panel");
    }

    /// <summary>
    /// Hides the waiting panel first so the error message is not covered. The message goes to the
    /// shop GUI when it is open, otherwise to the start screen prompt.
    /// </summary>
    void FinalResultProblem(string problem)
    {
        Debug.Log(problem);
        WaitHide();

        if (InstanceFinder.Find<GUI_shop>().isInitialized && InstanceFinder.Find<GUI_shop>().guiActive)
        { InstanceFinder.Find<GUI_shop>().InitShowMessage("InAppPurchase ERROR", problem); }
        else
        { InstanceFinder.Find<startManager>().AddMessagePrompt(problem, false); }
    }


    void Start()
    {

    }

    /// <summary>
    /// Returns, for each product id, whether that product has a receipt.
    /// </summary>
    public bool[] GetProductPurchaseState(string[] pidArray)
    {
        // Returns an array parallel to pidArray, or null before initialization.
        Debug.Log("GetProductPurchaseState ####################");
        if (IsInitialized())
        {
            bool[] resultArray = new bool[pidArray.Length];

            for (int i = 0; i < resultArray.Length; i++)
            {
                var product = iStoreController.products.WithID(pidArray[i]);

                // If the look up found a product for this device's store and that product is ready to be sold
                if (product != null && product.hasReceipt)
                {
                    resultArray[i] = true;
                }

                // An id with no product keeps its false entry and skips the logging below.
                if (product == null)
                {
                    continue;
                }


                Debug.Log("id: " + product.definition.id);

                Debug.Log("storeSpecificId: " + product.definition.storeSpecificId);

                Debug.Log("receipt: " + product.receipt);

                Debug.Log("hasReceipt: " + product.hasReceipt);

                Debug.Log("transactionID: " + product.transactionID);

                Debug.Log("________________________________");
            }

            return resultArray;
        }

        return null;

    }



    public string[] GetProductLocalizedPriceString(string[] pidArray)
    {
        if (IsInitialized())
        {
            // Every id must be one registered in InitializePurchasing, since the lookup result is
            // dereferenced without a check. The same holds for the other metadata getters below.
            string[] resultArray = new string[pidArray.Length];

            for (int i = 0; i < resultArray.Length; i++)
            {
                resultArray[i] = iStoreController.products.WithID(pidArray[i]).metadata.localizedPriceString;
            }

            return resultArray;
        }

        return null;

    }


    public string[] GetProductLocalizedDescription(string[] pidArray)
    {
        if (IsInitialized())
        {
            string[] resultArray = new string[pidArray.Length];

            for (int i = 0; i < resultArray.Length; i++)
            {
                resultArray[i] = iStoreController.products.WithID(pidArray[i]).metadata.localizedDescription;
            }

            return resultArray;
        }

        return null;

    }

    public string[] GetProductCurrencyCodes(string[] pidArray)
    {
        if (IsInitialized())
        {
            string[] resultArray = new string[pidArray.Length];

            for (int i = 0; i < resultArray.Length; i++)
            {
                resultArray[i] = iStoreController.products.WithID(pidArray[i]).metadata.isoCurrencyCode;
            }

            return resultArray;
        }

        return null;

    }

    public decimal[] GetProductLocalizedPrice(string[] pidArray)
    {

        if (IsInitialized())
        {
            decimal[] resultArray = new decimal[pidArray.Length];

            for (int i = 0; i < resultArray.Length; i++)
            {

                resultArray[i] = iStoreController.products.WithID(pidArray[i]).metadata.localizedPrice;
            }
            return resultArray;
        }
        return null;

    }


    public void InitializePurchasing()
    {
        // The prompt is shown on every call, even when initialization is skipped.
        InstanceFinder.Find<startManager>().AddMessagePrompt("Initialize iap ....", false);

        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // The store references are static and already set, so a second call ends here without
            // building again.
            Debug.LogError("Couldn't initialize purchasing as IsInitialized failed.");
            // ... we are done here. return.
            return;
        }


        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.

        builder.Add(ProductType.NonConsumable, "vip_android");
        // Each id is registered as NonConsumable with its GooglePlay id equal to the general id,
        // so every one of these purchases routes to SuccessNONConsumable.
        builder.Add(ProductType.NonConsumable, "vip_25_android");
        builder.Add(ProductType.NonConsumable, "vip_35_android");
        builder.Add(ProductType.NonConsumable, "vip_45_android");

        builder.Add(ProductType.NonConsumable, "upgrade_1_atrium_android");
        builder.Add(ProductType.NonConsumable, "upgrade_1_purgatory_android");
        builder.Add(ProductType.NonConsumable, "upgrade_1_inferno_android");

        builder.Add(ProductType.NonConsumable, "upgrade_2_purgatory_android");
        builder.Add(ProductType.NonConsumable, "upgrade_2_inferno_android");

        builder.Add(ProductType.NonConsumable, "upgrade_3_inferno_android");



        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class'x instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return iStoreController != null && iExtensionProvider != null;
    }

    void tragicCommsFailuePIDS(string error)
    {
        Debug.Log("productListRequestFailedEvent: " + error);
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases fail, not initialized. Try later?");
            // Without the Apple extension there is nothing to call, so restoring must wait for
            // OnInitialized.
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("Since this is an Apple device, restoring purchases explicitly...");
            // Fetch the Apple store-specific subsystem.
            var apple = iExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
        }
    }



    //  
    // --- IStoreListener
    //

    public void Purchase(string code)
    {
        Debug.Log("IAP    Purchase " + code);
        // The panel is shown before the attempt, and every path must end in WaitHide. Success
        // paths call it in PurchaseSUCCESSFUL, and failure paths reach it through
        // FinalResultProblem.
        WaitShow();
        try
        { BuyProductID(code); }
        catch (System.Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
            FinalResultProblem("BuyProductID: FAIL\nException during purchase. " + e.ToString());
        }
    }

    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = iStoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product == null)
            {
                Debug.Log("BuyProductID: fail, not found: " + productId);
                FinalResultProblem("BuyProductID: FAIL\nnot found: " + productId);
            }
            else if (product.availableToPurchase == false)
            {
                Debug.Log("BuyProductID: fail, not available for purchase (on this platform?) " + productId);
                FinalResultProblem("BuyProductID: FAIL\nnot available for purchase: " + productId);
            }
            else
            {
                // ... buy the product. Expect a response either through ProcessPurchase 
                //   or OnPurchaseFailed asynchronously.
                Debug.Log("Purchasing product async, thanks Unity... " + product.definition.id);
                // The waiting panel stays up until the store answers through ProcessPurchase or
                // OnPurchaseFailed.
                iStoreController.InitiatePurchase(product);

            }
        }
        else
        {
            Debug.Log("BuyProductID fail, not initialized " + productId);
            FinalResultProblem("BuyProductID FAIL\nnot initialized: " + productId);
        }

    }

    /// <summary>
    /// This is the only place the store references are set. Until it runs, every getter returns
    /// null and purchases fail as not initialized.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        iStoreController = controller;
        iExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        var product = args.purchasedProduct;
        Debug.Log("calledback from store to ProcessPurchase! --> " + product.definition.id);
        // The payout runs synchronously before Complete is returned. Complete tells the store this
        // purchase is finished and need not be delivered again, so overrides must grant the item
        // before returning.
        PurchaseSUCCESSFUL(product);

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Is useful when saving purchased products to the cloud, and when that save is delayed.
        return PurchaseProcessingResult.Complete;

    }



    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        string pid = product.definition.id;
        Debug.Log("FAILED buying ... " + pid);
        Debug.Log("FAILED buying ... error is " + failureReason);
        FinalResultProblem("BuyProductID: FAIL\n" + pid + " error: " + failureReason.ToString());
        // A product purchase attempt did not succeed. Check failureReason for more detail.
    }


    void PurchaseSUCCESSFUL(Product pp)
    {
        Debug.Log("PurchaseSUCCESSFUL ....");

        // Routing is by the registered product type, and each branch hides the waiting panel after
        // the payout hook.
        if (pp.definition.type == ProductType.Consumable)
        {
            Debug.Log("actual PurchaseSUCCESSFUL, consumable, routing " + pp.definition.id);
            SuccessCONSUMABLE(pp.definition.id);

            WaitHide();
        }

        else if (pp.definition.type == ProductType.NonConsumable)
        {
            Debug.Log("actual PurchaseSUCCESSFUL, NONconsumable, routing " + pp.definition.id);

            SuccessNONConsumable(pp.definition.id);

            WaitHide();
        }

        else if (pp.definition.type == ProductType.Subscription)
        {
            Debug.Log("actual PurchaseSUCCESSFUL, Subscription, routing " + pp.definition.id);

            SuccessSubscription(pp.definition.id);

            WaitHide();
        }


        else
        {
            // Any other product type gets no payout and is reported as a failure, which also hides
            // the panel.
            Debug.Log("Disaster?  " + pp.definition.id);
            FinalResultProblem("BuyProductID: FAIL\n" + pp.definition.type.ToString() + " not found");
        }

    }
}


/// <summary>
/// Adds a product whose GooglePlay store id is the same string as its general id. No other store
/// gets an id mapping.
/// </summary>
public static class _extensions
{
    public static void Add(this ConfigurationBuilder cb, ProductType t, string code)
    {
        cb.AddProduct(code, t, new IDs()
            {
                {code, "GooglePlay"}
            }
        );

    }

}
