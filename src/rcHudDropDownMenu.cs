/*
 * Moves a menu between a closed and an opened local position through a four-state machine and
 * leaves the motion itself to subclasses. While the menu is opened or closed, each update polls
 * the toggle button, and on a release plays a click, fires an event and starts opening or closing.
 * While moving, UpdateVirtual passes each step to UpdateOpening or UpdateClosing, which must set
 * opened or closed when done.
 */
using UnityEngine;

public class rcHudDropDownMenu : rcMonoBehaviourBase
{
    public enum MenuState
    {
        opening,
        closing,
        opened,
        closed
    };

    public rcHudButton toggleButton;
    public Transform scrollingMenu;

    public Vector2 closedPosition;
    public Vector2 openedPosition;

    public bool autoMatchXPositionsToSceneOnAwake;
    public bool autoMatchYPositionsToSceneOnAwake;

    public AudioClip buttonAudioClip;
    private AudioSource buttonAudioSource;

    public bool Enabled { get; set; }
    public MenuState CurrentMenuState { get; protected set; }

    protected override void AwakeVirtual()
    {
        base.AwakeVirtual();

        buttonAudioSource = gameObject.AddComponent<AudioSource>();
        buttonAudioSource.playOnAwake = false;
        buttonAudioSource.clip = buttonAudioClip;
        buttonAudioSource.volume = 1.0f;
        buttonAudioSource.ignoreListenerVolume = true;

        // Both positions copy this object's local position, not the scrolling menu's, so both ends
        // get the same value on that axis.
        if (autoMatchXPositionsToSceneOnAwake)
        {
            closedPosition.x = transform.localPosition.x;
            openedPosition.x = transform.localPosition.x;
        }

        if (autoMatchYPositionsToSceneOnAwake)
        {
            closedPosition.y = transform.localPosition.y;
            openedPosition.y = transform.localPosition.y;
        }

        // Snaps scrollingMenu to the closed position, so the menu starts closed.
        Reset();
    }

    public virtual void Reset()
    {
        scrollingMenu.localPosition = new Vector3(closedPosition.x, closedPosition.y, scrollingMenu.localPosition.z);
        CurrentMenuState = MenuState.closed;
        Enabled = true;
    }

    protected void ToggleMenu()
    {
        // Released is true only for the frame in which the touch lifts on the button, so each tap
        // toggles once.
        if (Enabled && toggleButton && toggleButton.Released)
        {
            if (!buttonAudioSource.isPlaying)
            {
                buttonAudioSource.Play();
            }

            rcObjectMgr.eventMgr.Fire("ID_Event_button_select_throughout", rcAction.AudioType.SFX, true);

            // A closing menu reverses to opening, and an opening or opened menu starts closing; a
            // reversal mid-move happens only in subclasses that call this while moving.
            if (CurrentMenuState == MenuState.closed || CurrentMenuState == MenuState.closing)
            {
                CurrentMenuState = MenuState.opening;
            }
            else
            {
                CurrentMenuState = MenuState.closing;
            }
        }
    }

    protected virtual void UpdateOpening(float deltaTime)
    {
    }

    protected virtual void UpdateClosing(float deltaTime)
    {
    }

    protected override void UpdateVirtual()
    {
        float deltaTime = Time.deltaTime;

        // While time is paused deltaTime is zero, so fixedDeltaTime is used to keep the menu
        // animating.
        if (Time.timeScale == 0.0f)
        {
            deltaTime = Time.fixedDeltaTime;
        }

        switch (CurrentMenuState)
        {
            case MenuState.opening:
                UpdateOpening(deltaTime);
            break;

            case MenuState.closing:
                UpdateClosing(deltaTime);
            break;

            case MenuState.opened:
            case MenuState.closed:
                ToggleMenu();
            break;
        }
    }

    /// <summary>
    /// Calls made while the menu is moving or already open are ignored; CloseManual mirrors this.
    /// </summary>
    public void OpenManual()
    {
        if (CurrentMenuState == MenuState.closed)
        {
            CurrentMenuState = MenuState.opening;
        }
    }

    public void CloseManual()
    {
        if (CurrentMenuState == MenuState.opened)
        {
            CurrentMenuState = MenuState.closing;
        }
    }
}
