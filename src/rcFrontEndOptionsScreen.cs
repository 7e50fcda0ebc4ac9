/*
 * An options screen that toggles sound effects, music and metrics in the player settings, opens
 * the terms and privacy pages in a web view, moves to credits or the main menu, and asks before
 * clearing profile data. UpdateButtonStrings rebuilds each label as a localised caption followed
 * by on or off, and it runs after every toggle so the text matches the setting. While the reset
 * prompt is up, the main buttons are ignored and only yes and no act.
 */
using UnityEngine;

public class rcFrontEndOptionsScreen : rcFrontEndScreen
{
	public rcFrontEnd frontEndController;
	
	// main buttons
	public rcHudButton backButton;
	public rcHudButton soundEffectsButton;
	public rcHudText soundEffectsText;
	public rcHudButton musicButton;
	public rcHudText musicText;
	public rcHudButton termsOfUseButton;
	public rcHudButton privacyButton;
    public rcHudButton recordMetricsButton;
	public rcHudText recordMetricsText;
	public rcHudButton creditsButton;
	public rcHudButton resetGameButton;
	
	public GameObject resetGamePrompt;
	private bool promptingReset;
	private bool justEnteredPrompt;
	public rcHudMultiStateButton resetYes;
	public rcHudMultiStateButton resetNo;
	public rcHudScrollingSelection scrollingSelection;
    
	protected override void AwakeVirtual()
	{
		base.AwakeVirtual();
	}
	
	protected override void StartVirtual()
	{
		base.StartVirtual();
		
		UpdateButtonStrings();
		
		if (resetGamePrompt)
			resetGamePrompt.SetActive(false);
		promptingReset = false;
        
	}
	
	public void UpdateButtonStrings()
	{
		string soundEffectsString = rcStringMgr.GetString("FE_OPTIONS_BUTTON_01") + ": " +
			(rcObjectMgr.playerSettings.SoundEffectsEnabled ?
			rcStringMgr.GetString("FE_OPTION_ON") :
			rcStringMgr.GetString("FE_OPTION_OFF"));
		soundEffectsText.SetText(soundEffectsString);

		string musicString = rcStringMgr.GetString("FE_OPTIONS_BUTTON_02") + ": " +
			(rcObjectMgr.playerSettings.MusicEnabled ?
			rcStringMgr.GetString("FE_OPTION_ON") :
			rcStringMgr.GetString("FE_OPTION_OFF"));
		musicText.SetText(musicString);
		
		// Metrics read as off when they are disabled or when the player cannot use them.
		string metricsString = rcStringMgr.GetString("FE_OPTIONS_METRICS") + ": " +
			((!rcObjectMgr.playerSettings.MetricsEnabled || !rcObjectMgr.playerSettings.CanUseKissMetrics) ?
			rcStringMgr.GetString("FE_OPTION_OFF") :
			rcStringMgr.GetString("FE_OPTION_ON"));
		recordMetricsText.SetText(metricsString);

	}
		
	protected override void UpdateVirtual()
	{
		base.UpdateVirtual();
		
		if (!promptingReset)
		{
			// Back acts even after a scroll. Every other button in this chain also requires that
			// the scroller was not moved, so a drag that ends over a button does not trigger it.
			// The else-if chain handles at most one of these buttons per frame.
			if (backButton.Released)
			{
				rcObjectMgr.eventMgr.FireTap();
				frontEndController.ChangeScreen(rcFrontEnd.SCREEN.MAIN_MENU);
			}
			else if (soundEffectsButton.Released && !scrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();
				rcObjectMgr.playerSettings.SoundEffectsEnabled = !rcObjectMgr.playerSettings.SoundEffectsEnabled;
				UpdateButtonStrings();
			}
			else if (musicButton.Released && !scrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();
				rcObjectMgr.playerSettings.MusicEnabled = !rcObjectMgr.playerSettings.MusicEnabled;
				UpdateButtonStrings();
			}
			else if (termsOfUseButton.Released && !scrollingSelection.WasMoved())
			{
           		rcObjectMgr.eventMgr.FireTap();
				EtceteraAndroid.showWebView( "http://www.broadcaster.example/snowman_game/snowman_game_app_ts_and_cs.html");
			}
			else if (privacyButton.Released && !scrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();
				EtceteraAndroid.showWebView("http://www.broadcaster.example/viewers/privacy");
			}
			else if (creditsButton.Released && !scrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();
				frontEndController.ChangeScreen(rcFrontEnd.SCREEN.CREDITS);
			}
			else if (resetGameButton.Released && !scrollingSelection.WasMoved())
			{
				rcObjectMgr.eventMgr.FireTap();
				resetGamePrompt.SetActive(true);
				// Makes the prompt skip input on its next update, so the release that opened it
				// cannot also answer it.
				justEnteredPrompt = true;
				promptingReset = true;
			}
			
            // The metrics toggle sits outside the else-if chain, so it can fire in the same frame
            // as another button. When metrics cannot be used, the button is set to disabled every
            // frame instead.
            if(rcObjectMgr.playerSettings.CanUseKissMetrics)
			{
				if (recordMetricsButton.Released && !scrollingSelection.WasMoved())
				{
					rcObjectMgr.eventMgr.FireTap();
		            rcObjectMgr.playerSettings.MetricsEnabled = !rcObjectMgr.playerSettings.MetricsEnabled;
					rcKISSMetrics.TurnKissmetricsOn(rcObjectMgr.playerSettings.MetricsEnabled);
					UpdateButtonStrings();
				}
			}
			else
			{
				recordMetricsButton.state = rcHudButton.ButtonState.kDisabled;	
			}
		}
		else
		{
			if (!justEnteredPrompt)
			{
				if (resetYes.JustReleased)
				{
					rcObjectMgr.eventMgr.FireTap();
					rcObjectMgr.playerSettings.ClearProfileData();

					resetGamePrompt.SetActive(false);
					promptingReset = false;
				}
				else if (resetNo.JustReleased)
				{
					rcObjectMgr.eventMgr.FireTap();
					resetGamePrompt.SetActive(false);
					promptingReset = false;
				}
			}

			justEnteredPrompt = false;
		}
	}

	override public void OnActivate(bool firstScreen)
	{
		base.OnActivate(firstScreen);
		// Re-initialises the scroller on this screen each time the screen becomes active.
		rcHudScrollingSelection scroller = transform.GetComponent<rcHudScrollingSelection>();
		scroller.Initialise(true);
	}
}
