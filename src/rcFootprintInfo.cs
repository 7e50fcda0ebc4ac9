/*
 * Describes one toy's peg layout in authored reference units and derives from it the measurements
 * that touch matching compares against. SetScreenSize must first fill the shared static screen
 * width, height and dpi, because ScalePegs divides by them. Init scales pegPositions into device
 * pixels for a moment. While they are in device pixels it orders the back pegs by winding, records
 * the back axle length, each peg's coordinate in the back-axle frame, and the accumulated and
 * calibration distances. It then scales the pegs back, so the derived values stay in device pixels
 * while pegPositions keeps its authored units.
 */
using UnityEngine;

public class rcFootprintInfo : ScriptableObject
{
    public string toyName;  // Name of the toy (ex. Bug Tank)
    public Vector2[] pegPositions;  // Positions of pegs relative to screen center (1024x768)
    /// <summary>
    /// Init swaps the two back pegs when their winding with the front peg is positive, so the local
    /// frame does not depend on which index is listed first.
    /// </summary>
    public int backPos0, backPos1;  // Indices of back axle pegs.  Back pegs must be arranged so that the following is positive: (y1 - y0) * (x1 + x0) + (y2 - y1) * (x2 + x1)
    public int frontPos; // Index of front peg
    public int actionPos = -1;  // Index of action peg 
    public int weaponPos = -1;  // Index of weapon peg
    public float facingOffset;  // Avatar facing direction relative to forward direction of the vehicle.
    public Vector2 centerOffset;    // Center of avatar relative to vehicle center.

    private int toyId;
    private float backDist;
    private Vector2[]   localPegPositions;
    private float accumulatedDist;
    private float calibrationDist;

    public float backAxleDist { get { return backDist; } }
    /// <summary>
    /// Scales the authored offset by device width over 1024, ignoring dpi: on a 2048-pixel-wide
    /// screen an offset of (10, 5) becomes (20, 10).
    /// </summary>
    public Vector2 centerOffsetDist { get { return centerOffset * screenWidth/targetScreenWidth; } }
    public float AccumulatedDist { get { return accumulatedDist; } }
    public float CalibrationDist { get { return calibrationDist; } }

    /// <summary>
    /// localPegPositions is only built by Init, so these local accessors are valid only after it
    /// has run.
    /// </summary>
    public Vector2[] localPos { get { return localPegPositions; } }
    public Vector2 localFrontPos { get { return localPegPositions[frontPos]; } }
    /// <summary>
    /// A missing action or weapon peg (-1) reports the local origin instead of indexing the array.
    /// </summary>
    public Vector2 localActionPos { get { return (actionPos >= 0) ? localPegPositions[actionPos] : Vector2.zero; } }
    public Vector2 localWeaponPos { get { return (weaponPos >= 0) ? localPegPositions[weaponPos] : Vector2.zero; } }

    public void Init() {
        // Converts pegPositions into device pixels so that backDist and the local coordinates
        // share units with live touches; ScalePegs(false) at the end restores the authored values.
        ScalePegs(true);

        Vector2 screenLeft = pegPositions[backPos0];
        Vector2 screenRight = pegPositions[backPos1];
        // The swap is only decided when a front peg exists; two-peg footprints keep their listed
        // back-peg order.
        if (frontPos != -1) {
            Vector2 frontScreenPos = pegPositions[frontPos];
            float winding = PlayerInput.CalcWinding(screenLeft, screenRight, frontScreenPos);
            if (winding > 0) {
                Vector2 tmp = screenLeft;
                screenLeft = screenRight;
                screenRight = tmp;
            }
        }
        backDist = Vector2.Distance(screenLeft, screenRight);

        int i = 0;
        localPegPositions = new Vector2[pegPositions.Length];
        foreach (Vector2 screenPos in pegPositions) {
            localPegPositions[i++] = PlayerInput.CalcLocalCoord(screenLeft, screenRight, screenPos);
        }
        CalcAccumulatedDist();
        CalcCalibrationDist();

        ScalePegs(false);

        // Derived only from the name, so two footprints with equal names get equal ids.
        toyId = toyName.GetHashCode();
    }

    public int GetToyId() {
        return toyId;
    }

    public Rect GetBounds() {
        // Starts inverted so the first peg sets all four edges; with no pegs the inverted
        // rectangle is returned unchanged.
        Rect result = Rect.MinMaxRect(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);
        foreach (Vector2 screenPos in pegPositions) {
            result.xMin = Mathf.Min(screenPos.x, result.xMin);
            result.yMin = Mathf.Min(screenPos.y, result.yMin);
            result.xMax = Mathf.Max(screenPos.x, result.xMax);
            result.yMax = Mathf.Max(screenPos.y, result.yMax);
        }
        return result;
    }

    public float CalcBackAxleDist() {
        Vector2 firstPos = pegPositions[backPos0];
        Vector2 secondPos = pegPositions[backPos1];
        // Overwrites backDist with the unordered distance at whatever scale pegPositions currently
        // has; inside Init that scale is device pixels.
        backDist = Vector2.Distance(firstPos, secondPos);
        return backDist;
    }

    public float CalcAccumulatedDist() {
        accumulatedDist = CalcAccumulatedDist(pegPositions, pegPositions.Length);
        return accumulatedDist;
    }

    public float CalcCalibrationDist() {
        Vector2 p0 = pegPositions[backPos0];
        Vector2 p1 = pegPositions[backPos1];
        if (frontPos >= 0)
        {
            Vector2 pf = pegPositions[frontPos];
            // The same three-point measure is applied to live touches in FindMatchingFootprint, so
            // both sides of that comparison are in device pixels.
            calibrationDist = PlayerInput.CalcAccumulatedDist(p0, p1, pf);
        } else {
            calibrationDist = CalcBackAxleDist();
        }
        return calibrationDist;
    }

    public static float CalcAccumulatedDist(Vector2[] pos, int count) {
        float result = 0f;
        for (int i=0; i<count; i++) {
            for (int j=0; j<count; j++) {
                // Sums over every ordered pair, so each distinct pair counts twice and self pairs
                // add zero: two pegs 3 apart give 6.
                result += Vector2.Distance(pos[j], pos[i]);
            }
        }
        return result;
    }

    public void ScalePegs(bool bInvert) {
        // Maps device pixels to the 1024x768 reference, corrected by 132 dpi over the device dpi.
        // On a 2048x1536 screen at 264 dpi, scaleX is 0.5 times 0.5 = 0.25, and inverting it gives
        // 4, so a reference x of 100 becomes 400 device pixels.
        float scaleX = targetScreenWidth / screenWidth;
        float scaleY = targetScreenHeight / screenHeight;
        float deviceDpi = rcFootprintInfo.iPad2ScreenDpi / rcFootprintInfo.screenDpi;
        scaleX *= deviceDpi;
        scaleY *= deviceDpi;

        if (bInvert) {
            scaleX = 1f/scaleX;
            scaleY = 1f/scaleY;
        }

        for (int i=0; i<pegPositions.Length; i++) {
            pegPositions[i].x *= scaleX;
            pegPositions[i].y *= scaleY;
        }
    }

    private static float targetScreenWidth = 1024f;
    private static float targetScreenHeight = 768f;
    public static float screenWidth;
    public static float screenHeight;
    public static float screenDpi;
    public static float iPad2ScreenDpi = 132f;
    public static float iPadMiniScreenDpi = 163f;

    public static void SetScreenSize(float width, float height, float dpi) {
        screenWidth = width;
        screenHeight = height;
        screenDpi = dpi;
    }
}
