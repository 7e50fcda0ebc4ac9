/*
 * Moves the menu along a spline whose follower sits on scrollingMenu, stepping the follower by
 * hand only while opening or closing. When a run finishes, the follower is reset and set up for
 * the trip back.
 */
using UnityEngine;

public class rcHudDropDownMenuSpline : rcHudDropDownMenu
{
    private rcSplineFollower splineFollower;

    protected override void AwakeVirtual()
    {
        base.AwakeVirtual();

        splineFollower = scrollingMenu.GetComponent<rcSplineFollower>();
        // The follower advances only through UpdateManual below.
        splineFollower.useAutoUpdate = false;
    }

    public override void Reset()
    {
        // Keeps the position the spline set, since base.Reset would snap the menu to
        // closedPosition.
        Vector3 storedPosition = scrollingMenu.localPosition;

        base.Reset();

        scrollingMenu.localPosition = storedPosition;
    }

    protected override void UpdateOpening(float deltaTime)
    {
        base.UpdateOpening(deltaTime);

        splineFollower.UpdateManual(deltaTime);
        if (splineFollower.finished)
        {
            splineFollower.Reset(0.0f);
            // Sets the follower to run back from the spline's end on the next close; the closing
            // branch mirrors this from 0 with direction 1.
            splineFollower.timeM = splineFollower.spline.length;
            splineFollower.direction = -1.0f;
            CurrentMenuState = MenuState.opened;
        }
    }

    protected override void UpdateClosing(float deltaTime)
    {
        base.UpdateClosing(deltaTime);

        splineFollower.UpdateManual(deltaTime);
        if (splineFollower.finished)
        {
            splineFollower.Reset(0.0f);
            splineFollower.timeM = 0.0f;
            splineFollower.direction = 1.0f;
            CurrentMenuState = MenuState.closed;
        }
    }
}
