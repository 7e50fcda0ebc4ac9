/*
 * Moves the menu in a straight line between the closed and opened positions at a constant rate.
 * currentInterpolationValue runs from 0 (closed) to 1 (opened). UpdateOpening raises it and
 * UpdateClosing lowers it, and each clamps at its end and settles the state.
 */
using UnityEngine;

public class rcHudDropDownMenuSimple : rcHudDropDownMenu
{
    /// <summary>
    /// The fraction of the full path covered per second; for example, 2 opens the menu in half a
    /// second.
    /// </summary>
    public float toggleSpeed;

    private float currentInterpolationValue;

    public override void Reset()
    {
        base.Reset();
        currentInterpolationValue = 0.0f;
    }

    protected override void UpdateOpening(float deltaTime)
    {
        base.UpdateOpening(deltaTime);
        
        currentInterpolationValue += toggleSpeed * deltaTime;
        if(currentInterpolationValue >= 1.0f)
        {
            currentInterpolationValue = 1.0f;
            CurrentMenuState = MenuState.opened;
        }

        // The lerp keeps the menu's current z, so only x and y move.
        scrollingMenu.localPosition = Vector3.Lerp(new Vector3(closedPosition.x, closedPosition.y, scrollingMenu.localPosition.z), new Vector3(openedPosition.x, openedPosition.y, scrollingMenu.localPosition.z), currentInterpolationValue);
    }

    protected override void UpdateClosing(float deltaTime)
    {
        base.UpdateClosing(deltaTime);

        currentInterpolationValue -= toggleSpeed * deltaTime;
        if(currentInterpolationValue <= 0.0f)
        {
            currentInterpolationValue = 0.0f;
            CurrentMenuState = MenuState.closed;
        }

        scrollingMenu.localPosition = Vector3.Lerp(new Vector3(closedPosition.x, closedPosition.y, scrollingMenu.localPosition.z), new Vector3(openedPosition.x, openedPosition.y, scrollingMenu.localPosition.z), currentInterpolationValue);
    }
}
