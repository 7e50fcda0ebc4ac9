// Stand-in for Prime31's Google in-app billing plugin (GoogleIAB): purchases go unpaid unless a test approves one.
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
	// every product is offered at this price
	const string Price = "$0.99";
	static readonly List<GooglePurchase> inventory = new List<GooglePurchase>();
	static bool nextPurchaseApproved;
	static bool logging;

	public static void enableLogging(bool enable)
	{
		logging = enable;
	}

	public static void init(string publicKey)
	{
		Log("init");
		GoogleIABManager.onBillingSupported();
	}

	public static void queryInventory(string[] skus)
	{
		Log("queryInventory: " + string.Join(", ", skus));
		List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
			skuInfos.Add(new GoogleSkuInfo { productId = sku, price = Price });
		GoogleIABManager.onQueryInventorySucceeded(new List<GooglePurchase>(inventory), skuInfos);
	}

	public static void purchaseProduct(string sku)
	{
		Log("purchaseProduct: " + sku);
		if (!nextPurchaseApproved)
		{
			GoogleIABManager.onPurchaseFailed("Purchase of " + sku + " not completed: no payment was made");
			return;
		}
		nextPurchaseApproved = false;
		GooglePurchase purchase = new GooglePurchase { productId = sku };
		inventory.Add(purchase);
		GoogleIABManager.onPurchaseSucceeded(purchase);
	}

	public static void consumeProduct(string sku)
	{
		Log("consumeProduct: " + sku);
		inventory.RemoveAll(p => p.productId == sku);
	}

	/// <summary>Test hook: the next purchaseProduct call is paid for and succeeds (once).</summary>
	public static void approveNextPurchase()
	{
		nextPurchaseApproved = true;
	}

	internal static void Reset()
	{
		inventory.Clear();
		nextPurchaseApproved = false;
		logging = false;
	}

	static void Log(string text)
	{
		if (logging)
			Debug.Log("GoogleIAB." + text);
	}
}
