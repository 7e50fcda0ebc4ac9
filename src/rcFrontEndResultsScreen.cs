/*
 * The results screen shown after a run. OnActivate fills in the distance, the last location
 * reached and the best distance, records new bests in the player settings, and chooses between the
 * full buttons and a shop prompt depending on whether the player has visited the shop.
 * UpdateVirtual waits for the settings to finish loading and stops once the shop is chosen. It
 * handles play again, shop and main menu by setting the level to load and unloading the current
 * one. Until the first playthrough is marked complete, the shop button pulses in size.
 */
using UnityEngine;

public class rcFrontEndResultsScreen : rcFrontEndScreen
{
	public rcFrontEnd frontEndController;
	
	// main buttons
    public rcHudButton playAgainButton;
    public GameObject shopPrompt;
    public rcHudButton shopButton;
    public rcHudButton shopPromptButton;
	public rcHudButton mainMenuButton;
	public TextMesh distanceTravelledNum;
	public TextMesh lastLocationReached;
	public TextMesh bestDistanceTravelledNum;
	public TextMesh newHighScoreText;
	public TextMesh previousBestText;
	
	// prices
	public GameObject affordableShopItemsCounter;
	public GameObject SnowflakeDisplay;
	TextMesh affortableShopItemsText;
	
	public TextMesh newLocationsUnlockedText;
	
	/// <summary>
	/// Set when the shop button is pressed so that later frames skip all input while the shop
	/// loads. It is cleared on each activation.
	/// </summary>
	private bool shopButtonPressed = false;
	// Shop Button Animation
	private float minScale = 0.85f;
    private float scale = 1.0f;
    private float maxScale = 1.15f;
    private bool scaleUp = true;
    
	protected override void AwakeVirtual()
	{
		base.AwakeVirtual();
		
		if (affordableShopItemsCounter)
			affortableShopItemsText = affordableShopItemsCounter.GetComponentInChildren<TextMesh>();		
	}
	
	protected override void StartVirtual()
	{
		base.StartVirtual();
		
    }
    
    void updateShopAniation()
    {
        if (scaleUp)
        {
            // Each step is sin(scale) per second, so near a scale of 1 it grows about 0.84 per
            // second. Starting from 1.0 the button reaches 1.15 in roughly 0.2 seconds, then turns
            // and shrinks toward 0.85.
            scale += Mathf.Sin(scale) * Time.deltaTime;
            if (scale > maxScale)
            {
                scale = maxScale;
                scaleUp = false;
            }
        }
        else 
        {
            scale -= Mathf.Sin(scale) * Time.deltaTime;
            if (scale < minScale)
            {
                scale = minScale;
                scaleUp = true;
            }
        }
        
        shopButton.transform.localScale = new Vector3(scale, scale, scale);
        

        if (affordableShopItemsCounter)
		{
			// The counter appears only when the number of affordable boosts, clothing and upgrades
			// differs from the count stored at start. For example, 3 at start and 5 now shows 5,
			// while an unchanged 3 hides the counter.
			int nbAffordableItems = rcObjectMgr.playerSettings.GetNumAffordableBoosts()+rcObjectMgr.playerSettings.GetNumAffordableClothing()+rcObjectMgr.playerSettings.GetNumAffordableUpgrades();
			if (rcObjectMgr.playerSettings.AffordableItemsAtStart!=nbAffordableItems)
			{
				affortableShopItemsText.text = nbAffordableItems.ToString();
				affordableShopItemsCounter.SetActive(true);
			}
			else
				affordableShopItemsCounter.SetActive(false);
		}
    }

	protected override void UpdateVirtual()
	{
		// Nothing runs, not even the base update, until the player settings have loaded, and
		// nothing runs after the shop has been chosen.
		if (!rcObjectMgr.playerSettings.FinishedLoading)
			return;
		
		if (shopButtonPressed)
			return;

		base.UpdateVirtual();

		// Buttons are ignored while a level load is in progress, so a second tap cannot start
		// another load. The shop pulse below still runs.
		if (!rcObjectMgr.gameDaemon.LevelLoadInProgress)
		{
			if (playAgainButton.Released)
			{
				rcObjectMgr.eventMgr.FireTap();
				
				// first playthrough
				rcFrontEndMapScreen.GetInstance().ResultMap = false;
				if (!rcObjectMgr.playerSettings.FirstPlaythroughCompleted)
				{
					rcObjectMgr.playerSettings.FirstPlaythroughCompleted = true;
				}
				
				rcObjectMgr.playerSettings.FrontEndLoadInto = rcFrontEnd.SCREEN.MAP;
				if (!rcObjectMgr.playerSettings.FirstPlaythroughCompleted)
				{
					rcObjectMgr.playerSettings.FirstPlaythroughCompleted = true;
				}
				rcObjectMgr.playerSettings.FrontEndLoadInto = rcFrontEnd.SCREEN.HOME;
				
				rcObjectMgr.gameDaemon.LevelToLoad = "ChartBoost_Baked";
				rcObjectMgr.gameDaemon.UnloadLevel(true);
			}
			else if( shopButton.Released || (shopPromptButton != null && shopPromptButton.Released ))
			{
				rcObjectMgr.eventMgr.FireTap();
				
				shopButtonPressed = true;
				rcLogger.Log("saving first plasyhtrough ...", rcLogger.LogFilters.all);
				
				// first playthrough
				if (!rcObjectMgr.playerSettings.FirstPlaythroughCompleted)
				{
					rcObjectMgr.playerSettings.FirstPlaythroughCompleted = true;
				}

                // When a running game instance exists, its shader, fog, sky and object bundles are
                // released and its coroutines stopped before the shop loads.
                RunningGameMainController runningGameMain = RunningGameMainController.GetInstance();
				
                if (runningGameMain != null)
                {
  
                    RunningGameMainController.GetInstance().DestroyShaderAssetBundle();
                    RunningGameMainController.GetInstance().UnloadAllFogAndSkyAssetBundles();
                    RunningGameMainController.GetInstance().DestroyAllObjectAssetBundles();
                    RunningGameMainController.GetInstance().StopAllCoroutines();

                }
				
				rcObjectMgr.gameDaemon.LevelToLoad = "FrontEndShop_Baked";
				rcObjectMgr.gameDaemon.UnloadLevel(true, true);
			}
			else if( mainMenuButton.Released )
			{
				rcObjectMgr.eventMgr.FireTap();
				rcObjectMgr.playerSettings.FrontEndLoadInto = rcFrontEnd.SCREEN.MAIN_MENU;
				if (!rcObjectMgr.playerSettings.FirstPlaythroughCompleted)
				{
					rcObjectMgr.playerSettings.FirstPlaythroughCompleted = true;
				}
				rcObjectMgr.gameDaemon.LevelToLoad = "MainMenu_Baked";
				rcObjectMgr.gameDaemon.UnloadLevel(true, true);
			}
			
		}
		// Every button above sets FirstPlaythroughCompleted, so after any press the button returns
		// to full size on the next frame.
		if (!rcObjectMgr.playerSettings.FirstPlaythroughCompleted)
		{
			updateShopAniation();

		}
		else 
		{
			shopButton.transform.localScale = Vector3.one;
		}
	}
	
	override public void OnActivate(bool firstScreen)
	{
		shopButtonPressed = false;
		
		// The distance is shown with one decimal, so 12.345 reads as 12.3 miles.
		distanceTravelledNum.text = string.Format("{0:0.0} miles" , rcObjectMgr.playerSettings.DistanceTravelledLastPlaysession);

		rcHUDController.GetInstance().snowflakeDisplay.Show(-1.0f, 0.0f);

		int levelReached;
		string lastLevelReachedName;
		float distanceCounter;
		
		// Without a main controller on the front end, the level index and localised name come from
		// the player settings instead.
		if ((frontEndController.MainController != null))
		{
			distanceTravelledNum.text = string.Format("{0:0.0} miles" , rcObjectMgr.playerSettings.DistanceTravelledLastPlaysession);

			distanceCounter = rcObjectMgr.playerSettings.DistanceTravelledLastPlaysession;
			
			levelReached = frontEndController.MainController.LevelReachedLastGame;
			// The level index comes from the last game and must be within levelList; the location
			// text uses the localised name when one exists, else the level name.
			string localisedLevelString = frontEndController.MainController.levelList[levelReached].localisedLevelName;
			if (string.IsNullOrEmpty(localisedLevelString))
				lastLocationReached.text = frontEndController.MainController.levelList[levelReached].levelName;
			else
				lastLocationReached.text = rcStringMgr.GetString(localisedLevelString);
		}
		else
		{
			distanceTravelledNum.text = string.Format("{0:0.0} miles" , rcObjectMgr.playerSettings.DistanceTravelledLastPlaysession);
			
			distanceCounter = rcObjectMgr.playerSettings.DistanceTravelledLastPlaysession;
			
			levelReached = rcObjectMgr.playerSettings.LevelReachedLastGame;
			lastLevelReachedName = rcObjectMgr.playerSettings.LocalisedLevelName;
			lastLocationReached.text = rcStringMgr.GetString(lastLevelReachedName);
		}
		
		// Example: a 4.2 mile run against a best of 3.9 sets the best to 4.2, shows the new high
		// score text and hides the previous-best lines.
		if (distanceCounter > rcObjectMgr.playerSettings.BestDistanceThisSession)
			rcObjectMgr.playerSettings.BestDistanceThisSession = distanceCounter;
		if (distanceCounter > rcObjectMgr.playerSettings.BestDistance)
		{
			rcObjectMgr.playerSettings.BestDistance = distanceCounter;
			newHighScoreText.gameObject.SetActive(true);
			previousBestText.gameObject.SetActive(false);
			bestDistanceTravelledNum.gameObject.SetActive(false);
		}
		else
		{
			newHighScoreText.gameObject.SetActive(false);
			previousBestText.gameObject.SetActive(true);
			bestDistanceTravelledNum.gameObject.SetActive(true);
		}
		
		bestDistanceTravelledNum.text = string.Format("{0:0.0} miles", rcObjectMgr.playerSettings.BestDistance);
		
        //change buttons based on if the player has been to the shop already or not
		playAgainButton.gameObject.SetActive(rcObjectMgr.playerSettings.HasBeenToTheShop);
		mainMenuButton.gameObject.SetActive(rcObjectMgr.playerSettings.HasBeenToTheShop);
		shopPrompt.gameObject.SetActive(!rcObjectMgr.playerSettings.HasBeenToTheShop);
        rcObjectMgr.playerSettings.HasBeenToTheShop = true;
        
		if (newLocationsUnlockedText)
		{
			newLocationsUnlockedText.gameObject.SetActive(rcObjectMgr.playerSettings.UnlockedNewLocations);
			lastLocationReached.gameObject.SetActive(rcObjectMgr.playerSettings.UnlockedNewLocations);
		}
        
	}
}
