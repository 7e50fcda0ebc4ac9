/*
 * Manages in-app purchases of snowflake packs, a double-snowflakes upgrade and unlimited
 * snowflakes through a store backend. Awake makes this the static instance, creates the backend
 * and subscribes to its five events; Start then passes product names and consumable flags to Init.
 * Backend callbacks fill in real prices and refresh the shop, while ShowInstanceBuyDialog offers a
 * pack when the player is short and BuyButtonClikced starts the purchase or reports a refusal.
 * Purchase results credit the player settings, save the profile and invoke the one stored
 * callback, which is cleared after use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class rcIAPManager : MonoBehaviour
{
	/// <summary>
	/// Receives true when a purchase succeeds and false when it fails, is cancelled or the offer is
	/// declined.
	/// </summary>
	public delegate void PurchaseFinishedCallback( bool result );

	/// <summary>
	/// Inspector-configured product; realCost holds the store's formatted price, and gotInfo turns
	/// true only once the store has returned that price.
	/// </summary>
	[System.Serializable]
	public class rcBuySnowflakeInfo
	{	
		public string name;
		public int numSnowflakes;
		public string defaultCost;
		public string realCost;
		public string storeProductName;	
		public bool gotInfo;
		public int rewardPoints;
	}

	private rcIAPBase iapManager;
	
	/// <summary>
	/// Only one pending callback is kept; each new purchase, restore or dialog request replaces the
	/// previous one.
	/// </summary>
	private PurchaseFinishedCallback purchaseCallback;
	
	public rcBuySnowflakeInfo[] buySnowflakesInfo;
	public rcBuySnowflakeInfo doubleSnowflakesInfo;
	public rcBuySnowflakeInfo unlimitedSnowflakesInfo;

	/// <summary>
	/// Product shown in the open offer dialog; while it is non-null no further dialog is shown, and
	/// any button press clears it.
	/// </summary>
	private rcIAPProduct offeredProduct;
	private bool receivedProductList;
	/// <summary>
	/// Prevents ReInitinaliseIfNecessary from starting a second Init while one is pending.
	/// </summary>
	private bool initialiseInProgress;

	public bool ReceivedProductList
	{
		get { return receivedProductList; }
	}
	
	/// <summary>
	/// Set in Awake, so the most recently awakened manager is the one returned.
	/// </summary>
	private static rcIAPManager s_Instance;
	
	public static rcIAPManager GetInstance()
	{
		return s_Instance;
	}
	
	public static void ClearInstance()
	{
		s_Instance = null;
	}

	void Awake()
	{
		s_Instance = this;
		iapManager = new rcIAPGooglePlay();
		Debug.Log("ATTEMPTING TO CREATE rcIAPGooglePlay");
		if(iapManager == null)
		{
			iapManager = new rcIAPDummy();
		}
		// The handlers are subscribed here, before Start calls Initialise, so the result of Init
		// has a receiver.
		iapManager.onInitSuccessful += receiveProductList;
		iapManager.onInitFailed += receiveProductListFailed;
		iapManager.onPurchaseSuccessful += purchaseSuccessful;
		iapManager.onPurchaseFailed += purchaseFailed;
		iapManager.onPurchaseCancelled += purchaseCancelled;
	}
	
	void Start()
	{
		Initialise();
	}
	
	void Initialise()
	{
		// Parallel lists: consumableList[i] flags productsList[i]; packs come first and are
		// consumable, then the double and unlimited products, which are not.
		List<bool> consumableList = new List<bool>();
		List<string> productsList = new List<string>();
		foreach(rcBuySnowflakeInfo info in buySnowflakesInfo)
		{
			productsList.Add(info.storeProductName);	
			consumableList.Add(true);
		}
		
		productsList.Add(doubleSnowflakesInfo.storeProductName);	
		consumableList.Add(false);		
		
		productsList.Add(unlimitedSnowflakesInfo.storeProductName);	
		consumableList.Add(false);	

		initialiseInProgress = true;
		iapManager.Init(productsList, consumableList);
	}
	
	void Update()
	{
		
	}
	
	public void Go()
	{
	}
	
	/// <summary>
	/// Returns the first pack in array order whose count strictly exceeds the requirement, or an
	/// empty string; with packs 100 and 500, a requirement of 100 skips the 100 pack and offers
	/// 500.
	/// </summary>
	protected string CalculateProductToOffer(int requiredSnowflakes, ref int offeredSnowflakes)
	{
		rcLogger.Log("CalculateProductToOffer. requiredSnowflakes=" + requiredSnowflakes, rcLogger.LogFilters.all);
		string retVal = string.Empty;
		foreach( rcBuySnowflakeInfo info in buySnowflakesInfo)
		{
			if ( info.numSnowflakes > requiredSnowflakes)
			{
				rcLogger.Log("Found offer", rcLogger.LogFilters.all);
				retVal = info.storeProductName;
				offeredSnowflakes = info.numSnowflakes;
				break;
			}
		}
		
		return retVal;
	}
	
	public bool ShowInstanceBuyDialog(int itemCost, PurchaseFinishedCallback callback)
	{
		// Players with unlimited snowflakes can always afford the item, so no dialog is shown.
		if( rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes)
		{
			return true;
		}

		// When an offer dialog is already open, nothing new is shown and false is returned.
		if(offeredProduct == null)
		{
			// A zero or negative shortfall still selects the first pack with a positive count.
			int shortFall = itemCost - rcObjectMgr.playerSettings.TotalSnowflakeCount;	
			purchaseCallback = callback;
		
			int offeredSnowflakes = 0;
			string productToOffer = CalculateProductToOffer(shortFall, ref offeredSnowflakes);
			rcLogger.Log("productid="+productToOffer, rcLogger.LogFilters.all);
			// If the store lookup gives null, no dialog appears, though the callback has already
			// been stored.
			offeredProduct = iapManager.FindProduct(productToOffer);

			rcLogger.Log("offeredProduct="+offeredProduct, rcLogger.LogFilters.all);
			if ( offeredProduct != null)
			{
				if ( !rcObjectMgr.playerSettings.hasFirstIAPPromptBeenShown)
				{
					rcKISSMetrics.SendEventWithParams("First IAP Dialog Shown After Time", "First IAP Dialog Shown After Time", rcObjectMgr.playerSettings.TotalTimePlayed.ToString());
					rcObjectMgr.playerSettings.hasFirstIAPPromptBeenShown = true;
				}
				// Subscribed just before showing the alert; BuyButtonClikced unsubscribes itself
				// after any button press.
				EtceteraAndroidManager.alertButtonClickedEvent += BuyButtonClikced;
				EtceteraAndroid.showAlert(rcStringMgr.GetString("IAP_NOT_ENOUGH_SNOWFLAKES"), string.Format(rcStringMgr.GetString("IAP_SNOWFLAKE_OFFER"), offeredSnowflakes, offeredProduct.formattedPrice), rcStringMgr.GetString("FE_BUTTON_YESA"), rcStringMgr.GetString("FE_BUTTON_NOA"));
			}
		}

        // False means the item cannot be paid for yet; the outcome of any purchase arrives later
        // through the callback.
        return false;
	}
	
	protected void BuyButtonClikced( string button)
	{
		rcLogger.Log("Button clicked: " + button + ". offeredProduct="+offeredProduct, rcLogger.LogFilters.all);
		// The pressed button is matched by its localized text; on yes the callback is kept for the
		// purchase events, otherwise it is invoked with false straight away.
		if ( button == rcStringMgr.GetString("FE_BUTTON_YESA") && offeredProduct != null)
		{
			iapManager.StartPurchase(offeredProduct.productID, 1);
		}
		else if ( purchaseCallback != null)
		{
			purchaseCallback( false);
			purchaseCallback = null;
		}
		
		offeredProduct = null;
		EtceteraAndroidManager.alertButtonClickedEvent -= BuyButtonClikced;
	}

	public void ReInitinaliseIfNecessary()
	{
		// Retries only after a failed fetch and while no Init is pending.
		if(!receivedProductList && !initialiseInProgress)
		{
			rcLogger.Log("Reinitialising IAP Manager", rcLogger.LogFilters.all);
			Initialise();
		}
	}	
	
	public bool StartPurchase(string productID, int quantity, PurchaseFinishedCallback callback)
	{
		purchaseCallback = callback;
		return iapManager.StartPurchase(productID, quantity);
	}
	
	public void StartRestorePurchases(PurchaseFinishedCallback callback)
	{
		purchaseCallback = callback;
		iapManager.StartRestorePurchases();
	}
	
	/// <summary>
	/// Matches each returned product to the double product, the unlimited product or a pack, and
	/// stores its formatted price.
	/// </summary>
	protected void receiveProductList( List<rcIAPProduct> productList)
	{
		rcLogger.Log("Received product list: " + productList.Count, rcLogger.LogFilters.all);
		receivedProductList = true;
		foreach( rcIAPProduct product in productList)
		{
			rcLogger.Log("name=" + product.productID +"\nCost="+product.formattedPrice, rcLogger.LogFilters.all);
			if ( product.productID == doubleSnowflakesInfo.storeProductName)
			{
				rcLogger.Log("Setting real cost", rcLogger.LogFilters.all);
				doubleSnowflakesInfo.realCost = product.formattedPrice;
				doubleSnowflakesInfo.gotInfo = true;
			}
			else if (product.productID == unlimitedSnowflakesInfo.storeProductName)
			{
				rcLogger.Log("Setting real cost", rcLogger.LogFilters.all);
				unlimitedSnowflakesInfo.realCost = product.formattedPrice;
				unlimitedSnowflakesInfo.gotInfo = true;	
			}
			else
			{
				foreach( rcBuySnowflakeInfo info in buySnowflakesInfo)
				{
					if ( info.storeProductName == product.productID)
					{
						rcLogger.Log("Setting real cost", rcLogger.LogFilters.all);
						info.realCost = product.formattedPrice;
						info.gotInfo = true;
						break;
					}
				}
			}
		}

		initialiseInProgress = false;
		
		// Ensure that shop is updated
		rcFrontEndShopScreen shop = rcFrontEndShopScreen.GetInstance();
		if ( shop != null)
		{
			shop.RefreshButtons( false, false);
		}
	}
	
	protected void receiveProductListFailed( string error)
	{
		// On failure every product gets the placeholder cost and gotInfo false, and the shop is
		// refreshed so its buttons show that state.
		receivedProductList = false;
		initialiseInProgress = false;
		rcLogger.LogWarning("Failed to get the product list: " + error, rcLogger.LogFilters.all);
		doubleSnowflakesInfo.realCost = "£££";
		doubleSnowflakesInfo.gotInfo = false;
		unlimitedSnowflakesInfo.realCost = "£££";
		unlimitedSnowflakesInfo.gotInfo = false;
		
		foreach( rcBuySnowflakeInfo info in buySnowflakesInfo)
		{
			info.realCost = "£££";
			info.gotInfo = false;
		}	
		
		// Ensure that shop is updated
		rcFrontEndShopScreen shop = rcFrontEndShopScreen.GetInstance();
		if ( shop != null)
		{
			shop.RefreshButtons( false, false);
		}
	}
	
	protected void purchaseSuccessful( string productId)
	{
		rcLogger.Log("Purchase Successful: " + productId, rcLogger.LogFilters.all);
		// A pack purchase adds its snowflakes and reward points, then saves the profile.
		foreach( rcBuySnowflakeInfo info in buySnowflakesInfo)
		{
			if ( info.storeProductName == productId)
			{
				rcLogger.Log("Bought " + info.numSnowflakes + " snowflakes", rcLogger.LogFilters.all);
				rcObjectMgr.playerSettings.TotalSnowflakeCount += info.numSnowflakes;
				rcObjectMgr.playerSettings.ShopRewardCounter += info.rewardPoints;
				rcLogger.Log("Reward points now " + rcObjectMgr.playerSettings.ShopRewardCounter, rcLogger.LogFilters.all);
				ProfileManager.Instance().Save();
				break;
			}
		}
		
		// The double product sets the in-game multiplier to 2 and adds one reward point.
		if ( productId == doubleSnowflakesInfo.storeProductName)
		{
			rcObjectMgr.playerSettings.InGameSnowflakeMultiplier = 2;
			rcObjectMgr.playerSettings.ShopRewardCounter ++;
			rcLogger.Log("Reward points now " + rcObjectMgr.playerSettings.ShopRewardCounter, rcLogger.LogFilters.all);
			ProfileManager.Instance().Save();
		}
		
		// Unlimited snowflakes come from buying that product or from the reward counter reaching
		// 17, for example through several pack purchases whose points add up to it.
		if ( productId == unlimitedSnowflakesInfo.storeProductName || rcObjectMgr.playerSettings.ShopRewardCounter >= 17)
		{
			rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes = true;
			ProfileManager.Instance().Save();
			
			rcFrontEndShopScreen shop = rcFrontEndShopScreen.GetInstance();
			if ( shop != null)
			{
				shop.AnnounceInfinateSnowflakes();
			}
		}
		
		if ( purchaseCallback != null)
		{
			purchaseCallback( true);
			purchaseCallback = null;
		}
	}
	
	/// <summary>
	/// Any failure reports false to the stored callback, once.
	/// </summary>
	protected void purchaseFailed( string productID, string error)
	{
		rcLogger.LogWarning("Purchase failed: product=" + productID + ". error=" + error, rcLogger.LogFilters.all);
		if ( purchaseCallback != null)
		{
			purchaseCallback( false);
			purchaseCallback = null;
		}
	}
	
	/// <summary>
	/// A cancellation is treated the same as a failure.
	/// </summary>
	protected void purchaseCancelled( string productID, string error)
	{
		rcLogger.LogWarning("Purchase cancelled: product=" + productID + ". error=" + error, rcLogger.LogFilters.all);
		if ( purchaseCallback != null)
		{
			purchaseCallback( false);
			purchaseCallback = null;
		}
	}
	
}
