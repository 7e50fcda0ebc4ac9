/*
 * Manages one challenge slot per length. Each slot's goal comes from the serialized
 * challengeDetails rows, and its progress is read live from counters on
 * rcObjectMgr.playerSettings. Awake registers the singleton and fills the static location list.
 * Init then restores each slot from the saved playerSettings.CurrentChallenges list or seeds a new
 * one, and it must run before UpdateChallenges because it creates the completion flags.
 * CreateChallenge turns a type, baseline and length into an rcReachTargetChallenge whose end value
 * is the baseline plus the target. Replacements are drawn at random from unlocked, enabled types
 * that do not match a type already in play, and UpdateChallenges notifies, rewards and deactivates
 * each slot on its first completion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class rcChallengeManager : MonoBehaviour
{
    /// <summary>
    /// Values are grouped so that each _TOTAL member and its _SINGLE_RUN partner differ by exactly
    /// one, which IsSameType uses to treat them as one kind. Renumbering a member changes which
    /// types may appear together.
    /// </summary>
    public enum ChallengeType
    {
        //locations
        NONE = 0,
        TRAVEL_TO_X_LOCATION = 1000,
        /// <summary>
        /// Takes the implicit value 1001, one above TRAVEL_TO_X_LOCATION, so IsSameType treats the
        /// two location types as the same kind.
        /// </summary>
        TRAVEL_X_AMOUNT_OF_LOCATIONS_SINGLE_RUN,

        //distance
        TRAVEL_X_DISTANCE_TOTAL = 1010,
        TRAVEL_X_DISTANCE_SINGLE_RUN = 1011,

        //distance on bike
        TRAVEL_X_DISTANCE_ON_MOTORBIKE_TOTAL = 1030,
        TRAVEL_X_DISTANCE_ON_MOTORBIKE_SINGLE_RUN = 1031,

        /// <summary>
        /// 1040 and 1041 are one apart, so IsSameType counts these two distance types as one kind
        /// even though they read different counters.
        /// </summary>
        TRAVEL_X_DISTANCE_NO_OBSTACLE_HIT_SINGLE_RUN = 1040,
        TRAVEL_X_DISTANCE_NO_SNOWFLAKE_HIT_SINGLE_RUN = 1041,

        COLLECT_X_SNOWFLAKES_TOTAL = 1050,
        COLLECT_X_SNOWFLAKES_SINGLE_RUN = 1051,
        COLLECT_X_SNOWFLAKES_SNOWDOG_TOTAL = 1060,
        COLLECT_X_SNOWFLAKES_SNOWDOG_SINGLE_RUN = 1061,

        COLLECT_X_SNOWFLAKE_GROUPS_TOTAL = 1070,
        COLLECT_X_SNOWFLAKE_GROUPS_SINGLE_RUN = 1071,

        HAVE_X_SIDE_BOUNCES_TOTAL = 1080,
        HAVE_X_SIDE_BOUNCES_SINGLE_RUN = 1081,

        HAVE_X_TOP_BOUNCES_TOTAL = 1085,
        HAVE_X_TOP_BOUNCES_SINGLE_RUN = 1086,

        COLLECT_X_GIANT_SNOWFLAKES_TOTAL = 1090,
        COLLECT_X_GIANT_SNOWFLAKES_SINGLE_RUN = 1091,
        PERFORM_X_BARREL_ROLLS_TOTAL = 1100,
        PERFORM_X_BARREL_ROLLS_SINGLE_RUN = 1101,

        JUMP_ABOVE_X_OBSTACLES_TOTAL = 1110,
        JUMP_ABOVE_X_OBSTACLES_SINGLE_RUN = 1111,
        /// <summary>
        /// The win, purchase, ticket and fly types have no single-run partner and only a lifetime
        /// counter in CreateChallenge.
        /// </summary>
        WIN_X_TAG_TRAILS = 1200,
        WIN_X_CHECKPOINT_COURSES = 1210,
        WIN_X_PRESENT_PICKUPS = 1220,
        PURCHASE_X_ITEM = 1300,
        USE_X_TICKETS = 1400,
        FLY_X_TIMES = 1600,
        /// <summary>
        /// Implicitly 1601, one past FLY_X_TIMES, so it is not a count of the members above.
        /// CreateChallenge has no counter case for it and returns null, as it does for NONE.
        /// </summary>
        NUM_CHALLENGES
    }

    /// <summary>
    /// Copied onto each created challenge from its ChallengeDetails row. The manager itself never
    /// branches on it.
    /// </summary>
    public enum IconType
    {
        NONE = 0,
        BarrelRoll,
        CollectGiantSnowflake,
        CollectSnowdog,
        CollectSnowflake,
        CollectSnowflakeGroup,
        JumpObstacle,
        PurchaseItem,
        SideBounce,
        TopBounce,
        TravelDistance,
        TravelDistanceMotorbike,
        TravelDistanceNoObstacle,
        TravelDistanceNoSnowflake,
        TravelLocation,
        UseTicket,
        WinPresents,
        WinTag,
        ACH_FlyDistance1,
        ACH_FlyDistance2,
        ACH_FlyDistance3,
        ACH_CollectSnowlakes1,
        ACH_CollectSnowflakes2,
        ACH_CollectSnowflakes3,
        ACH_RideMotorbike,
        ACH_CollectSnowflakesSnowdog,
        ACH_SpendSnowflakes,
        ACH_SpendSnowflakesBoost,
        ACH_BuyUpgradeItems,
        ACH_BuyCostumeItems,
        ACH_5Continues,
        ACH_CompleteChallenges,
        ACH_SendTwitterCard,
        ACH_SendChristmasPresent,
        ACH_ContinueHAstings,
        ACH_SideBounceCounties,
        ACH_UseTicketLondon,
        ACH_CollectSnowdogWessex,
        ACH_CollectMotorbikeMidlands,
        ACH_MissBonusBlackpool,
        ACH_WearCoconutYorkshire,
        ACH_WinCHeckpointAngel,
        ACH_TopBounceNewcastle,
        ACH_FlyScottishBorders,
        ACH_WearKilyEdinburgh,
        ACH_FlyNorthSea,
        ACH_WinPresentArctic,
        ACH_FinishJourney,
        WinCheckpoint
    }

    /// <summary>
    /// SHORT, MEDIUM and LONG double as slot indexes 0 to 2. Init, AssignNewChallenge,
    /// ReplaceChallengeInfo and UpdateChallenges convert between a slot number and a length by
    /// casting.
    /// </summary>
    public enum ChallengeLength
    {
        SHORT = 0,
        MEDIUM,
        LONG,
        /// <summary>
        /// Equals 3, the number of real lengths, and NONE follows it as 4, so neither is a valid
        /// slot index.
        /// </summary>
        NUM_CHALLENGE_LENGTHS,
        NONE,
    }

    /// <summary>
    /// One row per challenge type, edited in the serialized component. CreateChallenge uses the
    /// first row whose challengeType matches, so a later row with the same type is ignored.
    /// </summary>
    [Serializable]
    public class ChallengeDetails
    {
        public ChallengeType challengeType;
        public string displayName;
        /// <summary>
        /// Goal for each length, added to the baseline to form the absolute end value.
        /// </summary>
        public int shortTarget;
        public int mediumTarget;
        public int longTarget;
        public IconType iconType;
        /// <summary>
        /// A disabled row is never picked by GetUnusedChallengeType, but CreateChallenge still
        /// builds it when a saved challenge names its type.
        /// </summary>
        public bool enable = true;

        /// <summary>
        /// Optional display text per length: index 0 is short, 1 is medium and 2 is long. When the
        /// entry for a length exists it replaces the numeric target in the title, and GetAltText
        /// may resolve it to a location name.
        /// </summary>
        public List<string> altTargetText = new List<string>();
    }

    /// <summary>
    /// Location names indexed by level number, rebuilt by every Awake. GetAltText indexes into it,
    /// and IsChallengeReady reads its Count.
    /// </summary>
    public static List<string> LocationsList = null;
    /// <summary>
    /// Number of slots Init builds; each slot index is cast to ChallengeLength, so slots 0, 1 and 2
    /// become SHORT, MEDIUM and LONG.
    /// </summary>
    public int numActiveChallenges = 3;
    /// <summary>
    /// Snowflakes added to TotalSnowflakeCount when a slot of that length first completes, looked
    /// up through GetReward.
    /// </summary>
    public int shortReward;
    public int mediumReward;
    public int longReward;

    /// <summary>
    /// Returned by GetSkipCost for the matching length, which also adds the cost to that length's
    /// per-turn counter.
    /// </summary>
    public int shortSkipCost;
    public int mediumSkipCost;
    public int longSkipCost;

    public List<ChallengeDetails> challengeDetails;

    /// <summary>
    /// Live challenges indexed by slot, which is also their length index. It runs parallel to
    /// playerSettings.CurrentChallenges, which holds the saved form of each slot.
    /// </summary>
    List<rcBaseChallenge> currentChallenges = new List<rcBaseChallenge>();
    /// <summary>
    /// Per-length flag, set the first time UpdateChallenges sees a slot complete so the reward and
    /// notification fire once. It is null until Init creates it.
    /// </summary>
    List<bool> challengeCompleted;

    bool initialised = false;

    /// <summary>
    /// Set by Awake and cleared only by ClearInstance, so GetInstance returns null before any Awake
    /// or after a clear.
    /// </summary>
    private static rcChallengeManager s_Instance = null;

    public List<rcBaseChallenge> CurrentChallenges
    {
        get { return currentChallenges; }
    }

    public List<rcBaseChallenge> OnScreenChallenges
    {
        get { return currentChallenges; } //for extra challenges, need to trim the full list sometimes
    }

    //--------------------- Properties
    public bool IsInitialised
    {
        get { return initialised; }
    }

    //--------------------- Singleton
    public static rcChallengeManager GetInstance()
    {
        return s_Instance;
    }

    /// <summary>
    /// Lets a later Awake register a new instance. The static LocationsList is left as it is.
    /// </summary>
    public static void ClearInstance()
    {
        s_Instance = null;
    }

    /// <summary>
    /// Casts the int to ChallengeLength. Besides returning the cost, each valid length adds that
    /// cost to its own EarnedThisTurn counter in playerSettings, so every call changes player
    /// state. Any other value returns 0 with no change.
    /// </summary>
    public int GetSkipCost(int length)
    {
        switch ((ChallengeLength)length)
        {
            case ChallengeLength.SHORT:
                rcObjectMgr.playerSettings.ShortChallengeSnowflakesEarnedThisTurn += shortSkipCost;
                return shortSkipCost;
            case ChallengeLength.MEDIUM:
                rcObjectMgr.playerSettings.MediumChallengeSnowflakesEarnedThisTurn += mediumSkipCost;
                return mediumSkipCost;
            case ChallengeLength.LONG:
                rcObjectMgr.playerSettings.LongChallengeSnowflakesEarnedThisTurn += longSkipCost;
                return longSkipCost;
        }
        return 0;
    }

    /// <summary>
    /// Same casting as GetSkipCost but with no side effects. UpdateChallenges passes the slot
    /// index: 1 gives mediumReward, and any value outside 0 to 2 gives 0.
    /// </summary>
    public int GetReward(int length)
    {
        switch ((ChallengeLength)length)
        {
            case ChallengeLength.SHORT:
                return shortReward;
            case ChallengeLength.MEDIUM:
                return mediumReward;
            case ChallengeLength.LONG:
                return longReward;
        }
        return 0;
    }

    /// <summary>
    /// Resolves a location placeholder relative to the level in startValue. A key containing next,
    /// second or third location (in any case, checked in that order) maps to the name 1, 2 or 3
    /// entries further on. With startValue 2, "next location" gives LocationsList[3], which is
    /// Wessex. With startValue 12, "second location" needs index 14, past the 14 names, so it logs
    /// an error and returns "Undefined Location".
    /// </summary>
    string GetAltText(string altKey, int startValue)
    {
        string locationText = altKey;

        if (altKey.ToLower().Contains("next location"))
        {
            if (startValue + 1 >= LocationsList.Count)
            {
                rcLogger.LogError("Trying to reach location beyond scope", rcLogger.LogFilters.all);
                return "Undefined Location";
            }
            else
            {
                return LocationsList[startValue + 1];
            }
        }
        else if (altKey.ToLower().Contains("second location"))
        {
            if (startValue + 2 >= LocationsList.Count)
            {
                rcLogger.LogError("Trying to reach location beyond scope", rcLogger.LogFilters.all);
                return "Undefined Location";
            }
            else
            {
                return LocationsList[startValue + 2];
            }
        }
        else if (altKey.ToLower().Contains("third location"))
        {
            if (startValue + 3 >= LocationsList.Count)
            {
                rcLogger.LogError("Trying to reach location beyond scope", rcLogger.LogFilters.all);
                return "Undefined Location";
            }
            else
            {
                return LocationsList[startValue + 3];
            }
        }

        // A key with none of the three phrases is returned unchanged and shown as the target text.
        return locationText;
    }

    /// <summary>
    /// Builds an rcReachTargetChallenge from the first matching ChallengeDetails row. With isNew
    /// true, lifetime types take the current counter as their baseline. With isNew false, the saved
    /// startValue is kept, except that single-run types always start at 0. Returns null when no row
    /// matches or the type has no counter case.
    /// </summary>
    public rcBaseChallenge CreateChallenge(ChallengeType type, int startValue, ChallengeLength length, bool isNew)
    {
        rcBaseChallenge newChallenge = null;
        ChallengeDetails details = null;

        for (int i = 0; i < challengeDetails.Count; i++)
        {
            if (challengeDetails[i].challengeType == type)
            {
                details = challengeDetails[i];
                break;
            }
        }

        if (details != null)
        {
            int challengeTarget = 0;
            string challengeTargetString = "0";
            // Done before the title is built, so GetAltText counts locations from the player's
            // current level rather than from the passed-in value.
            if (isNew && type == ChallengeType.TRAVEL_TO_X_LOCATION)
            {
                startValue = rcObjectMgr.playerSettings.TotalLevelReached;
            }
            switch (length)
            {
                case ChallengeLength.SHORT:
                    // Each length uses the alt text at its own index only if the list reaches that
                    // far; otherwise the numeric target is shown. Either way the numeric target
                    // still sets the end value.
                    if (details.altTargetText.Count > 0)
                    {
                        challengeTargetString = GetAltText(details.altTargetText[0], startValue);
                    }
                    else
                    {
                        challengeTargetString = details.shortTarget.ToString();
                    }
                    challengeTarget = details.shortTarget;
                    break;
                case ChallengeLength.MEDIUM:
                    if (details.altTargetText.Count > 1)
                    {
                        challengeTargetString = GetAltText(details.altTargetText[1], startValue);
                    }
                    else
                    {
                        challengeTargetString = details.mediumTarget.ToString();
                    }
                    challengeTarget = details.mediumTarget;
                    break;
                case ChallengeLength.LONG:
                    if (details.altTargetText.Count > 2)
                    {
                        challengeTargetString = GetAltText(details.altTargetText[2], startValue);
                    }
                    else
                    {
                        challengeTargetString = details.longTarget.ToString();
                    }
                    challengeTarget = details.longTarget;
                    break;
            }
            // displayName is a string-table key, and its looked-up text receives the target string
            // as format argument {0}.
            string challengeName = String.Format(rcStringMgr.GetString(details.displayName), challengeTargetString);

            // Each case below picks the counter the challenge reads and writes through a getter
            // and setter pair over playerSettings. It also sets two flags for
            // rcReachTargetChallenge: incremental for lifetime counters measured from a baseline,
            // and resettable for per-run counters measured from 0.
            Ref<int> currentValue = null;
            bool incremental = false;
            bool resettable = false;

            switch (type)
            {
                // The level counter is a lifetime value, so a new challenge starts at the current
                // level and a restored one keeps its saved level.
                case ChallengeType.TRAVEL_TO_X_LOCATION:
                    if (isNew)
                    {
                        startValue = rcObjectMgr.playerSettings.TotalLevelReached;
                    }
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalLevelReached; }, (int z) => { rcObjectMgr.playerSettings.TotalLevelReached = z; });
                    incremental = true;
                    resettable = false;
                    break;
                // Single-run cases force startValue to 0, ignoring any saved value, so the end
                // value equals the target; for example, a target of 5 levels gives an end of 5.
                case ChallengeType.TRAVEL_X_AMOUNT_OF_LOCATIONS_SINGLE_RUN:
                    startValue = 0;
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.LastGameLevelReached; }, (int z) => { rcObjectMgr.playerSettings.LastGameLevelReached = z; });
                    incremental = false;
                    resettable = true;
                    break;
                // Lifetime example: with TotalDistance at 500 and a target of 1000, a new
                // challenge starts at 500 and ends at 1500. The float total is truncated to int in
                // both the baseline and the getter.
                case ChallengeType.TRAVEL_X_DISTANCE_TOTAL:
                    if (isNew)
                    {
                        startValue = (int)rcObjectMgr.playerSettings.TotalDistance;
                    }
                    currentValue = new Ref<int>(() => { return (int)rcObjectMgr.playerSettings.TotalDistance; }, (int z) => { rcObjectMgr.playerSettings.TotalDistance = z; });
                    incremental = true;
                    resettable = false;
                    break;
                case ChallengeType.TRAVEL_X_DISTANCE_SINGLE_RUN:
                    startValue = 0;
                    currentValue = new Ref<int>(() => { return (int)rcObjectMgr.playerSettings.DistanceThisGame; }, (int z) => { rcObjectMgr.playerSettings.DistanceThisGame = z; });
                    incremental = false;
                    resettable = true;
                    break;
                case ChallengeType.TRAVEL_X_DISTANCE_ON_MOTORBIKE_TOTAL:
                    if (isNew)
                    {
                        startValue = (int)rcObjectMgr.playerSettings.TotalDistanceOnMotorbike;
                    }
                    currentValue = new Ref<int>(() => { return (int)rcObjectMgr.playerSettings.TotalDistanceOnMotorbike; }, (int z) => { rcObjectMgr.playerSettings.TotalDistanceOnMotorbike = z; });
                    incremental = true;
                    resettable = false;
                    break;
                case ChallengeType.TRAVEL_X_DISTANCE_ON_MOTORBIKE_SINGLE_RUN:
                    startValue = 0;
                    currentValue = new Ref<int>(() => { return (int)rcObjectMgr.playerSettings.LastGameDistanceOnMotorbike; }, (int z) => { rcObjectMgr.playerSettings.LastGameDistanceOnMotorbike = z; });
                    incremental = false;
                    resettable = true;
                    break;
                case ChallengeType.TRAVEL_X_DISTANCE_NO_OBSTACLE_HIT_SINGLE_RUN:
                    startValue = 0;
                    currentValue = new Ref<int>(() => { return (int)rcObjectMgr.playerSettings.LastGameDistanceWithoutCrash; }, (int z) => { rcObjectMgr.playerSettings.LastGameDistanceWithoutCrash = z; });
                    incremental = false;
                    resettable = true;
                    break;
                case ChallengeType.TRAVEL_X_DISTANCE_NO_SNOWFLAKE_HIT_SINGLE_RUN:
                    startValue = 0;
                    currentValue = new Ref<int>(() => { return (int)rcObjectMgr.playerSettings.LastGameDistanceWithoutSnowflake; }, (int z) => { rcObjectMgr.playerSettings.LastGameDistanceWithoutSnowflake = z; });
                    incremental = false;
                    resettable = true;
                    break;
                case ChallengeType.COLLECT_X_SNOWFLAKES_TOTAL:
                    if (isNew)
                    {
                        startValue = rcObjectMgr.playerSettings.TotalSnowflakesChallengeTracker;
                    }
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalSnowflakesChallengeTracker; }, (int z) => { rcObjectMgr.playerSettings.TotalSnowflakesChallengeTracker = z; });
                    incremental = true;
                    resettable = false;
                    break;
                case ChallengeType.COLLECT_X_SNOWFLAKES_SINGLE_RUN:
                    startValue = 0;
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.LastGameSnowflakeCount; }, (int z) => { rcObjectMgr.playerSettings.LastGameSnowflakeCount = z; });
                    incremental = false;
                    resettable = true;
                    break;
                case ChallengeType.COLLECT_X_SNOWFLAKES_SNOWDOG_TOTAL:
                    if (isNew)
                    {
                        startValue = rcObjectMgr.playerSettings.TotalSnowflakesEverCollectedWithSnowdog;
                    }
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalSnowflakesEverCollectedWithSnowdog; }, (int z) => { rcObjectMgr.playerSettings.TotalSnowflakesEverCollectedWithSnowdog = z; });
                    incremental = true;
                    resettable = false;
                    break;
                case ChallengeType.COLLECT_X_SNOWFLAKES_SNOWDOG_SINGLE_RUN:
                    startValue = 0;
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.LastGameSnowdogFlakeCount; }, (int z) => { rcObjectMgr.playerSettings.LastGameSnowdogFlakeCount = z; });
                    incremental = false;
                    resettable = true;
                    break;
                case ChallengeType.COLLECT_X_SNOWFLAKE_GROUPS_TOTAL:
                    if (isNew)
                    {
                        startValue = rcObjectMgr.playerSettings.TotalSnowflakesGroupsEverCollected;
                    }
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalSnowflakesGroupsEverCollected; }, (int z) => { rcObjectMgr.playerSettings.TotalSnowflakesGroupsEverCollected = z; });
                    incremental = true;
                    resettable = false;
                    break;
                case ChallengeType.COLLECT_X_SNOWFLAKE_GROUPS_SINGLE_RUN:
                    startValue = 0;
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.LastGameSnowflakesGroupsCount; }, (int z) => { rcObjectMgr.playerSettings.LastGameSnowflakesGroupsCount = z; });
                    incremental = false;
                    resettable = true;
                    break;
                case ChallengeType.HAVE_X_SIDE_BOUNCES_TOTAL:
                    if (isNew)
                    {
                        startValue = rcObjectMgr.playerSettings.TotalSideBounces;
                    }
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalSideBounces; }, (int z) => { rcObjectMgr.playerSettings.TotalSideBounces = z; });
                    incremental = true;
                    resettable = false;
                    break;
                case ChallengeType.HAVE_X_SIDE_BOUNCES_SINGLE_RUN:
                    startValue = 0;
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.LastGameSideBounces; }, (int z) => { rcObjectMgr.playerSettings.LastGameSideBounces = z; });
                    incremental = false;
                    resettable = true;
                    break;
                case ChallengeType.HAVE_X_TOP_BOUNCES_TOTAL:
                    if (isNew)
                    {
                        startValue = rcObjectMgr.playerSettings.TotalTopBounces;
                    }
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalTopBounces; }, (int z) => { rcObjectMgr.playerSettings.TotalTopBounces = z; });
                    incremental = true;
                    resettable = false;
                    break;
                case ChallengeType.HAVE_X_TOP_BOUNCES_SINGLE_RUN:
                    startValue = 0;
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.LastGameTopBounces; }, (int z) => { rcObjectMgr.playerSettings.LastGameTopBounces = z; });
                    incremental = false;
                    resettable = true;
                    break;
                case ChallengeType.COLLECT_X_GIANT_SNOWFLAKES_TOTAL:
                    if (isNew)
                    {
                        startValue = rcObjectMgr.playerSettings.TotalGoldenSnowflakeCollected;
                    }
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalGoldenSnowflakeCollected; }, (int z) => { rcObjectMgr.playerSettings.TotalGoldenSnowflakeCollected = z; });
                    incremental = true;
                    resettable = false;
                    break;
                case ChallengeType.COLLECT_X_GIANT_SNOWFLAKES_SINGLE_RUN:
                    startValue = 0;
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.LastGameGoldenSnowFlakes; }, (int z) => { rcObjectMgr.playerSettings.LastGameGoldenSnowFlakes = z; });
                    incremental = false;
                    resettable = true;
                    break;
                case ChallengeType.PERFORM_X_BARREL_ROLLS_TOTAL:
                    if (isNew)
                    {
                        startValue = rcObjectMgr.playerSettings.TotalBarrelRolls;
                    }
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalBarrelRolls; }, (int z) => { rcObjectMgr.playerSettings.TotalBarrelRolls = z; });
                    incremental = true;
                    resettable = false;
                    break;
                case ChallengeType.PERFORM_X_BARREL_ROLLS_SINGLE_RUN:
                    startValue = 0;
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.LastGameBarrelRolls; }, (int z) => { rcObjectMgr.playerSettings.LastGameBarrelRolls = z; });
                    incremental = false;
                    resettable = true;
                    break;
                case ChallengeType.JUMP_ABOVE_X_OBSTACLES_TOTAL:
                    if (isNew)
                    {
                        startValue = rcObjectMgr.playerSettings.TotalJumps;
                    }
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalJumps; }, (int z) => { rcObjectMgr.playerSettings.TotalJumps = z; });
                    incremental = true;
                    resettable = false;
                    break;
                case ChallengeType.JUMP_ABOVE_X_OBSTACLES_SINGLE_RUN:
                    startValue = 0;
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.LastGameJumps; }, (int z) => { rcObjectMgr.playerSettings.LastGameJumps = z; });
                    incremental = false;
                    resettable = true;
                    break;
                case ChallengeType.WIN_X_TAG_TRAILS:
                    if (isNew)
                    {
                        startValue = rcObjectMgr.playerSettings.TotalRaceWins;
                    }
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalRaceWins; }, (int z) => { rcObjectMgr.playerSettings.TotalRaceWins = z; });
                    incremental = true;
                    resettable = false;
                    break;
                case ChallengeType.WIN_X_CHECKPOINT_COURSES:
                    if (isNew)
                    {
                        startValue = rcObjectMgr.playerSettings.TotalCheckpointCourseWins;
                    }
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalCheckpointCourseWins; }, (int z) => { rcObjectMgr.playerSettings.TotalCheckpointCourseWins = z; });
                    incremental = true;
                    resettable = false;
                    break;
                case ChallengeType.WIN_X_PRESENT_PICKUPS:
                    if (isNew)
                    {
                        startValue = rcObjectMgr.playerSettings.TotalPresentPickupWins;
                    }
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalPresentPickupWins; }, (int z) => { rcObjectMgr.playerSettings.TotalPresentPickupWins = z; });
                    incremental = true;
                    resettable = false;
                    break;
                // The baseline is the last purchase cost rather than a running total, but the same
                // start-plus-target rule applies.
                case ChallengeType.PURCHASE_X_ITEM:
                    if (isNew)
                    {
                        startValue = rcObjectMgr.playerSettings.LastShopPurchaseCost;
                    }
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.LastShopPurchaseCost; }, (int z) => { rcObjectMgr.playerSettings.LastShopPurchaseCost = z; });
                    incremental = true;
                    resettable = false;
                    break;
                case ChallengeType.USE_X_TICKETS:
                    if (isNew)
                    {
                        startValue = rcObjectMgr.playerSettings.TotalTicketsUsed;
                    }
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalTicketsUsed; }, (int z) => { rcObjectMgr.playerSettings.TotalTicketsUsed = z; });
                    incremental = true;
                    resettable = false;
                    break;
                case ChallengeType.FLY_X_TIMES:
                    if (isNew)
                    {
                        startValue = rcObjectMgr.playerSettings.TotalGamesPlayed;
                    }
                    currentValue = new Ref<int>(() => { return rcObjectMgr.playerSettings.TotalGamesPlayed; }, (int z) => { rcObjectMgr.playerSettings.TotalGamesPlayed = z; });
                    incremental = true;
                    resettable = false;
                    break;
            }

            // currentValue stays null for types with no case, which leaves newChallenge null.
            if (currentValue != null)
            {
                // The end value is absolute on the counter's scale: a baseline of 40 jumps and a
                // target of 25 give 65.
                int endValue = startValue + challengeTarget;
                newChallenge = new rcReachTargetChallenge(type, length, challengeName, null, currentValue, startValue, endValue, incremental, resettable);
                newChallenge.iconType = details.iconType;
            }
        }
        return newChallenge;
    }

    /// <summary>
    /// Builds one challenge per slot. Saved entries are restored with isNew false so their
    /// baselines survive, and missing ones are created and appended to the saved list.
    /// currentChallenges is not cleared first, so each call appends numActiveChallenges more
    /// entries. With onScreen true, already completed saved challenges are kept instead of
    /// replaced.
    /// </summary>
    public void Init(bool onScreen = false)
    {
        challengeCompleted = new List<bool>();
        List<PlayerSettings.ChallengeInfo> challengesInfo = rcObjectMgr.playerSettings.CurrentChallenges;

        for (int i = 0; i < numActiveChallenges; i++)
        {
            //if this challenge exists already, load it
            if (i < challengesInfo.Count)
            {
                PlayerSettings.ChallengeInfo challengeInfo = challengesInfo[i];
                rcBaseChallenge challengeToAdd = CreateChallenge(challengeInfo.challengeType, challengeInfo.startValue, challengeInfo.challengeLength, false);

                // Replace challenges that are already completed
                while (challengeToAdd == null || (challengeToAdd.IsComplete(false) && !onScreen))
                {
                    challengeToAdd = CreateNewRandomChallenge((rcChallengeManager.ChallengeLength)i);
                }
                currentChallenges.Add(challengeToAdd);
            }
            else
            {
                // For slots 0 to 2, the random challenge is replaced by a fixed starter of the
                // matching length, built with isNew false and start 0. Its end value therefore
                // equals the target, measured on the whole lifetime counter. Slots past 2 keep the
                // random one.
                rcBaseChallenge newChallenge = CreateNewRandomChallenge((rcChallengeManager.ChallengeLength)i);
                switch (i)
                {
                    case 0:
                        newChallenge = CreateChallenge(ChallengeType.TRAVEL_TO_X_LOCATION, 0, ChallengeLength.SHORT, false);
                        break;
                    case 1:
                        newChallenge = CreateChallenge(ChallengeType.USE_X_TICKETS, 0, ChallengeLength.MEDIUM, false);
                        break;
                    case 2:
                        newChallenge = CreateChallenge(ChallengeType.JUMP_ABOVE_X_OBSTACLES_TOTAL, 0, ChallengeLength.LONG, false);
                        break;
                }
                currentChallenges.Add(newChallenge);
                // The new challenge's StartingValue is saved so a later Init restores it with the
                // same baseline.
                rcObjectMgr.playerSettings.CurrentChallenges.Add(new PlayerSettings.ChallengeInfo(newChallenge.ChallengeType, newChallenge.StartingValue, newChallenge.ChallengeLength, false));
            }
            // Every slot starts as not completed, whether restored or new.
            challengeCompleted.Add(false);
        }
        initialised = true;
    }

    /// <summary>
    /// Registers the singleton and refills LocationsList, whose indexes are the level numbers used
    /// by TotalLevelReached and GetAltText. CreateChallenge needs this list whenever alt text names
    /// a location.
    /// </summary>
    public void Awake()
    {
        s_Instance = this;

        LocationsList = new List<string>();
        LocationsList.Add("Hastings");
        LocationsList.Add("Home Counties");
        LocationsList.Add("London");
        LocationsList.Add("Wessex");
        LocationsList.Add("Midlands");
        LocationsList.Add("Blackpool");
        LocationsList.Add("Yorkshire");
        LocationsList.Add("Northumberland");
        LocationsList.Add("Newcastle");
        LocationsList.Add("Scottish Borders");
        LocationsList.Add("Edinburgh");
        LocationsList.Add("North Sea");
        LocationsList.Add("Artic Circle");
        LocationsList.Add("North Pole");
    }

    /// <summary>
    /// Marks every non-null slot active; UpdateChallenges marks a slot inactive once it completes.
    /// </summary>
    public void ActivateChallenges()
    {
        foreach (rcBaseChallenge currentChallenge in currentChallenges)
        {
            if (currentChallenge != null)
            {
                currentChallenge.IsActive = true;
            }
        }
    }

    /// <summary>
    /// A null slot counts as complete, and an index outside currentChallenges throws.
    /// </summary>
    public bool IsChallengeComplete(int index)
    {
        rcBaseChallenge currentChallenge = currentChallenges[index];
        if (currentChallenge != null)
        {
            return currentChallenge.IsComplete(false);
        }
        return true;
    }

    /// <summary>
    /// index is both the slot and the length. The live slot and the saved entry at that index are
    /// both replaced, so the saved list must already hold that many entries.
    /// </summary>
    public void AssignNewChallenge(int index)
    {
        rcBaseChallenge newChallenge = CreateNewRandomChallenge((rcChallengeManager.ChallengeLength)index);
        currentChallenges[index] = newChallenge;
        rcObjectMgr.playerSettings.CurrentChallenges[index] = GetInfoFromChallenge(newChallenge);
    }

    /// <summary>
    /// Calls GetRealProgress on each non-null slot; nothing is returned or stored here.
    /// </summary>
    public void GetChallengeProgress()
    {
        foreach (rcBaseChallenge currentChallenge in currentChallenges)
        {
            if (currentChallenge != null)
            {
                currentChallenge.GetRealProgress();
            }
        }
    }

    // Returns true if the conditions for that challenge have been met
    bool IsChallengeReady(ChallengeType cType)
    {
        // Unlock rule per type: most wait for a tutorial flag or for the player to have done the
        // action at least once. Types not listed fall to the default and are always ready.
        switch (cType)
        {
            case ChallengeType.TRAVEL_TO_X_LOCATION:
                // With 14 names this requires a level below 11, so even "third location" at level
                // plus 3 (at most 13) stays inside the list.
                return rcObjectMgr.playerSettings.TotalLevelReached < (LocationsList.Count - 3); //take off the extra locations at the end
            case ChallengeType.COLLECT_X_GIANT_SNOWFLAKES_TOTAL:
            case ChallengeType.COLLECT_X_GIANT_SNOWFLAKES_SINGLE_RUN:
                return rcObjectMgr.playerSettings.TotalGoldenSnowflakeCollected > 0;
            case ChallengeType.COLLECT_X_SNOWFLAKES_SNOWDOG_TOTAL:
            case ChallengeType.COLLECT_X_SNOWFLAKES_SNOWDOG_SINGLE_RUN:
                return rcObjectMgr.playerSettings.SnowdogTutorialCompleted;
            case ChallengeType.HAVE_X_SIDE_BOUNCES_TOTAL:
            case ChallengeType.HAVE_X_SIDE_BOUNCES_SINGLE_RUN:
                return rcObjectMgr.playerSettings.TotalSideBounces > 0;
            case ChallengeType.HAVE_X_TOP_BOUNCES_TOTAL:
            case ChallengeType.HAVE_X_TOP_BOUNCES_SINGLE_RUN:
                return rcObjectMgr.playerSettings.TotalTopBounces > 0;
            case ChallengeType.JUMP_ABOVE_X_OBSTACLES_TOTAL:
            case ChallengeType.JUMP_ABOVE_X_OBSTACLES_SINGLE_RUN:
                return rcObjectMgr.playerSettings.JumpTutorialCompleted;
            case ChallengeType.PERFORM_X_BARREL_ROLLS_TOTAL:
            case ChallengeType.PERFORM_X_BARREL_ROLLS_SINGLE_RUN:
                return rcObjectMgr.playerSettings.TotalBarrelRolls > 0;
            case ChallengeType.TRAVEL_X_DISTANCE_ON_MOTORBIKE_TOTAL:
            case ChallengeType.TRAVEL_X_DISTANCE_ON_MOTORBIKE_SINGLE_RUN:
                return rcObjectMgr.playerSettings.MotorbikeTutorialCompleted;
            case ChallengeType.USE_X_TICKETS:
                // Needs both ticket prompts to have been shown.
                return rcObjectMgr.playerSettings.ShownMapTicketBuyPrompt && rcObjectMgr.playerSettings.ShownMapTicketExplanation;
            case ChallengeType.WIN_X_CHECKPOINT_COURSES:
                return rcObjectMgr.playerSettings.CheckpointTutorialCompleted;
            case ChallengeType.WIN_X_PRESENT_PICKUPS:
                return rcObjectMgr.playerSettings.PresentsTutorialCompleted;
            case ChallengeType.WIN_X_TAG_TRAILS:
                return rcObjectMgr.playerSettings.RaceTutorialCompleted;
            default:
                return true;
        }
    }

    // The challenges that will be used (based on the challenges available)
    List<ChallengeDetails> GetChallengesReadyList()
    {
        // Keeps the order of challengeDetails and does not check enable; GetUnusedChallengeType
        // rejects disabled rows later.
        List<rcChallengeManager.ChallengeDetails> readyList = new List<ChallengeDetails>();
        for (int i = 0; i < challengeDetails.Count; i++)
        {
            if (IsChallengeReady(challengeDetails[i].challengeType))
            {
                readyList.Add(challengeDetails[i]);
            }
        }
        return readyList;
    }

    // If challenges types are the same, but different lengths, they count the same
    public bool IsSameType(ChallengeType type1, ChallengeType type2)
    {
        // if ==, then the same thing
        if (type1 == type2)
        {
            return true;
        }

        // Adjacent values count as the same kind: 1010 and 1011 match, as do 1040 and 1041, while
        // 1011 and 1030 differ by 19 and do not.
        if (Mathf.Abs((int)type1 - (int)type2) <= 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks a random ready row and walks forward, wrapping to 0, until it finds an enabled type
    /// that matches no type in play. The only exit is the return, so at least one qualifying row
    /// must exist, and an empty ready list throws on the first index.
    /// </summary>
    public ChallengeType GetUnusedChallengeType()
    {
        List<ChallengeDetails> readyList = GetChallengesReadyList();

        // The int overload of Random.Range excludes its upper bound, so every row index can be the
        // starting point.
        int startIndex = UnityEngine.Random.Range(0, readyList.Count);
        ChallengeDetails currentDetails = readyList[startIndex];
        List<PlayerSettings.ChallengeInfo> currentList = rcObjectMgr.playerSettings.CurrentChallenges;
        while (true)
        {
            bool isOkay = true;

            foreach (PlayerSettings.ChallengeInfo activeChallenge in currentList)
            {
                rcBaseChallenge currentChallenge = null;
                // The saved entry's length selects the live slot to compare against; when that
                // slot does not exist yet or is null, the saved type is compared instead.
                if ((int)activeChallenge.challengeLength < currentChallenges.Count)
                {
                    currentChallenge = currentChallenges[(int)activeChallenge.challengeLength];
                }
                if (currentChallenge == null)
                {
                    if (IsSameType(currentDetails.challengeType, activeChallenge.challengeType) || !currentDetails.enable)
                    {
                        isOkay = false;
                        break;
                    }
                    continue;
                }

                // When a live slot exists, its current challenge type is what gets compared, not
                // the type in the saved entry.
                if ((currentChallenge != null && IsSameType(currentDetails.challengeType, currentChallenge.ChallengeType)) || !currentDetails.enable)
                {
                    isOkay = false;
                    break;
                }
            }

            if (isOkay)
            {
                return currentDetails.challengeType;
            }
            startIndex++;
            if (startIndex >= readyList.Count)
            {
                startIndex = 0;
            }
            currentDetails = readyList[startIndex];
        }
    }

    /// <summary>
    /// Always passes isNew true; every counter case overwrites the 0 start, using either the
    /// current counter or 0 for single-run types.
    /// </summary>
    rcBaseChallenge CreateNewRandomChallenge(ChallengeLength newLength)
    {
        //get a challenge type that doesn't already exist
        ChallengeType cType = GetUnusedChallengeType();

        return CreateChallenge(cType, 0, newLength, true);
    }

    /// <summary>
    /// Clears the completion flag for that length when one exists, then rebuilds with isNew true,
    /// so lifetime types take a fresh baseline from the current counter instead of the saved
    /// startValue.
    /// </summary>
    rcBaseChallenge GetNewChallenFromInfo(PlayerSettings.ChallengeInfo challengeInfo)
    {
        if (challengeCompleted.Count > (int)challengeInfo.challengeLength)
        {
            challengeCompleted[(int)challengeInfo.challengeLength] = false;
        }
        
        return CreateChallenge(challengeInfo.challengeType, challengeInfo.startValue, challengeInfo.challengeLength, true);
    }

    /// <summary>
    /// Draws a random type and records it with start value -1 and not completed; the built
    /// challenge itself is not kept.
    /// </summary>
    PlayerSettings.ChallengeInfo CreateNewRandomChallengeInfo(ChallengeLength newLength)
    {
        rcBaseChallenge newChallenge = CreateNewRandomChallenge(newLength);
        return new PlayerSettings.ChallengeInfo(newChallenge.ChallengeType, -1, newLength, false);
    }

    /// <summary>
    /// length doubles as the saved-list index, and out-of-range values change nothing. Only the
    /// saved entry changes; currentChallenges is left as it is.
    /// </summary>
    public void ReplaceChallengeInfo(int length)
    {
        if (length >= 0 && length < rcObjectMgr.playerSettings.CurrentChallenges.Count)
        {
            rcObjectMgr.playerSettings.CurrentChallenges[length] = CreateNewRandomChallengeInfo((rcChallengeManager.ChallengeLength)length);
        }
    }

    /// <summary>
    /// Snapshot used for saving: type, baseline, length and whether the challenge is complete right
    /// now.
    /// </summary>
    public PlayerSettings.ChallengeInfo GetInfoFromChallenge(rcBaseChallenge challenge)
    {
        return new PlayerSettings.ChallengeInfo(challenge.ChallengeType, challenge.StartingValue, challenge.ChallengeLength, challenge.IsComplete(false));
    }

    /// <summary>
    /// For each slot, updates the challenge and compares the result against the flag read before
    /// the update, so a completion is acted on only in the pass where it first appears. Requires
    /// Init, since the flag list is created there and indexed by length.
    /// </summary>
    public void UpdateChallenges()
    {
        foreach (rcBaseChallenge currentChallenge in currentChallenges)
        {
            // Every slot must be non-null here, unlike in ActivateChallenges and
            // GetChallengeProgress.
            int index = (int)currentChallenge.ChallengeLength;
            bool wasChallengeCompleted = challengeCompleted[index];

            currentChallenge.Update();

            if (!wasChallengeCompleted && currentChallenge.IsComplete(false))
            {
                rcObjectMgr.playerSettings.TotalCompletedChallenges++;

                challengeCompleted[(int)currentChallenge.ChallengeLength] = true;

                // This is the same object as the slot, not a copy, so the slot's own Title becomes
                // the completion heading and its old title moves to Description.
                rcBaseChallenge notificationChallenge = currentChallenge;
                notificationChallenge.Description = notificationChallenge.Title;
                // The heading text is fetched from the string table by key.
                string challengeComplete = String.Format(rcStringMgr.GetString("FE_TITLE_02"));
                notificationChallenge.Title = challengeComplete;

                rcNotificationDisplay.PushNotification(new rcChallengeNotification(notificationChallenge, "ID_Event_SFX_Success_Medium_1"), rcNotificationDisplay.NotificationBehaviour.None);

                // Give a reward
                RunningGameMainController gameController = RunningGameMainController.GetInstance();
                // The reward is looked up by length index through the running game's manager
                // (index 2 gives longReward) and added straight to TotalSnowflakeCount.
                int reward = (gameController.ChallengeManager.GetReward(index));
                gameController.ShowFlakeCountTillStop();
                rcObjectMgr.playerSettings.TotalSnowflakeCount += reward;

                //No longer active
                currentChallenge.IsActive = false;
            }
        }
    }
}
