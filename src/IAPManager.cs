/*
 * Wraps Unity IAP for three consumable gold packs. Constructing it registers the products and
 * starts initialization. Unity IAP later calls OnInitialized, which stores the controller and
 * extensions. Purchase records a success callback and starts a purchase. When the store reports a
 * purchase, ProcessPurchase passes the product id to that callback and marks the purchase
 * complete. Initialize must run before Instance returns anything but null.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;

public class IAPManager : IStoreListener
{
    public const string GoldPack1 = "com.telnotix.zbr.iap1goldpack1";
    public const string GoldPack2 = "com.telnotix.zbr.iap2goldpack2";
    public const string GoldPack3 = "com.telnotix.zbr.iap3goldpack3";

    private IStoreController controller;
    private IExtensionProvider extensions;

    private Action<string> onPurchaseSuccess;

    private static IAPManager instance;

    public IAPManager()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(GoldPack1, ProductType.Consumable);
        builder.AddProduct(GoldPack2, ProductType.Consumable);
        builder.AddProduct(GoldPack3, ProductType.Consumable);
        // Initialization is asynchronous; controller stays null until OnInitialized arrives.
        UnityPurchasing.Initialize(this, builder);
    }

    public static void Initialize()
    {
        instance = new IAPManager();
    }

    public static IAPManager Instance
    {
        get
        {
            return instance;
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
    }
    
    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        bool validPurchase = true;
        if (validPurchase)
        {
            if(onPurchaseSuccess != null)
            {
                // Only the callback from the latest Purchase call is stored, so a purchase
                // reported later gets whichever callback was set last.
                onPurchaseSuccess(e.purchasedProduct.definition.id);
            }
        }
        // Complete tells the store the consumable is delivered and need not be reported again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
    }

    public void Purchase(string productId, Action<string> onPurchaseSuccess = null)
    {
        // Replaces any earlier callback; passing none clears it.
        this.onPurchaseSuccess = onPurchaseSuccess;
        // Needs OnInitialized to have run first, since controller is only assigned there.
        controller.InitiatePurchase(productId);
    }
}
