/*
 * Drives the player snowman every frame and manages which costume pieces it wears. Awake publishes
 * a static instance and hides the bike and impact template. Start then builds per-slot
 * dictionaries from the inspector lists, hides every costume object, looks up the camera, dragger,
 * auto-roller, HUD and main controllers, and applies the costume saved in playerSettings. Update
 * dispatches on the movement mode: flying advances the spline, accumulates distance and runs the
 * camera and dragger; crashed and respawning pin the spline position to timeMWhileRespawning. A
 * crash runs Crashed, then PreRespawn, then Respawn, and coroutines back the snowman along the
 * spline in the meantime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;


public class rcSnowmanController : MonoBehaviour
{
    /// <summary>
    /// Values are cast to and from the int in playerSettings.CustomSnowmanFaceItem.
    /// FACE_ORANGE_NOSE (0) is the face ResetCostumeSnowman selects.
    /// </summary>
    public enum FaceItem
    {
        FACE_ORANGE_NOSE = 0,
        FACE_CARROT_NOSE = 1002,
        FACE_CARROT_NOSE_AND_GLASSES = 1003,
        FACE_ORANGE_NOSE_AND_GLASSES = 1004,
        FACE_ORANGE_NOSE_AND_LIPS = 1005,
        FACE_CARROT_NOSE_AND_LIPS = 1006,
        FACE_LEMON_NOSE = 1007,
        FACE_LIME_NOSE = 1008,
        FACE_PENCIL_NOSE = 1009,
    }

    //MUST NEVER CHANGE
    public enum HeadItem
    {
        /// <summary>
        /// These values are saved as ints in playerSettings.CustomSnowmanHat and cast back, so
        /// renumbering a member changes which hat saved data refers to. HAT_NONE (0) is what
        /// ResetCostumeSnowman selects.
        /// </summary>
        HAT_NONE = 0,
        HAT_WOOLLY = 1004,
        HAT_BOBBLE = 1003,
        HAT_PARTY = 1005,
        HAT_BASEBALL = 1006,
        HAT_CHECKED = 1002,
        HAT_CONE = 1007,
        WIG_CURLY = 1008,
        WIG_STRAIGHT = 1009,
        WIG_BOB = 1010,
        HAT_BOWLER = 1011,
        HAT_TOP = 1012,
        HAT_PEAKED = 1013,
        HAT_APLINE = 1001,
        HAT_VENDOR = 1014,
        HAT_BOBBLE_BLUE = 1015,
        HAT_BOBBLE_GREEN = 1016,
        HAT_BOBBLE_RED = 1017,
        HAT_BOBBLE_YELLOW = 1018,
        HAT_PARTY_BLUE = 1019,
        HAT_PARTY_GREEN = 1020,
        HAT_PARTY_PINK = 1021,
        HAT_PARTY_YELLOW = 1022,
        HAT_BASEBALL_GREEN = 1023,
        HAT_BASEBALL_RED = 1024,
        HAT_CONE_PURPLE = 1025,
        HAT_CONE_RED = 1026,
        HAT_CHEF = 1027,
        HAT_STRAW = 1028,
        HAT_COWBOY = 1029,
        HAT_SANTA = 1030,
        HAT_BERET = 1031,
        HAT_FEZ = 1032,
        HAT_FUR = 1033,
        HAT_SCOTS = 1034,
        HAT_COOLIE = 1035,
        HAT_PILOTS = 1036,
        HAT_CALYPSO = 1037,
        HAT_WOOLY_BROWN = 1038,
        HAT_WOOLY_RED = 1039,
        HAT_WOOLY_GREEN = 1040,
        HAT_WOOLY_BLUE = 1041,
        HAT_CHECKED_RED = 1042,
        HAT_CHECKED_BLUE = 1043,
    }

    /// <summary>
    /// Round-trips through the int playerSettings.CustomSnowmanNeckItem. A saved number with no
    /// entry in neckObjects makes ChangeNeckItem return early and leaves the slot unchanged.
    /// </summary>
    public enum NeckItem
    {
        NECK_NONE = 0,
        NECK_STRAIGHT_SCARF = 1001,
        NECK_TASSEL_SCARF = 1003,
        NECK_BOW_TIE_PINK = 1004,
        NECK_BOW_TIE_GREEN = 1005,
        NECK_BOW_TIE_PURPLE = 1006,
        NECK_TIE_PINK = 1007,
        NECK_TIE_GREEN = 1008,
        NECK_TIE_PURPLE = 1009,
        NECK_BANDANNA_BLUE = 1010,
        NECK_BANDANNA_ORANGE = 1011,
        NECK_BANDANNA_RED = 1012,
        NECK_NECKERCHIEF_BLUE = 1013,
        NECK_NECKERCHIEF_RED = 1014,
        NECK_NECKERCHIEF_YELLOW = 1015,
        NECK_STRAIGHT_WHITE_RED_SCARF = 1016,
        NECK_STRAIGHT_YELLOW_GREEN_SCARF = 1017,
        NECK_STRAIGHT_BLUE_GREEN_SCARF = 1018,
        NECK_STRAIGHT_BLUE_PINK_SCARF = 1019,
        NECK_TASSEL_WHITE_SCARF = 1020,
        NECK_TASSEL_BROWN_SCARF = 1021,
        NECK_TASSEL_RED_SCARF = 1022,
        NECK_TASSEL_BLUE_PURPLE_SCARF = 1023,
    }

    /// <summary>
    /// CHEST_COCONUTS is also checked by UpdateFlying to set the Yorkshire flag in playerSettings.
    /// </summary>
    public enum ChestItem
    {
        CHEST_NONE = 0,
        CHEST_COCONUTS = 1001,
        CHEST_2_BUTTONS = 1002,
        CHEST_3_BUTTONS = 1003,
        CHEST_4_BUTTONS = 1004,
    }

    /// <summary>
    /// WAIST_KILT is also checked by UpdateFlying to set the Edinburgh flag in playerSettings.
    /// </summary>
    public enum WaistItem
    {
        WAIST_NONE = 0,
        WAIST_PLAIN_SKIRT = 1003,
        WAIST_TASSEL_SKIRT = 1004,
        WAIST_FRILLY_SKIRT = 1001,
        WAIST_KILT = 1002,
        WAIST_PLAIN_GREEN_SKIRT = 1005,
        WAIST_PLAIN_BLUE_SKIRT = 1006
    }

    /// <summary>
    /// Awake hides the bike. Each flying frame both models are reset to zero local position and
    /// then offset by splineDisplacement.
    /// </summary>
    public GameObject snowmanModel;
    public GameObject bikeModel;

    public Collider[] snowmanTapColliders;
    public Collider[] snowmanRunColliders;

    // Bike specific
    public ParticleSystem[] bikeSnowtrail;
    public ParticleSystem[] bikeSputter;

    // Instance
    static rcSnowmanController s_Instance;

    // For shops we want to disable a few things
    public bool DisableEverythingForShops;

    /// <summary>
    /// Template for the crash effect: hidden in Awake, cloned at impactPosition by
    /// impactEffectCoroutine on each crash that has it assigned.
    /// </summary>
    public GameObject impactEffect;
    public Transform impactPosition;

    /// <summary>
    /// Each Preview and Change method sets these first, before it overwrites the saved setting.
    /// They keep the last equipped item that the Bought tables in playerSettings mark as owned.
    /// </summary>
    public HeadItem beforePreviewHeadwear;
    public FaceItem beforePreviewFacewear;
    public NeckItem beforePreviewNeckwear;
    public ChestItem beforePreviewChestwear;
    public WaistItem beforePrevieWaistwear;

    /// <summary>
    /// The entry shown in each slot. The Preview and Change methods deactivate it before they swap
    /// in and activate the new entry. It stays null until the first successful selection.
    /// </summary>
    private CostumeInfoHeadItem currentHeadCostumeInfo;
    private CostumeInfoFaceItem currentFaceCostumeInfo;
    private CostumeInfoNeckItem currentNeckCostumeInfo;
    private CostumeInfoChestItem currentChestCostumeInfo;
    private CostumeInfoWaistItem currentWaistCostumeInfo;

    /// <summary>
    /// Filled in Start from the matching inspector list, keyed by each entry's type field.
    /// Dictionary.Add throws if two list entries share a type.
    /// </summary>
    private Dictionary<HeadItem, rcSnowmanController.CostumeInfoHeadItem> headObjects = new Dictionary<HeadItem, rcSnowmanController.CostumeInfoHeadItem>();
    private Dictionary<FaceItem, rcSnowmanController.CostumeInfoFaceItem> faceObjects = new Dictionary<FaceItem, rcSnowmanController.CostumeInfoFaceItem>();
    private Dictionary<NeckItem, rcSnowmanController.CostumeInfoNeckItem> neckObjects = new Dictionary<NeckItem, rcSnowmanController.CostumeInfoNeckItem>();
    private Dictionary<ChestItem, rcSnowmanController.CostumeInfoChestItem> chestObjects = new Dictionary<ChestItem, rcSnowmanController.CostumeInfoChestItem>();
    private Dictionary<WaistItem, rcSnowmanController.CostumeInfoWaistItem> waistObjects = new Dictionary<WaistItem, rcSnowmanController.CostumeInfoWaistItem>();

    public ParticleSystem[] speedTrail;

    /// <summary>
    /// Inspector-edited lists that Start copies into the dictionaries above. Each enum value that a
    /// caller may select needs one entry.
    /// </summary>
    public List<CostumeInfoHeadItem> headObjectInfo;
    public List<CostumeInfoFaceItem> faceObjectInfo;
    public List<CostumeInfoNeckItem> neckObjectInfo;
    public List<CostumeInfoChestItem> chestObjectInfo;
    public List<CostumeInfoWaistItem> waistObjectInfo;

    /// <summary>
    /// Serializable so Unity can edit entries inside the lists. costumeObject is the snowman piece,
    /// bikeCostumeObject the bike piece, and the objects in additional are toggled along with them.
    /// </summary>
    [Serializable]
    public abstract class CostumeInfo
    {
        public GameObject costumeObject;
        public GameObject bikeCostumeObject;
        public GameObject[] additional;
        /// <summary>
        /// Each subclass returns its enum type and its type field as an int.
        /// </summary>
        public abstract System.Type GetItemType();
        public abstract int GetTypeInt();

        /// <summary>
        /// Only the two main objects are null-checked. The loop expects the additional array and
        /// each of its entries to be set.
        /// </summary>
        public void SetCostumeItemActive(bool active)
        {
            if (costumeObject != null)
            {
                costumeObject.SetActive(active);
            }

            if (bikeCostumeObject != null)
            {
                bikeCostumeObject.SetActive(active);
            }

            for (int i = 0; i < additional.Length; i++)
            {
                additional[i].SetActive(active);
            }
        }
    }

    [Serializable]
    public class CostumeInfoHeadItem : CostumeInfo
    {
        public HeadItem type;

        public override System.Type GetItemType()
        {
            return typeof(HeadItem);
        }

        public override int GetTypeInt()
        {
            return ((int)type);
        }
    }

    [Serializable]
    public class CostumeInfoFaceItem : CostumeInfo
    {
        public FaceItem type;

        public override System.Type GetItemType()
        {
            return typeof(FaceItem);
        }

        public override int GetTypeInt()
        {
            return ((int)type);
        }
    }

    [Serializable]
    public class CostumeInfoNeckItem : CostumeInfo
    {
        public NeckItem type;

        public override System.Type GetItemType()
        {
            return typeof(NeckItem);
        }

        public override int GetTypeInt()
        {
            return ((int)type);
        }
    }

    [Serializable]
    public class CostumeInfoChestItem : CostumeInfo
    {
        public ChestItem type;

        public override System.Type GetItemType()
        {
            return typeof(ChestItem);
        }

        public override int GetTypeInt()
        {
            return ((int)type);
        }
    }

    [Serializable]
    public class CostumeInfoWaistItem : CostumeInfo
    {
        public WaistItem type;

        public override System.Type GetItemType()
        {
            return typeof(WaistItem);
        }

        public override int GetTypeInt()
        {
            return ((int)type);
        }
    }

    /// <summary>
    /// Returns the object whose Awake ran most recently. It is null before any Awake runs or after
    /// ClearInstance.
    /// </summary>
    public static rcSnowmanController GetInstance()
    {
        return s_Instance;
    }

	public static void ClearInstance()
	{
		s_Instance = null;
	}

    // Movement mode, must only be modified by ChangeMode call
    public enum SnowmanMovementMode
    {
        flying,
        /// <summary>
        /// Entering this mode stamps timeCrashed, which UpdateCrashed uses for its 0.4 second
        /// delay.
        /// </summary>
        crashed,
        respawning,
    };

    /// <summary>
    /// Assigned in Start from the camera object. It stays null if no camera controller existed
    /// then.
    /// </summary>
    public rcSplineFollower SplineFollower
    {
        get { return this.splineFollower; }
    }

    /// <summary>
    /// One-shot flag: UpdateSkyDomeRotation consumes it on the next flying frame and clears it.
    /// </summary>
    public bool JumpSkydomeToMatchPlayer
    {
        get;
        set;
    }

    /// <summary>
    /// Setting 0 also resets distanceLastCrash to 0. So, for example, with distanceThisGame 500 the
    /// next flying frame computes a streak of about 500 and restores the record from that.
    /// </summary>
    public float DistanceWithoutCrashThisGame
    {
        get
        {
            return distanceWithoutCrashThisGame;
        }

        set
        {
            if (value == 0.0f) {
                distanceLastCrash = value;
            }
            distanceWithoutCrashThisGame = value;
        }
    }

    /// <summary>
    /// Read-only from outside. Only ChangeMode writes internalMode.
    /// </summary>
    public SnowmanMovementMode MovementMode
    {
        get { return internalMode; }
    }

    rcSplineFollower splineFollower;
    /// <summary>
    /// Applied to this transform's local position and added to both models' positions each flying
    /// frame.
    /// </summary>
    public Vector3 splineDisplacement = Vector3.zero;

    // The distance we've traveled this game
    public float distanceThisGame;
    /// <summary>
    /// Grows on every forward flying frame outside the FrontEnd level, even when distanceThisGame
    /// does not, for example before the tutorial is done.
    /// </summary>
    public float unrecordedDistanceThisGame;

    /// <summary>
    /// Converted per frame with rcMath.mToMiles and copied into playerSettings.DistanceThisGame.
    /// </summary>
    public float distanceMilesThisGame;
    /// <summary>
    /// Counts forward spline distance only while dragger.motorbikeTime is positive.
    /// </summary>
    public float distanceOnMotorbikeThisGame;

    // Did the player crash in the Borders level yet?
    public bool crashedInScottishBorders;
    /// <summary>
    /// Incremented only by Respawn.
    /// </summary>
    public int numberOfRespawnThisGame = 0; // Number of respawn that you use as well

    /// <summary>
    /// Best crash-free stretch seen this game. UpdateFlying only ever raises it; the property
    /// setter can lower it.
    /// </summary>
    float distanceWithoutCrashThisGame;
    /// <summary>
    /// Value of distanceThisGame when the player was last in a crash. Streaks are measured from
    /// here.
    /// </summary>
    float distanceLastCrash;
    /// <summary>
    /// Spline position at the end of the previous flying frame. Per-frame distance is timeM minus
    /// this.
    /// </summary>
    float timeMLastCall;

    // Movement mode information
    SnowmanMovementMode internalMode;

    // Reference to the sub-controllers
    rcCameraController cameraController;
    rcPlayerDragger dragger;
    rcAutoRoll autoRoller;
    rcHUDController hudController;

    RunningGameMainController mainController;
    /// <summary>
    /// Spline speed to restore on Respawn. Start records it, and PreRespawn overwrites it just
    /// before zeroing the speed.
    /// </summary>
    float startSpeed;

    /// <summary>
    /// Spline position held while crashed or respawning. Crashed and PreRespawn seed it, and the
    /// coroutines move it backwards.
    /// </summary>
    float timeMWhileRespawning;
    Vector3 crashToRespawnPosition;
    /// <summary>
    /// Time.time when the crashed mode was entered.
    /// </summary>
    float timeCrashed;

    /// <summary>
    /// Publishes the instance in Awake, which runs before other objects' Start, so their Start can
    /// already use GetInstance.
    /// </summary>
    void Awake()
    {
        // Store a static pointer to this so we can easily get to it
        s_Instance = this;
        if (impactEffect != null)
        {
            impactEffect.SetActive(false);
        }
        if (bikeModel != null)
        {
            bikeModel.SetActive(false);
        }
    }

    /// <summary>
    /// Order matters: the dictionaries must be built before the Change calls near the end, because
    /// those calls look items up in them and skip unknown ones.
    /// </summary>
    void Start()
    {
        // Grab the spline follower off the camera object
        rcCameraController camera = rcCameraController.GetInstance();
        if (camera != null)
        {
            splineFollower = camera.GetComponent<rcSplineFollower>();
        }

        // Throws on a duplicate type in the list, which would abort the rest of Start.
        foreach (CostumeInfoHeadItem item in headObjectInfo)
        {
            headObjects.Add(item.type, item);
        }

        // Hides every entry that has a snowman object. An entry with only a bike or additional
        // objects is left as it is here.
        foreach (CostumeInfoHeadItem item in headObjects.Values)
        {
            if (item != null && item.costumeObject != null)
            {
                item.SetCostumeItemActive(false);
            }
        }

        foreach (CostumeInfoFaceItem item in faceObjectInfo)
        {
            faceObjects.Add(item.type, item);
        }

        foreach (CostumeInfoFaceItem item in faceObjects.Values)
        {
            if (item != null && item.costumeObject != null)
            {
                item.SetCostumeItemActive(false);
            }
        }

        foreach (CostumeInfoNeckItem item in neckObjectInfo)
        {
            neckObjects.Add(item.type, item);
        }

        foreach (CostumeInfoNeckItem item in neckObjects.Values)
        {
            if (item != null && item.costumeObject != null)
            {
                item.SetCostumeItemActive(false);
            }
        }

        foreach (CostumeInfoChestItem item in chestObjectInfo)
        {
            chestObjects.Add(item.type, item);
        }

        foreach (CostumeInfoChestItem item in chestObjects.Values)
        {
            if (item != null && item.costumeObject != null)
            {
                item.SetCostumeItemActive(false);
            }

        }

        foreach (CostumeInfoWaistItem item in waistObjectInfo)
        {
            waistObjects.Add(item.type, item);
        }

        foreach (CostumeInfoWaistItem item in waistObjects.Values)
        {
            if (item != null && item.costumeObject != null)
            {
                item.SetCostumeItemActive(false);
            }
        }
        // Set up the references to the camera controllers
        cameraController = rcCameraController.GetInstance();
        // The dragger and auto-roller are children of the camera object, so they are only fetched
        // when a camera controller exists.
        if (cameraController != null)
        {
            dragger = rcCameraController.GetInstance().GetComponentInChildren<rcPlayerDragger>();
            autoRoller = rcCameraController.GetInstance().GetComponentInChildren<rcAutoRoll>();    
            mainController = RunningGameMainController.GetInstance();
        }

        hudController = rcHUDController.GetInstance();
        if (hudController != null)
        {
            hudController.respawnDisplay.gameObject.SetActive(false);
        }

        // Shop mode skips reading the spline speed. Update also returns early in that mode.
        if (!DisableEverythingForShops) {
            startSpeed = splineFollower.speedM;
        }
        internalMode = SnowmanMovementMode.flying;

        // Reapplies the saved costume. An id with no dictionary entry leaves that slot with
        // nothing shown.
        ChangeHeadItem((HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat);
        ChangeFaceItem((FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem);
        ChangeNeckItem((NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem);
        ChangeChestItem((ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem);
        ChangeWaistItem((WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem);

        // Every rcSpline found under this object's parent, including ones on sibling objects,
        // becomes a child of this transform and then moves with it.
        rcSpline[] splines = transform.parent.GetComponentsInChildren<rcSpline>();
        foreach (rcSpline spline in splines)
        {
            spline.transform.parent = transform;
        }
    }

    /// <summary>
    /// Because the Change methods write playerSettings, this also replaces the saved costume with
    /// the defaults.
    /// </summary>
    public void ResetCostumeSnowman()
    {
        ChangeHeadItem(HeadItem.HAT_NONE);
        ChangeFaceItem(FaceItem.FACE_ORANGE_NOSE);
        ChangeNeckItem(NeckItem.NECK_NONE);
        ChangeChestItem(ChestItem.CHEST_NONE);
        ChangeWaistItem(WaistItem.WAIST_NONE);
    }

    /// <summary>
    /// Reapplies whatever ids are currently saved in playerSettings, for example after a preview
    /// changed the visible pieces.
    /// </summary>
    public void ReloadCostumeSnowman()
    {
        ChangeHeadItem((HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat);
        ChangeFaceItem((FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem);
        ChangeNeckItem((NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem);
        ChangeChestItem((ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem);
        ChangeWaistItem((WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem);
    }

    /// <summary>
    /// Unlike ChangeHeadItem there is no ContainsKey guard: an item missing from headObjects makes
    /// the indexer throw KeyNotFoundException. The previewed hat is also written to playerSettings,
    /// so it becomes the saved hat.
    /// </summary>
    public void PreviewItem(HeadItem previewHeadwear)
    {
        if (rcObjectMgr.playerSettings.BoughtHeadItems[(HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat])
        {
            beforePreviewHeadwear = (HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat;
        }

        rcLogger.Log("Changing headwear to " + previewHeadwear, rcLogger.LogFilters.all);
        rcLogger.Log("head size: " + headObjects.Count, this, rcLogger.LogFilters.all);
        if (currentHeadCostumeInfo != null && currentHeadCostumeInfo.costumeObject != null)
        {
            currentHeadCostumeInfo.SetCostumeItemActive(false);
        }
        
        // Throws if previewHeadwear has no entry in headObjectInfo.
        currentHeadCostumeInfo = headObjects[previewHeadwear];

        if (currentHeadCostumeInfo != null && currentHeadCostumeInfo.costumeObject != null)
        {
            currentHeadCostumeInfo.SetCostumeItemActive(true);
        }

        rcObjectMgr.playerSettings.CustomSnowmanHat = (int)previewHeadwear;
    }

    /// <summary>
    /// Same flow as the head preview: record the last owned face, swap the visible piece, then save
    /// the previewed id.
    /// </summary>
    public void PreviewItem(FaceItem previewFacewear)
    {
        if (rcObjectMgr.playerSettings.BoughtFaceItems[(FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem])
        {
            beforePreviewFacewear = (FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem;
        }

        rcLogger.Log("Changing facewear to " + previewFacewear, rcLogger.LogFilters.all);
        rcLogger.Log("face size: " + faceObjects.Count, this, rcLogger.LogFilters.all);

        if (currentFaceCostumeInfo != null && currentFaceCostumeInfo.costumeObject != null)
        {
            currentFaceCostumeInfo.SetCostumeItemActive(false);
        }

        currentFaceCostumeInfo = faceObjects[previewFacewear];

        if (currentFaceCostumeInfo != null && currentFaceCostumeInfo.costumeObject != null)
        {
            currentFaceCostumeInfo.SetCostumeItemActive(true);
        }

        rcObjectMgr.playerSettings.CustomSnowmanFaceItem = (int)previewFacewear;
    }

    /// <summary>
    /// Same flow for the neck slot. The indexer throws for an item with no entry.
    /// </summary>
    public void PreviewItem(NeckItem previewNeckwear)
    {
        if (rcObjectMgr.playerSettings.BoughtNeckItems[(NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem])
        {
            beforePreviewNeckwear = (NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem;
        }

        rcLogger.Log("Changing neckwear to " + previewNeckwear, rcLogger.LogFilters.all);
        if (currentNeckCostumeInfo != null && currentNeckCostumeInfo.costumeObject != null)
        {
            currentNeckCostumeInfo.SetCostumeItemActive(false);
        }

        currentNeckCostumeInfo = neckObjects[previewNeckwear];

        if (currentNeckCostumeInfo != null && currentNeckCostumeInfo.costumeObject != null)
        {
            currentNeckCostumeInfo.SetCostumeItemActive(true);
        }

        rcObjectMgr.playerSettings.CustomSnowmanNeckItem = (int)previewNeckwear;
    }

    /// <summary>
    /// Here the hide and show steps check only the entry, not costumeObject, so an entry with only
    /// bike or additional objects is still toggled.
    /// </summary>
    public void PreviewItem(ChestItem previewChestwear)
    {
        if (rcObjectMgr.playerSettings.BoughtChestItems[(ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem])
        {
            beforePreviewChestwear = (ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem;
        }

        rcLogger.Log("Changing chestwear to " + previewChestwear, rcLogger.LogFilters.all);
        if (currentChestCostumeInfo != null)
        {
            currentChestCostumeInfo.SetCostumeItemActive(false);
        }

        currentChestCostumeInfo = chestObjects[previewChestwear];

        if (currentChestCostumeInfo != null)
        {
            currentChestCostumeInfo.SetCostumeItemActive(true);
        }

        rcObjectMgr.playerSettings.CustomSnowmanChestItem = (int)previewChestwear;
    }

    /// <summary>
    /// Same flow for the waist slot. The field written is beforePrevieWaistwear.
    /// </summary>
    public void PreviewItem(WaistItem previewWaistItem)
    {
        if (rcObjectMgr.playerSettings.BoughtWaistItems[(WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem])
        {
            beforePrevieWaistwear = (WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem;
        }

        rcLogger.Log("Changing waist wear to " + previewWaistItem, rcLogger.LogFilters.all);
        if (currentWaistCostumeInfo != null && currentWaistCostumeInfo.costumeObject != null)
        {
            currentWaistCostumeInfo.SetCostumeItemActive(false);
        }

        currentWaistCostumeInfo = waistObjects[previewWaistItem];

        if (currentWaistCostumeInfo != null && currentWaistCostumeInfo.costumeObject != null)
        {
            currentWaistCostumeInfo.SetCostumeItemActive(true);
        }

        rcObjectMgr.playerSettings.CustomSnowmanWaistItem = (int)previewWaistItem;
    }

    /// <summary>
    /// Like PreviewItem, but after recording beforePreviewHeadwear it returns early for an unknown
    /// item. The visible hat and the saved id then stay unchanged.
    /// </summary>
    public void ChangeHeadItem(HeadItem newHeadwear)
    {
        if (rcObjectMgr.playerSettings.BoughtHeadItems[(HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat])
        {
            beforePreviewHeadwear = (HeadItem)rcObjectMgr.playerSettings.CustomSnowmanHat;
        }

        // Everything from here on runs only for items present in headObjects.
        if (!headObjects.ContainsKey(newHeadwear)) return;

        rcLogger.Log("Changing headwear to " + newHeadwear, rcLogger.LogFilters.all);
        if (currentHeadCostumeInfo != null && currentHeadCostumeInfo.costumeObject != null)
        {
            currentHeadCostumeInfo.SetCostumeItemActive(false);
        }

        currentHeadCostumeInfo = headObjects[newHeadwear];

        if (currentHeadCostumeInfo != null && currentHeadCostumeInfo.costumeObject != null)
        {
            currentHeadCostumeInfo.SetCostumeItemActive(true);
        }

        rcObjectMgr.playerSettings.CustomSnowmanHat = (int)newHeadwear;
    }

    /// <summary>
    /// Same guarded swap-and-save flow as ChangeHeadItem, for the face slot.
    /// </summary>
    public void ChangeFaceItem(FaceItem newFaceItem)
    {
        if (rcObjectMgr.playerSettings.BoughtFaceItems[(FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem])
        {
            beforePreviewFacewear = (FaceItem)rcObjectMgr.playerSettings.CustomSnowmanFaceItem;
        }

        if (!faceObjects.ContainsKey(newFaceItem)) return;

        rcLogger.Log("Changing faceitem to " + newFaceItem, rcLogger.LogFilters.all);
        if (currentFaceCostumeInfo != null && currentFaceCostumeInfo.costumeObject != null)
        {
            currentFaceCostumeInfo.SetCostumeItemActive(false);
        }

        currentFaceCostumeInfo = faceObjects[newFaceItem];

        if (currentFaceCostumeInfo != null && currentFaceCostumeInfo.costumeObject != null)
        {
            currentFaceCostumeInfo.SetCostumeItemActive(true);
        }

        rcObjectMgr.playerSettings.CustomSnowmanFaceItem = (int)newFaceItem;
    }

    /// <summary>
    /// Same guarded swap-and-save flow, for the neck slot.
    /// </summary>
    public void ChangeNeckItem(NeckItem newNeckItem)
    {
        if (rcObjectMgr.playerSettings.BoughtNeckItems[(NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem])
        {
            beforePreviewNeckwear = (NeckItem)rcObjectMgr.playerSettings.CustomSnowmanNeckItem;
        }

        if (!neckObjects.ContainsKey(newNeckItem)) return;

        rcLogger.Log("Changing Neckitem to " + newNeckItem, rcLogger.LogFilters.all);
        if (currentNeckCostumeInfo != null && currentNeckCostumeInfo.costumeObject != null)
        {
            currentNeckCostumeInfo.SetCostumeItemActive(false);
        }

        currentNeckCostumeInfo = neckObjects[newNeckItem];

        if (currentNeckCostumeInfo != null && currentNeckCostumeInfo.costumeObject != null)
        {
            currentNeckCostumeInfo.SetCostumeItemActive(true);
        }

        rcObjectMgr.playerSettings.CustomSnowmanNeckItem = (int)newNeckItem;
    }

    /// <summary>
    /// The early return guards the indexer. The hide and show steps below need only a non-null
    /// entry.
    /// </summary>
    public void ChangeChestItem(ChestItem newChestItem)
    {
        if (rcObjectMgr.playerSettings.BoughtChestItems[(ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem])
        {
            beforePreviewChestwear = (ChestItem)rcObjectMgr.playerSettings.CustomSnowmanChestItem;
        }

        if (!chestObjects.ContainsKey(newChestItem)) return;

        rcLogger.Log("Changing Chestitem to " + newChestItem, rcLogger.LogFilters.all);
        if (currentChestCostumeInfo != null)
        {
            currentChestCostumeInfo.SetCostumeItemActive(false);
        }

        currentChestCostumeInfo = chestObjects[newChestItem];

        if (currentChestCostumeInfo != null)
        {
            currentChestCostumeInfo.SetCostumeItemActive(true);
        }

        rcObjectMgr.playerSettings.CustomSnowmanChestItem = (int)newChestItem;
    }

    /// <summary>
    /// Same as ChangeChestItem for the waist slot.
    /// </summary>
    public void ChangeWaistItem(WaistItem newWaistItem)
    {
        if (rcObjectMgr.playerSettings.BoughtWaistItems[(WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem])
        {
            beforePrevieWaistwear = (WaistItem)rcObjectMgr.playerSettings.CustomSnowmanWaistItem;
        }

        if (!waistObjects.ContainsKey(newWaistItem)) return;

        rcLogger.Log("Changing Waistitem to " + newWaistItem, rcLogger.LogFilters.all);
        if (currentWaistCostumeInfo != null)
        {
            currentWaistCostumeInfo.SetCostumeItemActive(false);
        }

        currentWaistCostumeInfo = waistObjects[newWaistItem];

        if (currentWaistCostumeInfo != null)
        {
            currentWaistCostumeInfo.SetCostumeItemActive(true);
        }

        rcObjectMgr.playerSettings.CustomSnowmanWaistItem = (int)newWaistItem;
    }

    /// <summary>
    /// Only the crashed mode has a side effect (the timestamp). Every mode then replaces
    /// internalMode.
    /// </summary>
    void ChangeMode(SnowmanMovementMode newMode)
    {
        switch (newMode)
        {
            case SnowmanMovementMode.flying:
                break;
            case SnowmanMovementMode.crashed:
                timeCrashed = Time.time;
                break;
            case SnowmanMovementMode.respawning:
                break;
        }
        internalMode = newMode;
    }

    /// <summary>
    /// Copies this transform's local-to-world matrix into both global shader matrices once, only
    /// when the flag was set.
    /// </summary>
    void UpdateSkyDomeRotation()
    {
        if (JumpSkydomeToMatchPlayer)
        {
            JumpSkydomeToMatchPlayer = false;
            Matrix4x4 snowmanMatrixL = transform.localToWorldMatrix;
            Shader.SetGlobalMatrix("_skyRotMat1", snowmanMatrixL);
            Shader.SetGlobalMatrix("_skyRotMat2", snowmanMatrixL);
        }
    }

    /// <summary>
    /// Step order: sky, spline advance, position, distance, level flags, camera, dragger,
    /// displacement, then storing timeM for the next frame's delta.
    /// </summary>
    void UpdateFlying()
    {
        UpdateSkyDomeRotation();

        // Advancing first means timeM read below already includes this frame's movement.
        splineFollower.UpdateManual(Time.deltaTime);
        transform.localPosition = splineDisplacement;
        bool ableToMove = true;
        // Movement defaults to allowed without a main or level controller. Otherwise it needs
        // allowDragging and no transition in progress.
        if (mainController != null && mainController.CurrentLevelController) {
            ableToMove = mainController.CurrentLevelController.allowDragging && !mainController.DoingTransition;
        }
        // Counts only forward progress (timeM grew since last frame) and never in the FrontEnd
        // level.
        if (timeMLastCall < splineFollower.timeM && mainController != null && mainController.currentLevelInfo.levelType != RunningGameMainController.LevelType.FrontEnd)
        {
            if (ableToMove && rcObjectMgr.playerSettings.RunningTutorialCompleted)
            {
                // Example: timeMLastCall 120 and timeM 123.5 add 3.5 here, and mToMiles(3.5) to
                // both the game miles and TotalDistance.
                distanceThisGame += splineFollower.timeM - timeMLastCall;
                distanceMilesThisGame += rcMath.mToMiles(splineFollower.timeM - timeMLastCall);
                rcObjectMgr.playerSettings.TotalDistance += rcMath.mToMiles(splineFollower.timeM - timeMLastCall);

                rcObjectMgr.playerSettings.DistanceThisGame = distanceMilesThisGame;
            }
          
            // Counted even when movement is blocked or the tutorial is not completed.
            unrecordedDistanceThisGame += splineFollower.timeM - timeMLastCall;
            if (dragger.motorbikeTime > 0)
            {
                distanceOnMotorbikeThisGame += splineFollower.timeM - timeMLastCall;
            }

            // Clip the value we report as distance without a crash by the distance of the last crash
            float distanceWithoutCrash = distanceThisGame - distanceLastCrash;
            // Example: distanceThisGame 800 and distanceLastCrash 650 give 150, which replaces the
            // record only if it is higher than the stored value.
            if (distanceWithoutCrash > distanceWithoutCrashThisGame)
            {
                distanceWithoutCrashThisGame = distanceWithoutCrash;

            }
        }


        // Matches by substring of the level name. Checking for 0 first means the flag is written
        // and logged once, then stays 1.
        if (mainController != null && (mainController.currentLevelInfo.levelName.Contains("Yorkshire")))
        {
            if (rcObjectMgr.playerSettings.UsingCustomSnowman)
            {
                if (rcObjectMgr.playerSettings.CustomSnowmanChestItem == (int)ChestItem.CHEST_COCONUTS)
                {
                    if(rcObjectMgr.playerSettings.HasWornCoconutInYorkshire == 0)
                    {
                        rcLogger.LogError("Player is wearing coconut in Yorkshire", rcLogger.LogFilters.all);
                        rcObjectMgr.playerSettings.HasWornCoconutInYorkshire = 1;
                    }
                }
            }
        }

        // Same one-time flag pattern, for wearing the kilt in a level whose name contains
        // Edinburgh.
        if (mainController != null && (mainController.currentLevelInfo.levelName.Contains("Edinburgh")))
        {
            if (rcObjectMgr.playerSettings.UsingCustomSnowman)
            {
                if (rcObjectMgr.playerSettings.CustomSnowmanWaistItem == (int)WaistItem.WAIST_KILT)
                {
                    if (rcObjectMgr.playerSettings.HasWornKiltInEdinburgh == 0)
                    {
                        rcLogger.LogError("Player is wearing kilt in Edinburgh", rcLogger.LogFilters.all);
                        rcObjectMgr.playerSettings.HasWornKiltInEdinburgh = 1;
                    }
                }
            }
        }

        cameraController.UpdateManual(Time.deltaTime);

        // Zeroing first keeps the += below from adding splineDisplacement again on every frame.
        // The dragger runs against the zeroed positions.
        snowmanModel.transform.localPosition = Vector3.zero;
        bikeModel.transform.localPosition = Vector3.zero;

        dragger.UpdateManual(Time.deltaTime, ableToMove);

        snowmanModel.transform.localPosition += splineDisplacement;
        bikeModel.transform.localPosition += splineDisplacement;

        // Stored even when no distance was counted, so the next frame's delta covers only that
        // frame.
        timeMLastCall = splineFollower.timeM;
    }

    /// <summary>
    /// Holds the spline at timeMWhileRespawning while the dragger runs with movement disabled.
    /// </summary>
    void UpdateRespawning()
    {
        splineFollower.timeM = timeMWhileRespawning;
        splineFollower.UpdateManual(Time.deltaTime);
        dragger.UpdateManual(Time.deltaTime, false);
        autoRoller.UpdateManual(Time.deltaTime);
        cameraController.UpdateManual(Time.deltaTime);
    }

    /// <summary>
    /// In shop mode nothing moves. In every other mode the auto-roller runs after the mode's own
    /// update.
    /// </summary>
    void Update()
    {
        if (DisableEverythingForShops) return;

        switch (internalMode)
        {
            case SnowmanMovementMode.flying:
                UpdateFlying();
                break;
            case SnowmanMovementMode.respawning:
                UpdateRespawning();
                break;
            case SnowmanMovementMode.crashed:
                UpdateCrashed();
                break;
        }
        autoRoller.UpdateManual(Time.deltaTime);
    }

    void UpdateCrashed()
    {
        // Keep the skier on the same place every frame when they're crashed
        splineFollower.timeM = timeMWhileRespawning;
        // The follower is forced back to the held position every frame, so only the coroutines (by
        // moving timeMWhileRespawning) change where it stands.
        splineFollower.UpdateManual(Time.deltaTime);

        cameraController.UpdateManual(Time.deltaTime);

        // Wait for the "hit" animation to play, which takes 0.4 seconds and then begin manually
        // moving them through the air
        if (Time.time - timeCrashed > 0.4f)
        {
            dragger.UpdateCrashed(Time.deltaTime);
        }

        // Determine whether the player had an accident yet and stop counting towards distance flown if so
        if (dragger.InCrash)
        {
            // Rewritten every frame the dragger reports a crash, so a later streak counts from
            // where the crash ended. Example: a crash at 1000 and flying on to 1200 give 200.
            distanceLastCrash = distanceThisGame;

            if (mainController.currentLevelInfo.levelName.Contains("Borders"))
            {
                crashedInScottishBorders = true;
            }
        }
    }

    /// <summary>
    /// Only switches back to flying. Distances, counters and spline speed are not reset here.
    /// </summary>
    public void RestartGame()
    {
        ChangeMode(SnowmanMovementMode.flying);
    }

    /// <summary>
    /// Example: distance 20 and timeToTake 2 from timeM 500 give 490 after one second. The final
    /// lines snap to exactly 480 and write it back to the follower.
    /// </summary>
    IEnumerator MoveSnowmanBack(float distance, float timeToTake)
    {
        float startTimeM = splineFollower.timeM;
        float endTimeM = splineFollower.timeM - distance;
        float startTime = Time.time;
        float timeToTakeInv = 1.0f / timeToTake;

        float factor = 0;
        while (factor <= 1.0f)
        {
            timeMWhileRespawning = Mathf.Lerp(startTimeM, endTimeM, factor);
            yield return null;

            factor = (Time.time - startTime) * timeToTakeInv;
        }

        timeMWhileRespawning = endTimeM;
        splineFollower.timeM = endTimeM;
    }

    // Move back along the spline until out of all triggers
    IEnumerator MoveSnowmanOutOfTriggers(float speed, float minTime)
    {
        // Loops for the whole minTime even after leaving all triggers. It moves back speed units
        // per second only on frames where the dragger is still in one.
        float startTime = Time.time;

        while (Time.time - startTime < minTime)
        {
            // If the player is in a trigger, move back along the spline
            if (dragger.GetNumTriggersIn() > 0)
            {
                float deltaDist = speed * Time.deltaTime;
                timeMWhileRespawning -= deltaDist;
            }

            yield return null;
        }
    }

    // Move back along the spline until out of the collider
    IEnumerator MoveSnowmanOutOfCollider(float speed, float minTime, Collider[] colliders)
    {
        // Same timing as the trigger version. With the values from Crashed (10, 10) it can move
        // back at most about 100 spline units over 10 seconds.
        float startTime = Time.time;

        while (Time.time - startTime < minTime)
        {
            // If the player is in a trigger, move back along the spline
            if (dragger.IsHittingCollider(colliders))
            {
                float deltaDist = speed * Time.deltaTime;
                timeMWhileRespawning -= deltaDist;
            }

            yield return null;
        }
    }

    // Called when you've just crashed...

    // Colliders is a collection of colliders that the player is hitting, and we need them to keep moving back
    // along the spline until they've come out of it
    public void Crashed(Collider[] colliders)
    {
        // Switching the mode first stamps timeCrashed. Seeding timeMWhileRespawning pins the crash
        // point before the coroutine starts decrementing it.
        ChangeMode(SnowmanMovementMode.crashed);
        timeMWhileRespawning = splineFollower.timeM;

        StartCoroutine(MoveSnowmanOutOfCollider(10.0f, 10.0f, colliders));

        // Initiate the respawn Hud after a short delay
        Invoke("CrashedDelay", 2.0f);

        // With no effect assigned the crash still proceeds, just without particles.
        if (impactEffect != null)
        {
            StartCoroutine(impactEffectCoroutine());
        }
    }

    /// <summary>
    /// Clones the template, plays all its particle systems, and waits for the longer of 5 seconds
    /// and the longest system duration. Example: durations 3 and 7 wait 7 seconds; both under 5
    /// wait 5. It then stops the systems and destroys the clone.
    /// </summary>
    IEnumerator impactEffectCoroutine()
    {
        rcLogger.LogWarning(this.name + this.transform.position.z + " impact effect run", rcLogger.LogFilters.all);
        GameObject impactInstance = Instantiate(impactEffect) as GameObject;
        impactInstance.transform.position = impactPosition.position;
        impactInstance.SetActive(true);

        float duration = 5f;

        ParticleSystem[] particles = impactInstance.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in particles)
        {
            p.playOnAwake = true;
            p.gameObject.SetActive(true);
            p.Play(true);
            if (duration < p.duration)
            {
                duration = p.duration;
            }
        }

        yield return new WaitForSeconds(duration);

        // The children are queried again rather than reusing the array from above.
        foreach (ParticleSystem p in impactInstance.GetComponentsInChildren<ParticleSystem>())
        {
            p.Stop();
            p.time = 0;
            p.gameObject.SetActive(false);
        }

        Destroy(impactInstance);
        rcLogger.LogWarning(this.name + this.transform.position.z + " impact effect over", rcLogger.LogFilters.all);
    }

    /// <summary>
    /// Called by name through Invoke two seconds after Crashed, so renaming the method breaks that
    /// call without a compile error.
    /// </summary>
    void CrashedDelay()
    {
        hudController.respawnDisplay.gameObject.SetActive(true);
        hudController.respawnDisplay.StartProcess();
    }

    /// <summary>
    /// Pins the current spline point, zeroes the speed so the follower stays put, and keeps the old
    /// speed in startSpeed for Respawn.
    /// </summary>
    public void PreRespawn()
    {
        timeMWhileRespawning = splineFollower.timeM;
        ChangeMode(SnowmanMovementMode.respawning);

        startSpeed = splineFollower.speedM;
        splineFollower.speedM = 0;

        dragger.RespawnSnowman();
    }

    /// <summary>
    /// Reverses PreRespawn: hides and resets the respawn HUD, ends the dragger's crash, restores
    /// the saved speed and resumes flying.
    /// </summary>
    public void Respawn()
    {
        hudController.respawnDisplay.gameObject.SetActive(false);
        hudController.respawnDisplay.ResetProgressBar();
        dragger.EndInCrash();
        // Uses the value saved by PreRespawn, or the one from Start if PreRespawn was never
        // called.
        splineFollower.speedM = startSpeed;
		ChangeMode(SnowmanMovementMode.flying);

        if(rcObjectMgr.playerSettings.NumContinues > 1)
        {
            this.numberOfRespawnThisGame++; // Start counting respawn as soon as you get the continue, so you don't start a game at 1 respawn
        }
    }


}
