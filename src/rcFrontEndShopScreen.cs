/*
 * Drives the front-end shop screen. Each frame UpdateVirtual reads button releases, spends or
 * requests snowflakes, and keeps four sub-shop tabs (snowflakes, boosts, upgrades, costumes) in
 * step with their scrolling lists. Balances, upgrade levels, costume ownership and costs all live
 * in rcObjectMgr.playerSettings; purchases write there, and RefreshButtons then redraws the item
 * buttons from it. Costume items can be worn before they are paid for, so leaving the costume tab
 * or the shop with unpaid items opens a buy prompt. Its Yes path charges for the items and marks
 * them bought; its No path puts the saved beforePreview items back on the snowman. Real-money buys
 * go through iapManager with purchaseComplete as the callback, and a static instance lets other
 * code reach the live screen.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rcFrontEndShopScreen : rcFrontEndScreen
{
	/// <summary>
	/// Set in AwakeVirtual and cleared in OnDestroy or ClearInstance, so GetInstance returns null
	/// whenever no shop screen exists.
	/// </summary>
	static rcFrontEndShopScreen	s_Instance;

	/// <summary>
	/// Links one real-money snowflake button to a store product. RefreshButtons and
	/// AtemptPurchaseMinSnowflakes match storeProductName against iapManager.buySnowflakesInfo to
	/// find the pack size and price.
	/// </summary>
	[System.Serializable]
	public class rcBuySnowflakeButtonInfo
	{
		public string name;
		public string storeProductName;
		public rcFrontEndShopItemButton button;
	}
	/// <summary>
	/// Each entry whose button is set is polled for a release every frame, but only while the
	/// snowflake list has not just been dragged.
	/// </summary>
	public rcBuySnowflakeButtonInfo[] buySnowflakeButtons;

	public rcBuySnowflakeButtonInfo buyDoubleSnowflakesButton;
	public rcFrontEndShopItemButton restorePurchasesButton;

	public rcFrontEndOnStart onStartMenu;

	public rcHudButton backButton;

	public rcHudMultiStateButton snowflakesButton;
	public rcHudMultiStateButton boostsButton;
	public rcHudMultiStateButton upgradesButton;
	public rcHudMultiStateButton costumesButton;

	public Camera costumeCamera;
	public TextMesh numSnowflakes;

	public rcFrontEndShop frontEndController;

	public rcHudScrollingSelection snowflakesScrollingSelection;
	/// <summary>
	/// Each of the four scrolling lists gets Initialise called once, on the first active frame in
	/// which its GameObject is active in the hierarchy; these flags record that the call was made.
	/// </summary>
	private bool snowflakesScrollingSelectionInit;

	/// <summary>
	/// One level of an upgrade track. The arrays below are indexed by level minus one: a player
	/// setting of 1 reads entry [0] for the next purchase, and a setting of 4 is treated as fully
	/// upgraded elsewhere in this class.
	/// </summary>
	[System.Serializable]
	public class rcUpgradeInfo
	{
		public rcFrontEndShopItemButton	button;
		public string	title;
		public string	subTitle;
		public int		snowflakeCost;
	}

	public rcFrontEndShopItemButton snowDogSnacksUpgradeButton;
	public rcUpgradeInfo[] snowdogDurationUpgradeInfo;

	public rcFrontEndShopItemButton motorbikeFuelUpgradeButton;
	public rcUpgradeInfo[] motorbikeDurationUpgradeInfo;

	public rcFrontEndShopItemButton goldenSnowflakeUpgradeButton;
	public rcUpgradeInfo[] goldenSnowflakeUpgradeInfo;

	public rcHudScrollingSelection boostsScrollingSelection;
	private	bool boostsScrollingSelectionInit;

	public rcHudButton motorbikeHeadstartButton;
	public rcHudButton motorbikeTripleHeadstartButton;

	public rcFrontEndShopItemButton checkpointTripleTicketButton;
	public rcFrontEndShopItemButton checkpointTenTicketButton;

	public rcFrontEndShopItemButton mysteryGiftButton;
	public rcFrontEndShopItemButton mysteryTripleGiftButton;

	public rcFrontEndShopItemButton skipLevel1Button;
	public rcFrontEndShopItemButton skipLevel2Button;
	public rcFrontEndShopItemButton skipLevel3Button;

	public rcFrontEndShopItemButton motorbikeButton;
	public rcFrontEndShopItemButton motorbikeTripleButton;

	public rcHudScrollingSelection upgradesScrollingSelection;
	private bool upgradesScrollingSelectionInit;

	public rcHudScrollingSelection costumesScrollingSelection;
	private bool costumesScrollingSelectionInit;
	public rcHudMultiStateButton toggleCostumeSnowman;

	public rcFrontEndShopItemButton restorePurchaseButton;

	/// <summary>
	/// These cost properties read playerSettings on every access, so a changed setting takes effect
	/// on the next frame without a refresh.
	/// </summary>
	public int checkpointTripleTicketCost { get { return rcObjectMgr.playerSettings.checkpointTripleTicketCost; } }
	public int checkpointTenTicketCost { get { return rcObjectMgr.playerSettings.checkpointTenTicketCost; } }

	public int mysteryGiftCost { get { return rcObjectMgr.playerSettings.mysteryGiftCost; } }
	public int mysteryGiftBundleCost { get { return rcObjectMgr.playerSettings.mysteryGiftBundleCost; } }

	public int skipShortCost { get { return rcObjectMgr.playerSettings.skipShortCost; } }
	public int skipMediumCost { get { return rcObjectMgr.playerSettings.skipMediumCost; } }
	public int skipLongCost { get { return rcObjectMgr.playerSettings.skipLongCost; } }

	public int headstartCost { get { return rcObjectMgr.playerSettings.headstartCost; } }
	public int headstartBundleCost { get { return rcObjectMgr.playerSettings.headstartBundleCost; } }

	/// <summary>
	/// Every purchase check in UpdateVirtual requires this to be false; within this class it is
	/// only ever set to false, at declaration and in OnExit.
	/// </summary>
	bool inIncreaseCoroutine = false;

	/// <summary>
	/// When true, OnActivate sets Time.timeScale to zero so the game stays frozen while the shop is
	/// open.
	/// </summary>
	public bool stayPaused = false;

	public GameObject			buyCostumePrompt;
	/// <summary>
	/// True while the costume prompt has just been shown; UpdateVirtual spends one frame clearing
	/// it before it reads Yes or No.
	/// </summary>
	private bool justEnteredCostumePrompt;
	public rcHudMultiStateButton buyCostumeYes;
	public rcHudMultiStateButton buyCostumeNo;
	public TextMesh				costumeCost;

	public rcFrontEndCostumeButtonInitialiser costumeButtonInitialiser;
	public Material canAffordTextMaterial;
	public Material cantAffordTextMaterial;

	public GameObject shopDisplays;
	public GameObject shopWelcomePrompt;
	public GameObject snowflakeGiftPrompt;
	public rcHudButton welcomeOkButton;
	public rcHudButton giftOkButton;

	
	/// <summary>
	/// Set from the Yes/No outcome when the buy prompt leads out of the shop. OnExit uses it to
	/// delay HideSnowflakes by two seconds after a purchase.
	/// </summary>
	bool didPurchaseOnExit = false;

	enum DestinationFromBuyPrompt { SNOWFLAKES, BOOSTS, UPGRADES, BACK };
	/// <summary>
	/// Remembers which tab, or leaving the shop, triggered the costume buy prompt, so
	/// HideBuyCostumePrompt can continue there.
	/// </summary>
	DestinationFromBuyPrompt desitinationFromBuyPrompt = DestinationFromBuyPrompt.BACK;

	//	Will save off the snowman costume before purchase.  If purchase is canceled, we revert
	public rcSnowmanController.HeadItem beforePreviewHeadwear;
	/// <summary>
	/// RemoveAllUnboughtItems puts these values back into any unpaid slot. BuyAllUnboughtItems
	/// overwrites them with the newly bought item, so a later revert keeps what was paid for.
	/// </summary>
	public rcSnowmanController.FaceItem beforePreviewFacewear;
	public rcSnowmanController.NeckItem beforePreviewNeckwear;
	public rcSnowmanController.ChestItem beforePreviewChestwear;
	public rcSnowmanController.WaistItem beforePreviewWaistwear;

	public GameObject affordableCostumesButton;
	public TextMesh	affordableCostumesText;
	public GameObject affordableUpgradesButton;
	public TextMesh	affordableUpgradesText;
	public GameObject affordableBoostsButton;
	public TextMesh affordableBoostsText;

	/// <summary>
	/// Only one of these two is shown: the costume snowman when UsingCustomSnowman is true,
	/// otherwise the other one.
	/// </summary>
	public GameObject billySnowman;
	public GameObject costumeSnowman;

	/// <summary>
	/// One shop entry for a snowman accessory. Each subclass binds its enum id to the matching
	/// slot's bought dictionary and cost table in playerSettings, which lets the random gift code
	/// and the counting helpers treat all five slots alike.
	/// </summary>
	[System.Serializable]
	public abstract class CostumeInfo
	{
		public string			name;
		public Texture2D		texture;

		public abstract void SetBought();
		public abstract bool IsBought();
		public abstract int GetCost();
	}

	[System.Serializable]
	public class HeadCostumeInfo : CostumeInfo
	{
		public rcSnowmanController.HeadItem	id;

		public override void SetBought()
		{
			rcObjectMgr.playerSettings.BoughtHeadItems[id] = true;
		}

		public override bool IsBought()
		{
			return rcObjectMgr.playerSettings.BoughtHeadItems[id];
		}

		public override int GetCost()
		{
			return rcObjectMgr.playerSettings.headItemsCost[id];
		}
	}
	/// <summary>
	/// Each slot list is configured in the inspector. The Get*Item lookups, the random gift and the
	/// all-bought checks only see ids that appear in these lists.
	/// </summary>
	public List<HeadCostumeInfo> headItems;

	[System.Serializable]
	public class FaceCostumeInfo : CostumeInfo
	{
		public rcSnowmanController.FaceItem id;

		public override void SetBought()
		{
			rcObjectMgr.playerSettings.BoughtFaceItems[id] = true;
		}

		public override bool IsBought()
		{
			return rcObjectMgr.playerSettings.BoughtFaceItems[id];
		}

		public override int GetCost()
		{
			return rcObjectMgr.playerSettings.faceItemsCost[id];
		}
	}
	public List<FaceCostumeInfo> faceItems;

	[System.Serializable]
	public class NeckCostumeInfo : CostumeInfo
	{
		public rcSnowmanController.NeckItem	id;

		public override void SetBought()
		{
			rcObjectMgr.playerSettings.BoughtNeckItems[id] = true;
		}

		public override bool IsBought()
		{
			return rcObjectMgr.playerSettings.BoughtNeckItems[id];
		}

		public override int GetCost()
		{
			return rcObjectMgr.playerSettings.neckItemsCost[id];
		}
	}
	public List<NeckCostumeInfo> neckItems;

	[System.Serializable]
	public class ChestCostumeInfo : CostumeInfo
	{
		public rcSnowmanController.ChestItem id;

		public override void SetBought()
		{
			rcObjectMgr.playerSettings.BoughtChestItems[id] = true;
		}

		public override bool IsBought()
		{
			return rcObjectMgr.playerSettings.BoughtChestItems[id];
		}

		public override int GetCost()
		{
			return rcObjectMgr.playerSettings.chestItemsCost[id];
		}
	}
	public List<ChestCostumeInfo> chestItems;

	[System.Serializable]
	public class WaistCostumeInfo : CostumeInfo
	{
		public rcSnowmanController.WaistItem id;

		public override void SetBought()
		{
			rcObjectMgr.playerSettings.BoughtWaistItems[id] = true;
		}

		public override bool IsBought()
		{
			return rcObjectMgr.playerSettings.BoughtWaistItems[id];
		}

		public override int GetCost()
		{
			return rcObjectMgr.playerSettings.waistItemsCost[id];
		}
	}
	public List<WaistCostumeInfo> waistItems;

	public rcSnowflakeDisplay snowflakeDisplay;

	/// <summary>
	/// Linear search that returns the first entry with a matching id, or null when none matches.
	/// BuyAllUnboughtItems calls SetBought on the result directly, so every id the snowman can wear
	/// must be present in its list.
	/// </summary>
	public HeadCostumeInfo GetHeadItem(rcSnowmanController.HeadItem id)
	{
		foreach (HeadCostumeInfo headCostumeInfo in headItems)
			if (id == headCostumeInfo.id)
				return headCostumeInfo;
		return null;
	}

	public FaceCostumeInfo GetFaceItem(rcSnowmanController.FaceItem id)
	{
		foreach (FaceCostumeInfo faceCostumeInfo in faceItems)
			if (id == faceCostumeInfo.id)
				return faceCostumeInfo;
		return null;
	}

	public NeckCostumeInfo GetNeckItem(rcSnowmanController.NeckItem id)
	{
		foreach (NeckCostumeInfo neckCostumeInfo in neckItems)
			if (id == neckCostumeInfo.id)
				return neckCostumeInfo;
		return null;
	}
		
	public ChestCostumeInfo GetChestItem(rcSnowmanController.ChestItem id)
	{
		foreach (ChestCostumeInfo chestCostumeInfo in chestItems)
			if (id == chestCostumeInfo.id)
				return chestCostumeInfo;
		return null;
	}

	public WaistCostumeInfo GetWaistItem(rcSnowmanController.WaistItem id)
	{
		foreach (WaistCostumeInfo waistCostumeInfo in waistItems)
			if (id == waistCostumeInfo.id)
				return waistCostumeInfo;
		return null;
	}

	/// <summary>
	/// Names the four tabs. SetSubShop selects whichever one initialSubShop holds.
	/// </summary>
	public enum SubShops { SNOWFLAKES, BOOSTS, UPGRADES, COSTUME };
	/// <summary>
	/// Purchases that open another screen set this to BOOSTS so the shop reopens on that tab; the
	/// No path of the costume prompt sets it to COSTUME, and StartVirtual forces COSTUME on first
	/// start.
	/// </summary>
	public SubShops initialSubShop = SubShops.COSTUME;

	public float timeForSnowflakeIncrease = 1.0f;

	public List<GameObject> prePauseActiveObjects = new List<GameObject>();

	/// <summary>
	/// Registers this object as the static instance before the base class wakes the rest of the
	/// screen.
	/// </summary>
	protected override void AwakeVirtual()
	{
		rcLogger.LogWarning("rcFrontEndShopScreen::AwakeVirtual", rcLogger.LogFilters.all);
		base.AwakeVirtual();
		s_Instance = this;
	}

	/// <summary>
	/// Waits until the fade curtain is down, then one more frame, before re-enabling the renderers
	/// that StartVirtual turned off, so the snowman does not appear before the screen is covered.
	/// </summary>
	IEnumerator TurnOnSnowman()
	{
		while (!rcObjectMgr.fade.CurtainDown)
		{
			yield return null;
		}
		yield return null;
		foreach (rcTurnOffRenderers ren in SnowmanRenderers)
			ren.TurnOnRenderers();
	}

	/// <summary>
	/// Gives the fade a tenth of a second to begin, then waits for the curtain to be down before
	/// hiding the snowman, so it vanishes behind the fade.
	/// </summary>
	IEnumerator TurnOffSnowman()
	{
		yield return new WaitForSeconds(0.1f);
		while (!rcObjectMgr.fade.CurtainDown)
		{
			yield return null;
		}
		foreach (rcTurnOffRenderers ren in SnowmanRenderers)
			ren.TurnOffRenderers();
	}

	/// <summary>
	/// Besides clearing the singleton, it reverts any worn but unpaid costume items, so a preview
	/// does not outlive the shop.
	/// </summary>
	void OnDestroy()
	{
		s_Instance = null;

		RemoveAllUnboughtItems();
	}

	/// <summary>
	/// Filled once in StartVirtual with the renderer switches found under the costume camera's
	/// player driver; both snowman coroutines walk this list.
	/// </summary>
	List<rcTurnOffRenderers>	SnowmanRenderers = new List<rcTurnOffRenderers>();

	public static rcFrontEndShopScreen GetInstance()
	{
		return s_Instance;
	}

	public static void ClearInstance()
	{
		s_Instance = null;
	}

	public void SetBackButtonActive(bool active)
	{
		backButton.gameObject.SetActive(active);
	}

	/// <summary>
	/// Sum of the affordable clothing, upgrade and boost counts that playerSettings reports.
	/// </summary>
	public int NumberOfAvailableItems()
	{
		int clothesItems = rcObjectMgr.playerSettings.GetNumAffordableClothing();
		int upgradeItems = rcObjectMgr.playerSettings.GetNumAffordableUpgrades();
		int boostItems = rcObjectMgr.playerSettings.GetNumAffordableBoosts();

		return clothesItems + upgradeItems + boostItems;
	}

	/// <summary>
	/// Writes each count into its badge text and shows the badge only when the count is above zero.
	/// Example: two affordable upgrades show "2"; zero hides the badge.
	/// </summary>
	public void UpdateAvailableItemsButtons()
	{
		int clothesItems = rcObjectMgr.playerSettings.GetNumAffordableClothing();
		affordableCostumesText.text = clothesItems + string.Empty;
		affordableCostumesButton.SetActive(clothesItems > 0);
		int upgradeItems = rcObjectMgr.playerSettings.GetNumAffordableUpgrades();
		affordableUpgradesText.text = upgradeItems + string.Empty;
		affordableUpgradesButton.SetActive(upgradeItems > 0);
		int boostItems = rcObjectMgr.playerSettings.GetNumAffordableBoosts();
		affordableBoostsText.text = boostItems + string.Empty;
		affordableBoostsButton.SetActive(boostItems > 0);
	}

	/// <summary>
	/// Counts affordable items from clothing, the two ticket bundles, a fixed threshold of 500
	/// snowflakes and each upgrade track. A track counts only when its level is not 4 and the entry
	/// at level minus one costs no more than the balance. Example: snowdog level 2 reads
	/// snowdogDurationUpgradeInfo[1].
	/// </summary>
	public int GetTotalAvailableShopItems()
	{
		int itemCount = rcObjectMgr.playerSettings.GetNumAffordableClothing();
		if (rcObjectMgr.playerSettings.checkpointTripleTicketCost <= rcObjectMgr.playerSettings.TotalSnowflakeCount)
			itemCount++;
		if (rcObjectMgr.playerSettings.checkpointTenTicketCost <= rcObjectMgr.playerSettings.TotalSnowflakeCount)
			itemCount++;
		if (500 <= rcObjectMgr.playerSettings.TotalSnowflakeCount)
			itemCount++;
		if(rcObjectMgr.playerSettings.CurrentSnowdogDurationLevel != 4
			&& snowdogDurationUpgradeInfo[rcObjectMgr.playerSettings.CurrentSnowdogDurationLevel - 1].snowflakeCost <= rcObjectMgr.playerSettings.TotalSnowflakeCount)
			itemCount++;
		if (rcObjectMgr.playerSettings.CurrentMotorbikeDurationLevel != 4
			&& motorbikeDurationUpgradeInfo[rcObjectMgr.playerSettings.CurrentMotorbikeDurationLevel - 1].snowflakeCost <= rcObjectMgr.playerSettings.TotalSnowflakeCount)
			itemCount++;
		if (rcObjectMgr.playerSettings.CurrentGoldenSnowflakeLevel != 4
			&& goldenSnowflakeUpgradeInfo[rcObjectMgr.playerSettings.CurrentGoldenSnowflakeLevel - 1].snowflakeCost <= rcObjectMgr.playerSettings.TotalSnowflakeCount)
			itemCount++;
		return itemCount;
	}

	/// <summary>
	/// True only when all three upgrade tracks have reached level 4. The levels are logged before
	/// the test.
	/// </summary>
	public static bool AreAllUpgradeItemPurchased()
	{
		rcLogger.Log("Are upgrades all bought? " 
			+ rcObjectMgr.playerSettings.CurrentSnowdogDurationLevel + " : "
			+ rcObjectMgr.playerSettings.CurrentMotorbikeDurationLevel + " : "
			+ rcObjectMgr.playerSettings.CurrentGoldenSnowflakeLevel);
		return rcObjectMgr.playerSettings.CurrentSnowdogDurationLevel == 4
			&& rcObjectMgr.playerSettings.CurrentMotorbikeDurationLevel == 4
			&& rcObjectMgr.playerSettings.CurrentGoldenSnowflakeLevel == 4;
	}

	/// <summary>
	/// First hides every renderer switch found under the costume camera's player driver, including
	/// inactive ones, and keeps them for the coroutines. It then builds the buttons with no sound,
	/// forces the costume tab, runs activation, and starts the coroutine that shows the snowman
	/// once the curtain is down.
	/// </summary>
	protected override void StartVirtual()
	{
		rcPlayerDriver snowDog = costumeCamera.GetComponentInChildren<rcPlayerDriver>();
		
		if (snowDog)
		{
			rcTurnOffRenderers[] renderers = snowDog.gameObject.GetComponentsInChildren<rcTurnOffRenderers>(true);
			foreach (rcTurnOffRenderers ren in renderers)
			{
				ren.TurnOffRenderers();
				SnowmanRenderers.Add(ren);
			}
		}
		base.StartVirtual();

		RefreshButtons(true, false);

		rcLogger.LogWarning("rcFrontEndShopScreen::StartVirtual", rcLogger.LogFilters.all);
		snowDog = GetComponentInChildren<rcPlayerDriver>();

		initialSubShop = SubShops.COSTUME;
		OnActivate(false);

		StartCoroutine(TurnOnSnowman());
	}

	/// <summary>
	/// On the first run it sets localisation keys for the titles and subtitles and clears the
	/// bought look on every boost button. On every call it pushes the current costs and then greys
	/// out the gift buttons according to how many costume items are left.
	/// </summary>
	void SetupBoostsElements(bool initialRun = false)
	{
		if (initialRun)
		{
			checkpointTripleTicketButton.SetName("BOOST_ITEM_TICKET_3");
			checkpointTripleTicketButton.SetSubTitle("BOOST_ITEM_TICKET_BODY_3");
			checkpointTripleTicketButton.SetBought(false);

			checkpointTenTicketButton.SetName("BOOST_ITEM_TICKET_10");
			checkpointTenTicketButton.SetSubTitle("BOOST_ITEM_TICKET_BODY_10");
			checkpointTenTicketButton.SetBought(false);

			mysteryGiftButton.SetName("BOOST_ITEM_GIFT_TITLE_MYSTERY_GIFT");
			mysteryGiftButton.SetSubTitle("BOOST_ITEM_GIFT_BODY_MYSTERY_GIFT");
			mysteryGiftButton.SetBought(false);

			mysteryTripleGiftButton.SetName("BOOST_ITEM_GIFT_TITLE_MYSTERY_GIFTx3");
			mysteryTripleGiftButton.SetSubTitle("BOOST_ITEM_GIFT_BODY_MYSTERY_GIFTx3");
			mysteryTripleGiftButton.SetBought(false);

			skipLevel1Button.SetName("BOOST_ITEM_SKIP_TITLE_1");
			skipLevel1Button.SetSubTitle("BOOST_ITEM_SKIP_BODY_1");
			skipLevel1Button.SetBought(false);

			skipLevel2Button.SetName("BOOST_ITEM_SKIP_TITLE_2");
			skipLevel2Button.SetSubTitle("BOOST_ITEM_SKIP_BODY_2");
			skipLevel2Button.SetBought(false);

			skipLevel3Button.SetName("BOOST_ITEM_SKIP_TITLE_3");
			skipLevel3Button.SetSubTitle("BOOST_ITEM_SKIP_BODY_3");
			skipLevel3Button.SetBought(false);

			motorbikeButton.SetName("BOOST_ITEM_MOTOR_TITLE_1");
			motorbikeButton.SetSubTitle("BOOST_ITEM_MOTOR_BODY_1");
			motorbikeButton.SetBought(false);

			motorbikeTripleButton.SetName("BOOST_ITEM_MOTOR_TITLE_2");
			motorbikeTripleButton.SetSubTitle("BOOST_ITEM_MOTOR_BODY_2");
			motorbikeTripleButton.SetBought(false);
		}

		checkpointTripleTicketButton.SetCost(checkpointTripleTicketCost);

		checkpointTenTicketButton.SetCost(checkpointTenTicketCost);
		
		mysteryGiftButton.SetCost(mysteryGiftCost);
		mysteryTripleGiftButton.SetCost(mysteryGiftBundleCost);

		skipLevel1Button.SetCost(skipShortCost);
		skipLevel2Button.SetCost(skipMediumCost);
		skipLevel3Button.SetCost(skipLongCost);

		motorbikeButton.SetCost(headstartCost);
		motorbikeTripleButton.SetCost(headstartBundleCost);

		// With every costume owned, both gift buttons show the full text and the bought look.
		// Otherwise, if fewer than three items remain, only the triple gift does. Example: two
		// items left leaves the single gift available.
		if (rcObjectMgr.playerSettings.HasBoughtAllCostumes > 0)
		{
			mysteryGiftButton.SetSubTitle(rcStringMgr.GetString("FE_PRESENT_BUTTON_FULL"));
			mysteryGiftButton.SetBought(true);
			mysteryTripleGiftButton.SetSubTitle(rcStringMgr.GetString("FE_PRESENT_BUTTON_FULL"));
			mysteryTripleGiftButton.SetBought(true);
		}
		else if (GetNumClotheItemsNotPurchased() < 3)
		{
			mysteryTripleGiftButton.SetSubTitle(rcStringMgr.GetString("FE_PRESENT_BUTTON_FULL"));
			mysteryTripleGiftButton.SetBought(true);
		}
	}

	/// <summary>
	/// Buys the next level of one upgrade track when that level's button is released and its list
	/// was not dragged. The level is passed by ref straight from playerSettings, so the increment
	/// updates the saved level. When the player cannot pay, it only reports the cost back through
	/// the ref flags, and UpdateVirtual opens one buy dialog at the end of the frame.
	/// </summary>
	protected void DoUpgradeButton(rcUpgradeInfo[] upgradeInfo, ref int currentLevel, ref bool showBuySnowflakesBox, ref int requiredSnowflakes)
	{
		if (currentLevel < upgradeInfo.Length)
		{
			rcFrontEndShopItemButton upgradeButton = upgradeInfo[currentLevel - 1].button;

			if (upgradeButton.mainButton.Released
				&& !upgradesScrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();

				// The unlimited-snowflakes flag lets the purchase go ahead even when the balance
				// is short; the cost is still subtracted.
				if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= upgradeInfo[currentLevel - 1].snowflakeCost
					|| rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes)
				{
					upgradeButton.SetBought(true);

					rcObjectMgr.playerSettings.TotalSnowflakeCount -= upgradeInfo[currentLevel - 1].snowflakeCost;
					rcKISSMetrics.SendEventWithParams("Bought Shop Item", "Bought Shop Item", upgradeInfo[currentLevel - 1].title);

					currentLevel++;

					// The all-upgrades flag is set once every track reaches level 4 and is never
					// cleared here.
					if (AreAllUpgradeItemPurchased())
					{
						rcObjectMgr.playerSettings.HasBoughtAllUpgrades = 1;
					}

					RefreshButtons(false);
				}
				else
				{
					rcLogger.Log("Not enough snowflakes");
					showBuySnowflakesBox = true;
					requiredSnowflakes = upgradeInfo[currentLevel - 1].snowflakeCost;
				}
			}
		}
	}

	/// <summary>
	/// Styles the button for level currentLevel on one track, given the player's level boughtLevel.
	/// Levels above boughtLevel are disabled at quarter alpha, and levels below it show as bought.
	/// Example: with boughtLevel 2, level 1 shows bought, level 2 is live and unbought, and level 3
	/// is disabled.
	/// </summary>
	protected void UpdateUpgradeButton(rcFrontEndShopItemButton upgradeButton, rcUpgradeInfo[] upgradeInfo, int currentLevel, int boughtLevel)
	{
		if (currentLevel - 1 < upgradeInfo.Length)
		{
			if (currentLevel > boughtLevel)
			{
				upgradeButton.newAlpha = 0.25f;
				upgradeButton.mainButton.disabled = true;
			}
			else
			{
				upgradeButton.newAlpha = 1.0f;
				upgradeButton.mainButton.disabled = false;
			}

			rcFrontEndShopScreen.rcUpgradeInfo info = upgradeInfo[currentLevel - 1];
			upgradeButton.SetName(info.title);
			upgradeButton.SetSubTitle(info.subTitle);
			upgradeButton.SetCost(info.snowflakeCost);
			upgradeButton.SetBought(currentLevel < boughtLevel);

			upgradeButton.SetAlpha();
		}
	}

	/// <summary>
	/// Resets all four tabs to normal, then selects the tab named by initialSubShop and stops it
	/// from taking input, so tapping the open tab again does nothing.
	/// </summary>
	private void SetSubShop()
    {
		snowflakesButton.State = rcHudMultiStateButton.ButtonState.kNormal;
		boostsButton.State = rcHudMultiStateButton.ButtonState.kNormal;
		upgradesButton.State = rcHudMultiStateButton.ButtonState.kNormal;
		costumesButton.State = rcHudMultiStateButton.ButtonState.kNormal;

		Debug.Log("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%");
		Debug.Log("initialSubShop = " + initialSubShop);

		switch (initialSubShop)
		{
			case SubShops.SNOWFLAKES:
				snowflakesButton.State = rcHudMultiStateButton.ButtonState.kSelected;
				snowflakesButton.AcceptInput(false);
				break;
			case SubShops.BOOSTS:
				boostsButton.State = rcHudMultiStateButton.ButtonState.kSelected;
				boostsButton.AcceptInput(false);
				break;
			case SubShops.UPGRADES:
				upgradesButton.State = rcHudMultiStateButton.ButtonState.kSelected;
				upgradesButton.AcceptInput(false);
				break;
			case SubShops.COSTUME:
				costumesButton.State = rcHudMultiStateButton.ButtonState.kSelected;
				costumesButton.AcceptInput(false);
				break;
		}
    }

	/// <summary>
	/// Prepares the screen each time it is shown: re-initialises the store if needed, clears exit
	/// and prompt state, selects the starting tab, optionally pauses time, and syncs the toggle
	/// with UsingCustomSnowman.
	/// </summary>
	public override void OnActivate(bool firstScreen)
	{
		base.OnActivate(firstScreen);

		rcLogger.LogWarning("ShopScreen: OnActivate", rcLogger.LogFilters.all);
		rcObjectMgr.iapManager.ReInitinaliseIfNecessary();

		didPurchaseOnExit = false;

		buyCostumePrompt.SetActive(false);
		justEnteredCostumePrompt = true;

		SetSubShop();

		UpdateDisplay(rcObjectMgr.playerSettings.TotalSnowflakeCount, rcObjectMgr.playerSettings.TicketCount);

		rcLogger.Log("FrontEndShopScreen: OnActivate: stayPaused=" + stayPaused);
		if (stayPaused)
		{
			Time.timeScale = 0.0f;
		}

		toggleCostumeSnowman.State = rcObjectMgr.playerSettings.UsingCustomSnowman ? rcHudMultiStateButton.ButtonState.kSelected : rcHudMultiStateButton.ButtonState.kNormal;

		// Should reset all the costumes that aren't purchased
		// They will be set to False at this point if the player scrolled through them but didn't buy
		costumeButtonInitialiser.ResetBoughtItems();

		// Recomputes the all-costumes flag from the lists on every activation, so items gained
		// elsewhere are reflected; SetupBoostsElements and the gift handlers read it.
		if (GetAreAllClothItemPurchased())
			rcObjectMgr.playerSettings.HasBoughtAllCostumes = 1;
		else
			rcObjectMgr.playerSettings.HasBoughtAllCostumes = 0;

		// Until the intro has been seen, the shop displays and back button stay hidden behind the
		// welcome prompt. UpdateVirtual then steps from welcome to gift to the shop.
		if (!rcObjectMgr.playerSettings.HasSeenShopIntro)
		{
			shopDisplays.SetActive(false);
			snowflakeGiftPrompt.SetActive(false);
			SetBackButtonActive(false);
			shopWelcomePrompt.SetActive(true);
		}
		else
		{
			snowflakeGiftPrompt.SetActive(false);
			shopWelcomePrompt.SetActive(false);
			SetBackButtonActive(true);
		}

		billySnowman.SetActive(!rcObjectMgr.playerSettings.UsingCustomSnowman);
		costumeSnowman.SetActive(rcObjectMgr.playerSettings.UsingCustomSnowman);
		
		if (restorePurchaseButton != null)
			restorePurchaseButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Amount added once, when the gift prompt's OK is released; HasSeenShopIntro is set at the
	/// same time, so the gift is not given again.
	/// </summary>
	int snowflakeGift = 100;
	void UpdateDisplay(int snowflakes, int tickets)
	{
	}

	/// <summary>
	/// Saves the profile before starting the unload so nothing bought in the shop is lost, then
	/// sets the level to load and hides the snowman behind the fade.
	/// </summary>
	void QuitShop()
	{
		ProfileManager.Instance().Save();

		rcObjectMgr.gameDaemon.LevelToLoad = "ChartBoost_Baked";
		rcObjectMgr.gameDaemon.UnloadLevel(true, false, false);
		StartCoroutine(TurnOffSnowman());
	}

	/// <summary>
	/// Picks the smallest store pack that covers requiredSnowflakes and holds fewer than 20000.
	/// Example: with packs of 250, 500 and 1200 and 350 required, 500 is chosen. When nothing
	/// matches, the newly built info with its default fields is what gets passed on.
	/// </summary>
	public void AtemptPurchaseMinSnowflakes(int requiredSnowflakes)
	{
		rcBuySnowflakeButtonInfo snowflakeInfo = new rcBuySnowflakeButtonInfo();

		int minSnowflakes = 20000;
		foreach (var userSnowflake in buySnowflakeButtons)
		{
			foreach (var itemSnowflake in rcObjectMgr.iapManager.buySnowflakesInfo)
			{
				if (userSnowflake.storeProductName == itemSnowflake.storeProductName && itemSnowflake.numSnowflakes >= requiredSnowflakes && itemSnowflake.numSnowflakes < minSnowflakes)
				{
					minSnowflakes = itemSnowflake.numSnowflakes;
					snowflakeInfo = userSnowflake;
				}
			}
		}

		rcLogger.LogWarning("Chosen " + snowflakeInfo.storeProductName + " as closest option", rcLogger.LogFilters.all);
		AttemptToBuySnowflakes(snowflakeInfo);
	}

	/// <summary>
	/// Starts a store purchase only once the product list has arrived; otherwise it just logs. The
	/// result comes back later through purchaseComplete.
	/// </summary>
	public void AttemptToBuySnowflakes(rcBuySnowflakeButtonInfo snowflakeInfo)
	{
		if (rcObjectMgr.iapManager.ReceivedProductList)
		{
			rcLogger.Log("preparing to purchase product: " + snowflakeInfo.storeProductName);

			// We start the purchase, and then wait for the results
			rcObjectMgr.iapManager.StartPurchase(snowflakeInfo.storeProductName, 1, purchaseComplete);
		}
		else
		{
			rcLogger.LogWarning("Can't buy " + snowflakeInfo.storeProductName + " as receivedProductList=" + rcObjectMgr.iapManager.ReceivedProductList, rcLogger.LogFilters.all);
		}
	}

	/// <summary>
	/// When above zero, UpdateVirtual returns after decrementing it. Starting at 1 and being reset
	/// to 1 after every tab change skips exactly one frame, so a release that switched tabs is not
	/// also read as a tap on the list just shown.
	/// </summary>
	private int ignoreTicks = 1;

	protected override void UpdateVirtual()
	{
		base.UpdateVirtual();

		// Nothing is processed while the screen is inactive or while the unlimited-snowflakes
		// prompt has control.
		if (!activated || underExternalControl)
		{
			return;
		}

		if (ignoreTicks > 0)
		{
			ignoreTicks--;
			return;
		}

		if (!snowflakesScrollingSelectionInit && snowflakesScrollingSelection.gameObject.activeInHierarchy)
		{
			snowflakesScrollingSelectionInit = true;
			snowflakesScrollingSelection.Initialise();
		}

		if (!upgradesScrollingSelectionInit && upgradesScrollingSelection.gameObject.activeInHierarchy)
		{
			upgradesScrollingSelectionInit = true;
			upgradesScrollingSelection.Initialise();
		}

		if (!boostsScrollingSelectionInit && boostsScrollingSelection.gameObject.activeInHierarchy)
		{
			boostsScrollingSelectionInit = true;
			boostsScrollingSelection.Initialise();
		}

		if (!costumesScrollingSelectionInit && costumesScrollingSelection.gameObject.activeInHierarchy)
		{
			costumesScrollingSelectionInit = true;
			costumesScrollingSelection.Initialise();
		}

		// Purchase handlers set these instead of opening the store dialog themselves; if several
		// fail in one frame, the last handler's cost is the one shown.
		bool showBuySnowflakesBox = false;
		int requiredSnowflakes = 0;

		// Only one layer takes input per frame, in this order: welcome prompt, gift prompt,
		// costume buy prompt, then the shop itself.
		if (shopWelcomePrompt.activeInHierarchy)
		{
			// Presses are ignored while a level load is in progress, here and in the other prompt
			// handlers.
			if (welcomeOkButton.JustReleased && !rcObjectMgr.gameDaemon.LevelLoadInProgress)
			{
				rcObjectMgr.eventMgr.FireTap();
				shopWelcomePrompt.SetActive(false);
				snowflakeGiftPrompt.SetActive(true);
			}
		}
		else if (snowflakeGiftPrompt.activeInHierarchy)
		{
			if (giftOkButton.JustReleased && !rcObjectMgr.gameDaemon.LevelLoadInProgress)
			{
				rcObjectMgr.eventMgr.FireTap();
				snowflakeGiftPrompt.SetActive(false);
				rcObjectMgr.playerSettings.TotalSnowflakeCount += snowflakeGift;
				rcObjectMgr.playerSettings.HasSeenShopIntro = true;
				SetBackButtonActive(true);
				RefreshButtons(false);
			}
		}
		else if (buyCostumePrompt.activeInHierarchy)
		{
			// Getting some flickers where the click is happening before the display actually changes
			if (justEnteredCostumePrompt)
				justEnteredCostumePrompt = false;

			else if (buyCostumeYes.JustReleased
				&& !rcObjectMgr.gameDaemon.LevelLoadInProgress)
			{
				rcObjectMgr.eventMgr.FireTap();

				// Compares the balance with the full cost of every worn unpaid item. Paying
				// deducts it all at once, so a partial purchase is not possible.
				int costOfUnboughtItems = GetCostOfUnboughtItems();
				if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= costOfUnboughtItems)
				{
					rcObjectMgr.playerSettings.TotalSnowflakeCount -= costOfUnboughtItems;
					BuyAllUnboughtItems();
					costumeButtonInitialiser.ResetBoughtItems();
					HideBuyCostumePrompt(true);
				}
				else
				{
					rcLogger.Log("requiredSnowflakes=" + GetCostOfUnboughtItems());
					// When the balance is short, the store dialog asks for the full unpaid cost,
					// not the shortfall.
					rcObjectMgr.iapManager.ShowInstanceBuyDialog(GetCostOfUnboughtItems(), purchaseComplete);
				}
			}
			else if (buyCostumeNo.JustReleased
				&& !rcObjectMgr.gameDaemon.LevelLoadInProgress)
			{	rcObjectMgr.eventMgr.FireTap();
				// Reverts the worn items, resets the costume buttons and returns to the costume
				// tab after the prompt closes.
				RemoveAllUnboughtItems();
				costumeButtonInitialiser.Reset();
				initialSubShop = SubShops.COSTUME;
				HideBuyCostumePrompt(false);
			}
		}
		else
		{
			if (!shopDisplays.activeInHierarchy)
			{
				shopDisplays.SetActive(true);
			}
			if (!rcObjectMgr.gameDaemon.LevelLoadInProgress)
			{
				if (backButton.Released)
				{
					rcObjectMgr.eventMgr.FireTap();

					// Leaving with unpaid worn items opens the buy prompt, with BACK as the
					// destination; only when everything worn is owned does the shop quit directly.
					if (!AreAllCostumeItemsBought())
					{
						rcLogger.LogWarning("Some costume items are not bought: cost=" + GetCostOfUnboughtItems(), rcLogger.LogFilters.all);
						ShowBuyCostumePrompt(DestinationFromBuyPrompt.BACK);
					}
					else
					{
						QuitShop();
					}
				}
			}

			// Each tab branch checks whether a tab's list visibility disagrees with its button's
			// selected state. Only the first mismatch in the else-if chain is handled in a frame.
			// Switching away from an open costume list with unpaid items opens the prompt and
			// leaves the tabs unchanged.
			if (snowflakesScrollingSelection.gameObject.activeInHierarchy != (snowflakesButton.State == rcHudMultiStateButton.ButtonState.kSelected))
			{
				if (!AreAllCostumeItemsBought() && snowflakesButton.State == rcHudMultiStateButton.ButtonState.kSelected && costumesScrollingSelection.gameObject.activeSelf)
				{
					ShowBuyCostumePrompt(DestinationFromBuyPrompt.SNOWFLAKES);
				}
				else
				{
					costumesScrollingSelection.gameObject.SetActive(snowflakesButton.State != rcHudMultiStateButton.ButtonState.kSelected);
					// ~State & 1 flips the lowest bit of the driving tab's state and clears every
					// other bit, so each other tab takes the opposite of the driving tab's state.
					costumesButton.State = ~snowflakesButton.State & 1;
					costumesButton.AcceptInput(snowflakesButton.State == rcHudMultiStateButton.ButtonState.kSelected);

					upgradesScrollingSelection.gameObject.SetActive(snowflakesButton.State != rcHudMultiStateButton.ButtonState.kSelected);
					upgradesButton.State = ~snowflakesButton.State & 1;
					upgradesButton.AcceptInput(snowflakesButton.State == rcHudMultiStateButton.ButtonState.kSelected);

					boostsScrollingSelection.gameObject.SetActive(snowflakesButton.State != rcHudMultiStateButton.ButtonState.kSelected);
					boostsButton.State = ~snowflakesButton.State & 1;
					boostsButton.AcceptInput(snowflakesButton.State == rcHudMultiStateButton.ButtonState.kSelected);

					snowflakesScrollingSelection.gameObject.SetActive(snowflakesButton.State == rcHudMultiStateButton.ButtonState.kSelected);
					snowflakesButton.AcceptInput(snowflakesButton.State != rcHudMultiStateButton.ButtonState.kSelected);

					// The ticket count is shown only while the boosts tab is open.
					snowflakeDisplay.ShowTicketCount (false);
					ignoreTicks = 1;
				}
			}
			else if (boostsScrollingSelection.gameObject.activeInHierarchy != (boostsButton.State == rcHudMultiStateButton.ButtonState.kSelected))
			{
				if (!AreAllCostumeItemsBought() && boostsButton.State == rcHudMultiStateButton.ButtonState.kSelected && costumesScrollingSelection.gameObject.activeSelf)
				{
					ShowBuyCostumePrompt(DestinationFromBuyPrompt.BOOSTS);
				}
				else
				{
					costumesScrollingSelection.gameObject.SetActive(boostsButton.State != rcHudMultiStateButton.ButtonState.kSelected);
					costumesButton.State = ~boostsButton.State & 1;
					costumesButton.AcceptInput(boostsButton.State == rcHudMultiStateButton.ButtonState.kSelected);

					upgradesScrollingSelection.gameObject.SetActive(boostsButton.State != rcHudMultiStateButton.ButtonState.kSelected);
					upgradesButton.State = ~boostsButton.State & 1;
					upgradesButton.AcceptInput(boostsButton.State == rcHudMultiStateButton.ButtonState.kSelected);

					boostsScrollingSelection.gameObject.SetActive(boostsButton.State == rcHudMultiStateButton.ButtonState.kSelected);
					boostsButton.AcceptInput(boostsButton.State != rcHudMultiStateButton.ButtonState.kSelected);

					snowflakesScrollingSelection.gameObject.SetActive(boostsButton.State != rcHudMultiStateButton.ButtonState.kSelected);
					snowflakesButton.State = ~boostsButton.State & 1;
					snowflakesButton.AcceptInput(boostsButton.State == rcHudMultiStateButton.ButtonState.kSelected);

					snowflakeDisplay.ShowTicketCount(boostsButton.State == rcHudMultiStateButton.ButtonState.kSelected);
					ignoreTicks = 1;
				}
			}
			else if (upgradesScrollingSelection.gameObject.activeInHierarchy != (upgradesButton.State == rcHudMultiStateButton.ButtonState.kSelected))
			{
				if (!AreAllCostumeItemsBought() && upgradesButton.State == rcHudMultiStateButton.ButtonState.kSelected && costumesScrollingSelection.gameObject.activeSelf)
				{
					ShowBuyCostumePrompt(DestinationFromBuyPrompt.UPGRADES);
				}
				else
				{
					costumesScrollingSelection.gameObject.SetActive(upgradesButton.State != rcHudMultiStateButton.ButtonState.kSelected);
					costumesButton.State = ~upgradesButton.State & 1;
					costumesButton.AcceptInput(upgradesButton.State == rcHudMultiStateButton.ButtonState.kSelected);

					upgradesScrollingSelection.gameObject.SetActive(upgradesButton.State == rcHudMultiStateButton.ButtonState.kSelected);
					upgradesButton.AcceptInput(upgradesButton.State != rcHudMultiStateButton.ButtonState.kSelected);

					boostsScrollingSelection.gameObject.SetActive(upgradesButton.State != rcHudMultiStateButton.ButtonState.kSelected);
					boostsButton.State = ~upgradesButton.State & 1;
					boostsButton.AcceptInput(upgradesButton.State == rcHudMultiStateButton.ButtonState.kSelected);

					snowflakesScrollingSelection.gameObject.SetActive(upgradesButton.State != rcHudMultiStateButton.ButtonState.kSelected);
					snowflakesButton.State = ~upgradesButton.State & 1;
					snowflakesButton.AcceptInput(upgradesButton.State == rcHudMultiStateButton.ButtonState.kSelected);

					snowflakeDisplay.ShowTicketCount (false);
					ignoreTicks = 1;
				}
			}
			else if (costumesScrollingSelection.gameObject.activeInHierarchy != (costumesButton.State == rcHudMultiStateButton.ButtonState.kSelected))
			{
				costumesScrollingSelection.gameObject.SetActive(costumesButton.State == rcHudMultiStateButton.ButtonState.kSelected);
				costumesButton.AcceptInput(costumesButton.State != rcHudMultiStateButton.ButtonState.kSelected);

				upgradesScrollingSelection.gameObject.SetActive(costumesButton.State != rcHudMultiStateButton.ButtonState.kSelected);
				upgradesButton.State = ~costumesButton.State & 1;
				upgradesButton.AcceptInput(costumesButton.State == rcHudMultiStateButton.ButtonState.kSelected);

				boostsScrollingSelection.gameObject.SetActive(costumesButton.State != rcHudMultiStateButton.ButtonState.kSelected);
				boostsButton.State = ~costumesButton.State & 1;
				boostsButton.AcceptInput(costumesButton.State == rcHudMultiStateButton.ButtonState.kSelected);

				snowflakesScrollingSelection.gameObject.SetActive(costumesButton.State != rcHudMultiStateButton.ButtonState.kSelected);
				snowflakesButton.State = ~costumesButton.State & 1;
				snowflakesButton.AcceptInput(costumesButton.State == rcHudMultiStateButton.ButtonState.kSelected);

				snowflakeDisplay.ShowTicketCount(false);
				ignoreTicks = 1;
			}

			// Entries without a button are skipped. Releases are ignored if the snowflake list was
			// just dragged, so a scroll gesture does not trigger a store purchase.
			foreach (var userSnowflake in buySnowflakeButtons)
			{
				if (userSnowflake.button != null && userSnowflake.button.mainButton.Released && !inIncreaseCoroutine && !snowflakesScrollingSelection.WasMoved())
				{
					rcObjectMgr.eventMgr.FireTap();
					AttemptToBuySnowflakes(userSnowflake);
				}
			}

			if (buyDoubleSnowflakesButton.button.mainButton.Released && !inIncreaseCoroutine && !snowflakesScrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();
				AttemptToBuySnowflakes(buyDoubleSnowflakesButton);
			}

			if (restorePurchasesButton.mainButton.Released && !inIncreaseCoroutine && !snowflakesScrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();

				// The restore call reports through the same callback as purchases, so a successful
				// restore redraws the buttons.
				rcIAPManager.GetInstance().StartRestorePurchases(purchaseComplete);
			}
	
			if (checkpointTripleTicketButton.mainButton.Released && !inIncreaseCoroutine && !boostsScrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();

				// Each snowflake purchase follows the same pattern: pay when the balance covers
				// the cost or unlimited snowflakes are owned, then refresh; otherwise record the
				// cost for the store dialog. Ticket bundles also add their cost to
				// TotalBoostsPurchaseCost.
				if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= checkpointTripleTicketCost
					|| rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes)
				{
					rcObjectMgr.playerSettings.TotalSnowflakeCount -= checkpointTripleTicketCost;
					rcObjectMgr.playerSettings.TicketCount += 3;
					rcKISSMetrics.SendEventWithParams("Bought Shop Item", "Bought Shop Item", "Triple Tickets");

					RefreshButtons(false);

					rcObjectMgr.playerSettings.TotalBoostsPurchaseCost += checkpointTripleTicketCost;
				}
				else
				{
					showBuySnowflakesBox = true;
					requiredSnowflakes = checkpointTripleTicketCost;
				}
			}

			if (checkpointTenTicketButton.mainButton.Released && !inIncreaseCoroutine && !boostsScrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();

				if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= checkpointTenTicketCost
					|| rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes)
				{
					rcObjectMgr.playerSettings.TotalSnowflakeCount -= checkpointTenTicketCost;
					rcObjectMgr.playerSettings.TicketCount += 10;
					rcKISSMetrics.SendEventWithParams("Bought Shop Item", "Bought Shop Item", "10 Tickets");

					RefreshButtons(false);

					rcObjectMgr.playerSettings.TotalBoostsPurchaseCost += checkpointTenTicketCost;
				}
				else
				{
					showBuySnowflakesBox = true;
					requiredSnowflakes = checkpointTenTicketCost;
				}
			}

			// Gift buttons are only read while some costume remains unowned. The gift screen is
			// configured with the gift count before the screen change, and initialSubShop is set
			// so returning reopens the boosts tab.
			if (mysteryGiftButton.mainButton.Released && !inIncreaseCoroutine
				&& rcObjectMgr.playerSettings.HasBoughtAllCostumes == 0 && !boostsScrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();

				if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= mysteryGiftCost
					|| rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes)
				{
					rcObjectMgr.playerSettings.TotalSnowflakeCount -= mysteryGiftCost;
					rcKISSMetrics.SendEventWithParams("Bought Shop Item", "Bought Shop Item", "Mystery Gift");

					RefreshButtons(false);
					initialSubShop = SubShops.BOOSTS;
					frontEndController.mysteryGiftScreen.isBought = true;
					frontEndController.mysteryGiftScreen.nbGifts = 1;
					frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.RECIEVED_MYSTERY_GIFT, false);
				}
				else
				{
					showBuySnowflakesBox = true;
					requiredSnowflakes = mysteryGiftCost;
				}
			}

			if (mysteryTripleGiftButton.mainButton.Released && !inIncreaseCoroutine
				&& rcObjectMgr.playerSettings.HasBoughtAllCostumes == 0 && !boostsScrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();

				if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= mysteryGiftBundleCost
					|| rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes)
				{
					rcObjectMgr.playerSettings.TotalSnowflakeCount -= mysteryGiftBundleCost;
					rcKISSMetrics.SendEventWithParams("Bought Shop Item", "Bought Shop Item", "Mystery Gift Bundle");

					RefreshButtons(false);
					initialSubShop = SubShops.BOOSTS;
					frontEndController.mysteryGiftScreen.isBought = true;
					frontEndController.mysteryGiftScreen.nbGifts = 3;
					frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.RECIEVED_MYSTERY_GIFT, false);
				}
				else
				{
					showBuySnowflakesBox = true;
					requiredSnowflakes = mysteryGiftBundleCost;
				}
			}

			// Skip purchases tell the challenge screen which length to skip, switch to it, and
			// hide the back button.
			if (skipLevel1Button.mainButton.Released && !inIncreaseCoroutine && !boostsScrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();

				if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= skipShortCost
					|| rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes)
				{
					rcObjectMgr.playerSettings.TotalSnowflakeCount -= skipShortCost;
					rcKISSMetrics.SendEventWithParams("Bought Shop Item", "Bought Shop Item", "Skip Short Challenge");

					RefreshButtons(false);
					initialSubShop = SubShops.BOOSTS;
					frontEndController.challengeScreen.manualSkip = rcChallengeManager.ChallengeLength.SHORT;
					frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.CHALLENGES, false);
					SetBackButtonActive(false);
				}
				else
				{
					showBuySnowflakesBox = true;
					requiredSnowflakes = skipShortCost;
				}
			}
			if (skipLevel2Button.mainButton.Released && !inIncreaseCoroutine && !boostsScrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();

				if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= skipMediumCost
					|| rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes)
				{
					rcObjectMgr.playerSettings.TotalSnowflakeCount -= skipMediumCost;
					rcKISSMetrics.SendEventWithParams("Bought Shop Item", "Bought Shop Item", "Skip Medium Challenge");

					RefreshButtons(false);
					initialSubShop = SubShops.BOOSTS;
					frontEndController.challengeScreen.manualSkip = rcChallengeManager.ChallengeLength.MEDIUM;
					frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.CHALLENGES, false);
					SetBackButtonActive(false);
				}
				else
				{
					showBuySnowflakesBox = true;
					requiredSnowflakes = skipMediumCost;
				}
			}
			if (skipLevel3Button.mainButton.Released && !inIncreaseCoroutine && !boostsScrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();

				if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= skipLongCost
					|| rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes)
				{
					rcObjectMgr.playerSettings.TotalSnowflakeCount -= skipLongCost;
					rcKISSMetrics.SendEventWithParams("Bought Shop Item", "Bought Shop Item", "Skip Long Challenge");

					RefreshButtons(false);
					initialSubShop = SubShops.BOOSTS;
					frontEndController.challengeScreen.manualSkip = rcChallengeManager.ChallengeLength.LONG;
					frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.CHALLENGES, false);
					SetBackButtonActive(false);
				}
				else
				{
					showBuySnowflakesBox = true;
					requiredSnowflakes = skipLongCost;
				}
			}

			// Headstarts add to NumberMotorbikeBoostAvailable and save the profile at once rather
			// than on quit.
			if (motorbikeButton.mainButton.Released && !inIncreaseCoroutine && !boostsScrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();

				if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= headstartCost
					|| rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes)
				{
					rcObjectMgr.playerSettings.TotalSnowflakeCount -= headstartCost;
					rcKISSMetrics.SendEventWithParams("Bought Shop Item", "Bought Shop Item", "Headstart Single");

					RefreshButtons(false);

					rcObjectMgr.playerSettings.NumberMotorbikeBoostAvailable++;
					ProfileManager.Instance().Save();
					initialSubShop = SubShops.BOOSTS;
				}
				else
				{
					showBuySnowflakesBox = true;
					requiredSnowflakes = headstartCost;
				}
			}

			if (motorbikeTripleButton.mainButton.Released && !inIncreaseCoroutine && !boostsScrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();

				if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= headstartBundleCost
					|| rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes)
				{
					rcObjectMgr.playerSettings.TotalSnowflakeCount -= headstartBundleCost;
					rcKISSMetrics.SendEventWithParams("Bought Shop Item", "Bought Shop Item", "Headstart Triple");

					RefreshButtons(false);

					rcObjectMgr.playerSettings.NumberMotorbikeBoostAvailable += 3;
					ProfileManager.Instance().Save();
					initialSubShop = SubShops.BOOSTS;
				}
				else
				{
					showBuySnowflakesBox = true;
					requiredSnowflakes = headstartBundleCost;
				}
			}

			// On release it sets the boosts tab as the starting tab and adds 500 to
			// TotalBoostsPurchaseCost; the ownership and visibility of the costume snowman are not
			// changed here.
			if (toggleCostumeSnowman.JustReleased)
			{
				rcObjectMgr.eventMgr.FireTap();
				
				initialSubShop = SubShops.BOOSTS;
				rcObjectMgr.playerSettings.TotalBoostsPurchaseCost += 500;
				rcLogger.LogError("Used toggle costume snowman button", rcLogger.LogFilters.all);
			}

			// The three upgrade tracks run after the boost handlers, so a shortfall on an upgrade
			// overrides an earlier one's cost in requiredSnowflakes.
			DoUpgradeButton(snowdogDurationUpgradeInfo, ref rcObjectMgr.playerSettings.CurrentSnowdogDurationLevel, ref showBuySnowflakesBox, ref requiredSnowflakes);

			DoUpgradeButton(motorbikeDurationUpgradeInfo, ref rcObjectMgr.playerSettings.CurrentMotorbikeDurationLevel, ref showBuySnowflakesBox, ref requiredSnowflakes);

			DoUpgradeButton(goldenSnowflakeUpgradeInfo, ref rcObjectMgr.playerSettings.CurrentGoldenSnowflakeLevel, ref showBuySnowflakesBox, ref requiredSnowflakes);
			
			// A zero cost never opens the dialog, even if the flag was set.
			if (showBuySnowflakesBox && requiredSnowflakes > 0)
			{
				rcLogger.Log("requiredSnowflakes=" + requiredSnowflakes);
				rcObjectMgr.iapManager.ShowInstanceBuyDialog(requiredSnowflakes, purchaseComplete);
			}
		}
	}

	public void ShowInstanceBuyDialog(int requiredSnowflakes)
	{
		rcObjectMgr.iapManager.ShowInstanceBuyDialog(requiredSnowflakes, purchaseComplete);
	}

	/// <summary>
	/// Callback for store purchases, restores and buy dialogs. The buttons are redrawn silently
	/// only on success, but the profile is saved either way.
	/// </summary>
	public void purchaseComplete(bool result)
	{
		rcLogger.Log("Purchase Complete: ");

		if (result)
		{
			RefreshButtons(false, false);
		}

		ProfileManager.Instance().Save();
	}

	/// <summary>
	/// Locks all four tabs, the costume list and the costume buttons so that only Yes or No can
	/// act, and shows the total unpaid cost.
	/// </summary>
	void ShowBuyCostumePrompt(DestinationFromBuyPrompt dstFromButPrompt)
	{
		buyCostumePrompt.SetActive(true);
		buyCostumeNo.State = buyCostumeYes.State = rcHudMultiStateButton.ButtonState.kNormal;
		costumeCost.text = GetCostOfUnboughtItems().ToString();

		snowflakesButton.AcceptInput(false);
		boostsButton.AcceptInput(false);
		upgradesButton.AcceptInput(false);
		costumesButton.AcceptInput(false);
		desitinationFromBuyPrompt = dstFromButPrompt;	// We will use this if they buy it from the buy costume prompt so we can return to where we came from

		costumesScrollingSelection.AcceptInput(false);
		costumeButtonInitialiser.DeactivateButtons();
	}

	/// <summary>
	/// Unlocks the input that ShowBuyCostumePrompt locked and re-arms the one-frame guard, then
	/// continues to the recorded destination. For BACK it quits the shop and reselects the starting
	/// tab; for the other destinations it shows that tab's list and hides the costume list.
	/// </summary>
	void HideBuyCostumePrompt(bool didBuy)
	{
		buyCostumePrompt.SetActive(false);
		justEnteredCostumePrompt = true;

		snowflakesButton.AcceptInput(true);
		boostsButton.AcceptInput(true);
		upgradesButton.AcceptInput(true);
		costumesButton.AcceptInput(true);
		costumeButtonInitialiser.ActivateButtons();
		costumesScrollingSelection.AcceptInput(true);
		costumesButton.State = rcHudMultiStateButton.ButtonState.kNormal;

		switch (desitinationFromBuyPrompt)
		{
			case DestinationFromBuyPrompt.BACK:
				didPurchaseOnExit = didBuy;
				QuitShop();
				SetSubShop();
				break;
			case DestinationFromBuyPrompt.BOOSTS:
				boostsScrollingSelection.gameObject.SetActive(true);
				costumesScrollingSelection.gameObject.SetActive(false);
				snowflakeDisplay.ShowTicketCount (true);
				boostsButton.State = rcHudMultiStateButton.ButtonState.kSelected;
				break;
			case DestinationFromBuyPrompt.SNOWFLAKES:
				snowflakesScrollingSelection.gameObject.SetActive(true);
				costumesScrollingSelection.gameObject.SetActive(false);
				snowflakesButton.State = rcHudMultiStateButton.ButtonState.kSelected;
				break;
			case DestinationFromBuyPrompt.UPGRADES:
				upgradesScrollingSelection.gameObject.SetActive(true);
				costumesScrollingSelection.gameObject.SetActive(false);
				upgradesButton.State = rcHudMultiStateButton.ButtonState.kSelected;
				break;
		}
	}

	/// <summary>
	/// While true, UpdateVirtual does nothing. AnnounceInfinateSnowflakes sets it, and
	/// ResumeControl clears it.
	/// </summary>
	private bool underExternalControl;

	public rcHudOkPrompt		inifinitePrompt;
	/// <summary>
	/// Redraws the buttons with no sound so they show the unlimited state, then hands control to
	/// the prompt, passing itself to Show.
	/// </summary>
	public void AnnounceInfinateSnowflakes()
	{
		RefreshButtons(true, false);
		inifinitePrompt.Show(this);
		underExternalControl = true;
	}

	public void ResumeControl()
	{
		underExternalControl = false;
	}

	/// <summary>
	/// Rebuilds every button from current settings. playSound plays the purchase effect, and
	/// initialRun also sets the static titles. All of the work depends on iapManager being present,
	/// so nothing is redrawn when it is null.
	/// </summary>
	public void RefreshButtons(bool initialRun, bool playSound = true)
	{
		if (playSound)
		{
			rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Purchase", rcAction.AudioType.SFX, false);
		}

		if(rcObjectMgr.iapManager != null)
		{
			foreach (rcIAPManager.rcBuySnowflakeInfo iterator in rcObjectMgr.iapManager.buySnowflakesInfo)
			{
				// Only store products that have a matching button are drawn, and the inner loop
				// stops at the first matching name.
				foreach (rcBuySnowflakeButtonInfo iterator2 in buySnowflakeButtons)
				{
					if (iterator2.storeProductName == iterator.storeProductName)
					{
						iterator2.button.SetName(iterator2.name);
						string resultString = rcStringMgr.GetString("CURRENCY_UNITS"); // Format into a "1,000"
						iterator2.button.SetSubTitle(string.Format(resultString, iterator.numSnowflakes));
						iterator2.button.SetCost(iterator.realCost);
						iterator2.button.SetBought(rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes);

						break;
					}
				}
			}

			costumeButtonInitialiser.ResetBoughtItems();

			if (initialRun)
			{
				buyDoubleSnowflakesButton.button.SetName(buyDoubleSnowflakesButton.name);
				buyDoubleSnowflakesButton.button.SetSubTitle("CUR_ITEM_BODY_SNOWGLOBE");
			}

			// Once the in-game multiplier exceeds 1, the restore button is disabled; nothing here
			// enables it again.
			if (rcObjectMgr.playerSettings.InGameSnowflakeMultiplier > 1)
			{
				restorePurchasesButton.mainButton.disabled = true;
			}

			buyDoubleSnowflakesButton.button.SetCost(rcObjectMgr.iapManager.doubleSnowflakesInfo.realCost);
			buyDoubleSnowflakesButton.button.SetBought(rcObjectMgr.playerSettings.InGameSnowflakeMultiplier > 1 || rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes);

			UpdateDisplay(rcObjectMgr.playerSettings.TotalSnowflakeCount, rcObjectMgr.playerSettings.TicketCount);

			SetupBoostsElements(initialRun);

			// count is the level shown on each button, starting at 1 for every track and advancing
			// only for entries that have a button.
			int count = 1;
			foreach (rcUpgradeInfo upgradeInfo in snowdogDurationUpgradeInfo)
			{
				if (upgradeInfo.button != null)
				{
					UpdateUpgradeButton(upgradeInfo.button, snowdogDurationUpgradeInfo, count++, rcObjectMgr.playerSettings.CurrentSnowdogDurationLevel);
				}
			}

			count = 1;
			foreach (rcUpgradeInfo upgradeInfo in motorbikeDurationUpgradeInfo)
			{
				if (upgradeInfo.button != null)
				{
					UpdateUpgradeButton(upgradeInfo.button, motorbikeDurationUpgradeInfo, count++, rcObjectMgr.playerSettings.CurrentMotorbikeDurationLevel);
				}
			}

			count = 1;
			foreach (rcUpgradeInfo upgradeInfo in goldenSnowflakeUpgradeInfo)
			{
				if (upgradeInfo.button != null)
				{
					UpdateUpgradeButton(upgradeInfo.button, goldenSnowflakeUpgradeInfo, count++, rcObjectMgr.playerSettings.CurrentGoldenSnowflakeLevel);
				}
			}
			UpdateAvailableItemsButtons();
		}
	}

	/// <summary>
	/// Clears the purchase gate flag. If the exit came from a purchase made in the buy prompt,
	/// HideSnowflakes is delayed by two seconds through Invoke by method name.
	/// </summary>
	public override void OnExit()
	{
		base.OnExit();

		rcLogger.Log("FrontEndShopScreen: OnExit: stayPaused=" + stayPaused);

		inIncreaseCoroutine = false;

		if (didPurchaseOnExit)
		{
			Invoke("HideSnowflakes", 2.0f);
		}
		else
		{
			HideSnowflakes();
		}
	}

	/// <summary>
	/// Redraws silently every time the component is enabled, so prices and bought states are
	/// current before the first update.
	/// </summary>
	void OnEnable()
	{
		RefreshButtons(false, false);
	}

	void HideSnowflakes()
	{

	}

	void OnDisable()
	{
	}

	/// <summary>
	/// Checks only the five items the snowman is wearing, cast from their saved ints to each slot's
	/// enum. Example: a bought hat with an unbought face item gives false.
	/// </summary>
	public bool AreAllCostumeItemsBought()
	{
		return rcObjectMgr.playerSettings.BoughtHeadItems[(rcSnowmanController.HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat]
			&& rcObjectMgr.playerSettings.BoughtFaceItems[(rcSnowmanController.FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem]
			&& rcObjectMgr.playerSettings.BoughtNeckItems[(rcSnowmanController.NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem]
			&& rcObjectMgr.playerSettings.BoughtChestItems[(rcSnowmanController.ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem]
			&& rcObjectMgr.playerSettings.BoughtWaistItems[(rcSnowmanController.WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem];
	}

	/// <summary>
	/// Sums the costs of the worn items that are not yet owned. Example: an unowned face item
	/// costing 150 and an unowned waist item costing 300, with the rest owned, gives 450.
	/// </summary>
	public int GetCostOfUnboughtItems()
	{
		int cost = 0;

		if (!rcObjectMgr.playerSettings.BoughtHeadItems[(rcSnowmanController.HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat])
			cost += rcObjectMgr.playerSettings.headItemsCost[(rcSnowmanController.HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat];

		if (!rcObjectMgr.playerSettings.BoughtFaceItems[(rcSnowmanController.FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem])
			cost += rcObjectMgr.playerSettings.faceItemsCost[(rcSnowmanController.FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem];

		if (!rcObjectMgr.playerSettings.BoughtNeckItems[(rcSnowmanController.NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem])
			cost += rcObjectMgr.playerSettings.neckItemsCost[(rcSnowmanController.NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem];

		if (!rcObjectMgr.playerSettings.BoughtChestItems[(rcSnowmanController.ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem])
			cost += rcObjectMgr.playerSettings.chestItemsCost[(rcSnowmanController.ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem];

		if (!rcObjectMgr.playerSettings.BoughtWaistItems[(rcSnowmanController.WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem])
			cost += rcObjectMgr.playerSettings.waistItemsCost[(rcSnowmanController.WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem];

		return cost;
	}

	/// <summary>
	/// Marks each unpaid worn item as bought, logs and reports it, and records it as the new revert
	/// target, then redraws with sound. It does not touch the balance; the caller deducts
	/// GetCostOfUnboughtItems first.
	/// </summary>
	public void BuyAllUnboughtItems()
	{
		if (!rcObjectMgr.playerSettings.BoughtHeadItems[(rcSnowmanController.HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat])
		{
			GetHeadItem((rcSnowmanController.HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat).SetBought();
			rcLogger.Log("Bought Shop Item: " + (rcSnowmanController.HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat, rcLogger.LogFilters.all);
			rcKISSMetrics.SendEventWithParams("Bought Shop Item", "Bought Shop Item", ((rcSnowmanController.HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat).ToString());

			beforePreviewHeadwear = (rcSnowmanController.HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat;
		}

		if (!rcObjectMgr.playerSettings.BoughtFaceItems[(rcSnowmanController.FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem])
		{
			GetFaceItem((rcSnowmanController.FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem).SetBought();
			rcLogger.Log("Bought Shop Item: " + (rcSnowmanController.FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem, rcLogger.LogFilters.all);
			rcKISSMetrics.SendEventWithParams("Bought Shop Item", "Bought Shop Item", ((rcSnowmanController.FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem).ToString());

			beforePreviewFacewear = (rcSnowmanController.FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem;
		}

		if (!rcObjectMgr.playerSettings.BoughtNeckItems[(rcSnowmanController.NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem])
		{
			GetNeckItem((rcSnowmanController.NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem).SetBought();
			rcLogger.Log("Bought Shop Item: " + (rcSnowmanController.NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem, rcLogger.LogFilters.all);
			rcKISSMetrics.SendEventWithParams("Bought Shop Item", "Bought Shop Item", ((rcSnowmanController.NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem).ToString());

			beforePreviewNeckwear = (rcSnowmanController.NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem;
		}

		if (!rcObjectMgr.playerSettings.BoughtChestItems[(rcSnowmanController.ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem])
		{
			GetChestItem((rcSnowmanController.ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem).SetBought();
			rcLogger.Log("Bought Shop Item: " + (rcSnowmanController.ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem, rcLogger.LogFilters.all);
			rcKISSMetrics.SendEventWithParams("Bought Shop Item", "Bought Shop Item", ((rcSnowmanController.ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem).ToString());

			beforePreviewChestwear = (rcSnowmanController.ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem;
		}

		if (!rcObjectMgr.playerSettings.BoughtWaistItems[(rcSnowmanController.WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem])
		{
			GetWaistItem((rcSnowmanController.WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem).SetBought();
			rcLogger.Log("Bought Shop Item: " + (rcSnowmanController.WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem, rcLogger.LogFilters.all);
			rcKISSMetrics.SendEventWithParams("Bought Shop Item", "Bought Shop Item", ((rcSnowmanController.WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem).ToString());

			beforePreviewWaistwear = (rcSnowmanController.WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem;
		}

		RefreshButtons(false);
	}

	/// <summary>
	/// Set when the application is quitting, so the revert that runs from OnDestroy is skipped
	/// during shutdown.
	/// </summary>
	bool isQuittingApp = false;
	void OnApplicationQuit()
	{
		isQuittingApp = true;
	}

	/// <summary>
	/// Puts the saved beforePreview item into every slot whose worn item is not owned and reloads
	/// the costume snowman. If anything was reverted and all five slots end at 0, custom snowman
	/// use is turned off and the other snowman is shown.
	/// </summary>
	public void RemoveAllUnboughtItems()
	{
		if (isQuittingApp)
			return;

		bool needReload = false;

		rcLogger.Log("RemoveAllUnboughtItems");

		if (!rcObjectMgr.playerSettings.BoughtHeadItems[(rcSnowmanController.HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat])
		{
			rcObjectMgr.playerSettings.CustomSnowmanHat = (int)beforePreviewHeadwear;
			rcSnowmanController.GetInstance().ChangeHeadItem(beforePreviewHeadwear);
			needReload = true;
		}

		if (!rcObjectMgr.playerSettings.BoughtFaceItems[(rcSnowmanController.FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem])
		{
			rcObjectMgr.playerSettings.CustomSnowmanFaceItem = (int)beforePreviewFacewear;
			rcSnowmanController.GetInstance().ChangeFaceItem(beforePreviewFacewear);
			needReload = true;
		}

		if (!rcObjectMgr.playerSettings.BoughtNeckItems[(rcSnowmanController.NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem])
		{
			rcObjectMgr.playerSettings.CustomSnowmanNeckItem = (int)beforePreviewNeckwear;
			rcSnowmanController.GetInstance().ChangeNeckItem(beforePreviewNeckwear);
			needReload = true;
		}

		if (!rcObjectMgr.playerSettings.BoughtChestItems[(rcSnowmanController.ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem])
		{
			rcObjectMgr.playerSettings.CustomSnowmanChestItem = (int)beforePreviewChestwear;
			rcSnowmanController.GetInstance().ChangeChestItem(beforePreviewChestwear);
			needReload = true;
		}

		if (!rcObjectMgr.playerSettings.BoughtWaistItems[(rcSnowmanController.WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem])
		{
			rcObjectMgr.playerSettings.CustomSnowmanWaistItem = (int)beforePreviewWaistwear;
			rcSnowmanController.GetInstance().ChangeWaistItem(beforePreviewWaistwear);
			needReload = true;
		}

		rcSnowmanController.GetInstance().ReloadCostumeSnowman();

		if (needReload == true
			&&rcObjectMgr.playerSettings.CustomSnowmanHat == 0
			&& rcObjectMgr.playerSettings.CustomSnowmanFaceItem == 0
			&& rcObjectMgr.playerSettings.CustomSnowmanNeckItem == 0
			&& rcObjectMgr.playerSettings.CustomSnowmanChestItem == 0
			&& rcObjectMgr.playerSettings.CustomSnowmanWaistItem == 0
		   )
		{
			rcObjectMgr.playerSettings.UsingCustomSnowman = false;
			billySnowman.SetActive(!rcObjectMgr.playerSettings.UsingCustomSnowman);
			costumeSnowman.SetActive(rcObjectMgr.playerSettings.UsingCustomSnowman);
		}
	}

	/// <summary>
	/// One candidate for the random gift, with its pick weight.
	/// </summary>
	class RandomClothesItem
	{
		public string 	name;
		public Texture2D texture;
		public float	chance;
		public CostumeInfo costumeInfo;
	}

	/// <summary>
	/// The weight is the inverse of the item's cost, so cheaper items are picked more often.
	/// Example: a cost of 200 gives 0.005. Returns the weight so the caller can keep a running
	/// total.
	/// </summary>
	private float AddRandomItem(string name, Texture2D texture, CostumeInfo costumeInfo, 
		ref List<RandomClothesItem> itemsToChooseFrom)
	{
		RandomClothesItem newItem = new RandomClothesItem();
		newItem.name = name;
		newItem.texture = texture;
		newItem.chance = 1.0f / costumeInfo.GetCost();
		newItem.costumeInfo = costumeInfo;
		itemsToChooseFrom.Add(newItem);
		rcLogger.Log("Adding " + newItem.name + ". Chance=" + newItem.chance);
		return newItem.chance;
	}

	/// <summary>
	/// Weighted random pick over every unowned item. For example, with costs 100 and 400, the
	/// weights are 0.01 and 0.0025 and the total is 0.0125. A roll of 0.011 passes the first
	/// cumulative 0.01 and lands on the second item. The chosen item is marked bought and the
	/// all-costumes flag is updated.
	/// </summary>
	public void GetRandomClothesItem(out string displayName, out Texture2D texture)
	{
		List<RandomClothesItem> itemsToChooseFrom = new List<RandomClothesItem>();

		float totalChance = 0;

		foreach (var headItem in headItems)
		{
			rcSnowmanController.HeadItem id = headItem.id;
			if (!rcObjectMgr.playerSettings.BoughtHeadItems[id])
				totalChance += AddRandomItem(headItem.name, headItem.texture, headItem, ref itemsToChooseFrom);
		}

		foreach (var faceItem in faceItems)
		{
			rcSnowmanController.FaceItem id = faceItem.id;
			if (!rcObjectMgr.playerSettings.BoughtFaceItems[id])
				totalChance += AddRandomItem(faceItem.name, faceItem.texture, faceItem, ref itemsToChooseFrom);
		}

		foreach (var neckItem in neckItems)
		{
			rcSnowmanController.NeckItem id = neckItem.id;
			if (!rcObjectMgr.playerSettings.BoughtNeckItems[id])
				totalChance += AddRandomItem(neckItem.name, neckItem.texture, neckItem, ref itemsToChooseFrom);
		}

		foreach (var chestItem in chestItems)
		{
			rcSnowmanController.ChestItem id = chestItem.id;
			if (!rcObjectMgr.playerSettings.BoughtChestItems[id])
				totalChance += AddRandomItem(chestItem.name, chestItem.texture, chestItem, ref itemsToChooseFrom);
		}

		foreach (var waistItem in waistItems)
		{
			rcSnowmanController.WaistItem id = waistItem.id;
			if (!rcObjectMgr.playerSettings.BoughtWaistItems[id])
				totalChance += AddRandomItem(waistItem.name, waistItem.texture, waistItem, ref itemsToChooseFrom);
		}

		float randomNumber = UnityEngine.Random.Range(0f, totalChance);

		rcLogger.Log("totalChance=" + totalChance);
		rcLogger.Log("randomNumber=" + randomNumber);

		float cumulativeChance = 0.0f;
		foreach (var randomClothesItem in itemsToChooseFrom)
		{
			cumulativeChance += randomClothesItem.chance;
			if (cumulativeChance >= randomNumber)
			{
				displayName = randomClothesItem.name;
				texture = randomClothesItem.texture;
				randomClothesItem.costumeInfo.SetBought();
				costumeButtonInitialiser.ResetBoughtItems();

				if (GetAreAllClothItemPurchased())
					rcObjectMgr.playerSettings.HasBoughtAllCostumes = 1;

				return;
			}
		}

		// Reached when no unowned items remain: the total is zero, the list is empty, and the
		// outputs are set to empty.
		rcLogger.LogError("Couldn't find a random clothes item");
		displayName = string.Empty;
		texture = null;
	}

	/// <summary>
	/// Counts unowned entries across all five slot lists; SetupBoostsElements uses it to grey out
	/// the triple gift below three.
	/// </summary>
	public int GetNumClotheItemsNotPurchased()
	{
		int num = 0;

		foreach (var headItem in headItems)
		{
			if(headItem.IsBought() == false)
				num++;
		}

		foreach (var faceItem in faceItems)
		{
			if(faceItem.IsBought() == false)
				num++;
		}
		foreach (var neckItem in neckItems)
		{
			if(neckItem.IsBought() == false)
				num++;
		}

		foreach (var chestItem in chestItems)
		{
			if(chestItem.IsBought() == false)
				num++;
		}

		foreach (var waistItem in waistItems)
		{
			if(waistItem.IsBought() == false)
				num++;
		}

		return num;
	}

	/// <summary>
	/// True when every entry in all five lists is owned, and also true when the lists are empty.
	/// </summary>
	public bool GetAreAllClothItemPurchased()
	{
		bool allPurchased = true;

		foreach (var headItem in headItems)
		{
			allPurchased = allPurchased && headItem.IsBought();
		}

		foreach (var faceItem in faceItems)
		{
			allPurchased = allPurchased && faceItem.IsBought();
		}
		foreach (var neckItem in neckItems)
		{
			allPurchased = allPurchased && neckItem.IsBought();
		}

		foreach (var chestItem in chestItems)
		{
			allPurchased = allPurchased && chestItem.IsBought();
		}

		foreach (var waistItem in waistItems)
		{
			allPurchased = allPurchased && waistItem.IsBought();
		}

		return allPurchased;
	}
}
