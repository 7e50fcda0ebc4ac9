/*
 * Runs a screen with three social panels: Facebook gifts, a Twitter card and a game-services
 * leaderboard. Each frame Update polls the login state of every service and rewrites a panel's
 * text only on the first frame or when that state has changed. Open modal prompts take input
 * before the panel buttons, and the panel buttons are read only when no prompt is open. Setting
 * ignoreTicks to 5 makes Update return early for the next five frames. TweetCallback and
 * SendGiftCallback are handed to the Twitter display and the Facebook manager, and each updates
 * the sent counters and saves the profile.
 */
using System;
using UnityEngine;
using Social;
using Prime31;

public class rcFrontEndFriendsScreen : rcFrontEndScreen
{
	public rcFrontEnd frontEndController = null;
	
	public rcHudButton backButton = null;

	public rcHudButton facebookButton = null;
	public rcHudButton facebookFailButton = null;
	public TextMesh facebookTitle = null;
	public TextMesh facebookSubTitle = null;

	public rcHudButton twitterButton = null;
	public rcHudButton twitterFailButton = null;
	public TextMesh twitterTitle = null;
	public TextMesh twitterSubTitle = null;
	public rcTweetDisplay twitterDisplay = null;

	public rcHudButton gameservicesButton = null;
	public rcHudButton gameservicesFailedButton = null;
	public TextMesh gameservicesTitle = null;
	public TextMesh gameservicesSubTitle = null;
	public TextMesh gameservicesFailedTitle = null;
	public TextMesh gameservicesFailedSubTitle = null;

	public GameObject facebookPrompt = null;
	public rcHudMultiStateButton facebookYesButton = null;
	public rcHudMultiStateButton facebookNoButton = null;

	public GameObject facebookCantSendPrompt = null;
	public rcHudMultiStateButton facebookCantSendPromptOkButton = null;

	public GameObject facebookAwardPrompt = null;
	public rcHudMultiStateButton facebookAwardPromptOkButton = null;

    public GameObject twitterAwardPrompt = null;
    public rcHudMultiStateButton twitterAwardPromptOkButton = null;
	
	public GameObject twitterErrorPrompt = null;
	public rcHudMultiStateButton twitterErrorPromptOkButton = null;


	/// <summary>
	/// When true, the next Update refreshes all three panels whatever their previous state. It is
	/// cleared only in the branch that runs when no prompt is open.
	/// </summary>
	private bool firstFrame = false;
	
	/// <summary>
	/// Login states from the last frame on which no prompt was open. Update compares them with the
	/// live values to decide whether panel text needs rewriting.
	/// </summary>
	private bool oldIsFacebookLoggedIn = false;
	private bool oldIsFacebookLoggingIn = false;

	private bool oldIsTwitterLoggedIn = false;
	private bool oldIsTwitterLoggingIn = false;

	private bool oldIsGameservicesLoggedIn = false;
	private bool oldIsGameservicesLoggingIn = false;

	/// <summary>
	/// Set when the player accepts the Facebook prompt, so the gift is sent on its own once login
	/// finishes.
	/// </summary>
	private bool autoSendGift = false;
	/// <summary>
	/// Set when a Twitter login is started, so the tweet display opens on its own once the manager
	/// reports it is logged in.
	/// </summary>
	private bool autoTweet = false;

	/// <summary>
	/// Counts down one per Update. While it is above zero, Update reads no input and refreshes no
	/// text.
	/// </summary>
	private int ignoreTicks = 0;

	void Start()
	{
		firstFrame = true;

		// All three fail buttons start hidden. The game-services fail button is shown again on the
		// first Update if that service is not logged in.
		gameservicesFailedButton.gameObject.SetActive(false);
		twitterFailButton.gameObject.SetActive(false);
		facebookFailButton.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Called by the tweet display with the outcome. On success the Twitter award prompt is shown
	/// only when the sent counter reaches exactly 1, so only the first card earns it. On failure
	/// the error prompt is shown instead.
	/// </summary>
	public void TweetCallback( bool success )
	{
		rcLogger.Log("TweetCallback: " + success, rcLogger.LogFilters.all);
		if( success )
		{
			rcKISSMetrics.SendEventWithParams("Send Social Gift", "Send Social Gift", "Twitter Card");

			rcObjectMgr.playerSettings.TotalTwitterCardSent++;
			if(rcObjectMgr.playerSettings.TotalTwitterCardSent == 1)
			{
                if (twitterAwardPrompt != null)
                {
                    twitterAwardPrompt.SetActive(true);
                    ignoreTicks = 5;
                }
			}

			ProfileManager.Instance().Save();
			
		}
		else
		{
			if (twitterErrorPrompt != null)
			{
				twitterErrorPrompt.SetActive(true);
				ignoreTicks = 5;
			}
		}
	}
	
	/// <summary>
	/// Called by the Facebook manager after SendGift. Only success is handled: it logs the metric,
	/// shows the award prompt on the first gift ever, and saves the local date as three separate
	/// integers.
	/// </summary>
	public void SendGiftCallback( bool success )
	{
		rcLogger.Log("SendGiftCallback: " + success, rcLogger.LogFilters.all);
		if( success )
		{
			rcKISSMetrics.SendEventWithParams("Send Social Gift", "Send Social Gift", "Facebook Present");
			
			rcObjectMgr.playerSettings.TotalFacebookGiftsSent++;
			if(rcObjectMgr.playerSettings.TotalFacebookGiftsSent == 1)
			{
				facebookAwardPrompt.SetActive(true);
				ignoreTicks = 5;
			}
	
			DateTime dt = DateTime.Now;
	
			//Store the presnt sent date and time
			rcObjectMgr.playerSettings.LastPresentSentYear = dt.Year;
			rcObjectMgr.playerSettings.LastPresentSentMonth = dt.Month;
			rcObjectMgr.playerSettings.LastPresentSentDay = dt.Day;
			
			ProfileManager.Instance().Save();
		}
	}
	
	void Update()
	{
		// Update skips the whole frame while ticks remain, so nothing is read in the frames right
		// after a prompt opens or closes.
		if (ignoreTicks > 0) 
		{
			ignoreTicks--;
			return;
		}

		if( firstFrame )
		{
			CheckTweeterPopupState();
		}

		// When the player is logged in, the panel shows the gift text. When not, the subtitle
		// depends on whether a login is in progress.
		if( firstFrame || oldIsFacebookLoggedIn != rcObjectMgr.facebookManager.IsLoggedIn ||oldIsFacebookLoggingIn != rcObjectMgr.facebookManager.IsLoggingIn )
		{
			if( rcObjectMgr.facebookManager.IsLoggedIn )
			{
				facebookTitle.GetComponent<rcHudText>().SetText(rcStringMgr.GetString("FE_FRIENDS_GIVE_PRESENT_TITLE"  ));
				facebookSubTitle.GetComponent<rcHudText>().SetText(rcStringMgr.GetString("FE_FRIENDS_GIVE_PRESENT_BODY"  ));
			}
			else
			{
				facebookTitle.GetComponent<rcHudText>().SetText(rcStringMgr.GetString("FE_FRIENDS_FACEBOOK_LOGIN_TITLE"));
				if( rcObjectMgr.facebookManager.IsLoggingIn )
				{
					facebookSubTitle.GetComponent<rcHudText>().SetText(rcStringMgr.GetString("FE_FRIENDS_FACEBOOK_LOGIN_STATUS_2"));
				}
				else
				{
					facebookSubTitle.GetComponent<rcHudText>().SetText(rcStringMgr.GetString("FE_FRIENDS_FACEBOOK_LOGIN_STATUS_1"));
				}
			}
		}

		if( firstFrame || oldIsTwitterLoggedIn != frontEndController.TwitterManager.IsLoggedIn || oldIsTwitterLoggingIn != frontEndController.TwitterManager.IsLoggingIn )
		{
			if( frontEndController.TwitterManager.IsLoggedIn )
			{
				twitterTitle.GetComponent<rcHudText>().SetText(rcStringMgr.GetString("FE_FRIENDS_TWITTER_TITLE"));
				twitterSubTitle.GetComponent<rcHudText>().SetText(rcStringMgr.GetString("FE_FRIENDS_TWITTER_BODY"));
			}
			else
			{
				twitterTitle.GetComponent<rcHudText>().SetText(rcStringMgr.GetString("FE_FRIENDS_TWITTER_LOGIN_TITLE"));
				if( frontEndController.TwitterManager.IsLoggingIn )
				{
					twitterSubTitle.GetComponent<rcHudText>().SetText(rcStringMgr.GetString("FE_FRIENDS_FACEBOOK_LOGIN_STATUS_2"));
				}
				else
				{
					twitterSubTitle.GetComponent<rcHudText>().SetText(rcStringMgr.GetString("FE_FRIENDS_FACEBOOK_LOGIN_STATUS_1"));
				}
			}
		}

		// For game services, the main button and the fail button swap visibility along with the
		// text, so exactly one of the two is shown after each refresh.
		if( firstFrame || oldIsGameservicesLoggedIn != rcObjectMgr.gameServicesManager.GameServicesManager.IsLoggedIn || oldIsGameservicesLoggingIn != rcObjectMgr.gameServicesManager.GameServicesManager.IsLoggingIn )
		{
			if( rcObjectMgr.gameServicesManager.GameServicesManager.IsLoggedIn )
			{
				gameservicesTitle.GetComponent<rcHudText>().SetText(rcStringMgr.GetString("FE_FRIENDS_GAMESERVICES_TITLE"));
				gameservicesSubTitle.GetComponent<rcHudText>().SetText(rcStringMgr.GetString("FE_FRIENDS_GAMESERVICES_BODY"));
				gameservicesButton.gameObject.SetActive(true);
				gameservicesFailedButton.gameObject.SetActive(false);
			}
			else
			{
				gameservicesTitle.GetComponent<rcHudText>().SetText(rcStringMgr.GetString("FE_FRIENDS_GAMESERVICES_GOOGLE_PLAY_LOGIN_TITLE"));
				gameservicesSubTitle.GetComponent<rcHudText>().SetText(rcStringMgr.GetString("FE_FRIENDS_FACEBOOK_LOGIN_STATUS_3"));
				gameservicesButton.gameObject.SetActive(false);
				gameservicesFailedTitle.GetComponent<rcHudText>().SetText(rcStringMgr.GetString("FE_FRIENDS_GAMESERVICES_GOOGLE_PLAY_NOT_LOGIN_TITLE"));
				gameservicesFailedSubTitle.GetComponent<rcHudText>().SetText(rcStringMgr.GetString("FE_FRIENDS_FACEBOOK_LOGIN_STATUS_3B"));
				gameservicesFailedButton.gameObject.SetActive(true);
			}
		}

		// Only one prompt is serviced per frame, checked in this order. Dismissing the Twitter
		// error prompt or either award prompt adds 500 to TotalSnowflakeCount.
		if (twitterErrorPrompt != null && twitterErrorPrompt.activeInHierarchy)
		{
			if (twitterErrorPromptOkButton.JustReleased)
			{
				rcObjectMgr.eventMgr.FireTap();
				twitterErrorPrompt.SetActive(false);
				ignoreTicks = 5;
				rcObjectMgr.playerSettings.TotalSnowflakeCount += 500;
			}
		}
        else if (twitterAwardPrompt != null && twitterAwardPrompt.activeInHierarchy)
        {
            if (twitterAwardPromptOkButton.JustReleased)
            {
                rcObjectMgr.eventMgr.FireTap();
                twitterAwardPrompt.SetActive(false);
                ignoreTicks = 5;
                rcObjectMgr.playerSettings.TotalSnowflakeCount += 500;
            }
        }
		else if( facebookAwardPrompt != null && facebookAwardPrompt.activeInHierarchy )
		{
			if( facebookAwardPromptOkButton.JustReleased )
			{
				rcObjectMgr.eventMgr.FireTap();
				facebookAwardPrompt.SetActive(false);
				ignoreTicks = 5;
				rcObjectMgr.playerSettings.TotalSnowflakeCount += 500;
			}
		}
		else if( facebookCantSendPrompt != null && facebookCantSendPrompt.activeInHierarchy )
		{
			if( facebookCantSendPromptOkButton.JustReleased )
			{
				rcObjectMgr.eventMgr.FireTap();
				facebookCantSendPrompt.SetActive(false);
				ignoreTicks = 5;
			}
		}
		else if( facebookPrompt != null && facebookPrompt.activeInHierarchy )
		{
			// Yes starts the Facebook login and sets autoSendGift, so the gift branch below fires
			// on a later frame once IsLoggedIn becomes true.
			if( facebookYesButton.JustReleased )
			{
				rcObjectMgr.eventMgr.FireTap();
				rcObjectMgr.facebookManager.StartLogin(true);
				facebookPrompt.SetActive(false);
				autoSendGift = true;
				ignoreTicks = 5;
			}
			if( facebookNoButton.JustReleased )
			{
				rcObjectMgr.eventMgr.FireTap();
				facebookPrompt.SetActive(false);
				ignoreTicks = 5;
			}
		}
		else
		{
			// The old state is snapshotted only here. A login change that happens while a prompt
			// is open is therefore still seen and refreshed after the prompt closes.
			firstFrame = false;
			oldIsFacebookLoggedIn = rcObjectMgr.facebookManager.IsLoggedIn;
			oldIsFacebookLoggingIn = rcObjectMgr.facebookManager.IsLoggingIn;
			
			oldIsTwitterLoggedIn = frontEndController.TwitterManager.IsLoggedIn;
			oldIsTwitterLoggingIn = frontEndController.TwitterManager.IsLoggingIn;

			oldIsGameservicesLoggedIn = rcObjectMgr.gameServicesManager.GameServicesManager.IsLoggedIn;
			oldIsGameservicesLoggingIn = rcObjectMgr.gameServicesManager.GameServicesManager.IsLoggingIn;

			if( rcObjectMgr.facebookManager.IsLoggedIn && !oldIsFacebookLoggedIn && !rcObjectMgr.playerSettings.CheckedForPresents )
			{
				rcObjectMgr.playerSettings.CheckedForPresents = true;
				rcLogger.Log("Checking for presents. Count=" + rcObjectMgr.facebookManager.Gifts.Count, rcLogger.LogFilters.all);

				if( rcObjectMgr.facebookManager.Gifts.Count > 0 ) 
				{
                    rcLogger.Log("Received mystery gift - needs to change to shop", rcLogger.LogFilters.all);
				}
			}

			// Button branches are exclusive, and each gift, tweet and leaderboard action also
			// requires the tweet display to be hidden.
			if( backButton != null && backButton.Released )
			{
				rcObjectMgr.eventMgr.FireTap();
				CheckTweeterPopupState();
				frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.MAIN_MENU, false);
			}
			else if( facebookButton.JustReleased && !rcObjectMgr.facebookManager.IsLoggedIn && !rcObjectMgr.facebookManager.IsLoggingIn && !twitterDisplay.gameObject.activeSelf)
			{
				rcObjectMgr.eventMgr.FireTap();
				CheckTweeterPopupState();
				
				if( facebookPrompt != null )
				{
					facebookPrompt.SetActive(true);
					ignoreTicks = 5;
				}
				else
				{
					rcObjectMgr.facebookManager.StartLogin(true);
				}
			}
			else if( (facebookButton.JustReleased || autoSendGift) && rcObjectMgr.facebookManager.IsLoggedIn && !twitterDisplay.gameObject.activeSelf)
			{
				rcObjectMgr.eventMgr.FireTap();
				CheckTweeterPopupState();

				if( rcObjectMgr.facebookManager.CanSendGift() )
				{
					rcObjectMgr.facebookManager.SendGift(SendGiftCallback);
					rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Success_Small_1", rcAction.AudioType.SFX, true);
				}
				else
				{
					facebookCantSendPrompt.SetActive(true);
					ignoreTicks = 5;
				}
				autoSendGift = false;
			}
			else if( twitterButton.JustReleased && !frontEndController.TwitterManager.IsLoggedIn && !frontEndController.TwitterManager.IsLoggingIn && !twitterDisplay.gameObject.activeSelf)
			{
				rcObjectMgr.eventMgr.FireTap();
				CheckTweeterPopupState();

				frontEndController.TwitterManager.StartLogin();
				autoTweet = true;
			}
			else if( (twitterButton.JustReleased || autoTweet) && frontEndController.TwitterManager.IsLoggedIn && !twitterDisplay.gameObject.activeSelf)
			{
				rcObjectMgr.eventMgr.FireTap();

				twitterDisplay.gameObject.SetActive(true);
				twitterDisplay.StartProcess(frontEndController.TwitterManager, TweetCallback);
				rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Success_Small_1", rcAction.AudioType.SFX, true);

				ignoreTicks = 5;

				autoTweet = false;
			}
			else if( gameservicesButton.JustReleased && rcObjectMgr.gameServicesManager.GameServicesManager.IsLoggedIn && !twitterDisplay.gameObject.activeSelf)
			{
				rcObjectMgr.eventMgr.FireTap();
				CheckTweeterPopupState();

				rcObjectMgr.gameServicesManager.GameServicesManager.ShowLeaderboard("snowman.distance", "YOUR_GOOGLE_PLAY_LEADERBOARD_ID", "snowman-distance");
			}
			else if( gameservicesButton.JustReleased && !twitterDisplay.gameObject.activeSelf)
			{
				rcObjectMgr.eventMgr.FireTap();
				CheckTweeterPopupState();

				if(rcObjectMgr.gameServicesManager.GameServicesManager.IsReady())
				{
					rcObjectMgr.gameServicesManager.GameServicesManager.Init();
					rcObjectMgr.gameServicesManager.GameServicesManager.Login();
				}
				else
				{
					rcLogger.LogWarning("Game Services are not ready", rcLogger.LogFilters.all);
				}
			}
		}
	}
	
	/// <summary>
	/// Forces a full panel refresh on the next Update and asks the Twitter manager to re-check its
	/// login.
	/// </summary>
	public override void OnActivate(bool firstScreen)
	{
		firstFrame = true;
		frontEndController.TwitterManager.CheckedLoggedIn();
	}
	
	/// <summary>
	/// Hides the tweet display if it is showing. It is called before leaving the screen and before
	/// other panel actions.
	/// </summary>
	private void CheckTweeterPopupState()
	{
		if( twitterDisplay.gameObject.activeSelf )
		{
			twitterDisplay.gameObject.SetActive(false);
		}
	}
}
