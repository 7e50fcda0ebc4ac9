/*
 * Holds one player's persistent profile: the snowflake balance and its running tallies, lifetime
 * and per-game statistics, costume ownership and prices, upgrade levels, tutorial flags and audio
 * settings. The constructor fills the five costume ownership tables from their enums, with each
 * slot's default item marked owned, and fills the five price tables. The affordability and count
 * methods read these tables back against TotalSnowflakeCount. The TotalSnowflakeCount setter
 * splits every balance change into earned, bonus or spent amounts. OnSaveProfileData writes the
 * state as named key/value pairs and OnLoadProfileData reads the same keys back, while
 * ClearProfileData restores defaults and saves straight away.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The upgrade methods read levels through rcObjectMgr.playerSettings, so their results only match
/// this instance's own fields when this instance is the one registered there.
/// </summary>
public class PlayerSettings {
	
	/// <summary>
	/// Builds the costume ownership and price tables. The ownership tables are filled from the
	/// enums themselves, so a new enum member is tracked here without further edits. The price
	/// tables are filled member by member and need a matching entry for every new member.
	/// </summary>
	public PlayerSettings() {
		// Every head enum member gets an entry, owned only for HAT_NONE, so a fresh profile can
		// always wear the empty head slot. Dictionary.Add throws on a repeated key, which is why
		// this fill runs once, on the empty field-initialised dictionary.
		foreach( rcSnowmanController.HeadItem head in System.Enum.GetValues( typeof(rcSnowmanController.HeadItem) ) )
		{
			if( head == rcSnowmanController.HeadItem.HAT_NONE )
			{
				boughtHeadItems.Add(head, true);
			}
			else
			{
				boughtHeadItems.Add(head, false);
			}
		}
		
		// Same pattern for the face slot; here the owned default is FACE_ORANGE_NOSE rather than a
		// "none" entry.
		foreach( rcSnowmanController.FaceItem face in System.Enum.GetValues( typeof(rcSnowmanController.FaceItem) ) )
		{
			if( face == rcSnowmanController.FaceItem.FACE_ORANGE_NOSE )
			{
				boughtFaceItems.Add(face, true);
			}
			else
			{
				boughtFaceItems.Add(face, false);
			}
		}
		
		// Neck slot, with NECK_NONE owned from the start.
		foreach( rcSnowmanController.NeckItem neck in System.Enum.GetValues( typeof(rcSnowmanController.NeckItem) ) )
		{
			if( neck == rcSnowmanController.NeckItem.NECK_NONE )
			{
				boughtNeckItems.Add(neck, true);
			}
			else
			{
				boughtNeckItems.Add(neck, false);
			}
		}
		
		// Chest slot, with CHEST_NONE owned from the start.
		foreach( rcSnowmanController.ChestItem chest in System.Enum.GetValues( typeof(rcSnowmanController.ChestItem) ) )
		{
			if( chest == rcSnowmanController.ChestItem.CHEST_NONE )
			{
				boughtChestItems.Add(chest, true);
			}
			else
			{
				boughtChestItems.Add(chest, false);
			}
		}
		
		// Waist slot, with WAIST_NONE owned from the start.
		foreach( rcSnowmanController.WaistItem waist in System.Enum.GetValues( typeof(rcSnowmanController.WaistItem) ) )
		{
			if( waist == rcSnowmanController.WaistItem.WAIST_NONE )
			{
				boughtWaistItems.Add(waist, true);
			}
			else
			{
				boughtWaistItems.Add(waist, false);
			}
		}

		// Prices in snowflakes, compared against TotalSnowflakeCount. Every member of each slot
		// enum needs an entry, because GetNumAffordableClothing indexes the price table with each
		// enum value and a missing key throws KeyNotFoundException. The default items cost 0, but
		// they never count as affordable because they are already owned.
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_NONE,0);
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_WOOLLY,100);								
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_WOOLY_BROWN,100);
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_WOOLY_RED,100);							
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_WOOLY_GREEN,100);						
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_WOOLY_BLUE,100);							
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_BOBBLE,300);								
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_PARTY,200);								
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_BASEBALL,400);													
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_CHECKED_RED,500);				
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_CHECKED,500);				
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_CHECKED_BLUE,500);				
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_CONE,600);							
		headItemsCost.Add(rcSnowmanController.HeadItem.WIG_CURLY,2000);								
		headItemsCost.Add(rcSnowmanController.HeadItem.WIG_STRAIGHT,1000);							
		headItemsCost.Add(rcSnowmanController.HeadItem.WIG_BOB,3600);									
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_BOWLER,1800);							
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_TOP,4000);															
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_PEAKED,1600);								
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_APLINE,4400);									
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_VENDOR,700);								
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_BOBBLE_BLUE,300);						
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_BOBBLE_GREEN,300);						
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_BOBBLE_RED,300);						
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_BOBBLE_YELLOW,300);						
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_PARTY_BLUE,200);						
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_PARTY_GREEN,200);						
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_PARTY_PINK,200);							
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_PARTY_YELLOW,200);						
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_BASEBALL_GREEN,400);					
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_BASEBALL_RED,400);
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_CONE_PURPLE,600);
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_CONE_RED,600);
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_CHEF,2300);
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_STRAW,1400);
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_COWBOY,2600);
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_SANTA,1200);
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_BERET,2900);
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_FEZ,3200);
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_FUR,800);
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_SCOTS,900);
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_COOLIE,4900);
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_PILOTS,5400);
		headItemsCost.Add(rcSnowmanController.HeadItem.HAT_CALYPSO,6000);
		
		// Face prices. The default FACE_ORANGE_NOSE is free, and the rest range from 100 to 1000.
		faceItemsCost.Add(rcSnowmanController.FaceItem.FACE_ORANGE_NOSE,0);
		faceItemsCost.Add(rcSnowmanController.FaceItem.FACE_CARROT_NOSE,100);
		faceItemsCost.Add(rcSnowmanController.FaceItem.FACE_CARROT_NOSE_AND_GLASSES,200);
		faceItemsCost.Add(rcSnowmanController.FaceItem.FACE_ORANGE_NOSE_AND_GLASSES,300);
		faceItemsCost.Add(rcSnowmanController.FaceItem.FACE_ORANGE_NOSE_AND_LIPS,400);
		faceItemsCost.Add(rcSnowmanController.FaceItem.FACE_CARROT_NOSE_AND_LIPS,500);
		faceItemsCost.Add(rcSnowmanController.FaceItem.FACE_LEMON_NOSE,600);
		faceItemsCost.Add(rcSnowmanController.FaceItem.FACE_LIME_NOSE,800);
		faceItemsCost.Add(rcSnowmanController.FaceItem.FACE_PENCIL_NOSE,1000);
		
		// Neck prices, grouped by style: straight scarves 100, tassel scarves 200, neckerchiefs
		// 300, bandannas 400, ties 500 and bow ties 600.
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_NONE,0);
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_STRAIGHT_WHITE_RED_SCARF,100);
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_STRAIGHT_SCARF,100);						
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_STRAIGHT_YELLOW_GREEN_SCARF,100);					
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_STRAIGHT_BLUE_GREEN_SCARF,100);					
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_STRAIGHT_BLUE_PINK_SCARF,100);					
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_TASSEL_WHITE_SCARF,200);					
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_TASSEL_BROWN_SCARF,200);						
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_TASSEL_RED_SCARF,200);					
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_TASSEL_SCARF,200);						
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_TASSEL_BLUE_PURPLE_SCARF,200);			
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_BOW_TIE_PINK,600);						
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_BOW_TIE_GREEN,600);						
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_BOW_TIE_PURPLE,600);						
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_TIE_PINK,500);							
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_TIE_GREEN,500);							
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_TIE_PURPLE,500);							
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_BANDANNA_BLUE,400);						
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_BANDANNA_ORANGE,400);					
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_BANDANNA_RED,400);						
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_NECKERCHIEF_BLUE,300);					
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_NECKERCHIEF_RED,300);						
		neckItemsCost.Add(rcSnowmanController.NeckItem.NECK_NECKERCHIEF_YELLOW,300);					
		
		// Chest prices. CHEST_COCONUTS at 2000 is far above the button options at 100 to 300.
		chestItemsCost.Add(rcSnowmanController.ChestItem.CHEST_NONE,0);
		chestItemsCost.Add(rcSnowmanController.ChestItem.CHEST_COCONUTS,2000);						
		chestItemsCost.Add(rcSnowmanController.ChestItem.CHEST_2_BUTTONS,100);						
		chestItemsCost.Add(rcSnowmanController.ChestItem.CHEST_3_BUTTONS,200);						
		chestItemsCost.Add(rcSnowmanController.ChestItem.CHEST_4_BUTTONS,300);						
		
		// Waist prices. Skirts cost 100 to 300 and the kilt costs 2000.
		waistItemsCost.Add(rcSnowmanController.WaistItem.WAIST_NONE,0);
		waistItemsCost.Add(rcSnowmanController.WaistItem.WAIST_PLAIN_GREEN_SKIRT,100);						
		waistItemsCost.Add(rcSnowmanController.WaistItem.WAIST_PLAIN_BLUE_SKIRT,100);						
		waistItemsCost.Add(rcSnowmanController.WaistItem.WAIST_PLAIN_SKIRT,100);						
		waistItemsCost.Add(rcSnowmanController.WaistItem.WAIST_TASSEL_SKIRT,200);						
		waistItemsCost.Add(rcSnowmanController.WaistItem.WAIST_FRILLY_SKIRT,300);						
		waistItemsCost.Add(rcSnowmanController.WaistItem.WAIST_KILT,2000);		
	}
	/// <summary>
	/// The balance setter. It compares the new value with the stored one and updates the earned,
	/// bonus and spent tallies from the difference before storing it. For example, from 500,
	/// setting 510 gives delta 10, which adds 10 to the cumulated and bonus totals and plays the up
	/// sound. Setting 502 gives delta 2, which adds only to the cumulated total, silently. Setting
	/// 480 gives delta -20, which adds 20 to the spent total and plays the down sound.
	/// </summary>
	public int TotalSnowflakeCount{ set {
			int delta = value - totalSnowflakeCount;
			 
			// Any gain counts toward the cumulated total, whatever its size.
			if(delta>0)
			{
				totalSnowflakeCumulated+=delta;
				// The comparison is strict. With the threshold at 2, a gain of 1 or 2 is not a
				// bonus and plays no sound, while a gain of 3 or more does both.
				if(delta > SnowflakeMinimumBonusThreshold)
				{
					totalSnowflakesBonus += delta;
					rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Counter_Up",rcAction.AudioType.SFX,true);
				}
			}
			else
			{
				// The else branch also covers a delta of 0. Re-assigning the same value still
				// plays the down counter sound and adds nothing to the spent total.
				rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Counter_Down",rcAction.AudioType.SFX,true);
				totalSnowflakesSpent+=Mathf.Abs(delta);
			}
			// Stored last, because delta must be computed from the previous value.
			totalSnowflakeCount = value;
		}
		get{
			return totalSnowflakeCount;
		}
	}
	
	/// <summary>
	/// Read-only view of every gain ever passed through the balance setter. Only that setter,
	/// OnLoadProfileData and ClearProfileData change the backing field.
	/// </summary>
	public int TotalSnowflakesCumulated
	{
		get{
			return totalSnowflakeCumulated;
		}
	}
	
	/// <summary>
	/// Read-only sum of the gains that exceeded SnowflakeMinimumBonusThreshold.
	/// </summary>
	public int TotalSnowflakesBonus
	{
		get{
			return totalSnowflakesBonus;
		}
	}
	
	/// <summary>
	/// Read-only sum of every decrease applied through the balance setter.
	/// </summary>
	public int TotalSnowflakesSpent
	{
		get{
			return totalSnowflakesSpent;
		}
	}
	
	/// <summary>
	/// Derived on every read as collected plus tapped plus bonus snowflakes. It has no backing
	/// field, so it rises whenever any of those three grows.
	/// </summary>
	public int TotalSnowflakesChallengeTracker
	{
		get{
			return TotalSnowflakesEverCollected + TotalSnowflakesEverTapped + TotalSnowflakesBonus;
		}
		// Assignments are discarded; the value is always recomputed from the three tallies.
		set{
		}
	}
	
	/// <summary>
	/// Leaderboard identifiers for the distance score, one per store platform. Each is passed as-is
	/// to the matching platform service.
	/// </summary>
	public const string bestDistanceLeaderboardIdIOS = "snowman.distance";
	public const string bestDistanceLeaderboardIdAndroid = "ANDROID_LEADERBOARD_ID";
	public const string bestDistanceLeaderboardIdAmazonGameCircle = "snowman-distance";
	
	/// <summary>
	/// Optional extra game data. When it is set, save, load, fixup and reset are forwarded to it
	/// first; when it is null, those steps are skipped.
	/// </summary>
	public BaseGameData gameData;
	/// <summary>
	/// The backing fields of the balance and its tallies. OnLoadProfileData and ClearProfileData
	/// write these directly, so restoring or clearing a profile plays no sound and adds nothing to
	/// the tallies.
	/// </summary>
	private int totalSnowflakeCount = 0;
	private int totalSnowflakeCumulated = 0;
	private int totalSnowflakesBonus =0;
	private int totalSnowflakesSpent =0;
	
	/// <summary>
	/// A gain must be strictly larger than this to count as a bonus in the balance setter.
	/// </summary>
	public int SnowflakeMinimumBonusThreshold = 2;
	public int TotalSnowflakesEverCollected = 0;
	/// <summary>
	/// Per-game counters like this one are not part of the saved profile.
	/// </summary>
	public int SnowflakedCollectedThisGame = 0;
	public int TotalSnowflakesEverTapped = 0;
	public int SnowflakesTappedThisGame = 0;
	public int CheckpointSnowflakesEarnedThisTurn = 0;
	public int PresentsSnowflakesEarnedThisTurn = 0;
	
	public int RaceSnowflakesEarnedThisTurn = 0;
	public int ShortChallengeSnowflakesEarnedThisTurn = 0;
	public int MediumChallengeSnowflakesEarnedThisTurn = 0;
	public int LongChallengeSnowflakesEarnedThisTurn = 0;
	
	public int TotalSnowflakesEverCollectedWithSnowdog = 0;
	public int TotalSnowflakesGroupsEverCollected = 0;
	public int TotalGoldenSnowflakeCollected = 0;
	public int BestSnowflakesCollected = 0;
	
	/// <summary>
	/// On load this falls back to its current value rather than 0 when the key is absent.
	/// </summary>
	public int TicketCount = 0;

	public float TotalDistance = 0f;
	public float TotalDistanceOnMotorbike = 0f;
	public float BestDistance = 0f;
	public int TotalNearMisses = 0;
	public int TotalSideBounces = 0;
	public int TotalTopBounces = 0;
	public int TotalBridgeNearMisses = 0;
	public int TotalBarrelRolls = 0;
	public int TotalJumps = 0;
	public int TotalSnowdogTriggered = 0;
	public int TotalMotorbikeTriggered = 0;
	public int TotalNumLoops = 0;
	public int TotalNumRolls = 0;
	public int TotalRaceWins = 0;
	public int TotalRaceDone = 0;
	public int TotalCheckpointCourseWins = 0;
	public int TotalCheckpointCourseDone = 0;
	public int TotalPresentPickupWins = 0;
	public int TotalPresentPickupDone = 0;
	
	/// <summary>
	/// Purchase totals and the HasBoughtAll flags are stored as ints and persisted with the rest of
	/// the economy values.
	/// </summary>
	public int TotalPurchaseCost = 0;
	public int TotalBoostsPurchaseCost = 0;
	public int HasBoughtAllCostumes = 0;
	public int HasBoughtAllUpgrades = 0;
	public int TotalNumItemsPurchased = 0;
	public int TotalTicketsUsed = 0;
	public int MaxContinueSingleRun = 0;
	
	/// <summary>
	/// These totals feed HasSentFacebookGift and HasSentTwitterCard, which clamp them to 0 or 1.
	/// </summary>
	public int TotalFacebookGiftsSent = 0;
	public int TotalTwitterCardSent = 0;
	
	/// <summary>
	/// The date of the last present sent, kept as three separate ints and saved under three keys.
	/// </summary>
	public int LastPresentSentYear = 0;
	public int LastPresentSentMonth = 0;
	public int LastPresentSentDay = 0;
	
	/// <summary>
	/// These location-specific flags and counters are stored as int and persisted under keys of the
	/// same name. The one exception is HasWonTagNorthSea, which is saved as
	/// "HasFlownBackOverNorthSea".
	/// </summary>
	public int HasUsedTicketToLondon = 0;
	public int HasUsedContinueInHastings = 0;
	public int TotalSideBounceInHomeCounties = 0;
	public int TotalTopBounceInNewcastle = 0;
	public int TotalSnowdogInWessex = 0;
	public int TotalCompletedChallenges = 0;
	public int TotalMotorbikeLandInMidlands = 0;
	public int TotalPowerupMissedInBlackPool = 0;
	public int HasWornCoconutInYorkshire = 0;
	public int HasWornKiltInEdinburgh = 0;
	public int HasWonAngelOfTheNorth = 0;
	public int HasWonPresentsRunInArcticCircle = 0;
	public int HasCrossedBorderNoHit = 0;
	public int HasWonTagNorthSea = 0;
	public int HasCompletedJourney = 0;
	 
	
	/// <summary>
	/// Ownership tables keyed by each slot enum. They are exposed only through the Bought*
	/// properties, which hand out these same live instances.
	/// </summary>
	private Dictionary<rcSnowmanController.HeadItem,bool> boughtHeadItems = new Dictionary<rcSnowmanController.HeadItem,bool>();
	private Dictionary<rcSnowmanController.FaceItem,bool> boughtFaceItems= new Dictionary<rcSnowmanController.FaceItem,bool>();
	private Dictionary<rcSnowmanController.NeckItem,bool> boughtNeckItems = new Dictionary<rcSnowmanController.NeckItem,bool>();
	private Dictionary<rcSnowmanController.ChestItem,bool> boughtChestItems = new Dictionary<rcSnowmanController.ChestItem,bool>();
	private Dictionary<rcSnowmanController.WaistItem,bool> boughtWaistItems = new Dictionary<rcSnowmanController.WaistItem,bool>();
		
	/// <summary>
	/// One active challenge. Its fields are persisted one by one by index in the save and load
	/// methods rather than through serialisation of the list.
	/// </summary>
	[System.Serializable]
	public class ChallengeInfo {
		/// <summary>
		/// The field defaults only apply when an instance is built without this constructor, since
		/// the constructor overwrites every field.
		/// </summary>
		public rcChallengeManager.ChallengeType challengeType = rcChallengeManager.ChallengeType.COLLECT_X_SNOWFLAKES_TOTAL;
		public int startValue = 0;
		public rcChallengeManager.ChallengeLength challengeLength = rcChallengeManager.ChallengeLength.SHORT;
		public bool challengeCompleted = false;
		
		/// <summary>
		/// The completed flag is optional, so new challenges start incomplete, while loading passes
		/// the stored flag through.
		/// </summary>
		public ChallengeInfo(rcChallengeManager.ChallengeType ct, int sv, rcChallengeManager.ChallengeLength length, bool completed = false)
		{
			challengeType = ct;
			startValue = sv;
			challengeLength = length;
			challengeCompleted = completed;
		}
	}
	
	/// <summary>
	/// Saved as a count followed by indexed keys. Loading clears the list and rebuilds it in the
	/// same order.
	/// </summary>
	public List<ChallengeInfo> CurrentChallenges = new List<ChallengeInfo>();
	
	public bool HasBeenToTheShop = false;
	public int TotalGamesPlayed = 0;
	public int TotalLevelReached = 0;
	/// <summary>
	/// Saved as a count plus one "ReachedLevel" key per entry. Loading skips any null or empty
	/// names it reads back.
	/// </summary>
	public List<string> reachedLevels = new List<string>();
	
	public bool HasSeenMapIntro = false;
	public bool HasSeenShopIntro = false;
	public bool RateAppPrompted = false;
	public bool IntroWarningPrompted = false;
	public bool FinishedLoading = false;
	public bool hasFirstIAPPromptBeenShown = false;
	public bool WelcomedToHastings = false;
	public bool HasSeenChallengePrompt = false;
	/// <summary>
	/// Backing field for SoundEffectsEnabled. The profile methods assign through the property, so
	/// each assignment also starts or stops audio.
	/// </summary>
	private bool soundEffectsEnabled = true;
	/// <summary>
	/// Turns the gift total into a 0/1 flag: 0 gifts gives 0, and 1 or 7 gifts gives 1.
	/// </summary>
	public int HasSentFacebookGift {
			get { return Mathf.Clamp (TotalFacebookGiftsSent, 0, 1); }
			// Assignments are discarded; the value always comes from TotalFacebookGiftsSent.
			set {
			}
	}

	/// <summary>
	/// The same 0/1 clamp applied to TotalTwitterCardSent, with a setter that discards the value.
	/// </summary>
	public int HasSentTwitterCard {
		get { return Mathf.Clamp (TotalTwitterCardSent, 0, 1); }
		set {
		}
	}

	/// <summary>
	/// Setting this stores the flag and then resumes or stops every playing SFX through
	/// rcObjectMgr.eventMgr. That event manager must be reachable whenever a profile is loaded or
	/// cleared, because both paths assign here.
	/// </summary>
	public bool SoundEffectsEnabled {
		get {
			return soundEffectsEnabled;
		}
		set {
			soundEffectsEnabled = value;
			// true resumes SFX that are already playing and false stops them, so toggling does not
			// need to know which sounds are active.
			if(soundEffectsEnabled)
			{
				rcObjectMgr.eventMgr.ResumeAllPlayingAudioOfType(rcAction.AudioType.SFX);
			}
			else
			{
				rcObjectMgr.eventMgr.StopAllPlayingAudioOfType(rcAction.AudioType.SFX);				
			}
		}
	}
	
	/// <summary>
	/// Backing field for MusicEnabled. As with sound effects, the profile methods assign through
	/// the property.
	/// </summary>
	private bool musicEnabled = true;
	/// <summary>
	/// Mirrors SoundEffectsEnabled for the Music audio type. The stored flag changes first, then
	/// playing music is resumed or stopped.
	/// </summary>
	public bool MusicEnabled {
		get {
			return musicEnabled;
		}
		set {
			musicEnabled = value;			
			if(musicEnabled)
			{
				rcObjectMgr.eventMgr.ResumeAllPlayingAudioOfType(rcAction.AudioType.Music);				
			}
			else
			{
				rcObjectMgr.eventMgr.StopAllPlayingAudioOfType(rcAction.AudioType.Music);				
			}
		}
	}
	
	/// <summary>
	/// Saved and restored like the audio flags, with true as the load default. Unlike them it is a
	/// plain field, so setting it triggers nothing.
	/// </summary>
	public bool MetricsEnabled = true;
	
	public bool RegisteredNewSession = false;
	public bool CanUseKissMetrics = false;
	
	/// <summary>
	/// Session timing and distance values. They are persisted, with keys that start in lower case
	/// for several of them.
	/// </summary>
	public float TotalTimePlayed = 0.0f;
	
	public float TotalFlightTime = 0.0f;
	public float FlightTimeLastPlaysession = 0.0f;
	public float LengthOfLastPlaysession = 0.0f;
	public float TimeSinceLastPlaysession = 0.0f;
	public float DistanceTravelledLastPlaysession = 0.0f;
	public float TotalDistanceTravelled = 0.0f;
	public string FurthestLocationReached;
	
	// snowflakes collected per play session
	public int MotorbikeSnowflakesLastPlaysession = 0;
	public int SnowdogSnowflakesLastPlaysession = 0;
	public int GoldenSnowflakeSnowflakesLastPlaysession = 0;
	public bool UnlockedNewLocations = false;
	
	public int AffordableItemsAtStart = 0;
	
	public bool HasPlayedFirstGameOfSession = false;
		
	public string selectedStartLocation;
	
	/// <summary>
	/// Boost prices in snowflakes. GetNumAffordableBoosts compares each of these against the
	/// balance.
	/// </summary>
	public int checkpointTripleTicketCost = 2000;
	public int checkpointTenTicketCost = 5000;
	public int mysteryGiftCost = 500;
	public int mysteryGiftBundleCost = 1000;
	public int skipShortCost = 50;
	public int skipMediumCost = 100;
	public int skipLongCost = 150;
	public int headstartCost = 25;
	public int headstartBundleCost = 50;
	
	public int NumberFailedIAPs = 0;
	
	/// <summary>
	/// The chosen item per slot, kept as ints. They are saved and restored as ints and reset to 0
	/// when the profile is cleared.
	/// </summary>
	public bool UsingCustomSnowman = false;
	public int CustomSnowmanHat = 0;
	public int CustomSnowmanFaceItem = 0;
	public int CustomSnowmanNeckItem = 0;
	public int CustomSnowmanChestItem = 0;
	public int CustomSnowmanWaistItem = 0;

	public bool BoughtUnlimitedSnowflakes = false;
	public int NumberMotorbikeBoostAvailable = 0;
	
	public bool LoggedIntoFacebook = false;
	public bool LoggedIntoGameservices = false;
	/// <summary>
	/// Saved as a count plus indexed entries. Loading appends each stored string, including empty
	/// ones.
	/// </summary>
	public List<string> GiftsAccepted = new List<string>();
	
	
	/// <summary>
	/// Counts the costume items that are not yet owned and whose price is at most the current
	/// balance, across all five slots. Each enum value is looked up in both the ownership and the
	/// price tables, so both must hold an entry for every member. For example, with only the
	/// defaults owned and a balance of 250, the price tables give 10 head, 2 face, 10 neck, 2 chest
	/// and 4 waist items, 28 in all.
	/// </summary>
	public int GetNumAffordableClothing()
	{
		int numAffordableClothing = 0;
		foreach( rcSnowmanController.HeadItem head in System.Enum.GetValues( typeof(rcSnowmanController.HeadItem) ) )
		{
			// Owned items are excluded first, which also removes the free defaults. Otherwise
			// every zero-cost default would count as affordable.
			if(BoughtHeadItems[head] == false && headItemsCost[head] <= TotalSnowflakeCount)
			{
				numAffordableClothing++;
			}
		}
		
		foreach( rcSnowmanController.FaceItem face in System.Enum.GetValues( typeof(rcSnowmanController.FaceItem) ) )
		{
			if( BoughtFaceItems[face] == false && faceItemsCost[face] <= TotalSnowflakeCount)
			{
				numAffordableClothing++;
			}
		}
		
		foreach( rcSnowmanController.NeckItem neck in System.Enum.GetValues( typeof(rcSnowmanController.NeckItem) ) )
		{
			if(BoughtNeckItems[neck] == false && neckItemsCost[neck] <= TotalSnowflakeCount)
			{
				numAffordableClothing++;
			}
		}
		
		foreach( rcSnowmanController.ChestItem chest in System.Enum.GetValues( typeof(rcSnowmanController.ChestItem) ) )
		{
			if(BoughtChestItems[chest] == false && chestItemsCost[chest] <= TotalSnowflakeCount)
			{
				numAffordableClothing++;
			}
		}
		
		
		foreach( rcSnowmanController.WaistItem waist in System.Enum.GetValues( typeof(rcSnowmanController.WaistItem) ) )
		{
			if(BoughtWaistItems[waist] == false && waistItemsCost[waist] <= TotalSnowflakeCount)
			{
				numAffordableClothing++;
			}
		}
		return numAffordableClothing;
	}
	
	/// <summary>
	/// Counts the upgrades whose next level can be paid for. Three upgrades are checked: snowdog
	/// duration, motorbike duration and golden snowflake. The price of an upgrade is its current
	/// level times 1000. Level 4 is treated as the top level and is never counted.
	/// </summary>
	public int GetNumAffordableUpgrades()
	{
		int numAffordableUpgrades = 0;
		
		// Trace: at level 2 with a balance of 1500, the price is 2000, so it is not counted; at
		// level 1 the price is 1000, so it is. The level-4 test reads rcObjectMgr.playerSettings,
		// while the price uses this instance's field.
		if(rcObjectMgr.playerSettings.CurrentSnowdogDurationLevel != 4 && CurrentSnowdogDurationLevel*1000 <= TotalSnowflakeCount)
		{
			numAffordableUpgrades++;
		}
		
		if(rcObjectMgr.playerSettings.CurrentMotorbikeDurationLevel != 4 && CurrentMotorbikeDurationLevel*1000 <= TotalSnowflakeCount)
		{
			numAffordableUpgrades++;
		}
		
		if(rcObjectMgr.playerSettings.CurrentGoldenSnowflakeLevel != 4 && CurrentGoldenSnowflakeLevel*1000 <= TotalSnowflakeCount)
		{
			numAffordableUpgrades++;
		}
		return numAffordableUpgrades;
	}
	
	/// <summary>
	/// Counts how many of the nine boost prices are at or below the balance. Each price is checked
	/// on its own, so one balance can count several boosts. For example, a balance of 600 covers
	/// the 50, 100 and 150 skips, both headstart prices and the 500 mystery gift, giving 6.
	/// </summary>
	public int GetNumAffordableBoosts()
	{
		int numAffordableBoosts = 0;
		
		if(TotalSnowflakeCount >= checkpointTripleTicketCost)
			numAffordableBoosts++;
		
		if(TotalSnowflakeCount >= checkpointTenTicketCost)
			numAffordableBoosts++;
		
		if(TotalSnowflakeCount >= mysteryGiftCost)
			numAffordableBoosts++;
		
		if(TotalSnowflakeCount >= mysteryGiftBundleCost)
			numAffordableBoosts++;
		
		if(TotalSnowflakeCount >= skipShortCost)
			numAffordableBoosts++;
		
		if(TotalSnowflakeCount >= skipMediumCost)
			numAffordableBoosts++;
		
		if(TotalSnowflakeCount >= skipLongCost)
			numAffordableBoosts++;
		
		if(TotalSnowflakeCount >= headstartCost)
			numAffordableBoosts++;
		
		if(TotalSnowflakeCount >= headstartBundleCost)
			numAffordableBoosts++;
		
		return numAffordableBoosts;
	}
	
	/// <summary>
	/// Returns the live dictionary, not a copy. Callers can record a purchase by setting a key to
	/// true, and that change is what the save method writes.
	/// </summary>
	public Dictionary<rcSnowmanController.HeadItem,bool> BoughtHeadItems {
		get { return boughtHeadItems; }
	}
	
	public Dictionary<rcSnowmanController.FaceItem,bool> BoughtFaceItems {
		get { return boughtFaceItems; }
	}
	
	public Dictionary<rcSnowmanController.NeckItem,bool> BoughtNeckItems {
		get { return boughtNeckItems; }
	}
	
	public Dictionary<rcSnowmanController.ChestItem,bool> BoughtChestItems {
		get { return boughtChestItems; }
	}
	
	public Dictionary<rcSnowmanController.WaistItem,bool> BoughtWaistItems {
		get { return boughtWaistItems; }
	}
	
	/// <summary>
	/// Price tables filled once in the constructor. They are public and mutable, and they are not
	/// saved, so a profile load keeps whatever prices are set here.
	/// </summary>
	public Dictionary<rcSnowmanController.HeadItem,int> headItemsCost = new Dictionary<rcSnowmanController.HeadItem,int>();
	public Dictionary<rcSnowmanController.FaceItem,int> faceItemsCost= new Dictionary<rcSnowmanController.FaceItem,int>();
	public Dictionary<rcSnowmanController.NeckItem,int> neckItemsCost = new Dictionary<rcSnowmanController.NeckItem,int>();
	public Dictionary<rcSnowmanController.ChestItem,int> chestItemsCost = new Dictionary<rcSnowmanController.ChestItem,int>();
	public Dictionary<rcSnowmanController.WaistItem,int> waistItemsCost = new Dictionary<rcSnowmanController.WaistItem,int>();
	
	/// <summary>
	/// Counts owned costume items across all five slots, leaving out each slot's free default. A
	/// freshly cleared profile therefore returns 0.
	/// </summary>
	public int GetNumBoughtItems()
	{
		int numboughtItems = 0;
		foreach( rcSnowmanController.HeadItem head in System.Enum.GetValues( typeof(rcSnowmanController.HeadItem) ) )
		{
			// The default is skipped explicitly because it is always marked owned, and counting it
			// would add one per slot.
			if(BoughtHeadItems[head] == true && head != rcSnowmanController.HeadItem.HAT_NONE )
			{
				numboughtItems++;
			}
		}
		
		foreach( rcSnowmanController.FaceItem face in System.Enum.GetValues( typeof(rcSnowmanController.FaceItem) ) )
		{
			if( BoughtFaceItems[face] == true && face != rcSnowmanController.FaceItem.FACE_ORANGE_NOSE)
			{
				numboughtItems++;
			}
		}
		
		foreach( rcSnowmanController.NeckItem neck in System.Enum.GetValues( typeof(rcSnowmanController.NeckItem) ) )
		{
			if(BoughtNeckItems[neck] == true && neck != rcSnowmanController.NeckItem.NECK_NONE)
			{
				numboughtItems++;
			}
		}
		
		foreach( rcSnowmanController.ChestItem chest in System.Enum.GetValues( typeof(rcSnowmanController.ChestItem) ) )
		{
			if(BoughtChestItems[chest] == true && chest != rcSnowmanController.ChestItem.CHEST_NONE)
			{
				numboughtItems++;
			}
		}
		
		
		foreach( rcSnowmanController.WaistItem waist in System.Enum.GetValues( typeof(rcSnowmanController.WaistItem) ) )
		{
			if(BoughtWaistItems[waist] == true && waist != rcSnowmanController.WaistItem.WAIST_NONE)
			{
				numboughtItems++;
			}
		}
		return numboughtItems;
	}
	
	/// <summary>
	/// Counts every non-default costume item that exists, whether owned or not. Comparing this with
	/// GetNumBoughtItems tells whether everything has been bought.
	/// </summary>
	public int GetNumClothItems()
	{
		int numboughtItems = 0;
		foreach( rcSnowmanController.HeadItem head in System.Enum.GetValues( typeof(rcSnowmanController.HeadItem) ) )
		{
			if( head != rcSnowmanController.HeadItem.HAT_NONE )
			{
				numboughtItems++;
			}
		}
		
		foreach( rcSnowmanController.FaceItem face in System.Enum.GetValues( typeof(rcSnowmanController.FaceItem) ) )
		{
			if(face != rcSnowmanController.FaceItem.FACE_ORANGE_NOSE)
			{
				numboughtItems++;
			}
		}
		
		foreach( rcSnowmanController.NeckItem neck in System.Enum.GetValues( typeof(rcSnowmanController.NeckItem) ) )
		{
			if(neck != rcSnowmanController.NeckItem.NECK_NONE)
			{
				numboughtItems++;
			}
		}
		
		foreach( rcSnowmanController.ChestItem chest in System.Enum.GetValues( typeof(rcSnowmanController.ChestItem) ) )
		{
			if(chest != rcSnowmanController.ChestItem.CHEST_NONE)
			{
				numboughtItems++;
			}
		}
		
		
		foreach( rcSnowmanController.WaistItem waist in System.Enum.GetValues( typeof(rcSnowmanController.WaistItem) ) )
		{
			if(waist != rcSnowmanController.WaistItem.WAIST_NONE)
			{
				numboughtItems++;
			}
		}
		return numboughtItems;
	}
	
	/// <summary>
	/// Levels start at 1, so each upgrade contributes its level minus one. A fresh profile gives 0,
	/// and all three at level 4 give 9. Only the three upgrades priced in GetNumAffordableUpgrades
	/// are included; radius and speed levels are left out.
	/// </summary>
	public int GetUpgradesBought()
	{
		return (rcObjectMgr.playerSettings.CurrentSnowdogDurationLevel-1)
				+ (rcObjectMgr.playerSettings.CurrentMotorbikeDurationLevel-1)
				+ (rcObjectMgr.playerSettings.CurrentGoldenSnowflakeLevel-1);
				
	}
	
	/// <summary>
	/// Upgrade levels start at 1. Load and clear both fall back to 1, and the purchase and count
	/// methods rely on that base.
	/// </summary>
	public int InGameSnowflakeMultiplier = 1;
	public int CurrentSnowdogRadiusLevel = 1;
	public int CurrentSnowdogDurationLevel = 1;
	public int CurrentMotorbikeSpeedLevel = 1;
	public int CurrentMotorbikeDurationLevel = 1;
	public int CurrentGoldenSnowflakeLevel = 1;
	
	/// <summary>
	/// Backing field; all writes should go through the property so the lifetime maximum stays
	/// current.
	/// </summary>
	private int lastGameNumberOfRespawn = 0;
	/// <summary>
	/// Setting the respawn count also raises MaxContinueSingleRun when it is exceeded, so the
	/// record is kept without a separate update call.
	/// </summary>
	public int LastGameNumberOfRespawn {
		get {
			return this.lastGameNumberOfRespawn;
		}
		set {
			this.lastGameNumberOfRespawn = value;
			// A running maximum: with a record of 3, setting 5 makes it 5, and setting 2 leaves it
			// at 3.
			this.MaxContinueSingleRun = Mathf.Max(this.lastGameNumberOfRespawn,this.MaxContinueSingleRun);
		}
	}
	
	/// <summary>
	/// True once either the running tutorial or the first playthrough is complete, so the flag is
	/// true after any game has been finished.
	/// </summary>
	public bool PlayedAGame
	{
		get{
			return RunningTutorialCompleted || FirstPlaythroughCompleted;
		}
	}
	
	public int NumContinues = 0;
		
	public bool RunningTutorialCompleted = false;
	public bool SwipeTutorialCompleted = false;
	public bool PresentsTutorialCompleted = false;
	public bool CheckpointTutorialCompleted = false;
	public bool RaceTutorialCompleted = false;
	public bool JumpTutorialCompleted = false;
	public bool MotorbikeTutorialCompleted = false;
	public bool SnowdogTutorialCompleted = false;
	public bool FirstPlaythroughCompleted = false;
	public bool ShownMapTicketExplanation = false;
	public bool ShownMapTicketBuyPrompt = false;
		
	/// <summary>
	/// These start true and are set to the opposite of RunningTutorialCompleted on load and clear,
	/// so spawning stays blocked until the running tutorial is done.
	/// </summary>
	public bool TutorialBlockingObstacleSpawning = true;
	public bool TutorialBlockingTrackSnowflakesSpawning = true;
	public bool TutorialBlockingOffTrackSnowflakesSpawning = true;
	public int ShopRewardCounter = 0;
	public bool CheckedForPresents = false;
	public int LastShopPurchaseCost = 0;
	
	public int LastGameSnowflakeCount = 0;
	public int LastGameSnowdogFlakeCount = 0;
	public int LastGameSnowflakesGroupsCount = 0;
	public float LastGameDistanceOnMotorbike = 0.0f;
	public float LastGameDistanceWithoutCrash = 0.0f;
	public float LastGameDistanceWithoutSnowflake = 0.0f;
	public float BestDistanceThisSession = 0.0f;
	
	public int LastGameSideBounces = 0;
	public int LastGameTopBounces = 0;
	
	public int LastGameLevelReached = 0;
	public int LastGameGoldenSnowFlakes = 0;
	public int LastGameBarrelRolls = 0;
	public int LastGameJumps = 0;
		
	public int LevelsReachedThisRun = 0;
	public float DistanceThisGame = 0.0f;
	public string SelectedStartLocation;
	
	public int LevelReachedLastGame = 0;					
	public string LocalisedLevelName;
	public List<string> LevelsReachedThisGame;

	public rcFrontEndBase.SCREEN FrontEndLoadInto = rcFrontEndBase.SCREEN.HOME;
		
	public void Startup()
	{
	}
	
	
	/// <summary>
	/// Resets the session best distance and then every last-game value, giving a fresh start for
	/// challenge tracking within the session.
	/// </summary>
	public void ClearChallengeData()
	{
		BestDistanceThisSession = 0.0f;
		
		ClearLastGameData();
	}
	
	
	/// <summary>
	/// Zeroes the per-game results. It does not touch the lifetime totals or the saved profile.
	/// </summary>
	public void ClearLastGameData()
	{
		LastGameSnowflakeCount = 0;
		LastGameSnowdogFlakeCount = 0;
		LastGameSnowflakesGroupsCount = 0;
		LastGameDistanceOnMotorbike = 0.0f;
		LastGameDistanceWithoutCrash = 0.0f;
		LastGameDistanceWithoutSnowflake = 0.0f;
		LastGameSideBounces = 0;
		LastGameTopBounces = 0;
		LastGameLevelReached = 0;
		LastGameGoldenSnowFlakes = 0;
		// Assigned through the property. Since the stored maximum is never negative, Max(0, max)
		// leaves MaxContinueSingleRun as it was.
		LastGameNumberOfRespawn = 0;
		LastGameBarrelRolls = 0;
		LastGameJumps = 0;
	}
	
	/// <summary>
	/// Writes the whole profile as named values. The key strings are the contract with
	/// OnLoadProfileData: renaming one, even to fix spelling, makes existing saves fall back to the
	/// load default for that value.
	/// </summary>
	public virtual void OnSaveProfileData( SaveProfileUtil profile )
	{
		// Attached game data is saved before this object's own values.
		if( gameData != null )
		{
			gameData.OnSaveProfileData( profile );
		}

		// Statistics
		profile.AddValue("totalTimePlayed", TotalTimePlayed);
		
		// Distance
		profile.AddValue("TotalFlightTime", TotalFlightTime);
		profile.AddValue("FlightTimeLastPlaysession", FlightTimeLastPlaysession);
		profile.AddValue("lengthOfLastPlaysession", LengthOfLastPlaysession );
		profile.AddValue("timeSinceLastPlaysession", TimeSinceLastPlaysession);
		profile.AddValue("distanceTravelledLastPlaysession", DistanceTravelledLastPlaysession);
		profile.AddValue("totalDistanceTravelled", TotalDistanceTravelled);
		// The key spelling here must match the one read in OnLoadProfileData, which uses the same
		// string.
		profile.AddValue("furthestLocationRecahed", FurthestLocationReached );
				
		// Economy
		profile.AddValue("TotalSnowflakes", totalSnowflakeCount);
		// The backing fields are saved directly, so the balance and its three tallies survive a
		// reload independently of one another.
		profile.AddValue("TotalSnowflakesCumulated", totalSnowflakeCumulated);
		profile.AddValue("TotalSnowflakesBonus", totalSnowflakesBonus);
		profile.AddValue("TotalSnowflakesSpent", totalSnowflakesSpent);
		profile.AddValue("TicketCount", TicketCount );
		
		profile.AddValue("TotalSnowflakesEverCollected", TotalSnowflakesEverCollected);
		
		profile.AddValue("TotalSnowflakesEverCollectedWithSnowdog", TotalSnowflakesEverCollectedWithSnowdog);
		profile.AddValue("TotalSnowflakesGroupsEverCollected", TotalSnowflakesGroupsEverCollected);
		profile.AddValue("TotalGoldenSnowflakeCollected", TotalGoldenSnowflakeCollected);
		profile.AddValue("BestSnowflakesCollected", BestSnowflakesCollected);
		
		profile.AddValue("TotalSnowflakesEverTapped", TotalSnowflakesEverTapped);
		
		//Distance
		profile.AddValue("TotalDistance", TotalDistance);
		
		profile.AddValue("TotalDistanceOnMotorbike", TotalDistanceOnMotorbike);
		
		profile.AddValue("BestDistance", BestDistance);
		
		//Near Misses
		profile.AddValue("TotalNearMisses", (float) TotalNearMisses );
		
		profile.AddValue("TotalSideBounces", TotalSideBounces );
		profile.AddValue("TotalTopBounces", TotalTopBounces );
		
		profile.AddValue("TotalBridgeNearMisses", (float) TotalBridgeNearMisses );
		
		// Barrel rolls
		profile.AddValue("TotalBarrelRolls", TotalBarrelRolls );
		
		profile.AddValue("TotalJumps", TotalJumps );
		
		profile.AddValue("TotalSnowdogTriggered", TotalSnowdogTriggered );
		
		profile.AddValue("TotalMotorbikeTriggered", TotalMotorbikeTriggered );
		
		profile.AddValue("TotalNumLoops", TotalNumLoops );
		
		profile.AddValue("TotalNumRolls", TotalNumRolls );
		
		profile.AddValue("TotalRaceWins", TotalRaceWins );
		profile.AddValue("TotalRaceDone", TotalRaceDone );
		
		profile.AddValue("TotalCheckpointCourseWins", TotalCheckpointCourseWins );
		profile.AddValue("TotalCheckpointCourseDone", TotalCheckpointCourseDone );
		
		profile.AddValue("TotalPresentPickupWins", TotalPresentPickupWins );
		profile.AddValue("TotalPresentPickupDone", TotalPresentPickupDone );
		
		profile.AddValue("HasBoughtAllCostumes", HasBoughtAllCostumes );
		profile.AddValue("HasBoughtAllUpgrades", HasBoughtAllUpgrades );
		profile.AddValue("TotalBoostsPurchaseCost", TotalBoostsPurchaseCost );
		profile.AddValue("TotalPurchaseCost", TotalPurchaseCost );
		profile.AddValue("TotalNumItemsPurchased", TotalNumItemsPurchased );
		profile.AddValue("TotalTicketsUsed", TotalTicketsUsed );
		profile.AddValue("MaxContinueSingleRun", MaxContinueSingleRun );

		profile.AddValue("TotalFacebookGiftsSent", TotalFacebookGiftsSent );
		profile.AddValue("TotalTwitterCardSent", TotalTwitterCardSent  );
		profile.AddValue("LastPresentSentYear", LastPresentSentYear );
		profile.AddValue("LastPresentSentMonth", LastPresentSentMonth );
		profile.AddValue("LastPresentSentDay", LastPresentSentDay );
		
		profile.AddValue("HasUsedTicketToLondon", HasUsedTicketToLondon );
		profile.AddValue("HasUsedContinueInHastings", HasUsedContinueInHastings );
		profile.AddValue("TotalSideBounceInHomeCounties", TotalSideBounceInHomeCounties );
		profile.AddValue("TotalTopBounceInNewcastle", TotalTopBounceInNewcastle );
		profile.AddValue("TotalSnowdogInWessex", TotalSnowdogInWessex );
		profile.AddValue("TotalCompletedChallenges", TotalCompletedChallenges );
		profile.AddValue("TotalMotorbikeLandInMidlands", TotalMotorbikeLandInMidlands );
		profile.AddValue("TotalPowerupMissedInBlackPool", TotalPowerupMissedInBlackPool );
		profile.AddValue("HasWornCoconutInYorkshire", HasWornCoconutInYorkshire );
		profile.AddValue("HasWornKiltInEdinburgh", HasWornKiltInEdinburgh );
		profile.AddValue("HasWonAngelOfTheNorth", HasWonAngelOfTheNorth );
		profile.AddValue("HasWonPresentsRunInArcticCircle", HasWonPresentsRunInArcticCircle );
		profile.AddValue("HasCrossedBorderNoHit", HasCrossedBorderNoHit );
		// The key differs from the field name; the load method reads the same key into
		// HasWonTagNorthSea.
		profile.AddValue("HasFlownBackOverNorthSea", HasWonTagNorthSea );
		profile.AddValue("HasCompletedJourney", HasCompletedJourney );
		
		
		// Misc
		profile.AddValue<bool>("HasBeenToTheShop",HasBeenToTheShop);
		profile.AddValue<bool>("WelcomedToHastings", WelcomedToHastings);
		profile.AddValue<int>("TotalGamesPlayed",TotalGamesPlayed);
		profile.AddValue<int>("TotalLevelReached",TotalLevelReached);
		profile.AddValue<bool>("HasSeenMapIntro", HasSeenMapIntro);
		profile.AddValue<bool>("HasSeenShopIntro", HasSeenShopIntro);
		profile.AddValue<bool>("RateAppPrompted", RateAppPrompted);
		profile.AddValue<bool>("IntroWarningPrompted", IntroWarningPrompted);
		profile.AddValue<bool>("HasSeenChallengePrompt",HasSeenChallengePrompt);
		
		// Sound
		profile.AddValue<bool>("SoundEffectsEnabled",SoundEffectsEnabled);
		profile.AddValue<bool>("MusicEnabled",MusicEnabled);
		profile.AddValue<bool>("MetricsEnabled",MetricsEnabled);
		
		//challenges
		profile.AddValue<int>("NumberCurrentChallenges",CurrentChallenges.Count);
		// The count is written first so loading knows how many indexed keys to read: entry i uses
		// keys ending in i, such as "ChallengeType0" and "ChallengeStartValue0".
		for(int i = 0; i < CurrentChallenges.Count; i++)
		{
			// Enums are stored as their int values, so reordering or renumbering ChallengeType or
			// ChallengeLength changes the meaning of challenges that were already saved.
			profile.AddValue<int>("ChallengeType"+i.ToString(),(int)CurrentChallenges[i].challengeType);
			profile.AddValue<int>("ChallengeStartValue"+i.ToString(),CurrentChallenges[i].startValue);
			profile.AddValue<int>("ChallengeLength"+i.ToString(),(int)CurrentChallenges[i].challengeLength);
			profile.AddValue<bool>("ChallengeCompleted"+i.ToString(),CurrentChallenges[i].challengeCompleted);
		}
		//reached levels
		profile.AddValue<int>("NumReachedLevels",reachedLevels.Count);
		// Reached levels use the same count-plus-index layout under "ReachedLevel" keys.
		for(int i = 0; i < reachedLevels.Count; i++)
		{
			profile.AddValue<string>("ReachedLevel"+i.ToString(),reachedLevels[i]);
		}
		
		//costumes
		foreach(KeyValuePair<rcSnowmanController.HeadItem,bool> headItem in boughtHeadItems)
		{
			// Ownership is keyed by the enum member's name rather than its number. Reordering the
			// enum keeps saved purchases, but renaming a member loses its saved purchase.
			profile.AddValue<bool>("BoughHeadItem_"+headItem.Key.ToString(),headItem.Value);
		}
		foreach(KeyValuePair<rcSnowmanController.FaceItem,bool> faceItem in boughtFaceItems)
		{
			profile.AddValue<bool>("BoughFaceItems_"+faceItem.Key.ToString(),faceItem.Value);
		}
		foreach(KeyValuePair<rcSnowmanController.NeckItem,bool> neckItem in boughtNeckItems)
		{
			profile.AddValue<bool>("BoughNeckItems_"+neckItem.Key.ToString(),neckItem.Value);
		}
		foreach(KeyValuePair<rcSnowmanController.ChestItem,bool> chestItem in boughtChestItems)
		{
			profile.AddValue<bool>("BoughChestItems_"+chestItem.Key.ToString(),chestItem.Value);
		}
		foreach(KeyValuePair<rcSnowmanController.WaistItem,bool> waistItem in boughtWaistItems)
		{
			profile.AddValue<bool>("BoughWaistItems_"+waistItem.Key.ToString(),waistItem.Value);
		}
		
		// Custom Snowman
		profile.AddValue<bool>("UsingCustomSnowman",UsingCustomSnowman);
		profile.AddValue<int>("CustomSnowmanHat",CustomSnowmanHat);
		profile.AddValue<int>("CustomSnowmanFaceItem",CustomSnowmanFaceItem);
		profile.AddValue<int>("CustomSnowmanNeckItem",CustomSnowmanNeckItem);
		profile.AddValue<int>("CustomSnowmanChestItem",CustomSnowmanChestItem);
		profile.AddValue<int>("CustomSnowmanWaistItem",CustomSnowmanWaistItem);
		
		//upgrades
		profile.AddValue<int>("InGameSnowflakeMultiplier",InGameSnowflakeMultiplier);
		profile.AddValue<bool>("BoughtUnlimitedSnowflakes",BoughtUnlimitedSnowflakes);
		profile.AddValue<int>("CurrentSnowdogRadiusLevel",CurrentSnowdogRadiusLevel);
		profile.AddValue<int>("CurrentSnowdogDurationLevel",CurrentSnowdogDurationLevel);
		profile.AddValue<int>("CurrentMotorbikeSpeedLevel",CurrentMotorbikeSpeedLevel);
		profile.AddValue<int>("CurrentMotorbikeDurationLevel",CurrentMotorbikeDurationLevel);
		// Saved under "CurrentGoldenSnowflakeValue", which is the key the load method reads.
		profile.AddValue<int>("CurrentGoldenSnowflakeValue",CurrentGoldenSnowflakeLevel);
		profile.AddValue<int>("NumberMotorbikeBoostAvailable",NumberMotorbikeBoostAvailable);
		
		profile.AddValue<bool>("LoggedIntoFacebook",LoggedIntoFacebook);
		profile.AddValue<bool>("LoggedIntoGameservices",LoggedIntoGameservices);
		
		// Accepted gifts use the count-plus-index layout under "GiftsAccepted" keys.
		profile.AddValue<int>("NumberGiftsAccepted",GiftsAccepted.Count);
		for(int i = 0; i < GiftsAccepted.Count; i++)
		{
			profile.AddValue<string>("GiftsAccepted"+i.ToString(),GiftsAccepted[i]);
		}
		
		//tutorials
		profile.AddValue<bool>("RunningTutorialCompleted",RunningTutorialCompleted);
		profile.AddValue<bool>("SwipeTutorialCompleted",SwipeTutorialCompleted);
		profile.AddValue<bool>("PresentsTutorialCompleted",PresentsTutorialCompleted);
		profile.AddValue<bool>("CheckpointTutorialCompleted",CheckpointTutorialCompleted);
		profile.AddValue<bool>("RaceTutorialCompleted",RaceTutorialCompleted);
		profile.AddValue<bool>("JumpTutorialCompleted",JumpTutorialCompleted);		
		profile.AddValue<bool>("MotorbikeTutorialCompleted",MotorbikeTutorialCompleted);
		profile.AddValue<bool>("SnowdogTutorialCompleted",SnowdogTutorialCompleted);
		profile.AddValue<int>("NumContinues",NumContinues);
		profile.AddValue<bool>("FirstPlaythroughCompleted",FirstPlaythroughCompleted);
		profile.AddValue<int>("ShopRewardCounter",ShopRewardCounter);		
		profile.AddValue<bool>("ShownMapTicketExplanation",ShownMapTicketExplanation);
		profile.AddValue<bool>("ShownMapTicketBuyPrompt",ShownMapTicketBuyPrompt);		
		profile.AddValue<bool>("HasFirstIAPPromptBeenShown",hasFirstIAPPromptBeenShown);		
		profile.AddValue<int>("NumberFailedIAPs",NumberFailedIAPs);		
		
		profile.AddValue<int>("LastGameSnowflakeCount",LastGameSnowflakeCount);
		profile.AddValue<int>("LastGameSnowdogFlakeCount",LastGameSnowdogFlakeCount);
		profile.AddValue<int>("LastGameSnowflakesGroupsCount",LastGameSnowflakesGroupsCount);
		profile.AddValue<float>("LastGameDistanceOnMotorbike",LastGameDistanceOnMotorbike);
		profile.AddValue<float>("LastGameDistanceWithoutCrash",LastGameDistanceWithoutCrash);
		profile.AddValue<float>("LastGameDistanceWithoutSnowflake",LastGameDistanceWithoutSnowflake);
		profile.AddValue<float>("BestDistanceThisSession",BestDistanceThisSession);
		profile.AddValue<int>("LastGameSideBounces",LastGameSideBounces);
		profile.AddValue<int>("LastGameTopBounces",LastGameTopBounces);
		profile.AddValue<int>("LastGameLevelReached",LastGameLevelReached);
		profile.AddValue<int>("LastGameGoldenSnowflakes",LastGameGoldenSnowFlakes);
		profile.AddValue<int>("LastGameNumberOfRespawn",LastGameNumberOfRespawn);
		profile.AddValue<int>("LastGameBarrelRolls",LastGameBarrelRolls);
	}
	
	/// <summary>
	/// Restores the profile from the keys written by OnSaveProfileData, using a default for any key
	/// that is absent. That lets older or partial saves load without error.
	/// </summary>
	public virtual void OnLoadProfileData( LoadProfileUtil profile )
	{
		Debug.LogWarning("Loading profile");
		// Attached game data loads first, matching the order of the save method.
		if( gameData != null )
		{
			gameData.OnLoadProfileData( profile );
		}
		
		// Economy
		totalSnowflakeCount = profile.GetValue<int>("TotalSnowflakes", 0 );
		// The backing fields are loaded directly rather than through the TotalSnowflakeCount
		// setter. Going through the setter would count the restored balance as a gain or spend and
		// play a counter sound.
		totalSnowflakeCumulated = profile.GetValue<int>("TotalSnowflakesCumulated",0);
		totalSnowflakesBonus = profile.GetValue<int>("TotalSnowflakesBonus",0);
		totalSnowflakesSpent = profile.GetValue<int>("TotalSnowflakesSpent",0);
		// Unlike the other economy values, a missing key keeps the current TicketCount instead of
		// resetting it to 0.
		TicketCount = profile.GetValue<int>("TicketCount", TicketCount);
		
		TotalSnowflakesEverCollected = profile.GetValue<int>("TotalSnowflakesEverCollected", 0 );
		TotalSnowflakesEverCollectedWithSnowdog = profile.GetValue<int>("TotalSnowflakesEverCollectedWithSnowdog", 0 );		
		TotalSnowflakesGroupsEverCollected = profile.GetValue<int>("TotalSnowflakesGroupsEverCollected", 0 );
		TotalGoldenSnowflakeCollected = profile.GetValue<int>("TotalGoldenSnowflakeCollected", 0 );
		BestSnowflakesCollected = profile.GetValue<int>("BestSnowflakesCollected", 0 );
		
		TotalSnowflakesEverTapped = profile.GetValue<int>("TotalSnowflakesEverTapped", 0 );		
		
		TotalDistance = profile.GetValue<float>("TotalDistance", 0f );
		TotalDistanceOnMotorbike = profile.GetValue<float>("TotalDistanceOnMotorbike", 0f );
		BestDistance = profile.GetValue<float>("BestDistance", 0f );
				
		TotalNearMisses = profile.GetValue<int>("TotalNearMisses", 0 );
		TotalSideBounces = profile.GetValue<int>("TotalSideBounces", 0 );
		TotalTopBounces = profile.GetValue<int>("TotalTopBounces", 0 );
		TotalBridgeNearMisses = profile.GetValue<int>("TotalBridgeNearMisses", 0 );
		
		TotalBarrelRolls = profile.GetValue<int>("TotalBarrelRolls", 0 );
		
		TotalJumps = profile.GetValue<int>("TotalJumps", 0 );
		
		TotalSnowdogTriggered = profile.GetValue<int>("TotalSnowdogTriggered", 0 );
		TotalMotorbikeTriggered = profile.GetValue<int>("TotalMotorbikeTriggered", 0 );
		TotalNumLoops = profile.GetValue<int>("TotalNumLoops", 0 );
		TotalNumRolls = profile.GetValue<int>("TotalNumRolls", 0 );
		
		TotalRaceWins = profile.GetValue<int>("TotalRaceWins", 0 );
		TotalRaceDone = profile.GetValue<int>("TotalRaceDone", 0 );
		
		TotalCheckpointCourseWins = profile.GetValue<int>("TotalCheckpointCourseWins", 0 );
		TotalCheckpointCourseDone = profile.GetValue<int>("TotalCheckpointCourseDone", 0 );
		
		TotalPresentPickupWins  = profile.GetValue<int>("TotalPresentPickupWins", 0 );
		TotalPresentPickupDone = profile.GetValue<int>("TotalPresentPickupDone", 0 );
		
		HasBoughtAllCostumes = profile.GetValue<int>("HasBoughtAllCostumes", 0 );
		HasBoughtAllUpgrades = profile.GetValue<int>("HasBoughtAllUpgrades", 0 );
		
		TotalBoostsPurchaseCost = profile.GetValue<int>("TotalBoostsPurchaseCost", 0 );
		TotalPurchaseCost = profile.GetValue<int>("TotalPurchaseCost", 0 );
		TotalNumItemsPurchased = profile.GetValue<int>("TotalNumItemsPurchased", 0 );
		
		TotalTicketsUsed = profile.GetValue<int>("TotalTicketsUsed", 0 );

		MaxContinueSingleRun = profile.GetValue<int>("MaxContinueSingleRun", 0 );

		TotalFacebookGiftsSent = profile.GetValue<int>("TotalFacebookGiftsSent", 0 );
		TotalTwitterCardSent = profile.GetValue<int>("TotalTwitterCardSent", 0 );
		LastPresentSentYear = profile.GetValue<int>("LastPresentSentYear", 0 );
		LastPresentSentMonth = profile.GetValue<int>("LastPresentSentMonth", 0 );
		LastPresentSentDay = profile.GetValue<int>("LastPresentSentDay", 0 );
		
		HasUsedTicketToLondon = profile.GetValue<int>("HasUsedTicketToLondon", 0 );
		HasUsedContinueInHastings = profile.GetValue<int>("HasUsedContinueInHastings", 0 );
		TotalSideBounceInHomeCounties = profile.GetValue<int>("TotalSideBounceInHomeCounties", 0 );
		TotalTopBounceInNewcastle = profile.GetValue<int>("TotalTopBounceInNewcastle", 0 );
		TotalSnowdogInWessex = profile.GetValue<int>("TotalSnowdogInWessex", 0 );
		TotalCompletedChallenges = profile.GetValue<int>("TotalCompletedChallenges", 0 );
		TotalMotorbikeLandInMidlands = profile.GetValue<int>("TotalMotorbikeLandInMidlands", 0 );
		TotalPowerupMissedInBlackPool = profile.GetValue<int>("TotalPowerupMissedInBlackPool", 0 );
		HasWornCoconutInYorkshire = profile.GetValue<int>("HasWornCoconutInYorkshire", 0 );
		HasWornKiltInEdinburgh = profile.GetValue<int>("HasWornKiltInEdinburgh", 0 );
		HasWonAngelOfTheNorth = profile.GetValue<int>("HasWonAngelOfTheNorth", 0 );
		HasWonPresentsRunInArcticCircle = profile.GetValue<int>("HasWonPresentsRunInArcticCircle", 0 );
		HasCrossedBorderNoHit = profile.GetValue<int>("HasCrossedBorderNoHit", 0 );
		// Read from the "HasFlownBackOverNorthSea" key, which is the key the save method writes
		// for this field.
		HasWonTagNorthSea = profile.GetValue<int>("HasFlownBackOverNorthSea", 0 );
		HasCompletedJourney = profile.GetValue<int>("HasCompletedJourney", 0 );

		
		// Misc
		HasBeenToTheShop = profile.GetValue<bool>("HasBeenToTheShop",false);
		WelcomedToHastings = profile.GetValue<bool>("WelcomedToHastings",false);
		TotalGamesPlayed = profile.GetValue<int>("TotalGamesPlayed",0);
		TotalLevelReached = profile.GetValue<int>("TotalLevelReached",0);
		HasSeenShopIntro = profile.GetValue<bool>("HasSeenShopIntro",false);
		RateAppPrompted = profile.GetValue<bool>("RateAppPrompted",false);
		IntroWarningPrompted = profile.GetValue<bool>("IntroWarningPrompted",false);		
		HasSeenChallengePrompt = profile.GetValue<bool>("HasSeenChallengePrompt",false);
		
		// sound
		SoundEffectsEnabled = profile.GetValue<bool>("SoundEffectsEnabled",true);
		// Like the sound-effects line before it, this assigns through the property, so loading
		// also resumes or stops playing music. Both default to enabled when no key is stored.
		MusicEnabled = profile.GetValue<bool>("MusicEnabled",true);
		MetricsEnabled = profile.GetValue<bool>("MetricsEnabled",true);
		
		//challenges
		CurrentChallenges.Clear();
		// The list was cleared just before, so the rebuilt challenges replace the old ones. A
		// missing count gives an empty list.
		int numCurrentChallenges = profile.GetValue<int>("NumberCurrentChallenges",0);
		for(int i = 0; i < numCurrentChallenges; i++)
		{
			// Each stored int is cast back to its enum. A missing field falls back to 0 for type,
			// start value and length, and to false for completed.
			ChallengeInfo info = new ChallengeInfo((rcChallengeManager.ChallengeType)profile.GetValue<int>("ChallengeType"+i.ToString(),0),profile.GetValue<int>("ChallengeStartValue"+i.ToString(),0),(rcChallengeManager.ChallengeLength)profile.GetValue<int>("ChallengeLength"+i.ToString(),0),profile.GetValue<bool>("ChallengeCompleted"+i.ToString(),false));
			CurrentChallenges.Add(info);
		}
		
		//levels reached
		int numReachedLevels = profile.GetValue<int>("NumReachedLevels",0);
		Debug.Log("OnLoadProfileData, NumReachedLevels: "+numReachedLevels);
		for(int i = 0; i < numReachedLevels; i++)
		{
			string levelName = profile.GetValue<string>("ReachedLevel"+i.ToString(),string.Empty);
			// Null or empty names are dropped, so a gap in the indexed keys does not add a blank
			// level.
			if(string.IsNullOrEmpty(levelName) == false)
			{
				reachedLevels.Add(levelName);
			}
		}
		Debug.LogWarning("reachedLevels="+reachedLevels.Count);
		
		//costumes
		boughtHeadItems.Clear();
		// The table is rebuilt from the current enum rather than from the saved keys. Members
		// added after the profile was saved get the default, and keys for members that no longer
		// exist are ignored.
		foreach( rcSnowmanController.HeadItem head in System.Enum.GetValues( typeof(rcSnowmanController.HeadItem) ) )
		{
			bool boughtHead = profile.GetValue<bool>("BoughHeadItem_"+head.ToString(),(head == rcSnowmanController.HeadItem.HAT_NONE ? true : false) );
			boughtHeadItems.Add(head,boughtHead);
		}
		// Forced after the loop so the empty head slot is always owned, whatever the stored value
		// says.
		boughtHeadItems[rcSnowmanController.HeadItem.HAT_NONE] = true;
		boughtFaceItems.Clear();
		foreach( rcSnowmanController.FaceItem face in System.Enum.GetValues( typeof(rcSnowmanController.FaceItem) ) )
		{
			// Face items follow the same rebuild, with FACE_ORANGE_NOSE defaulting to owned and
			// then forced owned below.
			bool boughtFace = profile.GetValue<bool>("BoughFaceItems_"+face.ToString(),(face == rcSnowmanController.FaceItem.FACE_ORANGE_NOSE ? true : false) );
			boughtFaceItems.Add(face,boughtFace);
		}
		boughtFaceItems[rcSnowmanController.FaceItem.FACE_ORANGE_NOSE] = true;
		
		boughtNeckItems.Clear();
		foreach( rcSnowmanController.NeckItem neck in System.Enum.GetValues( typeof(rcSnowmanController.NeckItem) ) )
		{
			// Neck items follow the same rebuild, with NECK_NONE forced owned afterwards.
			bool boughtNeck = profile.GetValue<bool>("BoughNeckItems_"+neck.ToString(),(neck == rcSnowmanController.NeckItem.NECK_NONE ? true : false) );
			boughtNeckItems.Add(neck,boughtNeck);
		}
		boughtNeckItems[rcSnowmanController.NeckItem.NECK_NONE] = true;
		
		boughtChestItems.Clear();
		foreach( rcSnowmanController.ChestItem chest in System.Enum.GetValues( typeof(rcSnowmanController.ChestItem) ) )
		{
			// Chest items follow the same rebuild, with CHEST_NONE forced owned afterwards.
			bool boughtChest = profile.GetValue<bool>("BoughChestItems_"+chest.ToString(),(chest == rcSnowmanController.ChestItem.CHEST_NONE ? true : false) );
			boughtChestItems.Add(chest,boughtChest);
		}
		boughtChestItems[rcSnowmanController.ChestItem.CHEST_NONE] = true;
		
		boughtWaistItems.Clear();
		foreach( rcSnowmanController.WaistItem waist in System.Enum.GetValues( typeof(rcSnowmanController.WaistItem) ) )
		{
			// Waist items follow the same rebuild, with WAIST_NONE forced owned afterwards.
			bool boughtWaist = profile.GetValue<bool>("BoughWaistItems_"+waist.ToString(),(waist == rcSnowmanController.WaistItem.WAIST_NONE ? true : false) );
			boughtWaistItems.Add(waist,boughtWaist);
		}
		boughtWaistItems[rcSnowmanController.WaistItem.WAIST_NONE] = true;
		
		
		// Statistics
		TotalTimePlayed = profile.GetValue<float>("totalTimePlayed", 0.0f );

		// Distance
		TotalFlightTime = profile.GetValue<float>("TotalFlightTime", 0.0f );
		FlightTimeLastPlaysession = profile.GetValue<float>("FlightTimeLastPlaysession", 0.0f );
		LengthOfLastPlaysession = profile.GetValue<float>("lengthOfLastPlaysession", 0.0f );
		TimeSinceLastPlaysession = profile.GetValue<float>("timeSinceLastPlaysession", 0.0f );
		DistanceTravelledLastPlaysession = profile.GetValue<float>("distanceTravelledLastPlaysession", 0.0f );
		TotalDistanceTravelled = profile.GetValue<float>("totalDistanceTravelled", 0.0f );
		// The key spelling matches the save method. A missing value becomes an empty string rather
		// than null.
		FurthestLocationReached = profile.GetValue<string>("furthestLocationRecahed", string.Empty );

		// Snowman
		UsingCustomSnowman = profile.GetValue<bool>("UsingCustomSnowman",false);
		CustomSnowmanHat = profile.GetValue<int>("CustomSnowmanHat",0);
		CustomSnowmanFaceItem = profile.GetValue<int>("CustomSnowmanFaceItem",0);
		CustomSnowmanNeckItem = profile.GetValue<int>("CustomSnowmanNeckItem",0);
		CustomSnowmanChestItem = profile.GetValue<int>("CustomSnowmanChestItem",0);
		CustomSnowmanWaistItem = profile.GetValue<int>("CustomSnowmanWaistItem",0);
		
		//upgrades
		InGameSnowflakeMultiplier = profile.GetValue<int>("InGameSnowflakeMultiplier",1);
		BoughtUnlimitedSnowflakes = profile.GetValue<bool>("BoughtUnlimitedSnowflakes",false);
		// Upgrade levels default to 1, not 0, so a missing key gives the base level that the
		// upgrade price and count methods expect.
		CurrentSnowdogRadiusLevel = profile.GetValue<int>("CurrentSnowdogRadiusLevel",1);
		CurrentSnowdogDurationLevel = profile.GetValue<int>("CurrentSnowdogDurationLevel",1);
		CurrentMotorbikeSpeedLevel = profile.GetValue<int>("CurrentMotorbikeSpeedLevel",1);
		CurrentMotorbikeDurationLevel = profile.GetValue<int>("CurrentMotorbikeDurationLevel",1);		
		// Read from "CurrentGoldenSnowflakeValue", matching the key used when saving this level.
		CurrentGoldenSnowflakeLevel = profile.GetValue<int>("CurrentGoldenSnowflakeValue",1);		
		NumberMotorbikeBoostAvailable = profile.GetValue<int>("NumberMotorbikeBoostAvailable",0);		
		
		LoggedIntoFacebook = profile.GetValue<bool>("LoggedIntoFacebook",false);
		LoggedIntoGameservices = profile.GetValue<bool>("LoggedIntoGameservices",false);
		int numGifts = profile.GetValue<int>("NumberGiftsAccepted",0);
		for(int i = 0; i < numGifts; i++)
		{
			// Each accepted gift is appended, and a missing entry adds an empty string.
			GiftsAccepted.Add(profile.GetValue<string>("GiftsAccepted"+i.ToString(),string.Empty));
		}
		
		//tutorials etc.
		RunningTutorialCompleted = profile.GetValue<bool>("RunningTutorialCompleted",false);
		SwipeTutorialCompleted = profile.GetValue<bool>("SwipeTutorialCompleted",false);
		PresentsTutorialCompleted = profile.GetValue<bool>("PresentsTutorialCompleted",false);
		CheckpointTutorialCompleted = profile.GetValue<bool>("CheckpointTutorialCompleted",false);
		RaceTutorialCompleted = profile.GetValue<bool>("RaceTutorialCompleted",false);
		JumpTutorialCompleted = profile.GetValue<bool>("JumpTutorialCompleted",false);
		MotorbikeTutorialCompleted = profile.GetValue<bool>("MotorbikeTutorialCompleted",false);
		SnowdogTutorialCompleted = profile.GetValue<bool>("SnowdogTutorialCompleted",false);
		
		FirstPlaythroughCompleted = profile.GetValue<bool>("FirstPlaythroughCompleted",false);
		ShopRewardCounter = profile.GetValue<int>("ShopRewardCounter",0);
		
		ShownMapTicketBuyPrompt = profile.GetValue<bool>("ShownMapTicketBuyPrompt",false);
		
		// Must run after RunningTutorialCompleted has been read above. Spawning is blocked exactly
		// when the running tutorial is still incomplete.
		TutorialBlockingObstacleSpawning = !RunningTutorialCompleted;
		TutorialBlockingOffTrackSnowflakesSpawning = !RunningTutorialCompleted;
		TutorialBlockingTrackSnowflakesSpawning = !RunningTutorialCompleted;
		
		ShownMapTicketExplanation = profile.GetValue<bool>("ShownMapTicketExplanation",false);
		
		hasFirstIAPPromptBeenShown = profile.GetValue<bool>("HasFirstIAPPromptBeenShown",false);
		NumContinues = profile.GetValue<int>("NumContinues",0);
		NumberFailedIAPs = profile.GetValue<int>("NumberFailedIAPs",0);
		
		HasSeenMapIntro= profile.GetValue<bool>("HasSeenMapIntro",false);
	}
	
	private void setDebugSettings()
	{	

	}
		
	/// <summary>
	/// Only forwards to the attached game data; this class changes none of its own fields here.
	/// </summary>
	public virtual void OnFixupProfileData( LoadProfileUtil profile )
	{
		if( gameData != null )
		{
			gameData.OnFixupProfileData( profile );
		}
	}
	
	/// <summary>
	/// Only forwards to the attached game data. Resetting this object's own values is done by
	/// ClearProfileData.
	/// </summary>
	public virtual void OnResetProfileData()
	{
		if( gameData != null )
		{
			gameData.OnResetProfileData();
		}
	}
	
	/// <summary>
	/// Restores fresh-profile values for the persisted state and then saves at once, so the cleared
	/// profile replaces the stored one. The attached game data is not reset here.
	/// </summary>
	public void ClearProfileData()
	{
		// Statistics
		TotalTimePlayed = 0;
		
		// Distance
		TotalFlightTime = 0;
		FlightTimeLastPlaysession = 0;
		LengthOfLastPlaysession = 0;
		TimeSinceLastPlaysession = 0;
		DistanceTravelledLastPlaysession = 0;
		TotalDistanceTravelled = 0;
		FurthestLocationReached = string.Empty;
		
		// Clear stats
		totalSnowflakeCount = 0;
		// As on load, the balance and tallies are zeroed through their fields, so clearing plays
		// no counter sound and does not count as snowflakes spent.
		totalSnowflakeCumulated = 0;
		totalSnowflakesBonus = 0;
		totalSnowflakesSpent = 0;
		TicketCount = 0;
		TotalSnowflakesEverCollected = 0;
		TotalSnowflakesEverCollectedWithSnowdog = 0;
		TotalSnowflakesGroupsEverCollected = 0;
		TotalGoldenSnowflakeCollected = 0;
		BestSnowflakesCollected = 0;
		TotalSnowflakesEverTapped = 0;
		TotalDistance = 0;
		TotalDistanceOnMotorbike = 0;
		BestDistance = 0;
		TotalNearMisses = 0;
		TotalSideBounces = 0;
		TotalTopBounces = 0;
		TotalBridgeNearMisses = 0;
		TotalBarrelRolls = 0;
		TotalJumps = 0;
		TotalSnowdogTriggered = 0;
		TotalMotorbikeTriggered = 0;
		TotalNumLoops = 0;
		TotalNumRolls = 0;
		TotalRaceWins = 0;
		TotalRaceDone = 0;
		TotalCheckpointCourseWins = 0;
		TotalCheckpointCourseDone = 0;
		TotalPresentPickupWins = 0;
		TotalPresentPickupDone = 0;
		HasBoughtAllCostumes = 0;
		HasBoughtAllUpgrades = 0;		
		TotalBoostsPurchaseCost = 0;
		TotalPurchaseCost = 0;
		TotalNumItemsPurchased = 0;
		TotalTicketsUsed = 0;

		TotalFacebookGiftsSent = 0;
		TotalTwitterCardSent = 0;
		
		HasUsedTicketToLondon = 0;
		HasUsedContinueInHastings = 0;
		TotalSideBounceInHomeCounties = 0;
		TotalTopBounceInNewcastle = 0;
		TotalSnowdogInWessex = 0;
		TotalCompletedChallenges = 0;
		TotalMotorbikeLandInMidlands = 0;
		TotalPowerupMissedInBlackPool = 0;
		HasWornCoconutInYorkshire = 0;
		HasWornKiltInEdinburgh = 0;
		HasWonAngelOfTheNorth = 0;
		HasWonPresentsRunInArcticCircle = 0;
		HasCrossedBorderNoHit = 0;
		HasWonTagNorthSea = 0;
		HasCompletedJourney = 0;
		
		
		// Misc
		HasBeenToTheShop = false;
		WelcomedToHastings = false;
		TotalGamesPlayed = 0;
		TotalLevelReached = 0;
		HasSeenMapIntro = false;
		HasSeenShopIntro = false;
		IntroWarningPrompted = false;
		RateAppPrompted = false;
		RateAppPrompted = false;
		
		HasSeenChallengePrompt = false;
				
		// Sound
		SoundEffectsEnabled = true;
		// Audio flags go through their setters, so clearing also resumes any playing sound effects
		// and music.
		MusicEnabled = true;
		MetricsEnabled = true;
				
		//challenges
		CurrentChallenges.Clear();
				
		//levels reached
		reachedLevels.Clear();
		
		//costumes
		boughtHeadItems.Clear();
		// Rebuilt from the enum, all unowned, and then each slot's default is marked owned. This
		// is the same state the constructor produces.
		foreach( rcSnowmanController.HeadItem head in System.Enum.GetValues( typeof(rcSnowmanController.HeadItem) ) )
		{
			boughtHeadItems.Add(head,false);
		}
		boughtHeadItems[rcSnowmanController.HeadItem.HAT_NONE] = true;
		boughtFaceItems.Clear();
		foreach( rcSnowmanController.FaceItem face in System.Enum.GetValues( typeof(rcSnowmanController.FaceItem) ) )
		{
			
			boughtFaceItems.Add(face,false);
		}
		boughtFaceItems[rcSnowmanController.FaceItem.FACE_ORANGE_NOSE] = true;
		
		boughtNeckItems.Clear();
		foreach( rcSnowmanController.NeckItem neck in System.Enum.GetValues( typeof(rcSnowmanController.NeckItem) ) )
		{
			boughtNeckItems.Add(neck,false);
		}
		boughtNeckItems[rcSnowmanController.NeckItem.NECK_NONE] = true;
		
		boughtChestItems.Clear();
		foreach( rcSnowmanController.ChestItem chest in System.Enum.GetValues( typeof(rcSnowmanController.ChestItem) ) )
		{
			boughtChestItems.Add(chest,false);
		}
		boughtChestItems[rcSnowmanController.ChestItem.CHEST_NONE] = true;
		
		boughtWaistItems.Clear();
		foreach( rcSnowmanController.WaistItem waist in System.Enum.GetValues( typeof(rcSnowmanController.WaistItem) ) )
		{
			boughtWaistItems.Add(waist,false);
		}
		boughtWaistItems[rcSnowmanController.WaistItem.WAIST_NONE] = true;

		
		// Snowman
		UsingCustomSnowman = false;
		CustomSnowmanHat = 0;
		CustomSnowmanFaceItem = 0;
		CustomSnowmanNeckItem = 0;
		CustomSnowmanChestItem = 0;
		CustomSnowmanWaistItem = 0;
		
		//upgrades
		InGameSnowflakeMultiplier = 1;
		BoughtUnlimitedSnowflakes=false;
		CurrentSnowdogRadiusLevel = 1;
		CurrentSnowdogDurationLevel = 1;
		CurrentMotorbikeSpeedLevel = 1;
		CurrentMotorbikeDurationLevel = 1;
		CurrentGoldenSnowflakeLevel = 1;
		NumberMotorbikeBoostAvailable = 0;
		LoggedIntoFacebook = false;
		LoggedIntoGameservices = false;
		
		//tutorials etc.
		RunningTutorialCompleted = false;
		SwipeTutorialCompleted = false;
		PresentsTutorialCompleted = false;
		CheckpointTutorialCompleted = false;
		RaceTutorialCompleted = false;
		JumpTutorialCompleted = false;
		MotorbikeTutorialCompleted = false;
		SnowdogTutorialCompleted = false;
		
		// Because RunningTutorialCompleted was reset just above, all three blocking flags become
		// true again.
		TutorialBlockingObstacleSpawning = !RunningTutorialCompleted;
		TutorialBlockingOffTrackSnowflakesSpawning = !RunningTutorialCompleted;
		TutorialBlockingTrackSnowflakesSpawning = !RunningTutorialCompleted;
		
		NumContinues = 0;
	    FirstPlaythroughCompleted = false;
		ShownMapTicketExplanation = false;
		ShownMapTicketBuyPrompt = false;
		NumberFailedIAPs = 0;

		// last game data
		LastGameSnowflakeCount = 0;
		LastGameSnowdogFlakeCount = 0;
		LastGameSnowflakesGroupsCount = 0;
		LastGameDistanceOnMotorbike = 0.0f;
		LastGameDistanceWithoutCrash = 0.0f;
		LastGameDistanceWithoutSnowflake = 0.0f;
		BestDistanceThisSession = 0.0f;
		
		LastGameSideBounces = 0;
		LastGameTopBounces = 0;
		
		LastGameLevelReached = 0;
		// Assigned through the property, which leaves MaxContinueSingleRun unchanged.
		LastGameNumberOfRespawn = 0;
		LastGameBarrelRolls = 0;
		
		Debug.LogWarning("Profile cleared");
		
		// Saved last so the stored profile reflects every reset above. Moving this call earlier
		// would persist a partly cleared profile.
		ProfileManager.Instance().Save();
	}
	
}
