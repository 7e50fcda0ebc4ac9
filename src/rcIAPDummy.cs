/*
 * Completes every store call synchronously with no store behind it: Init builds one product per
 * ID, all with the same fixed price string, and reports success at once, and StartPurchase reports
 * success for the given ID before returning true.
 */
using System.Collections.Generic;

public class rcIAPDummy : rcIAPBase
{
    protected string productPurchasingID = string.Empty;

    private List<string> _productIDs;

    public override void Init(List<string> productIDs, List<bool> isConsumable)
    {
        _productIDs = productIDs;
        receiveProductList();
    }

    public override bool StartPurchase(string productID, int quantity)
    {
        bool startPurchaseSuccessful = true;
        
        // purchasing is never set here, so a second StartPurchase is never refused, and
        // OnPurchaseSuccessful leaves it false.
        productPurchasingID = productID;
        purchaseSuccessful();

        return startPurchaseSuccessful;
    }

    public override void StartRestorePurchases()
    {
    }

    protected void receiveProductList()
    {
        // Clearing first keeps a repeated Init from duplicating entries.
        productList.Clear();
        foreach (string s in _productIDs)
        {
            rcIAPProduct prod = new rcIAPProduct();
            prod.productID = s;
            prod.formattedPrice = "£1.50";
            productList.Add(prod);
        }
        OnInitSuccessful();
    }

    protected void receiveProductListFailed(string error)
    {
        productList.Clear();
        OnInitFailed(error);
    }

    protected void purchaseSuccessful()
    {
        rcLogger.Log("purchaseSuccessful. product=" + productPurchasingID);
        OnPurchaseSuccessful(productPurchasingID);
    }

    /// <summary>
    /// Reports failure under the ID stored by the most recent StartPurchase.
    /// </summary>
    protected void purchaseFailed(string error)
    {
        rcLogger.LogWarning("Purchase failed: productPurchasingID=" + productPurchasingID + ". error=" + error);
        OnPurchaseFailed(productPurchasingID, error);
    }

    protected void purchaseCancelled(string error)
    {
        rcLogger.LogWarning("Purchase cancelled: productPurchasingID=" + productPurchasingID + ". error=" + error);
        OnPurchaseCancelled(productPurchasingID, error);
    }
}
