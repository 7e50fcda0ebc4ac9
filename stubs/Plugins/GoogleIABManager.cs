// Stand-in for Prime31's Google in-app billing plugin manager (GoogleIABManager): the billing events, raised on a later frame.
using System;
using System.Collections.Generic;

public class GoogleIABManager : Prime31.AbstractManager
{
	public static event Action billingSupportedEvent;
	/// <summary>
	/// Nothing here raises billingNotSupportedEvent, queryInventoryFailedEvent or
	/// purchaseCompleteAwaitingVerificationEvent, unlike the plugin, where native billing results
	/// raise them.
	/// </summary>
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;

	internal static void Reset() { billingSupportedEvent = null; billingNotSupportedEvent = null; queryInventorySucceededEvent = null; queryInventoryFailedEvent = null; purchaseCompleteAwaitingVerificationEvent = null; purchaseSucceededEvent = null; purchaseFailedEvent = null; }
	internal static void onBillingSupported() { PluginCallbacks.Later(() => billingSupportedEvent?.Invoke()); }
	internal static void onQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { PluginCallbacks.Later(() => queryInventorySucceededEvent?.Invoke(purchases, skus)); }
	internal static void onPurchaseSucceeded(GooglePurchase purchase) { PluginCallbacks.Later(() => purchaseSucceededEvent?.Invoke(purchase)); }
	internal static void onPurchaseFailed(string error) { PluginCallbacks.Later(() => purchaseFailedEvent?.Invoke(error)); }
}
