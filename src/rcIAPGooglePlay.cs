/*
 * Drives purchasing through the GoogleIAB plugin, whose manager events are hooked to this object
 * in the constructor. Init stores the product IDs and a parallel list of consumable flags, then
 * starts the plugin. A billing-supported reply triggers an inventory query, and the inventory
 * reply builds productList from the store's SKU info, replays already owned purchases as successes
 * and then reports init success. StartPurchase allows one purchase at a time; the plugin's success
 * or failure event ends it, consuming consumable products and showing an alert.
 */
using System.Collections.Generic;

/// Class for handling in-app purchasing with GooglePlay.  This is the GoogleIAB interface in Prime31
public class rcIAPGooglePlay : rcIAPBase
{
    protected string productPurchasingID = string.Empty;

    private List<string> _productIDs = new List<string>();
    /// <summary>
    /// Matched to _productIDs by index, so it must be at least as long as that list.
    /// </summary>
    private List<bool> _isConsumable = new List<bool>();

    public rcIAPGooglePlay()
    {
        rcLogger.Log("rcIAPGooglePlay.  Setting up the callbacks");

        GoogleIABManager.billingSupportedEvent += receivedBillingSupported;
        GoogleIABManager.billingNotSupportedEvent += receivedBillingNotSupported;
        GoogleIABManager.queryInventorySucceededEvent += receivedInventory;
        GoogleIABManager.queryInventoryFailedEvent += receivedInventoryFailed;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseSuccessfulAwatingVerification;
        GoogleIABManager.purchaseSucceededEvent += purchaseSuccessful;
        GoogleIABManager.purchaseFailedEvent += purchaseFailed;
        GoogleIAB.enableLogging(false);

    }

    public override void Init(List<string> productIDs, List<bool> isConsumable)
    {
        _productIDs = productIDs;
        _isConsumable = isConsumable;

        GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
    }

    public override bool StartPurchase(string productID, int quantity)
    {
        bool startPurchaseSuccessful = true;
        // Refuses a new purchase while the flag from an earlier one is still set;
        // OnPurchaseSuccessful or OnPurchaseFailed clears it.
        if (startPurchaseSuccessful && purchasing)
        {
            rcLogger.LogWarning("Calling StartPurchase while another purchase is in progress");
            startPurchaseSuccessful = false;
        }
        if (startPurchaseSuccessful)
        {
            purchasing = true;
            productPurchasingID = productID;
            rcLogger.Log("Preparing to purchase product: " + productID);
            // Returns at once; the outcome arrives later through purchaseSuccessful or
            // purchaseFailed.
            GoogleIAB.purchaseProduct(productID);
        }
        return startPurchaseSuccessful;
    }

    public override void StartRestorePurchases()
    {
    }

    protected void receivedBillingSupported()
    {
        rcLogger.Log("receivedBillingSupported");
        // Only the IDs given to Init are queried.
        GoogleIAB.queryInventory(_productIDs.ToArray());
    }

    protected void receivedBillingNotSupported(string error)
    {
        rcLogger.LogError("receivedBillingNotSupported: " + error);
        OnInitFailed(error);
    }

    protected void receivedInventory(List<GooglePurchase> purchaseList, List<GoogleSkuInfo> skuInfoList)
    {
        rcLogger.Log("receivedInventory");
        rcLogger.Log("skuInfoList:");
        // Product list is built from the sku info
        foreach (GoogleSkuInfo skuInfo in skuInfoList)
        {
            rcIAPProduct prod = new rcIAPProduct();
            prod.productID = skuInfo.productId;
            prod.formattedPrice = skuInfo.price;
            rcLogger.Log("Found ANDROID IAP product = " + skuInfo.productId);
            productList.Add(prod);
        }
        // Owned purchases are reported before OnInitSuccessful, so their onPurchaseSuccessful
        // handlers can run while Initialised is still false; each report also clears purchasing.
        foreach (GooglePurchase purchase in purchaseList)
        {
            rcLogger.Log("Already purchased " + purchase.productId);
            // IDs not passed to Init give -1 and are never consumed. Example: IDs ["a","b"] with
            // flags [true,false]: "a" maps to index 0 and is consumed, while "b" maps to 1 and is
            // kept.
            int index = _productIDs.IndexOf(purchase.productId);
            if (index != -1 && _isConsumable[index])
            {
                rcLogger.Log("Consuming " + purchase.productId);
                GoogleIAB.consumeProduct(purchase.productId);
            }
            OnPurchaseSuccessful(purchase.productId);
        }
        OnInitSuccessful();
    }

    protected void receivedInventoryFailed(string error)
    {
        rcLogger.LogError("receivedInventoryFailed: " + error);
        OnInitFailed(error);
    }

    protected void purchaseSuccessfulAwatingVerification(string str1, string str2)
    {
        // Only logs; purchasing stays set until purchaseSuccessful or purchaseFailed runs.
        rcLogger.Log("purchaseSuccessfulAwatingVerification. str1=" + str1 + ". str2=" + str2);
    }

    protected void purchaseSuccessful(GooglePurchase purchase)
    {
        rcLogger.Log("purchaseSuccessful. purchase=" + purchase.productId);
        // A mismatch is only logged; the purchase still completes under the ID the store reported.
        if (purchase.productId != productPurchasingID)
        {
            rcLogger.LogError("purchaseSuccessful: ProductID doesn't match. productPurchasingID=" + productPurchasingID + ". purchase.productId=" + purchase.productId);
        }
        //Consume if needed
        EtceteraAndroid.showAlert(rcStringMgr.GetString("IAP_PURCHASE_SUCCESSFUL"), rcStringMgr.GetString("IAP_PURCHASE_SUCCESSFUL"), rcStringMgr.GetString("FE_BUTTON_OK"));
        int index = _productIDs.IndexOf(purchase.productId);
        if (index != -1 && _isConsumable[index])
        {
            rcLogger.Log("Consuming " + purchase.productId);
            GoogleIAB.consumeProduct(purchase.productId);
        }
        OnPurchaseSuccessful(purchase.productId);
    }

    protected void purchaseFailed(string error)
    {
        rcLogger.LogWarning("Purchase failed: productPurchasingID=" + productPurchasingID + ". error=" + error);
        // The plugin passes only an error, so the ID comes from the last StartPurchase; listeners
        // are notified before the alert is shown.
        OnPurchaseFailed(productPurchasingID, error);
        //Display error message
        EtceteraAndroid.showAlert(rcStringMgr.GetString("IAP_PURCHASE_FAILED"), error, rcStringMgr.GetString("FE_BUTTON_OK"));
    }
}
