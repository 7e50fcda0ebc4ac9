/*
 * Lets the mouse stand in for touch input. The T key toggles mouse mode, and while it is on, each
 * PatchInMouse call writes into the given TouchTracker the clamped cursor position, a heading
 * turned by the scroll wheel, and a calibration flag.
 */
using UnityEngine;

public class rcTouchMouseControl : MonoBehaviour
{
    private bool mouseControl;
    private float mouseRotation;

    public bool InUse
    {
        get { return mouseControl; }
    }

    public Vector2 GetPos()
    {
        // The cursor is clamped to the screen, and the Vector3 built here narrows to a Vector2.
        Vector2 pos = new Vector3(Mathf.Clamp(Input.mousePosition.x, 0f, Screen.width), Mathf.Clamp(Input.mousePosition.y, 0f, Screen.height));
        return pos;
    }

    public void PatchInMouse(TouchTracker zTouchTracker)
    {
        if (Input.GetKeyDown("t"))
        {
            mouseControl = !mouseControl;
        }

        if (mouseControl)
        {
            // Holding the middle button reports the input as uncalibrated and leaves position and
            // forward at their last values.
            bool calibrated = !Input.GetMouseButton(2);
            if (calibrated)
            {
                // The scroll axis is scaled by 200 degrees and wrapped into [0, 360); at rotation
                // 10, a scroll of 0.1 gives -10, which wraps to 350.
                mouseRotation = Mathf.Repeat(mouseRotation - Input.GetAxis("Mouse ScrollWheel") * 10f * 20f, 360f);
                float angle = mouseRotation * Mathf.Deg2Rad;
                Vector3 pos = new Vector3(Mathf.Clamp(Input.mousePosition.x, 0f, Screen.width), Mathf.Clamp(Input.mousePosition.y, 0f, Screen.height), 0f);
                zTouchTracker.InputScreenSpacePosition = new Vector3(pos.x, pos.y, 0f);
                // Sin for x and cos for y make 0 degrees point up the screen (0,1) and 90 degrees
                // point right (1,0).
                zTouchTracker.InputScreenSpaceForward = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0f);
            }
            zTouchTracker.InputCalibrated = calibrated;
        }
    }
}
