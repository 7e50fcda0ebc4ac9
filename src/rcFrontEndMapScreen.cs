/*
 * Runs a scrolling map of fourteen locations, held in route order, on which the player picks where
 * to start a run, spends a ticket on locations that cannot always be played, and buys tickets with
 * snowflakes. Each frame UpdateVirtual reads the buttons of whichever ticket prompt is active, or
 * else the back and next buttons, then drives the gift prompt and the snowflake display.
 * showPrompt and hidePrompt switch the prompt objects, and on each transition
 * ChangeMapButtonsState locks or unlocks the location buttons and scrolling and starts a
 * five-frame input pause. OnActivate resets per-visit state, pulses the furthest unlocked
 * location, and then either animates a snowman over the locations reached this game or scrolls to
 * the pulsing location and shows the ticket prompts. A pick flows PlaySelected, then the use
 * prompt, then StartGame and startGame, which hands startingLocation to frontEndController once
 * the fade is down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using P31RestKit;

public class rcFrontEndMapScreen : rcFrontEndScreen
{
	/// <summary>
	/// Each value selects one prompt object in showPrompt and hidePrompt: explanation, gift, buy,
	/// use and lock prompt respectively.
	/// </summary>
	public enum MapPromptType
	{
		explainTickets,
		giftTickets,
		buyTickets,
		useTickets,
		lockTickets,
	}
	
	/// <summary>
	/// Set in AwakeVirtual and cleared in OnDestroy and ClearInstance, so GetInstance returns null
	/// before Awake and after destruction.
	/// </summary>
	private static rcFrontEndMapScreen s_Instance = null;
	
	public Transform DummyTarget;
	
	public rcFrontEnd frontEndController;
	public GameObject title;
	public rcSplineFollower SnowmanFollower;
	
	public rcHudButton backButton;
	public rcHudButton nextButton;
	
	public GameObject hastingsLocation;
	public GameObject homeCountiesLocation;
	public GameObject londonCentreLocation;
	public GameObject wessexLocation;
	public GameObject midlandsLocation;
	public GameObject blackpoolCentreLocation;
	public GameObject yorkshireLocation;
	public GameObject northumberlandLocation;
	public GameObject newcastleCentreLocation;
	public GameObject boardersLocation;
	public GameObject edinburghCentreLocation;
	public GameObject northSeaLocation;
	public GameObject arcticCircleLocation;
	public GameObject northPoleLocation;
	
	public GameObject pulseVFX;
	
	public rcSpline snowmanSpline;
	
	public GameObject ticketExplanationPrompt;
	public GameObject ticketGiftPrompt;
	public GameObject ticketBuyPrompt;
	public GameObject ticketLockPrompt;
	public GameObject ticketUsePrompt;
	
	public rcString ticketUseText;
	
	public GameObject TicketIcon;
	public rcHudButton ticketExplanationContinueButton;
	public rcHudButton ticketGiftContinueButton;
	
	public rcHudButton ticketBuyYes3Button;
	public rcHudButton ticketBuyYes10Button;
	public rcHudButton ticketBuyNoButton;
	public rcHudButton ticketLockButton;
	public rcHudButton ticketUseNoButton;
	public rcHudButton ticketUseYesButton;
	
	public rcString mapTitle;
	
	public GameObject snowmanIcon;
	
	/// <summary>
	/// Set when the free gift is accepted and cleared when leaving by back or next; read through
	/// PulseTickets.
	/// </summary>
	bool pulseTicketIcon = false;
	
	/// <summary>
	/// Filled once in StartVirtual; orderedMapLocations holds the same keys in route order, index 0
	/// being Hastings and index 13 NorthPole, and OnActivate walks it backwards to find the
	/// furthest unlocked location.
	/// </summary>
	Dictionary<string, GameObject> locationsMap = new Dictionary<string, GameObject>();
	List<string> orderedMapLocations = new List<string>();
	
	// Ticks where no button pressing is allowed to allow GameObjects to disable/enable.
	int ignoreTicks = 0;
	
	/// <summary>
	/// With the defaults 2 and 1, IntroPan's scroller position (timer - 1) * 2 + 1 runs from -1 at
	/// timer 0 to 1 at timer 1, matching the -1 it starts from.
	/// </summary>
	public float introPanScaler = 2.0f;
	public float introPanOffset = 1.0f;
	/// <summary>
	/// Seconds IntroPan waits before panning.
	/// </summary>
	public float pauseAtMapPanStart = 3f;
	/// <summary>
	/// Seconds for each snowman hop in LerpLocations and each scroller move in MoveScrollerY.
	/// </summary>
	public float perLevelMoveTime = 1f;
	
	/// <summary>
	/// While true, PlaySelected and BuyTicketButtonClicked return at once.
	/// </summary>
	protected bool inIntroPan = false;
	
	/// <summary>
	/// Counts down in UpdateVirtual only when no prompt is active and no progress animation runs;
	/// once below zero with the next button shown, the screen moves on to challenges. Reset to 4 in
	/// StartVirtual and OnActivate.
	/// </summary>
	float timeout = 4f;
	/// <summary>
	/// Empty means no location is chosen yet; PlaySelected acts only while it is empty, and the use
	/// prompt text and startGame both read it.
	/// </summary>
	string startingLocation = "";
	
	/// <summary>
	/// When true the map is display-only: PlaySelected and StartGame do nothing, OnActivate skips
	/// the fade-in and pulsing, and UpdateVirtual shows the snowflake display every frame.
	/// </summary>
	public bool ResultMap = false;
	
	/// <summary>
	/// Set when leaving by next so the progress animation, LerpLocations and MoveScrollerY leave
	/// their loops; cleared in OnActivate.
	/// </summary>
	bool stopCoroutines = false;
	
	/// <summary>
	/// Set when the explanation prompt is dismissed; while true UpdateVirtual shows the gift prompt
	/// every frame until its continue button is released.
	/// </summary>
	bool displayGiftPrompt = false;
	
	private Camera hudCam;
	
	/// <summary>
	/// Lets StartVirtual take the initial displaySnowflakes from PlayedAGame only once.
	/// </summary>
	private	bool	firstRun = true;
	
	public TextMesh buyPromptExplanationText;
	
	public rcHudScrollingSelection scrollingObj;
	
	private bool isFirstScreen = false;
	
	/// <summary>
	/// Handed with locationGreyTint to every location's SetLocationDisabledTint in StartVirtual.
	/// </summary>
	public Color locationIconDisabledColour = Color.white;
	public Color locationTextDisabledColour = Color.white;
	public float locationGreyTint = 0.2f;
	
	/// <summary>
	/// While true and the screen is activated, UpdateVirtual calls showSnowflakeDisplay every
	/// frame.
	/// </summary>
	private bool displaySnowflakes = false;
	
	/// <summary>
	/// Makes OnActivate call scrollingObj.Initialise only on the first activation.
	/// </summary>
	private bool initialised = false;
	
	/// <summary>
	/// True while DoProgressAnimation runs; pauses the timeout countdown so the screen cannot
	/// auto-advance mid-animation.
	/// </summary>
	private bool inProgressAnimation = false;
	
	public static rcFrontEndMapScreen GetInstance()
	{
		return s_Instance;
	}
	
	public static void ClearInstance()
	{
		s_Instance = null;
	}
	
	public bool PulseTickets
	{
		get
		{
			return pulseTicketIcon;
		}
	}
	
	/// <summary>
	/// Registers this object as the shared instance and clears the intro pan flag.
	/// </summary>
	protected override void AwakeVirtual()
	{
		base.AwakeVirtual();
		inIntroPan = false;
		s_Instance = this;
	}
	
	void OnDestroy()
	{
		s_Instance = null;
	}
	
	/// <summary>
	/// Builds the location lookup and route order; the Add order is the route order, and
	/// Dictionary.Add throws if a name is added twice, so each name must appear once.
	/// </summary>
	protected override void StartVirtual()
	{
		base.StartVirtual();
		
		hudCam = rcHudManager.GetCamera(true);
		
		locationsMap.Add("Hastings", hastingsLocation);
		orderedMapLocations.Add("Hastings");
		locationsMap.Add("HomeCounties", homeCountiesLocation);
		orderedMapLocations.Add("HomeCounties");
		locationsMap.Add("LondonCentre", londonCentreLocation);
		orderedMapLocations.Add("LondonCentre");
		locationsMap.Add("Wessex", wessexLocation);
		orderedMapLocations.Add("Wessex");
		locationsMap.Add("Midlands", midlandsLocation);
		orderedMapLocations.Add("Midlands");
		locationsMap.Add("BlackpoolCentre", blackpoolCentreLocation);
		orderedMapLocations.Add("BlackpoolCentre");
		locationsMap.Add("Yorkshire", yorkshireLocation);
		orderedMapLocations.Add("Yorkshire");
		locationsMap.Add("Northumberland", northumberlandLocation);
		orderedMapLocations.Add("Northumberland");
		locationsMap.Add("NewcastleCentre", newcastleCentreLocation);
		orderedMapLocations.Add("NewcastleCentre");
		locationsMap.Add("ScottishBorders", boardersLocation);
		orderedMapLocations.Add("ScottishBorders");
		locationsMap.Add("EdinburghCentre", edinburghCentreLocation);
		orderedMapLocations.Add("EdinburghCentre");
		locationsMap.Add("NorthSea", northSeaLocation);
		orderedMapLocations.Add("NorthSea");
		locationsMap.Add("ArcticCircle", arcticCircleLocation);
		orderedMapLocations.Add("ArcticCircle");
		locationsMap.Add("NorthPole", northPoleLocation);
		orderedMapLocations.Add("NorthPole");
		
		foreach(KeyValuePair<string, GameObject> currentPair in locationsMap)
		{
			currentPair.Value.GetComponent<rcFrontEndMapLocation>().SetLocationDisabledTint(locationIconDisabledColour, locationGreyTint);
		}
		
		// Only on the first start: snowflakes are shown if the player has already played a game.
		if(firstRun)
		{
			if(rcObjectMgr.playerSettings.PlayedAGame)
			{
				displaySnowflakes = true;
			}
			else
			{
				displaySnowflakes = false;
			}
			firstRun = false;
		}
		
		timeout = 4f;
	}
	
	/// <summary>
	/// For the five frames after ChangeMapButtonsState, the base update and all button handling are
	/// skipped, so the release that opened or closed a prompt is not also read by the buttons that
	/// just appeared.
	/// </summary>
	protected override void UpdateVirtual()
	{
		if(ignoreTicks > 0)
		{
			ignoreTicks--;
			Debug.Log("ignoreTicks=" + ignoreTicks);
			return;
		}
		
		base.UpdateVirtual();

		
		// The branches are exclusive and checked in order explanation, buy, lock, use, map, so
		// only one set of buttons is handled per frame; each press is ignored while a level load
		// is in progress.
		if(ticketExplanationPrompt.activeInHierarchy)
		{
			if (ticketExplanationContinueButton.Released && !rcObjectMgr.gameDaemon.LevelLoadInProgress)
			{
				rcObjectMgr.eventMgr.FireTap();
				rcObjectMgr.playerSettings.ShownMapTicketExplanation = true;
				hidePrompt(MapPromptType.explainTickets);
				// The gift block below runs in this same frame: hidePrompt finds no prompt left
				// and unlocks the map, then showPrompt(giftTickets) finds a new prompt and locks
				// it again, leaving ignoreTicks at 5.
				displayGiftPrompt = true;
			}
		}
		else if(ticketBuyPrompt.activeInHierarchy)
		{
			// Three tickets for the triple cost: if the player has enough snowflakes, tickets are
			// granted, the cost spent and the map restored; otherwise the purchase dialog opens
			// for that cost with no callback.
			if (ticketBuyYes3Button.Released && !rcObjectMgr.gameDaemon.LevelLoadInProgress)
			{
				rcObjectMgr.eventMgr.FireTap();
				if(rcObjectMgr.playerSettings.TotalSnowflakeCount >= rcObjectMgr.playerSettings.checkpointTripleTicketCost)
				{
					StartCoroutine(GiftTickets(3));
					RunningGameMainController.GetInstance().SpendSnowflake(rcObjectMgr.playerSettings.checkpointTripleTicketCost, false);
					RunningGameMainController.GetInstance().OverrideFlakeIncrease(-rcObjectMgr.playerSettings.checkpointTripleTicketCost, 2);
					hidePrompt(MapPromptType.buyTickets);
					title.SetActive(true);
					backButton.gameObject.SetActive(true);
					displaySnowflakes = true;
				}
				else
				{
					rcIAPManager.GetInstance().ShowInstanceBuyDialog(rcObjectMgr.playerSettings.checkpointTripleTicketCost, null);
				}
			}
			// Same as the three-ticket button but for ten tickets at checkpointTenTicketCost.
			if (ticketBuyYes10Button.Released && !rcObjectMgr.gameDaemon.LevelLoadInProgress)
			{
				rcObjectMgr.eventMgr.FireTap();
				if(rcObjectMgr.playerSettings.TotalSnowflakeCount >= rcObjectMgr.playerSettings.checkpointTenTicketCost)
				{
					StartCoroutine(GiftTickets(10));
					RunningGameMainController.GetInstance().SpendSnowflake(rcObjectMgr.playerSettings.checkpointTenTicketCost, false);
					RunningGameMainController.GetInstance().OverrideFlakeIncrease(-rcObjectMgr.playerSettings.checkpointTenTicketCost, 2);
					hidePrompt(MapPromptType.buyTickets);
					title.SetActive(true);
					backButton.gameObject.SetActive(true);
					displaySnowflakes = true;
				}
				else
				{
					rcIAPManager.GetInstance().ShowInstanceBuyDialog(rcObjectMgr.playerSettings.checkpointTenTicketCost, null);
				}
			}
			
			// Declining closes the prompt, records it as shown, clears UnlockedNewLocations,
			// stores the count of affordable boosts, upgrades and clothing, then tries to start at
			// the first location in route order through the usual PlaySelected checks.
			if(ticketBuyNoButton.Released && !rcObjectMgr.gameDaemon.LevelLoadInProgress)
			{
				rcObjectMgr.eventMgr.FireTap();
				rcObjectMgr.playerSettings.ShownMapTicketBuyPrompt = true;
				hidePrompt(MapPromptType.buyTickets);
				title.SetActive(true);
				backButton.gameObject.SetActive(true);
				displaySnowflakes = true;
				
				rcObjectMgr.playerSettings.UnlockedNewLocations = false;
				rcObjectMgr.playerSettings.AffordableItemsAtStart = rcObjectMgr.playerSettings.GetNumAffordableBoosts() + rcObjectMgr.playerSettings.GetNumAffordableUpgrades() + rcObjectMgr.playerSettings.GetNumAffordableClothing();
				PlaySelected(orderedMapLocations[0], hastingsLocation.GetComponent<rcFrontEndMapLocation>());
			}
			
			// Can use back button to exit buy ticket prompt.
			if(backButton.Released && !rcObjectMgr.gameDaemon.LevelLoadInProgress && ticketBuyPrompt != null && ticketBuyPrompt.activeInHierarchy)
			{
				rcObjectMgr.eventMgr.FireTap();
				rcObjectMgr.playerSettings.ShownMapTicketBuyPrompt = true;
				hidePrompt(MapPromptType.buyTickets);
				title.SetActive(true);
				backButton.gameObject.SetActive(true);
				displaySnowflakes = true;
			}
		}
		else if(ticketLockPrompt != null && ticketLockPrompt.activeInHierarchy)
		{
			if (ticketLockButton != null && ticketLockButton.Released && !rcObjectMgr.gameDaemon.LevelLoadInProgress)
			{
				rcObjectMgr.eventMgr.FireTap();
				hidePrompt(MapPromptType.lockTickets);
			}
		}
		else if(ticketUsePrompt != null && ticketUsePrompt.activeInHierarchy)
		{
			// Declining clears startingLocation so PlaySelected accepts another pick.
			if(ticketUseNoButton != null && ticketUseNoButton.JustReleased && !rcObjectMgr.gameDaemon.LevelLoadInProgress)
			{
				rcObjectMgr.eventMgr.FireTap();
				startingLocation = string.Empty;
				hidePrompt(MapPromptType.useTickets);
			}
			else if(ticketUseYesButton != null && ticketUseYesButton.JustReleased && !rcObjectMgr.gameDaemon.LevelLoadInProgress)
			{
				// Accepting spends one ticket, counts it as used, hides the snowflakes and starts
				// the game half a second later; Invoke finds StartGame by its name string, so
				// renaming that method breaks this call.
				rcObjectMgr.eventMgr.FireTap();
				hidePrompt(MapPromptType.useTickets);
				rcObjectMgr.playerSettings.TicketCount--;
				rcObjectMgr.playerSettings.TotalTicketsUsed++;
				displaySnowflakes = false;
				rcHUDController.GetInstance().snowflakeDisplay.Hide(0f);
				
				Invoke("StartGame", 0.5f);
			}
		}
		else
		{		
			// No prompt is active: back fades to the home screen.
			if(backButton.Released && !rcObjectMgr.gameDaemon.LevelLoadInProgress)
			{
				rcObjectMgr.eventMgr.FireTap();
				pulseTicketIcon = false;
				displaySnowflakes = false;
				hideSnowflakeDisplay();
				StartCoroutine(FadeToHomeScreen());
			}
			
			// The next button is shown only when OnActivate ran as the first screen. Pressing it,
			// or letting timeout fall below zero, moves on to challenges; during a level load the
			// check repeats each frame.
			if(nextButton.gameObject.activeSelf)
			{
				if(nextButton.Released || timeout < 0f)
				{
					if(!rcObjectMgr.gameDaemon.LevelLoadInProgress)
					{
						rcObjectMgr.eventMgr.FireTap();
						pulseTicketIcon = false;
						stopCoroutines = true;
						displaySnowflakes = false;
						frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.CHALLENGES, true);
					}
				}
			}
			
			if(!inProgressAnimation)
			{
				timeout -= Time.deltaTime;
			}
		}
		
		// showPrompt is called every frame here, but it plays its sound and locks the map only
		// when the gift prompt was not already active. Continuing grants three free tickets.
		if(displayGiftPrompt)
		{
			showPrompt(MapPromptType.giftTickets);

			if(ticketGiftContinueButton.Released && !rcObjectMgr.gameDaemon.LevelLoadInProgress)
			{
				rcObjectMgr.eventMgr.FireTap();
				title.SetActive(true);
				backButton.gameObject.SetActive(true);
				displaySnowflakes = true;
				pulseTicketIcon = true;
				StartCoroutine(GiftTickets(3));
				displayGiftPrompt = false;
			}
		}
		else
		{
			// Called every frame; hidePrompt changes button state only if the gift prompt was
			// actually showing.
			hidePrompt(MapPromptType.giftTickets);
		}
		
		if(activated)
		{
			// The display is refreshed each frame only while the screen is activated.
			if(displaySnowflakes || ResultMap)
			{
				showSnowflakeDisplay();
			}
		}
	}
	
	/// <summary>
	/// The location whose key matches pulses and pulseVFX moves to its centre; every other location
	/// stops pulsing. A name not in the map turns all pulsing off and leaves pulseVFX where it was.
	/// </summary>
	private void changeLocationToPulse(string locationToPulse)
	{
		foreach(KeyValuePair<string, GameObject> currentPair in locationsMap)
		{
			if(currentPair.Key == locationToPulse)
			{
				currentPair.Value.GetComponent<rcFrontEndMapLocation>().PulseIcon = true;
				pulseVFX.transform.position = currentPair.Value.GetComponent<rcFrontEndMapLocation>().CentrePosition.transform.position;
			}
			else
			{
				currentPair.Value.GetComponent<rcFrontEndMapLocation>().PulseIcon = false;
			}
		}
	}
	
	/// <summary>
	/// The full amount is added to TicketCount at once; the display is then stepped through 0 to
	/// numTickets - 1 every 0.3 seconds, e.g. 0, 1, 2 over 0.9 seconds for three, before
	/// AllowTicketNumberToUpdate is called.
	/// </summary>
	IEnumerator GiftTickets(int numTickets)
	{
		
		rcObjectMgr.playerSettings.TicketCount += numTickets;
		for(int i=0; i<numTickets; i++)
		{
			frontEndController.snowflakeDisplay.SetTicketsNumber(i);
			yield return new WaitForSeconds(0.3f);
		}
		frontEndController.snowflakeDisplay.AllowTicketNumberToUpdate();
	}
	
	/// <summary>
	/// Locks map input for the whole pan, starts the scroller at -1, waits, then pans and finally
	/// marks the intro as seen and pulses Hastings.
	/// </summary>
	IEnumerator IntroPan()
	{
		rcLogger.LogWarning("entered intro pan");
		ChangeMapButtonsState(true);
		inIntroPan = true;
		scrollingObj.AcceptInput(false);
		mapTitle.Key = "TUT_HEAD_NORTH";
		float timer = 0.0f;
		scrollingObj.SetScrollerPos(0, -1);
		
		yield return new WaitForSeconds(pauseAtMapPanStart);
		mapTitle.Key = "TUT_MAP_INTRO";
		
		// timer grows by 0.15 per second, so the pan lasts about 1 / 0.15 ≈ 6.7 seconds; halfway,
		// timer 0.5 gives (0.5 - 1) * 2 + 1 = 0 with the default scaler and offset.
		while(timer <= 1.0f)
		{
			timer += Time.deltaTime * 0.15f;
			scrollingObj.SetScrollerPos(0, (((timer - 1.0f) * introPanScaler) + introPanOffset));
			yield return null;
		}
		
		yield return new WaitForSeconds(0.5f);
		rcObjectMgr.playerSettings.HasSeenMapIntro = true;
		
		changeLocationToPulse("Hastings");
		inIntroPan = false;
		scrollingObj.AcceptInput(true);
		rcLogger.LogWarning("left intro pan");
		ChangeMapButtonsState(false);
	}
	
	/// <summary>
	/// Plays the start sound at 0.6 volume; the game itself is started only when the map is not a
	/// result map.
	/// </summary>
	private void StartGame()
	{
		rcActionList DOLActionList = rcObjectMgr.eventMgr.Fire("ID_Event_SFX_GUI_Tap_Start", rcAction.AudioType.SFX, true);
		rcObjectMgr.eventMgr.SetVolume(DOLActionList, 0.6f);
		if(!ResultMap)
		{
			StartCoroutine(startGame());
		}
	}
	
	/// <summary>
	/// Curtains are lowered before the renderers are re-enabled and the screen changes, so the
	/// switch happens behind the fade.
	/// </summary>
	IEnumerator FadeToHomeScreen()
	{
		yield return StartCoroutine(rcObjectMgr.fade.LowerCurtains());
		yield return StartCoroutine(RunningGameMainController.GetInstance().InternalDisableEnableLevel0Renderers(true));
		frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.HOME, false);
	}
	
	IEnumerator FadeFromHomeScreen()
	{
		yield return new WaitForSeconds(0.15f);
		yield return StartCoroutine(rcObjectMgr.fade.RaiseCurtains());
	}
	
	/// <summary>
	/// Sends the chosen location to analytics, then sets the front end's start flag and start
	/// location once the curtains are down.
	/// </summary>
	IEnumerator startGame()
	{
		yield return StartCoroutine(rcObjectMgr.fade.LowerCurtains());
		rcKISSMetrics.SendEventWithParams("Starting At Location", "Starting At Location", startingLocation);
		yield return StartCoroutine(RunningGameMainController.GetInstance().InternalDisableEnableLevel0Renderers(true));
		frontEndController.StartGameSelected = true;
		frontEndController.SelectedStartLocation = startingLocation;
	}
	
	/// <summary>
	/// Does nothing on a result map, during the intro pan, or once a location is chosen. A location
	/// that can always be played starts at once; otherwise the use prompt opens if a ticket is
	/// held, or the buy prompt if not.
	/// </summary>
	public void PlaySelected(string locationName, rcFrontEndMapLocation location)
	{
		if(!ResultMap)
		{
			if(inIntroPan)
			{
				return;
			}
			
			if(startingLocation == "")
			{
				if(location.CanAlwaysPlay)
				{
					displaySnowflakes = false;
					rcHUDController.GetInstance().snowflakeDisplay.Hide(0f);
					startingLocation = locationName;
					
					StartGame();
				}
				else
				{
					if(rcObjectMgr.playerSettings.TicketCount > 0)
					{
						startingLocation = locationName;
						showPrompt(MapPromptType.useTickets);
					}
					else
					{
						rcLogger.LogWarning("Not enough tickets");
						showPrompt(MapPromptType.buyTickets);
					}
				}
			}
		}
	}
	
	public void ShowInstantBuyTicketDialog()
	{
		BuyTicketButtonClicked("YES");
	}
	
	/// <summary>
	/// Only "YES" does anything: with enough snowflakes the triple cost is deducted straight from
	/// TotalSnowflakeCount and three tickets added; otherwise the purchase dialog opens with
	/// PurchaseFinished as its callback.
	/// </summary>
	protected void BuyTicketButtonClicked(string button)
	{
		if(inIntroPan)
		{
			return;
		}
		rcLogger.Log("Button clicked: " + button);
		if(button == "YES")
		{
			if(rcObjectMgr.playerSettings.TotalSnowflakeCount >= rcObjectMgr.playerSettings.checkpointTripleTicketCost)
			{
				rcObjectMgr.playerSettings.TotalSnowflakeCount = rcObjectMgr.playerSettings.TotalSnowflakeCount - rcObjectMgr.playerSettings.checkpointTripleTicketCost;
				rcObjectMgr.playerSettings.TicketCount += 3;
			}
			else
			{
				rcIAPManager.GetInstance().ShowInstanceBuyDialog(rcObjectMgr.playerSettings.checkpointTripleTicketCost, PurchaseFinished);
			}
		}
	}
	
	/// <summary>
	/// Only logs the purchase result.
	/// </summary>
	void PurchaseFinished(bool result)
	{
		rcLogger.Log("PurchaseFinished result=" + result);
	}
	
	/// <summary>
	/// Moves the map so the run's start location sits at 70% of screen height, then moves the
	/// snowman icon from location to location for each level reached this game, with scrolling
	/// input off throughout.
	/// </summary>
	IEnumerator DoProgressAnimation()
	{
		inProgressAnimation = true;
		yield return null;
		rcLogger.Log("MapScreen: DoProgressAnimation()");
		
		snowmanIcon.SetActive(true);
		scrollingObj.SetInputEnabled(false);
		
		GameObject firstGameObject = null;
		int LevelsReachedThisGame = 0;
		
		string SelectedStartLocation;
		// Uses selectedStartLocation unless it is null or empty, then falls back to
		// SelectedStartLocation; the name must be a key of locationsMap or the lookup throws
		// KeyNotFoundException.
		if(!string.IsNullOrEmpty(rcObjectMgr.playerSettings.selectedStartLocation))
		{
			SelectedStartLocation = rcObjectMgr.playerSettings.selectedStartLocation;
		}
		else
		{
			SelectedStartLocation = rcObjectMgr.playerSettings.SelectedStartLocation;
		}
		firstGameObject = locationsMap[SelectedStartLocation].GetComponent<rcFrontEndMapLocation>().gameObject;
		
		List<string> LevelsReachedThisGameList;
		// The reached-level list comes from the main controller when one exists, otherwise from
		// the saved player settings.
		if(frontEndController.MainController != null)
		{
			LevelsReachedThisGame = frontEndController.MainController.LevelsReachedThisGame.Count;
			LevelsReachedThisGameList = frontEndController.MainController.LevelsReachedThisGame;
		}
		else
		{
			LevelsReachedThisGame = rcObjectMgr.playerSettings.LevelsReachedThisRun;
			LevelsReachedThisGameList = rcObjectMgr.playerSettings.LevelsReachedThisGame;
			
		}
		
		
		snowmanIcon.transform.position = firstGameObject.transform.position;
		if(firstGameObject)
		{
			rcLogger.Log("Center Map Screen");
			// E.g. on a 1000-pixel-high screen the target is y = 700; the world-space gap between
			// that point and the location is added to the scroller's y, clamped to its scroll
			// limits.
			float maxScreenY = Screen.height * .7f;
		
			// Move to show the first location.
			Vector3 firstGameObjectScreenPos = hudCam.WorldToScreenPoint(firstGameObject.transform.position);
			Vector3 desiredFirstGameObjectRealPos = hudCam.ScreenToWorldPoint(new Vector3(firstGameObjectScreenPos.x, maxScreenY, 1.0f));
			rcLogger.LogWarning("desiredFirstGameObjectScreenPos=" + desiredFirstGameObjectRealPos);
			Vector3 firstGameObjectDiff = desiredFirstGameObjectRealPos - firstGameObject.transform.position;
			float clampedY = Mathf.Clamp(scrollingObj.scroller.transform.position.y + firstGameObjectDiff.y, scrollingObj.GetMinScrollY(), scrollingObj.GetMaxScrollY());
			scrollingObj.scroller.transform.position = new Vector3(scrollingObj.scroller.transform.position.x, clampedY, scrollingObj.scroller.transform.position.z);
			snowmanIcon.transform.position = firstGameObject.transform.position;
			yield return new WaitForSeconds(0.1f);
		}
		
		// Hop i runs from the previous reached level, or from the start location when i is 0, to
		// reached level i; a start of Hastings and a list of HomeCounties then LondonCentre gives
		// Hastings to HomeCounties, then HomeCounties to LondonCentre.
		if(LevelsReachedThisGame > 0)
		{
			for(int i=0; i<LevelsReachedThisGame; i++)
			{
				GameObject startObject;
				if(i == 0)
				{
					startObject = locationsMap[SelectedStartLocation].GetComponent<rcFrontEndMapLocation>().CentrePosition;
				}
				else
				{
					startObject = locationsMap[(string)LevelsReachedThisGameList[i-1]].GetComponent<rcFrontEndMapLocation>().CentrePosition;
				}
				GameObject endObject = locationsMap[(string)LevelsReachedThisGameList[i]].GetComponent<rcFrontEndMapLocation>().CentrePosition;
				yield return StartCoroutine(LerpLocations(startObject, endObject));
				if(stopCoroutines)
				{
					break;
				}
			}
		}
		
		scrollingObj.SetInputEnabled(true);
		inProgressAnimation = false;
	}
	
	
	/// <summary>
	/// If the destination is above the 70% line the map scroll is started without waiting, so it
	/// runs alongside the snowman move and both take perLevelMoveTime.
	/// </summary>
	IEnumerator LerpLocations(GameObject startObj, GameObject endObj)
	{
		yield return null;
		float maxScreenY = Screen.height * .7f;
		
		// First move the map so the next destination is on screen.
		Vector3 screenPos = hudCam.WorldToScreenPoint(endObj.transform.position);
		rcLogger.LogWarning("realPos.y=" + endObj.transform.position.y);
		rcLogger.LogWarning("screenPos.y=" + screenPos.y + ". maxScreenY=" + maxScreenY);
		if(screenPos.y > maxScreenY)
		{
			float desiredScreenMove = screenPos.y - maxScreenY;
			rcLogger.LogWarning("desiredScreenMove=" + desiredScreenMove);
			Vector3 desiredLastObjPos = hudCam.ScreenToWorldPoint(new Vector3(screenPos.x, maxScreenY, 1.0f));
			rcLogger.LogWarning("desiredLastObjPos=" + desiredLastObjPos);
			float desiredWorldYDiff = desiredLastObjPos.y - endObj.transform.position.y;
			rcLogger.LogWarning("desiredObjMove=" + desiredWorldYDiff);
			StartCoroutine(MoveScrollerY(desiredWorldYDiff));
		}
		
		// Now move the snowman between the two locations.
		snowmanIcon.transform.position = startObj.transform.position;
		float startTime = Time.time;
		// factor starts at 0 and reaches 1 after perLevelMoveTime seconds; the icon is snapped to
		// the end afterwards, including when the loop is cut short by stopCoroutines.
		float factor = (Time.time - startTime) / perLevelMoveTime;
		while (factor <= 1f)
		{
			snowmanIcon.transform.position = Vector3.Lerp(startObj.transform.position, endObj.transform.position, factor);
			yield return null;

			factor = (Time.time - startTime) / perLevelMoveTime;
			if(stopCoroutines)
			{
				break;
			}
		}
		snowmanIcon.transform.position = endObj.transform.position;
	}
	
	/// <summary>
	/// The clamped end position is worked out once from the scroller's position one frame after the
	/// call, then reached by interpolation and snapped to at the end.
	/// </summary>
	IEnumerator MoveScrollerY(float yAmount)
	{
		yield return null;
		float clampedY = Mathf.Clamp(scrollingObj.scroller.transform.position.y + yAmount, scrollingObj.GetMinScrollY(), scrollingObj.GetMaxScrollY());
		Vector3 scrollerEndPos = new Vector3(scrollingObj.scroller.transform.position.x, clampedY, scrollingObj.scroller.transform.position.z);
		float startTime = Time.time;
		float factor = (Time.time - startTime) / perLevelMoveTime;
		Vector3 startPos = scrollingObj.scroller.transform.position;
		while (factor <= 1f)
		{
			scrollingObj.scroller.transform.position = Vector3.Lerp(startPos, scrollerEndPos, factor);
			yield return null;

			factor = (Time.time - startTime) / perLevelMoveTime;
			if(stopCoroutines)
			{
				break;
			}
		}
		scrollingObj.scroller.transform.position = scrollerEndPos;
	}
	
	/// <summary>
	/// Resets per-visit state, decides which location pulses, then takes the first-screen path
	/// (progress animation and next button) or the browsing path (ticket prompts and scrolling to
	/// the pulsing location).
	/// </summary>
	public override void OnActivate(bool firstScreen)
	{
		if(!initialised)
		{
			initialised = true;
			scrollingObj.Initialise(true);
		}
		
		if(!ResultMap)
		{
			StartCoroutine(FadeFromHomeScreen());
		}
		
		bool furthestAlreadyFound = false;
		// Before the intro has been seen, NorthPole pulses instead of the furthest location.
		if(!rcObjectMgr.playerSettings.HasSeenMapIntro && !ResultMap)
		{
			changeLocationToPulse("NorthPole");
		}
		else
		{
			mapTitle.Key = "FE_MAP_TITLE";
			// Walking from NorthPole back to Hastings, the first Unlocked location is the
			// furthest: it is saved, reported to analytics if it changed, and pulsed; every
			// location checked after it stops pulsing, while locations before it keep their
			// current pulse state.
			for(int i=orderedMapLocations.Count-1; i>=0; i--)
			{
				rcFrontEndMapLocation currentLocationScript = locationsMap[(string)orderedMapLocations[i]].GetComponent<rcFrontEndMapLocation>();
				if(!ResultMap)
				{
					if(!furthestAlreadyFound)
					{
						if(currentLocationScript.MapLocationState == rcFrontEndMapLocation.LocationState.Unlocked)
						{
							rcLogger.Log("Furthest Location = " + (string)orderedMapLocations[i]);
							
							if(rcObjectMgr.playerSettings.FurthestLocationReached != (string)orderedMapLocations[i])
							{
								rcObjectMgr.playerSettings.FurthestLocationReached = (string)orderedMapLocations[i];
								rcKISSMetrics.SendEventWithParams("Furthest Location Reached","Furthest Locatiom Reached",rcObjectMgr.playerSettings.FurthestLocationReached);
							}
							pulseVFX.transform.position = currentLocationScript.CentrePosition.transform.position;
							currentLocationScript.PulseIcon = true;
							furthestAlreadyFound = true;
						}
					}
					else
					{
						currentLocationScript.PulseIcon = false;
					}
				}
				else
				{
					currentLocationScript.PulseIcon = false;
				}
			}
		}
		
		Debug.LogWarning("rcFrontEndMapScreen::OnActivate + ResultMap: "+ResultMap); 
		isFirstScreen = firstScreen;
		
		if(ResultMap){
			displaySnowflakes = false;
		}
		
		// Initialise variables.
		startingLocation = "";
		stopCoroutines = false;
		timeout = 4f;
		scrollingObj.SetScrollerPos(0, 0);
		
		// A completed first playthrough turns snowflakes on, overriding the result-map reset
		// above.
		if(rcObjectMgr.playerSettings.FirstPlaythroughCompleted)
		{
			displaySnowflakes = true;
		}
		
		if(isFirstScreen)
		{
			StartCoroutine(DoProgressAnimation());
			backButton.gameObject.SetActive(false);
			nextButton.gameObject.SetActive(true);
			title.SetActive(false);
		}
		else
		{
			scrollingObj.SetInputEnabled(true);
			if(!ResultMap){
			if(displaySnowflakes)
			{
				showSnowflakeDisplay();
			}}
			
			nextButton.gameObject.SetActive(false);
			snowmanIcon.SetActive(false);
			
			// The explanation appears once, after at least one level has been reached, and hides
			// the title and back button until dismissed.
			if(!rcObjectMgr.playerSettings.ShownMapTicketExplanation && (rcObjectMgr.playerSettings.reachedLevels.Count > 0))
			{
				displaySnowflakes = false;
				showPrompt(MapPromptType.explainTickets);
				title.SetActive(false);
				backButton.gameObject.SetActive(false);
			}
			else
			{
				if(rcObjectMgr.playerSettings.FirstPlaythroughCompleted || rcObjectMgr.playerSettings.TicketCount > 0)
				{
					displaySnowflakes = true;
				}
				hidePrompt(MapPromptType.explainTickets);
				title.SetActive(true);
				backButton.gameObject.SetActive(true);
			}
			
			//Move to show the last completed level if there is one.
			GameObject highestCompletedLevel = null;
			// The loop runs from last to first and overwrites on each hit, so it ends with the
			// pulsing location earliest in route order.
			for(int i=orderedMapLocations.Count-1; i>=0; i--)
			{
				rcFrontEndMapLocation currentLocationScript = locationsMap[(string)orderedMapLocations[i]].GetComponent<rcFrontEndMapLocation>();
				if(currentLocationScript.PulseIcon)
				{
					highestCompletedLevel = currentLocationScript.gameObject;
				}
			}
			
			// Uses the same 70% screen-height placement as DoProgressAnimation, without animation.
			if(highestCompletedLevel)
			{
				float maxScreenY = Screen.height * .7f;
			
				Vector3 highestCompletedLevelScreenPos = hudCam.WorldToScreenPoint(highestCompletedLevel.transform.position);
				Vector3 desiredHighestCompletedLevelRealPos = hudCam.ScreenToWorldPoint(new Vector3(highestCompletedLevelScreenPos.x, maxScreenY, 1.0f));
				
				Vector3 highestCompletedLevelDiff = desiredHighestCompletedLevelRealPos - highestCompletedLevel.transform.position;
				float clampedY = Mathf.Clamp(scrollingObj.scroller.transform.position.y + highestCompletedLevelDiff.y, scrollingObj.GetMinScrollY(), scrollingObj.GetMaxScrollY());
				scrollingObj.scroller.transform.position = new Vector3(scrollingObj.scroller.transform.position.x, clampedY, scrollingObj.scroller.transform.position.z);
			}
		}
		
		// The intro pan runs only on a first view of a non-result map while the running tutorial
		// is not completed.
		if(!rcObjectMgr.playerSettings.HasSeenMapIntro && !ResultMap && !rcObjectMgr.playerSettings.RunningTutorialCompleted)
		{
			StartCoroutine(IntroPan());
		}
		else
		{
			if(mapTitle != null)
			{
				mapTitle.Key = "FE_MAP_TITLE";
			}
		}
	}
	
	public void DebugMenu_Reveal_all_locations()
	{
		foreach(KeyValuePair<string, GameObject> currentPair in locationsMap)
		{
			rcFrontEndMapLocation script = currentPair.Value.GetComponent<rcFrontEndMapLocation>();
			script.ToggleDebugOn();
		}
	}

	void hideSnowflakeDisplay()
	{
		if(frontEndController != null)
		{
			frontEndController.snowflakeDisplay.ShowTicketCount(false);
			frontEndController.snowflakeDisplay.Hide(0f);
		}
	}
	
	/// <summary>
	/// Needs both the front end controller and its main controller; with either missing nothing is
	/// shown.
	/// </summary>
	void showSnowflakeDisplay()
	{
		if(frontEndController != null && frontEndController.MainController != null)
		{
			frontEndController.MainController.ShowFlakeCountTillStop();
			frontEndController.snowflakeDisplay.ShowTicketCount(true);
		}
	}
	
	void hideAllPrompt()
	{
		ticketBuyPrompt.SetActive(false);
		ticketExplanationPrompt.SetActive(false);
		ticketGiftPrompt.SetActive(false);
	}
	
	/// <summary>
	/// Sets every prompt's active state so only the requested one remains on; the lock and use
	/// prompts are touched only when assigned. The sound and the map lock happen only when that
	/// prompt was not already active.
	/// </summary>
	void showPrompt(MapPromptType promptType)
	{
		bool showingNewPrompt = false;
		bool showTicketExplanation = false;
		bool showTicketGift = false;
		bool showTicketBuy = false;
		bool showTicketLock = false;
		bool showTicketUse = false;
		
		switch(promptType)
		{
			case MapPromptType.explainTickets:
				if(!ticketExplanationPrompt.activeInHierarchy)
				{
					showingNewPrompt = true;
				}
				showTicketExplanation = true;
				break;
			case MapPromptType.giftTickets:
				if(!ticketGiftPrompt.activeInHierarchy)
				{
					showingNewPrompt = true;
				}
				showTicketGift = true;
				break;
			case MapPromptType.buyTickets:
				if(!ticketBuyPrompt.activeInHierarchy)
				{
					showingNewPrompt = true;
				}
				showTicketBuy = true;
				break;
			case MapPromptType.lockTickets:
				if(ticketLockPrompt != null && !ticketLockPrompt.activeInHierarchy)
				{
					showingNewPrompt = true;
				}
				showTicketLock = true;
				break;
			case MapPromptType.useTickets:
				if(ticketUsePrompt != null && !ticketUsePrompt.activeInHierarchy)
				{
					showingNewPrompt = true;
				}
				// The use prompt names startingLocation, so it must be set first, as PlaySelected
				// does.
				ticketUseText.Parameters = new string[]{rcStringMgr.GetString(RunningGameMainController.GetInstance().GetLocalisedName(startingLocation))};
				showTicketUse = true;
				break;
		}
		
		ticketExplanationPrompt.SetActive(showTicketExplanation);
		ticketGiftPrompt.SetActive(showTicketGift);
		ticketBuyPrompt.SetActive(showTicketBuy);
		
		if(ticketLockPrompt != null)
		{
			ticketLockPrompt.SetActive(showTicketLock);
		}
		
		if(ticketUsePrompt != null)
		{
			ticketUsePrompt.SetActive(showTicketUse);
		}
		
		if(showingNewPrompt)
		{
			rcObjectMgr.eventMgr.Fire("ID_Event_SFX_GUI_Pause", rcAction.AudioType.SFX, true);
		}
		
		if(isShowingAnyPrompt() && showingNewPrompt)
		{
			ChangeMapButtonsState(true);
		}
	}
	
	/// <summary>
	/// Hides only the requested prompt, and unlocks the map only if that prompt was showing and no
	/// other remains.
	/// </summary>
	void hidePrompt(MapPromptType promptType)
	{
		bool promptWasShowing = false;
		switch(promptType)
		{
			case MapPromptType.explainTickets:
				if(ticketExplanationPrompt.activeInHierarchy)
				{
					promptWasShowing = true;
				}
				ticketExplanationPrompt.SetActive(false);
				break;
			case MapPromptType.giftTickets:
				if(ticketGiftPrompt.activeInHierarchy)
				{
					promptWasShowing = true;
				}
				ticketGiftPrompt.SetActive(false);
				break;
			case MapPromptType.buyTickets:
				if(ticketBuyPrompt.activeInHierarchy)
				{
					promptWasShowing = true;
				}
				ticketBuyPrompt.SetActive(false);
				break;
			case MapPromptType.lockTickets:
				if(ticketLockPrompt != null && ticketLockPrompt.activeInHierarchy)
				{
					promptWasShowing = true;
				}
				if(ticketLockPrompt != null)
				{
					ticketLockPrompt.SetActive(false);
				}
				break;
			case MapPromptType.useTickets:
				if(ticketUsePrompt != null && ticketUsePrompt.activeInHierarchy)
				{
					promptWasShowing = true;
				}
				if(ticketUsePrompt != null)
				{
					ticketUsePrompt.SetActive(false);
				}
				break;
		}
		
		if(!isShowingAnyPrompt() && promptWasShowing)
		{
			ChangeMapButtonsState(false);
		}
	}
	
	void dummySnowmanUpdate(Vector3 targetPos)
	{
		StartCoroutine(dummySnowmanRun(targetPos));
	}
	
	/// <summary>
	/// Advances the follower by each frame's elapsed time until its distance to the target grows,
	/// i.e. it has passed the nearest point; the starting 20000000 keeps the first frame from
	/// ending the run.
	/// </summary>
	IEnumerator dummySnowmanRun(Vector3 targetPos)
	{
		float startTime = Time.time;
		float currentTime = Time.time - startTime;
		bool animationFinished = false;
		float distanceToTarget = 20000000f;
		while (!animationFinished)
		{
			yield return null;
			float previousTime = currentTime;
			currentTime = Time.time - startTime;
			
			float prevDistanceToTarget = distanceToTarget;
			SnowmanFollower.UpdateManual(currentTime - previousTime);
			distanceToTarget = Vector3.Distance(targetPos, SnowmanFollower.transform.position);
			if(distanceToTarget > prevDistanceToTarget)
			{
				animationFinished = true;
			}
		}
	}
	
	bool isShowingAnyPrompt()
	{
		return ((ticketBuyPrompt != null && ticketBuyPrompt.activeInHierarchy) ||
			(ticketExplanationPrompt != null && ticketExplanationPrompt.activeInHierarchy) ||
			(ticketGiftPrompt != null && ticketGiftPrompt.activeInHierarchy) ||
			(ticketLockPrompt != null && ticketLockPrompt.activeInHierarchy) ||
			(ticketUsePrompt != null && ticketUsePrompt.activeInHierarchy));
	}
	
	/// <summary>
	/// Sets every location's child button and scrolling input to the given state and starts five
	/// ignore frames both on each location and in this screen's UpdateVirtual.
	/// </summary>
	void ChangeMapButtonsState(bool disableState)
	{
		foreach(KeyValuePair<string, GameObject> val in locationsMap) {
			val.Value.GetComponentInChildren<rcHudButton>().disabled = disableState;
			val.Value.GetComponent<rcFrontEndMapLocation>().SetIgnoreTicks(5);
		}
		scrollingObj.AcceptInput(!disableState);
		
		ignoreTicks = 5;
	}
	
	/// <summary>
	/// Opens the lock prompt only on a non-result map and only when scrollingObj.WasMoved() returns
	/// false.
	/// </summary>
	public void ShowLockScreen()
	{
		if(!ResultMap && !scrollingObj.WasMoved())
		{
			rcObjectMgr.eventMgr.FireTap();
			showPrompt(MapPromptType.lockTickets);
		}
	}
}
