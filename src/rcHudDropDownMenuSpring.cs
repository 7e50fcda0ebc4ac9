/*
 * Opens and closes the menu with a damped spring after an optional delay. UpdateOpening and
 * UpdateClosing count the delay down, take the offset to the target and arm updateMovement, then
 * settle once the menu is close and slow. The spring step itself runs in FixedUpdateVirtual, or
 * inside those methods while time is paused. They also call ToggleMenu, so a tap mid-move reverses
 * direction.
 */
using UnityEngine;

//      NOT FRAME-RATE INDEPENDENT
//
//      Although, you'll probably never notice...
//
public class rcHudDropDownMenuSpring : rcHudDropDownMenu
{
    public float springConstant;
    public float damping;
    public float initialSpeed;

    public float delay;
    /// <summary>
    /// Counts the delay down before each move; reloaded when a move settles and in Reset.
    /// </summary>
    private float currentTimer;

    private Vector3 currentVelocity = Vector3.zero;
    /// <summary>
    /// Gates UpdateMovement: set when a move begins after its delay and cleared when it settles.
    /// </summary>
    private bool updateMovement;
    private Vector3 currentToTarget;

    public override void Reset()
    {
        base.Reset();
        
        Vector3 closingTarget = new Vector3(closedPosition.x, closedPosition.y, scrollingMenu.localPosition.z);
        Vector3 closingSpringVelocity = closingTarget - scrollingMenu.localPosition;

        currentVelocity = initialSpeed * closingSpringVelocity.normalized;

        currentTimer = delay;
    }

    protected override void UpdateOpening(float deltaTime)
    {
        base.UpdateOpening(deltaTime);

        if(currentTimer > 0.0f)
        {
            currentTimer -= deltaTime;
        }
        else
        {
            if(!updateMovement)
            {
                currentToTarget = new Vector3(openedPosition.x, openedPosition.y, scrollingMenu.localPosition.z) - scrollingMenu.localPosition;

                updateMovement = true;
            }

            // Settles when the remaining distance is under 0.01 and the speed is under about
            // 0.032; each UpdateMovement step refreshes currentToTarget.
            if (currentToTarget.sqrMagnitude < 0.0001f && currentVelocity.sqrMagnitude < 0.001f)
            {
                updateMovement = false;

                scrollingMenu.localPosition = new Vector3(openedPosition.x, openedPosition.y, scrollingMenu.localPosition.z);

                // The next move starts with initialSpeed along the last remaining offset, not from
                // rest.
                currentVelocity = initialSpeed * currentToTarget.normalized;

                currentTimer = delay;

                CurrentMenuState = MenuState.opened;
            }
        }

        ToggleMenu();

        // FixedUpdate does not run while timeScale is 0, so the spring is stepped here instead,
        // using the substituted deltaTime.
        if (Time.timeScale == 0.0f)
        {
            UpdateMovement(deltaTime);
        }
    }

    protected override void UpdateClosing(float deltaTime)
    {
        base.UpdateClosing(deltaTime);

        if (currentTimer > 0.0f)
        {
            currentTimer -= deltaTime;
        }
        else
        {
            if (!updateMovement)
            {
                currentToTarget = new Vector3(closedPosition.x, closedPosition.y, scrollingMenu.localPosition.z) - scrollingMenu.localPosition;

                updateMovement = true;
            }

            if (currentToTarget.sqrMagnitude < 0.0001f && currentVelocity.sqrMagnitude < 0.001f)
            {
                updateMovement = false;

                scrollingMenu.localPosition = new Vector3(closedPosition.x, closedPosition.y, scrollingMenu.localPosition.z);

                currentVelocity = initialSpeed * currentToTarget.normalized;

                currentTimer = delay;

                CurrentMenuState = MenuState.closed;
            }
        }

        ToggleMenu();

        if (Time.timeScale == 0.0f)
		{
            UpdateMovement(deltaTime);
        }
    }

    private void UpdateMovement(float deltaTime)
    {
        if (updateMovement)
        {
            currentToTarget = scrollingMenu.localPosition;

            switch (CurrentMenuState)
            {
                case MenuState.opening:
                        currentToTarget = new Vector3(openedPosition.x, openedPosition.y, scrollingMenu.localPosition.z) - scrollingMenu.localPosition;
                    break;

                case MenuState.closing:
                        currentToTarget = new Vector3(closedPosition.x, closedPosition.y, scrollingMenu.localPosition.z) - scrollingMenu.localPosition;
                    break;
            }

            // The spring adds springConstant times the offset, scaled by deltaTime, then damping
            // removes a fixed fraction of velocity per step; for example, damping 0.1 keeps 90% of
            // the velocity each step whatever deltaTime is.
            currentVelocity += springConstant * currentToTarget * deltaTime;
            currentVelocity -= currentVelocity * damping;

            scrollingMenu.localPosition += currentVelocity * deltaTime;
        }
    }

    protected override void FixedUpdateVirtual()
    {
        base.FixedUpdateVirtual();

        // Runs once per physics step while time is running.
        UpdateMovement(Time.fixedDeltaTime);
    }
}
