/*
 * Turns the inspector-filled achievementDetails list into reach-target challenges. Each challenge
 * is bound through a Ref<int> getter/setter to one counter or flag on rcObjectMgr.playerSettings.
 * Start builds them, fills three parallel lists and a dictionary, then starts CheckAchievements.
 * That endless coroutine works only while game services report a login: it visits one achievement
 * per frame, and when one flips from incomplete to complete it sends an analytics event, reports
 * to game services and pushes an on-screen notice. ReconsileOfflineAchievements re-reports
 * everything already complete, and AwardCompletedAchievements marks incomplete achievements
 * complete when their id appears in a supplied list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rcAchievementManager :  MonoBehaviour
{


	/// <summary>
	/// Every value except NONE has a case in Start that picks the playerSettings value it tracks.
	/// NONE, or any value without a case, is logged as an error but still produces an achievement
	/// with a null reference, title and description.
	/// </summary>
	public enum AchievementType
	{
		NONE,
		FLY_DISTANCE,
		COLLECT_SNOWFLAKES,
		RIDE_MOTORBIKE,
		COLLECT_SNOWFLAKES_USING_SNOWDOG,
		SPEND_SNOWFLAKES,
		SPEND_SNOWFLAKES_ON_BOOST_ITEMS,
		BUY_ALL_UPGRADE_ITEMS,
		BUY_ALL_COSTUME_ITEMS,
		_5_CONTINUES_SINGLE_RUN,
		SEND_CHRISTMAS_CARD_TWITTER,
		SEND_CHRISTMAS_PRESENT_FB,
		USE_CONTINUE_IN_HASTINGS,
		SIDE_BOUNCE_10_TIMES_IN_COUNTIES,
		USE_A_TICKET_TO_LONDON,
		PICK_UP_SNOWDOG_3_TIMES_OVER_WESSEX,
		COMPLETE_100_CHALLENGES,
		LAND_MOTORBIKE_3_TIMES_MIDLANDS,
		MISS_BONUS_3_TIMES_BLACKPOOL,
		WEAR_COCONUT_OVER_YORKSHIRE,
		WIN_CHECKPOINT_RACE_OVER_ANGEL_NORTH,
		TOP_BOUNCE_10_TIMES_IN_NEWCASTLE,
		FLY_THROUGH_SCOTTISH_BORDERS_NO_HIT,
		WEAR_KILT_OVER_EDINBURGH,
		FLY_BACK_OVER_NORTH_SEA,
		WIN_PRESENT_RUN_OVER_ARCTIR_CIRCLE,
		FINISH_THE_JOURNEY,
	}


	/// <summary>
	/// One entry per achievement, edited in the inspector. Its position in achievementDetails is
	/// the index shared with every list Start builds, so entries must not be reordered at runtime.
	/// </summary>
	[System.Serializable]
	public class AchievementDetails
	{
		[System.Serializable]
		public class AchievementGameServicesID
		{
			public string idIOS;
			public string idGooglePlay;
			public string idAmazonGameCircle;

			/// <summary>
			/// Returns idGooglePlay whatever the other two ids hold, and
			/// AwardCompletedAchievementsInternal matches remote identifiers only against this
			/// value.
			/// </summary>
			public string GetPlatformId()
			{
				return idGooglePlay;
			}
		}
		
		public AchievementType achievementType;
		public int id;
		public string displayTitle;
		public string displayDescription;
		/// <summary>
		/// Passed as the target argument of the rcReachTargetChallenge built for this entry.
		/// </summary>
		public int target;
		/// <summary>
		/// When this is null, both the completion path and the reconciliation skip the platform
		/// report for this entry.
		/// </summary>
		public AchievementGameServicesID gameServicesID;
		public rcChallengeManager.IconType iconType;
		public bool largeIcon = false;
	}
	
	
	public List<AchievementDetails> achievementDetails;

	/// <summary>
	/// achievements, achievementsCompleted and achievementsTested run parallel to
	/// achievementDetails: element i of each describes the same entry, so they are appended
	/// together in Start and indexed with the same i everywhere.
	/// </summary>
	private List<rcBaseChallenge> achievements = new List<rcBaseChallenge>(); 
	/// <summary>
	/// Completion state as of the last check of each index; it is compared with IsComplete to
	/// detect the off-to-on flip that triggers reporting.
	/// </summary>
	private List<bool> achievementsCompleted = new List<bool>();
	/// <summary>
	/// Holds the same flags as achievementsCompleted but is keyed by challenge object for lookups
	/// through AchievementCompletedDictionary; every write to the list is mirrored here.
	/// </summary>
	private Dictionary<rcBaseChallenge, bool> achievementsCompletedDicionary = new Dictionary<rcBaseChallenge, bool>();
	/// <summary>
	/// Becomes true once an index has been checked while logged in. A completion found on that
	/// first check is recorded without any report, because it may be progress restored at startup
	/// rather than a new unlock.
	/// </summary>
	private List<bool> achievementsTested = new List<bool>();
	
	public List<rcBaseChallenge> Achievements
	{
		get { return achievements; }
	}
	
	public Dictionary<rcBaseChallenge, bool> AchievementCompletedDictionary
	{
		get { return achievementsCompletedDicionary; }
	}
	
	/// <summary>
	/// Builds exactly one challenge per detail entry, in list order, even for unrecognised types.
	/// This keeps every index aligned with achievementDetails for the coroutines below.
	/// </summary>
	void Start()
	{	
		foreach (AchievementDetails it in achievementDetails)
		{	
			AchievementDetails details = it;
			
			string title = null;
			string description = null;
			// The lambdas below read and write rcObjectMgr.playerSettings each time they are
			// invoked, so the challenge sees live values rather than values captured here.
			Ref<int> reference = null;

			switch (details.achievementType)
			{
				case AchievementType.FLY_DISTANCE: 
				{
					// TotalDistance is cast to int for the getter, so any fractional part is
					// dropped when the challenge reads it; TotalDistanceOnMotorbike is handled the
					// same way.
					reference = new Ref<int>(() => { return (int)rcObjectMgr.playerSettings.TotalDistance; }, (z) => { rcObjectMgr.playerSettings.TotalDistance = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.COLLECT_SNOWFLAKES: 
				{
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalSnowflakesChallengeTracker; }, (z) => { rcObjectMgr.playerSettings.TotalSnowflakesChallengeTracker = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.RIDE_MOTORBIKE: 
				{
					reference = new Ref<int>(() => { return (int)rcObjectMgr.playerSettings.TotalDistanceOnMotorbike; }, (z) => { rcObjectMgr.playerSettings.TotalDistanceOnMotorbike = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.COLLECT_SNOWFLAKES_USING_SNOWDOG: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalSnowflakesEverCollectedWithSnowdog; }, (z) => { rcObjectMgr.playerSettings.TotalSnowflakesEverCollectedWithSnowdog = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.SPEND_SNOWFLAKES: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalPurchaseCost; }, (z) => { rcObjectMgr.playerSettings.TotalPurchaseCost = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.SPEND_SNOWFLAKES_ON_BOOST_ITEMS: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalBoostsPurchaseCost; }, (z) => { rcObjectMgr.playerSettings.TotalBoostsPurchaseCost = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.BUY_ALL_UPGRADE_ITEMS: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.HasBoughtAllUpgrades; }, (z) => { rcObjectMgr.playerSettings.HasBoughtAllUpgrades = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.BUY_ALL_COSTUME_ITEMS: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.HasBoughtAllCostumes; }, (z) => { rcObjectMgr.playerSettings.HasBoughtAllCostumes = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType._5_CONTINUES_SINGLE_RUN: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.MaxContinueSingleRun; }, (z) => { rcObjectMgr.playerSettings.MaxContinueSingleRun = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.SEND_CHRISTMAS_CARD_TWITTER: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.HasSentTwitterCard; }, (z) => { rcObjectMgr.playerSettings.HasSentTwitterCard = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.SEND_CHRISTMAS_PRESENT_FB: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.HasSentFacebookGift; }, (z) => { rcObjectMgr.playerSettings.HasSentFacebookGift = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.USE_CONTINUE_IN_HASTINGS: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.HasUsedContinueInHastings; }, (z) => { rcObjectMgr.playerSettings.HasUsedContinueInHastings = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.WIN_CHECKPOINT_RACE_OVER_ANGEL_NORTH: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.HasWonAngelOfTheNorth; }, (z) => { rcObjectMgr.playerSettings.HasWonAngelOfTheNorth = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.USE_A_TICKET_TO_LONDON: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.HasUsedTicketToLondon; }, (z) => { rcObjectMgr.playerSettings.HasUsedTicketToLondon = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.PICK_UP_SNOWDOG_3_TIMES_OVER_WESSEX: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalSnowdogInWessex; }, (z) => { rcObjectMgr.playerSettings.TotalSnowdogInWessex = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.COMPLETE_100_CHALLENGES: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalCompletedChallenges; }, (z) => { rcObjectMgr.playerSettings.TotalCompletedChallenges = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.SIDE_BOUNCE_10_TIMES_IN_COUNTIES:
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalSideBounceInHomeCounties; }, (z) => { rcObjectMgr.playerSettings.TotalSideBounceInHomeCounties = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.MISS_BONUS_3_TIMES_BLACKPOOL: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalPowerupMissedInBlackPool; }, (z) => { rcObjectMgr.playerSettings.TotalPowerupMissedInBlackPool = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.WEAR_COCONUT_OVER_YORKSHIRE: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.HasWornCoconutInYorkshire; }, (z) => { rcObjectMgr.playerSettings.HasWornCoconutInYorkshire = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.WEAR_KILT_OVER_EDINBURGH: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.HasWornKiltInEdinburgh ; }, (z) => { rcObjectMgr.playerSettings.HasWornKiltInEdinburgh = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				
				case AchievementType.WIN_PRESENT_RUN_OVER_ARCTIR_CIRCLE: 
				{
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.HasWonPresentsRunInArcticCircle; }, (z) => { rcObjectMgr.playerSettings.HasWonPresentsRunInArcticCircle = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
				
				case AchievementType.TOP_BOUNCE_10_TIMES_IN_NEWCASTLE: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalTopBounceInNewcastle; }, (z) => { rcObjectMgr.playerSettings.TotalTopBounceInNewcastle = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;

				case AchievementType.LAND_MOTORBIKE_3_TIMES_MIDLANDS: 
				{ 
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalMotorbikeLandInMidlands; }, (z) => { rcObjectMgr.playerSettings.TotalMotorbikeLandInMidlands = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;

				case AchievementType.FLY_BACK_OVER_NORTH_SEA:
				{
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.HasWonTagNorthSea; }, (z) => { rcObjectMgr.playerSettings.HasWonTagNorthSea = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;

				case AchievementType.FLY_THROUGH_SCOTTISH_BORDERS_NO_HIT:
				{
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.HasCrossedBorderNoHit; }, (z) => { rcObjectMgr.playerSettings.HasCrossedBorderNoHit = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;

				case AchievementType.FINISH_THE_JOURNEY:
				{
					reference = new Ref<int>(() => { return rcObjectMgr.playerSettings.HasCompletedJourney; }, (z) => { rcObjectMgr.playerSettings.HasCompletedJourney = z; });
					title = rcStringMgr.GetString(details.displayTitle); description = rcStringMgr.GetString(details.displayDescription);
				} break;
	


				// Leaves reference, title and description null. The achievement is still
				// constructed and added below, so later indexes keep matching achievementDetails.
				default:
				{
					rcLogger.LogError("ERROR: Unexpected achievement type: " + details.achievementType, rcLogger.LogFilters.all);
				} break;

			}

			// All achievements share ChallengeType.NONE and ChallengeLength.LONG. Only the text,
			// the reference and details.target vary per entry; the constant 0, true and false
			// arguments are interpreted by rcReachTargetChallenge.
			rcBaseChallenge achievement = new rcReachTargetChallenge(
				rcChallengeManager.ChallengeType.NONE,
				rcChallengeManager.ChallengeLength.LONG,
				title,
				description,
				reference,		
				0,
				details.target,
				true,
				false);
			achievement.iconType = details.iconType;
			achievement.largeIcon = details.largeIcon;
			achievement.IsActive = true;
			
			achievements.Add(achievement);
			achievementsCompleted.Add(false);
			// Starts false regardless of saved progress; CheckAchievements finds the achievements
			// that are already complete on its first logged-in pass.
			achievementsCompletedDicionary.Add(achievement, false);
			achievementsTested.Add(false);
		}

		// The check loop starts only after every list has been filled, so its indexes are valid
		// from the first frame.
		StartCoroutine(CheckAchievements());
	}
	
	
	/// <summary>
	/// Never ends. It advances one index per frame, so with 26 entries a full sweep takes 26
	/// frames. While logged out the index still advances but nothing is read or changed, so
	/// achievementsTested stays false until the first check after login.
	/// </summary>
	IEnumerator CheckAchievements()
	{
		while (true)
		{
			for (int i = 0; i < achievements.Count; ++i)
			{
				// Offline achievements can't be recorded so only really check if logged in
				if (rcObjectMgr.gameServicesManager.GameServicesManager != null && rcObjectMgr.gameServicesManager.GameServicesManager.IsLoggedIn)
				{
					rcBaseChallenge achievement = achievements[i];
					AchievementDetails details = achievementDetails[i];

					// Example: stats restored at startup already meet a target. On the first
					// logged-in pass wasCompletedLastTick is false and IsComplete is true, so the
					// flag flips, but achievementsTested[i] is still false and nothing is sent.
					// Later passes see wasCompletedLastTick true and skip the entry. A target
					// reached during play is found with achievementsTested[i] already true, so it
					// is reported and shown.
					bool wasCompletedLastTick = achievementsCompleted[i];

					// Only a false-to-true transition is handled, and nothing here resets
					// achievementsCompleted, so each achievement reports at most once per session.
					if ((wasCompletedLastTick == false) && achievement.IsComplete(true))
					{
						// Flipped from off to on
						achievementsCompleted[i] = true;
						achievementsCompletedDicionary[achievement] = true;

						// Don't try to report to the achievements because this might be initial bootup and they haven't yet been centrally synced with the achievements from other devices
						// We can't tell when we've finished loading / waiting for changes. So just fire a message and wait to see if we get a message back
						if (achievementsTested[i])
						{
							// Actual flip, so send kissmetrics and device notification
							rcKISSMetrics.SendEventWithParams(
								"Achievement Complete",
								"Achievement Complete",
								achievement.Title
								);
							
							// Without a game services id the analytics event and the notice still
							// happen; only the platform report is skipped.
							if (details.gameServicesID != null)
							{
								// Available on this platform?
								rcObjectMgr.gameServicesManager.GameServicesManager.ReportAchievement(details.gameServicesID, 100f);
							}
							
							// Show achievement earned
							rcBaseChallenge achievementToPush = achievement;
							// The notice copies the text it shows when it is made, so the achievement
							// gets its own Title and Description back afterwards.
							string ownTitle = achievementToPush.Title;
							string ownDescription = achievementToPush.Description;
							// Rearranges the text for the notice: the achievement's own title
							// moves into the description slot, and the localized FE_TITLE_03 text
							// becomes the heading.
							achievementToPush.Description = achievementToPush.Title;
							achievementToPush.Title = string.Format(rcStringMgr.GetString("FE_TITLE_03"));
							rcNotificationDisplay.PushNotification(new rcChallengeNotification(achievementToPush, "ID_Event_SFX_Success_Large_3"), rcNotificationDisplay.NotificationBehaviour.None);
							// The restore must follow the push, or the challenge keeps the swapped
							// text and later reads of Title (events, menus, further notices) get
							// the heading instead.
							achievementToPush.Title = ownTitle;
							achievementToPush.Description = ownDescription;
						}
					}
					
					// Set only after the flip check, so the first logged-in visit to each index is
					// the one that stays silent.
					achievementsTested[i] = true;
				}

				// Yields after every index, logged in or not, which spreads the sweep over frames.
				yield return null;
			}
		}
	}
	
	
	/// <summary>
	/// Asks each challenge live instead of reading achievementsCompleted, so the count can be ahead
	/// of those flags for indexes the check loop hasn't reached yet or while logged out.
	/// </summary>
	public int GetNbCompleteAchievements()
	{
		int count = 0;
		for (int i=0; i<achievements.Count; ++i)
		{
			count += achievements[i].IsComplete(true) ? 1 : 0;
		}
		
		return count;
	}

	public void ReconsileOfflineAchievements()
	{
		// Called once the player achievements have initially synced
		StartCoroutine(ReconsileOfflineAchievementsInternal());
	}

	/// <summary>
	/// Walks every entry, one per frame, and sends a full-completion report for each complete
	/// achievement that has a game services id. Unlike CheckAchievements it does not test the login
	/// state and changes no local flag.
	/// </summary>
	IEnumerator ReconsileOfflineAchievementsInternal()
	{
		rcLogger.Log("ReconsileOfflineAchievements", rcLogger.LogFilters.all);

		for (int i = 0; i < achievements.Count; ++i)
		{
			rcBaseChallenge achievement = achievements[i];
			AchievementDetails details = achievementDetails[i];
			
			if (achievement.IsComplete(true) && details.gameServicesID != null)
			{
				rcLogger.Log("Reconsiling " + details.achievementType, rcLogger.LogFilters.all);
				
				// Available on this platform?
				rcObjectMgr.gameServicesManager.GameServicesManager.ReportAchievement(details.gameServicesID, 100f);
			}
			
			yield return null;
		}
	}

	public void AwardCompletedAchievements(List<string> completedAchievementIdentifiers)
	{
		// Called once the player achievements have initially synced
		StartCoroutine(AwardCompletedAchievementsInternal(completedAchievementIdentifiers));
	}

	/// <summary>
	/// Compares only GetPlatformId(), the Google Play id, against the supplied identifiers.
	/// </summary>
	IEnumerator AwardCompletedAchievementsInternal(List<string> completedAchievementIdentifiers)
	{
		rcLogger.Log("AwardCompletedAchievements " + completedAchievementIdentifiers.Count, rcLogger.LogFilters.all);
		
		for (int i = 0; i < achievements.Count; ++i)
		{
			rcBaseChallenge achievement = achievements[i];
			AchievementDetails details = achievementDetails[i];

			// Only incomplete achievements are checked, so a remote id for an achievement that is
			// already complete changes nothing.
			if (!achievement.IsComplete(true))
			{

				rcLogger.Log("Checking " + details.gameServicesID.GetPlatformId(), rcLogger.LogFilters.all);

				// An exact, case-sensitive string match against the list.
				if (completedAchievementIdentifiers.Contains(details.gameServicesID.GetPlatformId()))
				{
					// Remotely completed
					rcLogger.Log("Awarding completed achievement " + details.achievementType, rcLogger.LogFilters.all);

					// Setting the flag before CheckAchievements reaches this index makes the loop
					// treat the achievement as already completed, so no analytics event, report or
					// notice is sent for a remote award.
					achievementsCompleted[i] = true;
					achievementsCompletedDicionary[achievement] = true;
					achievement.SetCompleted();
				}

			}

			yield return null;
		}
	}

	public void Go()
	{}
	
}
