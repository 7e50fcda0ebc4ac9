/*
 * Shared base for store back ends: subclasses implement Init, StartPurchase and
 * StartRestorePurchases, fill productList and report results through the protected On* helpers.
 * Those helpers update the initialised and purchasing flags and raise the matching public event
 * when a handler is attached. Purchase outcomes also send a "Snowflakes Purchase" analytics event
 * through rcKISSMetrics. Callers subscribe to the events, call Init, then use FindProduct and
 * StartPurchase, and learn results only through the events.
 */
using System.Collections.Generic;

/// Base class for all in-app purchasing
public abstract class rcIAPBase
{
    public delegate void InitSuccessfulCallback(List<rcIAPProduct> productList);
    public delegate void InitFailedCallback(string error);
    public delegate void PurchaseSuccessfulCallback(string productID);
    public delegate void PurchaseFailedCallback(string productID, string error);
    public delegate void PurchaseCancelledCallback(string productID, string error);

    public event InitSuccessfulCallback onInitSuccessful;
    public event InitFailedCallback onInitFailed;
    public event PurchaseSuccessfulCallback onPurchaseSuccessful;
    public event PurchaseFailedCallback onPurchaseFailed;
    public event PurchaseCancelledCallback onPurchaseCancelled;
    
    /// <summary>
    /// Filled by subclasses; this same list instance is handed to onInitSuccessful handlers, so any
    /// change they make to it shows up here too.
    /// </summary>
    protected List<rcIAPProduct> productList = new List<rcIAPProduct>();

    protected bool initialised = false;
    public bool Initialised { get { return initialised; } }

    protected bool purchasing = false;
    public bool Purchasing { get { return purchasing; } }

    public abstract void Init(List<string> productIDs, List<bool> isConsumable);

    public abstract bool StartPurchase(string productID, int quantity);

    public abstract void StartRestorePurchases();

    /// <summary>
    /// Linear search that returns the first product whose ID is exactly equal (ordinal string
    /// comparison), or null when nothing matches or the list is empty.
    /// </summary>
    public rcIAPProduct FindProduct(string productID)
    {
        rcLogger.Log("Looking for " + productID);
        rcIAPProduct found = null;
        foreach (rcIAPProduct prod in productList)
        {
            if (prod.productID == productID)
            {
                rcLogger.Log("Found Product");
                found = prod;
                break;
            }
        }
        return found;
    }

    /// <summary>
    /// initialised is set before the event fires, so handlers already see Initialised as true.
    /// </summary>
    protected void OnInitSuccessful()
    {
        initialised = true;
        if (onInitSuccessful != null)
        {
            onInitSuccessful(productList);
        }
    }

    protected void OnInitFailed(string error)
    {
        initialised = false;
        if (onInitFailed != null)
        {
            onInitFailed(error);
        }
    }

    /// <summary>
    /// The event is raised before purchasing is cleared, so handlers still see Purchasing as true;
    /// the failed and cancelled helpers keep the same order.
    /// </summary>
    protected void OnPurchaseSuccessful(string productID)
    {
        if (onPurchaseSuccessful != null)
        {
            onPurchaseSuccessful(productID);
        }
        rcKISSMetrics.SendEventWithParams("Snowflakes Purchase", "Succeeded", productID);
        purchasing = false;
    }

    protected void OnPurchaseFailed(string productID, string error)
    {
        if (onPurchaseFailed != null)
        {
            onPurchaseFailed(productID, error);
        }
        rcKISSMetrics.SendEventWithParams("Snowflakes Purchase", "Failed", productID);
        purchasing = false;
    }

    protected void OnPurchaseCancelled(string productID, string error)
    {
        if (onPurchaseCancelled != null)
        {
            onPurchaseCancelled(productID, error);
        }
        rcKISSMetrics.SendEventWithParams("Snowflakes Purchase", "User Cancelled", productID);
        purchasing = false;
    }
}
