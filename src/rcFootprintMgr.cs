/*
 * Holds the known toy footprints and identifies which toy stands on the screen from its touch
 * points. Start fills the tables, loading from Resources when none were assigned and putting
 * footprints without a front peg into the two-peg table. It then picks a dpi from the device name
 * and initialises every footprint. Update re-runs initialisation whenever the screen size or dpi
 * no longer equal the values last pushed into rcFootprintInfo. Callers pass two touches as the
 * back axle to FindMatchingFootprint or FindMatchingFootprint2, which return the first footprint
 * in table order that passes, or null.
 */
using UnityEngine;
using System.Collections.Generic;

public class rcFootprintMgr : MonoBehaviour 
{
    public rcFootprintInfo[] footprintTable;
    public rcFootprintInfo[] footprintTable2;   // Footprints that only have 2 pegs in them

    public bool enableDebug;
    /// <summary>
    /// The back axle and calibration tolerances are compared with differences between distances
    /// measured on raw touch positions and the device-pixel values computed by Init.
    /// </summary>
    public float backAxleDistanceThreshold = 10.0f;
    public float distanceThreshold = 10.0f;
    public float actionTolerance = 30.0f;
    public float floatingActionTolerance = 110.0f;
    public float calibrationDistanceTolerance = 25.0f;
    public float screenDpi = rcFootprintInfo.iPad2ScreenDpi;

    void Start () {
        // Tables assigned in the inspector are kept; loading happens only when the main table is
        // empty, and then both tables are replaced.
        if (footprintTable == null || footprintTable.Length == 0) {
            // Load all footprints
            Object[] footprintTableObjects = Resources.LoadAll("Footprints", typeof(rcFootprintInfo));
            if (footprintTableObjects != null && footprintTableObjects.Length > 0) {
                List<rcFootprintInfo> fpList = new List<rcFootprintInfo>();
                List<rcFootprintInfo> fpList2 = new List<rcFootprintInfo>();
                foreach (Object tableObj in footprintTableObjects) {
                    rcFootprintInfo footprint = tableObj as rcFootprintInfo;
                    if (footprint != null) {
                        // A frontPos of -1 marks a two-peg footprint, which only
                        // FindMatchingFootprint2 searches.
                        if (footprint.frontPos == -1) {
                            fpList2.Add(footprint);
                        } else {
                            fpList.Add(footprint);
                        }
                    }
                }
                footprintTable = fpList.ToArray();
                footprintTable2 = fpList2.ToArray();
            } else {
                // Empty arrays rather than null keep the loops in InitFootprints and both matchers
                // valid.
                footprintTable = new rcFootprintInfo[0];
                footprintTable2 = new rcFootprintInfo[0];
            }
        }

        // SetDeviceDPI must run first, because InitFootprints hands screenDpi to the footprints.
        SetDeviceDPI();
        InitFootprints();
    }
    
    void Update () {
        // InitFootprints stores these same values, so after one re-init this check stays false
        // until the window size or screenDpi changes.
        if (Screen.width != rcFootprintInfo.screenWidth || Screen.height != rcFootprintInfo.screenHeight || screenDpi != rcFootprintInfo.screenDpi) {
            InitFootprints();
        }
    }

    void InitFootprints() {
        // The statics are set before any Init because ScalePegs reads them.
        rcFootprintInfo.SetScreenSize(Screen.width, Screen.height, screenDpi);
        foreach (rcFootprintInfo footprint in footprintTable) {
            footprint.Init();
        }
        foreach (rcFootprintInfo footprint in footprintTable2) {
            footprint.Init();
        }
    }

    public rcFootprintInfo GetCurrentFootprint() {
        // Builds an uninitialised footprint from the current touches. ScalePegs(false) turns the
        // device-pixel touches into the reference units that authored pegPositions use. Its
        // derived fields stay unset until Init is called.
        rcFootprintInfo footprint = ScriptableObject.CreateInstance<rcFootprintInfo>();
        footprint.pegPositions = rcObjectMgr.touchTracker.GetTouchPositions(null);
        footprint.ScalePegs(false);
        return footprint;
    }

    public rcFootprintInfo FindMatchingFootprint(int index0, int index1, int numActiveTouches, int[] activeTouchIndices, 
        TouchEntry[] touches, out int matchingFrontIndex) 
    {
        // index0 and index1 are taken as the back axle; a footprint is only examined when their
        // distance lies within backAxleDistanceThreshold of its backAxleDist.
        Vector2 screenPos0 = touches[index0].position;
        Vector2 screenPos1 = touches[index1].position;
        float dist = Vector2.Distance(screenPos0, screenPos1);

        matchingFrontIndex = -1;
        rcFootprintInfo matchingFootprint = null;

        // Check active footprints
        FootprintMatchInfo[] matchInfo = new FootprintMatchInfo[11];
        foreach (rcFootprintInfo footprint in footprintTable) {
            if ( Mathf.Abs(footprint.backAxleDist - dist) < backAxleDistanceThreshold) {
                int totalMatchInfo = 0;
                for (int i=0; i<numActiveTouches; i++) {
                    if (activeTouchIndices[i] != index0 && activeTouchIndices[i] != index1) {
                        Vector2 screenPos = touches[activeTouchIndices[i]].position;
                        matchInfo[totalMatchInfo].localPos = PlayerInput.CalcLocalCoord(screenPos0, screenPos1, screenPos);
                        matchInfo[totalMatchInfo].touchIndex = activeTouchIndices[i];
                        totalMatchInfo++;
                    }
                }

                bool bMatchedFront = false;
                bool bMatchedAction = false;
                bool bMatchedWeapon = false;
                for (int i=0; i<totalMatchInfo; i++) {
                    // A front candidate must lie near the footprint's local front peg and also
                    // have a three-point accumulated distance within calibrationDistanceTolerance
                    // of CalibrationDist. If several touches pass, the last one's index is
                    // reported.
                    float frontDist = Vector2.Distance(matchInfo[i].localPos, footprint.localFrontPos);
                    if (frontDist < distanceThreshold) {
                        Vector2 screenPos = touches[matchInfo[i].touchIndex].position;
                        float distFromFront = PlayerInput.CalcAccumulatedDist(screenPos0, screenPos1, screenPos);
                        if (Mathf.Abs(distFromFront - footprint.CalibrationDist) < calibrationDistanceTolerance) {
                            matchingFrontIndex = matchInfo[i].touchIndex;
                            bMatchedFront = true;
                        }
                    }
                    // For a footprint with no action or weapon peg, the position compared here is
                    // the local origin.
                    if (Vector2.Distance(matchInfo[i].localPos, footprint.localActionPos) < distanceThreshold) {
                        bMatchedAction = true;
                    }
                    if (Vector2.Distance(matchInfo[i].localPos, footprint.localWeaponPos) < distanceThreshold) {
                        bMatchedWeapon = true;
                    }
                }

                // Four touches need front plus action or weapon, five need all three, and the last
                // test accepts a front match with three or more touches. The first footprint
                // passing any test ends the search.
                if ( (numActiveTouches == 4) && bMatchedFront &&
                        (bMatchedAction || bMatchedWeapon) ) {
                    matchingFootprint = footprint;
                    break;
                }
                if ( (numActiveTouches == 5) && bMatchedFront &&
                        bMatchedAction && bMatchedWeapon ) {
                    matchingFootprint = footprint;
                    break;
                }
                if (numActiveTouches >= 3 && bMatchedFront) {
                    matchingFootprint = footprint;
                    break;
                }
            }
        }

        return matchingFootprint;
    }

    public rcFootprintInfo FindMatchingFootprint2(int index0, int index1, TouchEntry[] touches) {
        Vector2 screenPos0 = touches[index0].position;
        Vector2 screenPos1 = touches[index1].position;
        float dist = Vector2.Distance(screenPos0, screenPos1);
        
        rcFootprintInfo matchingFootprint = null;
        
        // Check active footprints
        foreach (rcFootprintInfo footprint in footprintTable2) {
            // Only back axle length is compared, so when several two-peg footprints fall within
            // the threshold, table order decides.
            if ( Mathf.Abs(footprint.backAxleDist - dist) < backAxleDistanceThreshold) {
                matchingFootprint = footprint;
                break;
            }
        }
        
        return matchingFootprint;
    }

    struct FootprintMatchInfo {
        public int touchIndex;
        public Vector2 localPos;
    }

    const string IPAD2_STR = "iPad2,5";

    public void SetDeviceDPI() {
        string deviceName = rcDeviceName.GetDeviceName();
        // The device name chooses between iPadMiniScreenDpi (163) and iPad2ScreenDpi (132).
        // ScalePegs divides the 132 reference by this value, and changing screenDpi later makes
        // Update re-initialise.
        if (deviceName == IPAD2_STR) {
            screenDpi = rcFootprintInfo.iPadMiniScreenDpi;
        } else {
            screenDpi = rcFootprintInfo.iPad2ScreenDpi;
        }
        rcLogger.Log("DeviceName: " + deviceName + " (" + screenDpi + " dpi)", rcLogger.LogFilters.all);
    }
}
