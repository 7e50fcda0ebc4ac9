// The shop and the economy: each test builds the part of FrontEndShop_Baked that its path reads.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Head = rcSnowmanController.HeadItem;

public class ShopTests
{
	/// <summary>
	/// Starts with no snowflakes and the intro unseen. The shop opens on the welcome prompt, with
	/// the lists and the back button hidden. The gift prompt's OK credits 100 and marks the intro
	/// seen, and the lists show one frame later.
	/// </summary>
	[Fact]
	public void C1_FirstVisitGivesTheSnowflakeGiftThenBackLeavesTheShop()
	{
		PlayerSettings ps = Profile(0, false);
		rcFrontEndShopScreen s = Open();
		Assert.True(s.shopWelcomePrompt.activeSelf);
		Assert.False(s.shopDisplays.activeSelf);
		Assert.False(s.backButton.gameObject.activeSelf);

		Tap(s.welcomeOkButton);
		Assert.True(s.snowflakeGiftPrompt.activeSelf);
		Tap(s.giftOkButton);
		Assert.Equal(100, ps.TotalSnowflakeCount);
		Assert.True(ps.HasSeenShopIntro);
		Frames(1);
		Assert.True(s.shopDisplays.activeSelf);

		Tap(s.backButton);
		LeftForTheAdScene();
		// Unity's overloaded == makes s compare equal to null once its object is destroyed, which
		// happens when the shop leaves for the ad scene.
		Assert.True(s == null);
		Scene.NoExceptions();
	}

	/// <summary>
	/// The first tap on an unbought hat only previews it: the costume snowman wears it and its row
	/// shows as equipped, but the hat is not bought.
	/// </summary>
	[Fact]
	public void C2_PreviewAHatThenEquipTheDefaultSnowman()
	{
		PlayerSettings ps = Profile(0);
		rcFrontEndShopScreen s = Open();
		rcFrontEndCostumeButton woolly = HatButtons(s)[0];

		Tap(woolly.mainButton);
		Assert.True(ps.UsingCustomSnowman);
		Assert.Equal((int)Head.HAT_WOOLLY, ps.CustomSnowmanHat);
		Assert.True(Costume(s, "HAT_WOOLLY").activeSelf);
		Assert.True(s.costumeSnowman.activeSelf && !s.billySnowman.activeSelf);
		Assert.True(woolly.epuippedTextures[0].activeSelf);
		Assert.False(ps.BoughtHeadItems[Head.HAT_WOOLLY]);

		// The default snowman's equip button switches back to Billy and clears the hat row's
		// equipped mark.
		Tap(s.costumeButtonInitialiser.defaultSnowmanButton.equipButton);
		Assert.False(ps.UsingCustomSnowman);
		Assert.True(s.billySnowman.activeSelf && !s.costumeSnowman.activeSelf);
		Assert.False(woolly.epuippedTextures[0].activeSelf);
		Scene.NoExceptions();
	}

	/// <summary>
	/// Two taps on the same hat: the first previews it and the second buys it. With 1000 snowflakes
	/// and a 100 price, 900 are left, 100 are spent and one item is counted.
	/// </summary>
	[Fact]
	public void C3_BuyTheSelectedHatThenBuyTheWornOneOnLeaving()
	{
		PlayerSettings ps = Profile(1000);
		rcFrontEndShopScreen s = Open();
		rcFrontEndCostumeButton[] hats = HatButtons(s);

		Tap(hats[0].mainButton);
		Tap(hats[0].mainButton);
		Assert.True(ps.BoughtHeadItems[Head.HAT_WOOLLY]);
		Assert.Equal(900, ps.TotalSnowflakeCount);
		Assert.Equal(100, ps.TotalSnowflakesSpent);
		Assert.Equal(1, ps.TotalNumItemsPurchased);
		Assert.True(hats[0].isBought);

		// The bobble hat is only previewed, so leaving while wearing it raises the buy prompt
		// priced 300. Yes takes 900 - 300 = 600 and keeps it as the worn hat.
		Tap(hats[1].mainButton);
		Tap(s.backButton);
		Assert.True(s.buyCostumePrompt.activeSelf);
		Assert.Equal("300", s.costumeCost.text);
		Tap(s.buyCostumeYes);
		Assert.True(ps.BoughtHeadItems[Head.HAT_BOBBLE]);
		Assert.Equal(600, ps.TotalSnowflakeCount);
		Assert.Equal((int)Head.HAT_BOBBLE, ps.CustomSnowmanHat);
		LeftForTheAdScene();
		Scene.NoExceptions();
	}

	/// <summary>
	/// With 3000 snowflakes, three tickets take 2000 (1000 left) and three headstarts take 50 more,
	/// leaving 950.
	/// </summary>
	[Fact]
	public void C4_BuyCheckpointTicketsAndMotorbikeHeadstarts()
	{
		PlayerSettings ps = Profile(3000);
		rcFrontEndShopScreen s = Open();
		Tap(s.boostsButton);
		Assert.True(s.boostsScrollingSelection.gameObject.activeSelf);
		Assert.False(s.costumesScrollingSelection.gameObject.activeSelf);
		// The ticket count on the snowflake display is expected to render while the boosts tab is
		// open.
		Assert.True(s.snowflakeDisplay.ticketsText.renderer.enabled);

		Tap(s.checkpointTripleTicketButton.mainButton);
		Assert.Equal(3, ps.TicketCount);
		Assert.Equal(2000, ps.TotalBoostsPurchaseCost);
		Tap(s.motorbikeTripleButton.mainButton);
		Assert.Equal(3, ps.NumberMotorbikeBoostAvailable);
		Assert.Equal(950, ps.TotalSnowflakeCount);
		// ten tickets cost 5000: the offer covers the 4050 short
		Tap(s.checkpointTenTicketButton.mainButton);
		// Exactly one offer must be raised, and it is for the 5000 pack, since the 1000 pack would
		// not cover the 4050 shortfall.
		Assert.Single(Scene.Log.FindAll(l => l.StartsWith("EtceteraAndroid alert: Not enough snowflakes - Buy 5000 snowflakes")));
		Scene.NoExceptions();
	}

	[Fact]
	public void C5_BuyTheLastUpgradeOfATrack()
	{
		// The snowdog track is at level 3 and the other two are full. Entry [2] costs 1000 * 3 =
		// 3000, so 5000 falls to 2000 and the snowdog reaches 4; with all three tracks at 4,
		// HasBoughtAllUpgrades becomes 1.
		PlayerSettings ps = Profile(5000);
		ps.CurrentSnowdogDurationLevel = 3;
		ps.CurrentMotorbikeDurationLevel = ps.CurrentGoldenSnowflakeLevel = 4;
		rcFrontEndShopScreen s = Open();
		Tap(s.upgradesButton);
		// Entry [3] is the full-track entry, and it is already disabled before anything is bought.
		Assert.True(s.snowdogDurationUpgradeInfo[3].button.mainButton.disabled);

		Tap(s.snowdogDurationUpgradeInfo[2].button.mainButton);
		Assert.Equal(4, ps.CurrentSnowdogDurationLevel);
		Assert.Equal(2000, ps.TotalSnowflakeCount);
		Assert.Equal(1, ps.HasBoughtAllUpgrades);
		Scene.NoExceptions();
	}

	[Fact]
	public void C6_AGiftFromASignedInFacebookFriendGivesAHatAndLeaves()
	{
		// The friend's gift request is made and the login started before the shop opens, with one
		// frame in between. The gift is then waiting when the shop starts, and its screen shows in
		// place of the shop.
		PlayerSettings ps = Profile(0);
		FacebookService.SignInTestUser("Ann");
		string id = FacebookService.ReceiveGiftRequest("Bob");
		rcObjectMgr.facebookManager.StartLogin(false);
		Host.Frame();
		rcFrontEndShopScreen s = Open(gift: true);
		rcFrontEndReceivedMysteryGiftScreen g = s.frontEndController.mysteryGiftScreen;
		Assert.True(g.gameObject.activeSelf);
		Assert.False(s.gameObject.activeSelf);
		Assert.Equal("BOB sent you a present!", g.text.text);

		// The first accept opens the present. The request is marked accepted and removed from both
		// the service and the manager, and exactly one of the two hats becomes owned, named on the
		// opened present.
		Tap(g.acceptButton);
		Assert.Contains(id, ps.GiftsAccepted);
		Assert.Empty(FacebookService.GetRequests());
		Assert.Empty(rcObjectMgr.facebookManager.Gifts);
		Assert.True(g.openedPresent.activeSelf);
		Assert.Equal(1, Owned(ps));
		Assert.Contains(g.openPresentText.text, new[] { "Woolly hat", "Bobble hat" });

		// The second accept closes the gift screen, and the shop then leaves for the ad scene.
		Tap(g.acceptButton);
		LeftForTheAdScene();
		Scene.NoExceptions();
	}

	[Fact]
	public void C7_SkipTheShortChallenge()
	{
		// Skipping the first level costs 50 of the 100 snowflakes. It hands over to the challenges
		// screen and hides the shop's back button, while the first challenge is still the location
		// one.
		PlayerSettings ps = Profile(100);
		rcFrontEndShopScreen s = Open(challenges: true);
		Tap(s.boostsButton);
		Tap(s.skipLevel1Button.mainButton);
		rcFrontEndChallengesScreen c = s.frontEndController.challengeScreen;
		Assert.Equal(50, ps.TotalSnowflakeCount);
		Assert.True(c.gameObject.activeSelf);
		Assert.False(s.backButton.gameObject.activeSelf);
		Assert.Equal(rcChallengeManager.ChallengeType.TRAVEL_TO_X_LOCATION, ps.CurrentChallenges[0].challengeType);

		// After 120 frames the skipped challenge has been replaced and the second one stays. After
		// 100 more frames the shop is back with its back button.
		Frames(120);
		Assert.NotEqual(rcChallengeManager.ChallengeType.TRAVEL_TO_X_LOCATION, ps.CurrentChallenges[0].challengeType);
		Assert.Equal(rcChallengeManager.ChallengeType.USE_X_TICKETS, ps.CurrentChallenges[1].challengeType);
		Frames(100);
		Assert.True(s.gameObject.activeSelf && !c.gameObject.activeSelf);
		Assert.True(s.backButton.gameObject.activeSelf);
		Scene.NoExceptions();
	}

	[Fact]
	public void C8_AnUnpaidPurchaseFailsThenAnApprovedOfferCreditsTheSnowflakes()
	{
		// No approveNextPurchase comes before this pack tap, so the store refuses it. The only
		// result is the failure alert, and no snowflakes are credited.
		PlayerSettings ps = Profile(0);
		rcFrontEndShopScreen s = Open();
		Assert.True(rcObjectMgr.iapManager.ReceivedProductList);
		Tap(s.snowflakesButton);
		Tap(s.buySnowflakeButtons[0].button.mainButton);
		Frames(2);
		Assert.Equal(0, ps.TotalSnowflakeCount);
		Assert.Contains("EtceteraAndroid alert: Purchase failed - Purchase of snowflakes_1000 not completed: no payment was made [OK]", Scene.Log);

		// the harmless mistake: a headstart with too few snowflakes brings the offer of the smallest pack that covers it
		Tap(s.boostsButton);
		// A 25-snowflake headstart with 0 snowflakes buys nothing and marks the first purchase
		// offer as shown. Approving the next store purchase and pressing Yes then credits the 1000
		// pack and its single reward point.
		Tap(s.motorbikeButton.mainButton);
		Assert.Equal(0, ps.NumberMotorbikeBoostAvailable);
		Assert.True(ps.hasFirstIAPPromptBeenShown);
		Assert.Contains("EtceteraAndroid alert: Not enough snowflakes - Buy 1000 snowflakes for $0.99? [Yes | No]", Scene.Log);
		GoogleIAB.approveNextPurchase();
		EtceteraAndroid.pressButton("Yes");
		Frames(2);
		Assert.Equal(1000, ps.TotalSnowflakeCount);
		Assert.Equal(1, ps.ShopRewardCounter);
		Assert.Contains("EtceteraAndroid alert: Purchase successful - Purchase successful [OK]", Scene.Log);

		// With the pack credited, the headstart now goes through: 1000 - 25 = 975.
		Tap(s.motorbikeButton.mainButton);
		Assert.Equal(1, ps.NumberMotorbikeBoostAvailable);
		Assert.Equal(975, ps.TotalSnowflakeCount);
		Scene.NoExceptions();
	}

	// rules, branches and error paths

	[Theory]
	[InlineData("headstart")]
	[InlineData("upgrade")]
	[InlineData("hat")]
	public void C8_TooFewSnowflakes_NothingIsBoughtAndTheDeclinedOfferChargesNothing(string item)
	{
		// With 20 snowflakes every item is out of reach. Each path must raise the 1000-pack offer
		// exactly once, and declining it leaves every tracked value at its start and never begins
		// a purchase.
		PlayerSettings ps = Profile(20);
		rcFrontEndShopScreen s = Open();
		if (item == "headstart")
		{
			Tap(s.boostsButton);
			Tap(s.motorbikeButton.mainButton);
		}
		else if (item == "upgrade")
		{
			Tap(s.upgradesButton);
			Tap(s.snowdogDurationUpgradeInfo[0].button.mainButton);
		}
		else
		{
			// Two taps on the hat: the first only previews it and the second tries to buy it.
			rcFrontEndCostumeButton woolly = HatButtons(s)[0];
			Tap(woolly.mainButton);
			Tap(woolly.mainButton);
		}
		Assert.Single(Scene.Log.FindAll(l => l.StartsWith("EtceteraAndroid alert: Not enough snowflakes - Buy 1000 snowflakes")));
		EtceteraAndroid.pressButton("No");
		Frames(2);
		Assert.Equal(20, ps.TotalSnowflakeCount);
		Assert.Equal(0, ps.NumberMotorbikeBoostAvailable);
		Assert.Equal(1, ps.CurrentSnowdogDurationLevel);
		Assert.False(ps.BoughtHeadItems[Head.HAT_WOOLLY]);
		Assert.DoesNotContain(Scene.Log, l => l.Contains("Preparing to purchase"));
		Scene.NoExceptions();
	}

	[Fact]
	public void C8_OwnedDoubleSnowflakesAreRestoredWhenBillingStartsAgain()
	{
		// An approved purchase of the double pack sets the multiplier to 2, disables the restore
		// button and hides the pack's own buy button.
		PlayerSettings ps = Profile(0);
		rcFrontEndShopScreen s = Open();
		Tap(s.snowflakesButton);
		GoogleIAB.approveNextPurchase();
		Tap(s.buyDoubleSnowflakesButton.button.mainButton);
		Frames(2);
		Assert.Equal(2, ps.InGameSnowflakeMultiplier);
		Assert.True(s.restorePurchasesButton.mainButton.disabled);
		Assert.False(s.buyDoubleSnowflakesButton.button.mainButton.gameObject.activeSelf);

		// a new install on the same account: the store still owns the (unconsumed) double snowflakes
		ps = Profile(0, owned: "double_snowflakes");
		// A fresh profile whose store account already owns the product: opening the shop after
		// billing has started restores the multiplier without any tap.
		Open();
		Assert.Equal(2, ps.InGameSnowflakeMultiplier);
		Scene.NoExceptions();
	}

	[Fact]
	public void C8_RewardPointsReaching17GiveUnlimitedSnowflakes()
	{
		// The counter starts at 16, and the 1000 pack carries rewardPoints 1 (set in Profile). One
		// purchase brings it to 17, which is expected to unlock unlimited snowflakes, show the
		// unlimited prompt and display 999999.
		PlayerSettings ps = Profile(0);
		ps.ShopRewardCounter = 16;
		rcFrontEndShopScreen s = Open();
		Tap(s.snowflakesButton);
		GoogleIAB.approveNextPurchase();
		Tap(s.buySnowflakeButtons[0].button.mainButton);
		Frames(2);
		Assert.True(ps.BoughtUnlimitedSnowflakes);
		Assert.True(s.inifinitePrompt.gameObject.activeSelf);
		Assert.Equal("999999", s.snowflakeDisplay.snowflakeText.text);

		Tap(s.inifinitePrompt.okButton);
		Assert.False(s.inifinitePrompt.gameObject.activeSelf);
		Tap(s.boostsButton);
		// The 5000-snowflake ten-ticket pack then goes through with no offer raised.
		Tap(s.checkpointTenTicketButton.mainButton);
		Assert.Equal(10, ps.TicketCount);
		Scene.NoExceptions();
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void C6_ABoughtMysteryGiftGivesAnUnownedHat_ButNotWhenAllAreOwned(bool allOwned)
	{
		// The bobble hat is always owned and the woolly hat only when allOwned is true, so a
		// bought gift can only give the woolly hat. The gift screen is built, but the shop opens
		// first.
		PlayerSettings ps = Profile(600);
		ps.BoughtHeadItems[Head.HAT_WOOLLY] = allOwned;
		ps.BoughtHeadItems[Head.HAT_BOBBLE] = true;
		rcFrontEndShopScreen s = Open(gift: true);
		rcFrontEndReceivedMysteryGiftScreen g = s.frontEndController.mysteryGiftScreen;
		Tap(s.boostsButton);
		Tap(s.mysteryGiftButton.mainButton);
		if (allOwned)
		{
			// With every hat owned, the gift button is hidden by the time it is tapped. The tap
			// charges nothing and opens no gift screen.
			Assert.False(s.mysteryGiftButton.mainButton.gameObject.activeSelf);
			Assert.Equal(600, ps.TotalSnowflakeCount);
			Assert.False(g.gameObject.activeSelf);
			Scene.NoExceptions();
			return;
		}
		// Otherwise the gift costs 500 of the 600 snowflakes and opens as a bought present.
		// Accepting it gives the woolly hat, which completes the costumes.
		Assert.Equal(100, ps.TotalSnowflakeCount);
		Assert.True(g.gameObject.activeSelf && g.isBought);
		Assert.Equal("Your mystery present", g.text.text);
		Tap(g.acceptButton);
		Assert.True(ps.BoughtHeadItems[Head.HAT_WOOLLY]);
		Assert.Equal("Woolly hat", g.openPresentText.text);
		Assert.Equal(1, ps.HasBoughtAllCostumes);
		// The second accept returns to the shop on the boosts list the gift was bought from.
		Tap(g.acceptButton);
		Assert.True(s.gameObject.activeSelf && !g.gameObject.activeSelf);
		Assert.True(s.boostsScrollingSelection.gameObject.activeSelf);
		Scene.NoExceptions();
	}

	[Fact]
	public void C3_DecliningTheBuyPromptTakesOffTheUnboughtHat()
	{
		// The woolly hat is owned and worn. Previewing the bobble hat wears it unbought, and No on
		// the leaving prompt puts the woolly hat back, charges nothing and leaves the bobble hat
		// unbought.
		PlayerSettings ps = Profile(1000);
		ps.BoughtHeadItems[Head.HAT_WOOLLY] = true;
		ps.UsingCustomSnowman = true;
		ps.CustomSnowmanHat = (int)Head.HAT_WOOLLY;
		rcFrontEndShopScreen s = Open();
		Tap(HatButtons(s)[1].mainButton);
		Assert.Equal((int)Head.HAT_BOBBLE, ps.CustomSnowmanHat);
		Tap(s.backButton);
		Tap(s.buyCostumeNo);
		Assert.Equal((int)Head.HAT_WOOLLY, ps.CustomSnowmanHat);
		Assert.False(ps.BoughtHeadItems[Head.HAT_BOBBLE]);
		Assert.Equal(1000, ps.TotalSnowflakeCount);
		Assert.True(Costume(s, "HAT_WOOLLY").activeSelf && !Costume(s, "HAT_BOBBLE").activeSelf);
		Scene.NoExceptions();
	}

	#region scene helpers
	/// <summary>
	/// This is the HUD camera of the scene being built. BuildShop replaces it on each build, and
	/// Frames, Hud and List hand it on.
	/// </summary>
	static Camera hudCam;
	/// <summary>
	/// Counts the multi-state buttons placed by Hud. BuildShop resets it, so each build lays its
	/// buttons out from the same starting point.
	/// </summary>
	static int multiStateCount;

	// the store's products (the IAPManager system prefab) and the shop's pack buttons name the same ones
	static readonly string[] Packs = { "snowflakes_1000", "snowflakes_5000" };

	// owned: a product the store account already owns (bought and not consumed), as on a new install
	static PlayerSettings Profile(int snowflakes, bool seenIntro = true, string owned = null)
	{
		// Scene.Profile gives the profile. An owned product is bought through the store before the
		// manager's products are set and billing is started.
		PlayerSettings ps = Scene.Profile();
		if (owned != null)
		{
			// bought before this install: its answer reaches no one here
			GoogleIAB.approveNextPurchase();
			GoogleIAB.purchaseProduct(owned);
			Host.Frame();
		}
		// The IAP manager prefab gets its product list: the two packs with 1 and 3 reward points,
		// plus the double and unlimited products, which grant no snowflakes of their own.
		rcIAPManager iap = ((GameObject)Resources.Load("SystemPrefabs/IAPManager")).GetComponent<rcIAPManager>();
		iap.buySnowflakesInfo = new[] { Product(Packs[0], 1000, 1), Product(Packs[1], 5000, 3) };
		iap.doubleSnowflakesInfo = Product("double_snowflakes", 0, 1);
		iap.unlimitedSnowflakesInfo = Product("unlimited_snowflakes", 0, 0);
		// the game runs before the shop is entered: the home screen starts billing
		rcObjectMgr.iapManager.Go();
		// Four frames run after billing starts; by the time the shop opens, C8 expects
		// ReceivedProductList to be true.
		Frames(4);
		// The snowflake count and the intro flag are set last, after the billing frames have run.
		ps.TotalSnowflakeCount = snowflakes;
		ps.HasSeenShopIntro = seenIntro;
		return ps;
	}

	static rcIAPManager.rcBuySnowflakeInfo Product(string id, int snowflakes, int rewardPoints)
	{
		// The display name is the store id upper-cased, for example snowflakes_1000 becomes
		// SNOWFLAKES_1000, the same name BuildShop gives the matching pack button.
		return new rcIAPManager.rcBuySnowflakeInfo { name = id.ToUpper(), storeProductName = id, numSnowflakes = snowflakes, rewardPoints = rewardPoints };
	}

	static int Owned(PlayerSettings ps)
	{
		// Counts how many of the catalogue's two hats are owned: 0, 1 or 2.
		return (ps.BoughtHeadItems[Head.HAT_WOOLLY] ? 1 : 0) + (ps.BoughtHeadItems[Head.HAT_BOBBLE] ? 1 : 0);
	}

	static GameObject Costume(rcFrontEndShopScreen s, string item)
	{
		// Finds the preview object for a hat by its Head name, the name BuildShop gave it from the
		// enum value.
		return s.costumeSnowman.transform.FindChild(item).gameObject;
	}

	// frames as the player runs them; the HUD camera is handed to every new HUD element first, as rcHudManager does
	static void Frames(int n)
	{
		// Before each frame, any HUD element still without a camera gets hudCam. This also covers
		// elements created during the previous frame, such as costume rows.
		for (int i = 0; i < n; i++)
		{
			foreach (rcHudElement e in Object.FindObjectsOfType(typeof(rcHudElement)))
				if (e.Camera == null) e.Camera = hudCam;
			Host.Frame();
		}
	}

	// the shop, once left, loads the ad scene on its way out
	static void LeftForTheAdScene()
	{
		// Ninety frames give the shop time to leave, and the scene load is then checked through
		// the log.
		Frames(90);
		Assert.Contains("Loading level: ChartBoost_Baked", Scene.Log);
	}

	// a tap (Scene.Tap) in frames that hand the HUD camera over
	static void Tap(rcHudTexture b)
	{
		// Scene.Tap is given Frames as its way of stepping frames, so the taps run in frames that
		// hand the HUD camera over.
		Scene.Tap(b, Frames);
	}

	// the hat list opened: its row buttons, in catalogue order
	static rcFrontEndCostumeButton[] HatButtons(rcFrontEndShopScreen s)
	{
		// Opening the head controller's tab builds the hat rows. After two frames its children are
		// those rows, woolly then bobble, as listed in headItems.
		rcFrontEndCostumeButtonControllerHeadgear head = (rcFrontEndCostumeButtonControllerHeadgear)s.costumeButtonInitialiser.headController;
		Tap(head.parentButton);
		Frames(2);
		return head.GetComponentsInChildren<rcFrontEndCostumeButton>();
	}

	// the shop scene, started: the shop opens on the costume list
	static rcFrontEndShopScreen Open(bool gift = false, bool challenges = false)
	{
		rcFrontEndShopScreen s = null;
		// BuildShop runs inside Host.Build and hands the screen back through the closure. Twelve
		// frames then run the shop's start-up.
		Host.Build(() => s = BuildShop(gift, challenges));
		Frames(12);
		return s;
	}

	static rcFrontEndShopScreen BuildShop(bool gift, bool challenges)
	{
		// A new root is made on each call. Its camera sits at z -10, facing the HUD quads that Hud
		// places at z 0.
		GameObject root = new GameObject("FrontEndShop");
		hudCam = Scene.Child(root, "HudOrthoCamera").AddComponent<Camera>();
		hudCam.orthographic = true;
		hudCam.transform.position = new Vector3(0f, 0f, -10f);
		multiStateCount = 0;

		// The shop controller and the screen reference each other, and both share the one
		// snowflake display.
		rcFrontEndShop shop = root.AddComponent<rcFrontEndShop>();
		shop.ShopTitle = Scene.Child(root, "ShopTitle");
		shop.snowflakeDisplay = Scene.SnowflakeDisplay(root);
		rcFrontEndShopScreen s = shop.shopScreen = Scene.Child(root, "ShopScreen").AddComponent<rcFrontEndShopScreen>();
		GameObject g = s.gameObject;
		s.frontEndController = shop;
		s.snowflakeDisplay = shop.snowflakeDisplay;
		s.backButton = Hud<rcHudButton>("Back", g);

		// prompts
		s.shopWelcomePrompt = Scene.Child(g, "WelcomePrompt");
		s.welcomeOkButton = Hud<rcHudButton>("Ok", s.shopWelcomePrompt);
		s.snowflakeGiftPrompt = Scene.Child(g, "GiftPrompt");
		s.giftOkButton = Hud<rcHudButton>("Ok", s.snowflakeGiftPrompt);
		s.buyCostumePrompt = Scene.Child(g, "BuyCostumePrompt");
		s.buyCostumeYes = Hud<rcHudMultiStateButton>("Yes", s.buyCostumePrompt);
		s.buyCostumeNo = Hud<rcHudMultiStateButton>("No", s.buyCostumePrompt);
		s.costumeCost = Scene.Text(s.buyCostumePrompt, "Cost");
		// The unlimited prompt starts hidden; the reward test expects it to appear after the
		// unlimited purchase.
		s.inifinitePrompt = Scene.Child(g, "UnlimitedPrompt").AddComponent<rcHudOkPrompt>();
		s.inifinitePrompt.okButton = Hud<rcHudButton>("Ok", s.inifinitePrompt.gameObject);
		s.inifinitePrompt.gameObject.SetActive(false);

		// affordable-item badges on the tabs
		s.affordableCostumesButton = Scene.Child(g, "CostumesBadge");
		s.affordableCostumesText = Scene.Text(s.affordableCostumesButton, "Count");
		s.affordableUpgradesButton = Scene.Child(g, "UpgradesBadge");
		s.affordableUpgradesText = Scene.Text(s.affordableUpgradesButton, "Count");
		s.affordableBoostsButton = Scene.Child(g, "BoostsBadge");
		s.affordableBoostsText = Scene.Text(s.affordableBoostsButton, "Count");

		// the tabs and their lists
		GameObject d = s.shopDisplays = Scene.Child(g, "Displays");
		// The tab buttons are multi-state buttons, so Hud gives each one a place of its own.
		s.snowflakesButton = Hud<rcHudMultiStateButton>("SnowflakesTab", d);
		s.boostsButton = Hud<rcHudMultiStateButton>("BoostsTab", d);
		s.upgradesButton = Hud<rcHudMultiStateButton>("UpgradesTab", d);
		s.costumesButton = Hud<rcHudMultiStateButton>("CostumesTab", d);
		s.toggleCostumeSnowman = Hud<rcHudMultiStateButton>("ToggleSnowman", d);
		GameObject list = List(out s.snowflakesScrollingSelection, "Snowflakes", d);
		// There is one pack button for each Packs entry, in the same order and with the same names
		// as the store products set up in Profile.
		s.buySnowflakeButtons = Array.ConvertAll(Packs, p => new rcFrontEndShopScreen.rcBuySnowflakeButtonInfo { name = p.ToUpper(), storeProductName = p, button = Item(p, list) });
		s.buyDoubleSnowflakesButton = new rcFrontEndShopScreen.rcBuySnowflakeButtonInfo { name = "DOUBLE", storeProductName = "double_snowflakes", button = Item("Double", list) };
		s.restorePurchasesButton = Item("Restore", list);
		list = List(out s.boostsScrollingSelection, "Boosts", d);
		s.checkpointTripleTicketButton = Item("Tickets3", list);
		s.checkpointTenTicketButton = Item("Tickets10", list);
		s.mysteryGiftButton = Item("Gift", list);
		s.mysteryTripleGiftButton = Item("Gift3", list);
		s.skipLevel1Button = Item("Skip1", list);
		s.skipLevel2Button = Item("Skip2", list);
		s.skipLevel3Button = Item("Skip3", list);
		s.motorbikeButton = Item("Headstart", list);
		s.motorbikeTripleButton = Item("Headstart3", list);
		// Three upgrade tracks are built, each with four entries.
		list = List(out s.upgradesScrollingSelection, "Upgrades", d);
		s.snowdogDurationUpgradeInfo = Track("UPGRADE_SNOWDOG", list);
		s.motorbikeDurationUpgradeInfo = Track("UPGRADE_MOTORBIKE", list);
		s.goldenSnowflakeUpgradeInfo = Track("UPGRADE_GOLDEN", list);
		// From here on, list holds the costume list's content, which CostumeList fills.
		list = List(out s.costumesScrollingSelection, "Costumes", d);
		// Only the costume list stays active, so the shop opens on it.
		s.snowflakesScrollingSelection.gameObject.SetActive(false);
		s.boostsScrollingSelection.gameObject.SetActive(false);
		s.upgradesScrollingSelection.gameObject.SetActive(false);

		// the catalogue (two hats) and the preview snowman that wears it
		s.headItems = new List<rcFrontEndShopScreen.HeadCostumeInfo>
		{
			new rcFrontEndShopScreen.HeadCostumeInfo { id = Head.HAT_WOOLLY, name = "Woolly hat", texture = new Texture2D(1, 1) },
			new rcFrontEndShopScreen.HeadCostumeInfo { id = Head.HAT_BOBBLE, name = "Bobble hat", texture = new Texture2D(1, 1) },
		};
		// Only hats are on sale; the other slots get empty catalogues.
		s.faceItems = new List<rcFrontEndShopScreen.FaceCostumeInfo>();
		s.neckItems = new List<rcFrontEndShopScreen.NeckCostumeInfo>();
		s.chestItems = new List<rcFrontEndShopScreen.ChestCostumeInfo>();
		s.waistItems = new List<rcFrontEndShopScreen.WaistCostumeInfo>();
		s.costumeCamera = Scene.Child(root, "CostumeCamera").AddComponent<Camera>();
		rcSnowmanController man = Scene.Child(s.costumeCamera.gameObject, "Snowman").AddComponent<rcSnowmanController>();
		man.DisableEverythingForShops = true;
		s.billySnowman = Scene.Child(man.gameObject, "Billy");
		s.costumeSnowman = Scene.Child(man.gameObject, "CostumeSnowman");
		// One preview object is made for each hat, named after its Head value so that Costume can
		// find it, with no additional objects.
		man.headObjectInfo = s.headItems.ConvertAll(h => new rcSnowmanController.CostumeInfoHeadItem { type = h.id, costumeObject = Scene.Child(s.costumeSnowman, h.id.ToString()), additional = new GameObject[0] });
		man.faceObjectInfo = new List<rcSnowmanController.CostumeInfoFaceItem>();
		man.neckObjectInfo = new List<rcSnowmanController.CostumeInfoNeckItem>();
		man.chestObjectInfo = new List<rcSnowmanController.CostumeInfoChestItem>();
		man.waistObjectInfo = new List<rcSnowmanController.CostumeInfoWaistItem>();
		s.costumeButtonInitialiser = CostumeList(s, list);

		// The gift and challenges screens are built only for the tests that ask for them.
		if (gift) shop.mysteryGiftScreen = GiftScreen(shop);
		if (challenges) shop.challengeScreen = ChallengesScreen(shop);
		return s;
	}

	// the costume list: the initialiser beside the list's scrolling selection, one controller a slot, chained head to waist
	static rcFrontEndCostumeButtonInitialiser CostumeList(rcFrontEndShopScreen s, GameObject content)
	{
		// The initialiser sits on the costume list's object. The Billy row and the prefab are both
		// given rows by CostumeButton, and that one prefab is shared by all five slots.
		rcFrontEndCostumeButtonInitialiser init = s.costumesScrollingSelection.gameObject.AddComponent<rcFrontEndCostumeButtonInitialiser>();
		init.billySnowman = s.billySnowman;
		init.costumeSnowman = s.costumeSnowman;
		init.defaultSnowmanButton = CostumeButton(Scene.Child(content, "BillyButton"));
		GameObject prefab = Host.Prefab("CostumeButton");
		CostumeButton(prefab);

		var head = Slot<rcFrontEndCostumeButtonControllerHeadgear>("Head", content, prefab, s);
		var face = Slot<rcFrontEndCostumeButtonControllerFacegear>("Face", content, prefab, s);
		var neck = Slot<rcFrontEndCostumeButtonControllerNeckgear>("Neck", content, prefab, s);
		var chest = Slot<rcFrontEndCostumeButtonControllerChestgear>("Chest", content, prefab, s);
		var waist = Slot<rcFrontEndCostumeButtonControllerWaistgear>("Waist", content, prefab, s);
		// Each slot gets a tab and an outline and points to the next slot. The waist slot points
		// back to the initialiser.
		head.parentButton = Tab(head); head.bottomOutline = Scene.Child(head.gameObject, "Outline"); head.faceGear = face;
		face.parentButton = Tab(face); face.bottomOutline = Scene.Child(face.gameObject, "Outline"); face.neckGear = neck;
		neck.parentButton = Tab(neck); neck.bottomOutline = Scene.Child(neck.gameObject, "Outline"); neck.chestGear = chest;
		chest.parentButton = Tab(chest); chest.bottomOutline = Scene.Child(chest.gameObject, "Outline"); chest.waistGear = waist;
		waist.parentButton = Tab(waist); waist.bottomOutline = Scene.Child(waist.gameObject, "Outline"); waist.initialiser = init;
		// headController is the controller HatButtons opens, and controllers lists all five in
		// chain order.
		init.headController = head;
		init.controllers = new List<rcFrontEndCostumeButtonControllerBase> { head, face, neck, chest, waist };
		return init;
	}

	static T Slot<T>(string name, GameObject content, GameObject prefab, rcFrontEndShopScreen s) where T : rcFrontEndCostumeButtonControllerBase
	{
		// Every slot shares the row prefab and both preview snowmen.
		T c = Scene.Child(content, name).AddComponent<T>();
		c.buttonPrefab = prefab;
		c.billySnowman = s.billySnowman;
		c.costumeSnowman = s.costumeSnowman;
		return c;
	}

	static rcHudMultiStateButton Tab(Component slot)
	{
		// Slot tabs are multi-state buttons, so each is laid out apart from the shop's own tabs.
		return Hud<rcHudMultiStateButton>("Tab", slot.gameObject);
	}

	// a costume row; the row's equip button is its main button (rcFrontEndCostumeButton.Start hides a separate one for good)
	static rcFrontEndCostumeButton CostumeButton(GameObject go)
	{
		rcFrontEndCostumeButton b = go.AddComponent<rcFrontEndCostumeButton>();
		b.nameText = Scene.HudText(go, "Name");
		b.cost = Scene.HudText(go, "Cost");
		b.mainButton = b.equipButton = Hud<rcHudButton>("Button", go);
		b.icon = Hud<rcHudTexture>("Icon", go);
		b.snowflakeDisplay = Scene.Child(go, "Price");
		b.outlineMid = Scene.Child(go, "Outline");
		// epuippedTextures holds a single Equipped child, which C2 reads to see which row is worn.
		b.epuippedTextures = new[] { Scene.Child(go, "Equipped") };
		return b;
	}

	static rcFrontEndReceivedMysteryGiftScreen GiftScreen(rcFrontEndShop shop)
	{
		// The text and openPresentText meshes come from Scene.Localised objects. The tests compare
		// them with the sender line and the hat name.
		rcFrontEndReceivedMysteryGiftScreen g = Scene.Child(shop.gameObject, "GiftScreen").AddComponent<rcFrontEndReceivedMysteryGiftScreen>();
		g.frontEndController = shop;
		g.backButton = Hud<rcHudButton>("Back", g.gameObject);
		g.acceptButton = Hud<rcHudButton>("Accept", g.gameObject);
		g.commonTitle = Scene.Text(g.gameObject, "Title");
		g.text = Scene.Localised(g.gameObject, "Text").GetComponent<TextMesh>();
		g.buttonText = Scene.Text(g.gameObject, "ButtonText");
		g.unopenedPresent = Scene.Child(g.gameObject, "Unopened");
		g.openedPresent = Scene.Child(g.gameObject, "Opened");
		g.openedPresentHudTexture = Hud<rcHudTexture>("Present", g.openedPresent);
		g.openPresentText = Scene.Localised(g.openedPresent, "PresentName").GetComponent<TextMesh>();
		return g;
	}

	static rcFrontEndChallengesScreen ChallengesScreen(rcFrontEndShop shop)
	{
		rcChallengeManager m = Scene.Child(shop.gameObject, "ChallengeManager").AddComponent<rcChallengeManager>();
		// The challenge types are listed in order, and C7 expects the first two of them as the
		// opening challenges.
		m.challengeDetails = Scene.Challenges(1, 2, 3, null, rcChallengeManager.ChallengeType.TRAVEL_TO_X_LOCATION, rcChallengeManager.ChallengeType.USE_X_TICKETS,
			rcChallengeManager.ChallengeType.JUMP_ABOVE_X_OBSTACLES_TOTAL, rcChallengeManager.ChallengeType.TRAVEL_X_DISTANCE_TOTAL, rcChallengeManager.ChallengeType.COLLECT_X_SNOWFLAKES_TOTAL);

		rcFrontEndChallengesScreen c = Scene.Child(shop.gameObject, "ChallengesScreen").AddComponent<rcFrontEndChallengesScreen>();
		c.frontEndShopController = shop;
		// The challenge rows and one icon set are built against hudCam, and every row then shows
		// the first icon.
		Scene.ChallengeRows(c, Scene.ChallengeIcons(c, rcChallengeManager.IconType.NONE, 1, hudCam), hudCam);
		foreach (rcFrontEndChallengeInfo d in c.challengeDisplays)
			d.icon = c.ChallengesIconManager.ChallengeIconInfo[0].HudTexture;
		return c;
	}

	// a scrolling list, its content under "Content" (the scroller)
	static GameObject List(out rcHudScrollingSelection sel, string name, GameObject parent)
	{
		// The selection is given hudCam directly, and its scroller is the Content child that rows
		// are added under.
		sel = Scene.Child(parent, name).AddComponent<rcHudScrollingSelection>();
		sel.Camera = hudCam;
		return sel.scroller = Scene.Child(sel.gameObject, "Content");
	}

	// an upgrade track: levels 1..3 are bought in turn, level 4 shows the track full
	static rcFrontEndShopScreen.rcUpgradeInfo[] Track(string name, GameObject parent)
	{
		// Entry i is level i + 1 and costs 1000 * (i + 1), so the costs are 1000, 2000, 3000 and
		// 4000; the buttons are named name1 to name4.
		var track = new rcFrontEndShopScreen.rcUpgradeInfo[4];
		for (int i = 0; i < 4; i++)
			track[i] = new rcFrontEndShopScreen.rcUpgradeInfo { button = Item(name + (i + 1), parent), title = name + "_" + (i + 1), subTitle = name + "_BODY", snowflakeCost = 1000 * (i + 1) };
		return track;
	}

	static rcFrontEndShopItemButton Item(string name, GameObject parent)
	{
		// The bought and unbought labels share one text object each, and the cost text sits under
		// CostDisplay.
		rcFrontEndShopItemButton b = Scene.Child(parent, name).AddComponent<rcFrontEndShopItemButton>();
		b.nameText = b.boughtNameText = Scene.Localised(b.gameObject, "Name");
		b.subTitleText = b.boughtSubTitleText = Scene.Localised(b.gameObject, "SubTitle");
		b.costDisplay = Scene.Child(b.gameObject, "CostDisplay");
		b.costText = Scene.Text(b.costDisplay, "Cost");
		b.mainButton = Hud<rcHudButton>("Button", b.gameObject);
		b.boughtDisplay = Hud<rcHudTexture>("Bought", b.gameObject);
		return b;
	}

	// a HUD quad seen by the HUD camera; multi-state buttons each get a place of their own
	static T Hud<T>(string name, GameObject parent) where T : rcHudTexture
	{
		// Scene.Hud makes the quad for hudCam. Multi-state buttons are then moved along y = 4 to x
		// = -8 + 1.2 * n, counting n from zero, so the fifth lands at -3.2.
		T t = Scene.Hud<T>(parent, name, hudCam);
		if (t is rcHudMultiStateButton)
			t.transform.position = new Vector3(-8f + 1.2f * multiStateCount++, 4f, 0f);
		return t;
	}
	#endregion
}
