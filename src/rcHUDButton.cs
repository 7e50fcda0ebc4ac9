/*
 * Turns per-frame touch hits into HUD button states and edge flags, and keeps a group of
 * multi-state buttons down to one selection. The static HitTest is hooked to the touch tracker by
 * Init. It walks every started button in ascending z order and lets the first eligible button
 * under a touch claim it by id. Each button's PostUpdate then compares that touch with the
 * previous frame to set Pressed, Held, JustPressed, JustReleased and Released, picks an atlas row
 * for multi-state art, and clears the touch, so HitTest or Press must report it again every frame.
 * rcHudButtonController reads those edge flags in its own Update.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class rcHudButton : rcHudTexture
{
    public bool initVisible = true;

    public ButtonState state;
    public bool showHitting;

    public bool multiState;
    public bool toggleSwitch;
    public bool greyOut;
    public bool loop;
    public bool invisible;
    /// <summary>
    /// Set in PostUpdate when a touch ends while its last known position is still inside the
    /// button; cleared at the start of the next PostUpdate.
    /// </summary>
    private bool released = false;
    /// <summary>
    /// Seconds of continuous touch, or of every frame while loop is set; once past one second the
    /// state becomes kHeld.
    /// </summary>
    private float heldCounter = 0.0f;
    private bool justPressed;
    private bool justReleased;
    private Vector2 lastTouchPosition;
    /// <summary>
    /// Id of the touch that owns this button, -1 when none; after its Began phase only this id can
    /// keep hitting the button.
    /// </summary>
    public int inputId;
    /// <summary>
    /// When set, a disabled multi-state button keeps the normal atlas row, so the disabled look
    /// comes only from the greyscale shader values.
    /// </summary>
    private bool twoStateButton = false;

    private int numCapturedTouches = 0;
    /// <summary>
    /// Positions recorded by HitTest; the array holds 11 entries and the count restarts only when
    /// HitTest is called with id -1.
    /// </summary>
    private Vector2[] capturedTouches = new Vector2[11];

    private enum internalButtonState
    {
        kTouch,
        kNoTouch,
    }

    public enum ButtonState
    {
        kNormal,
        kPressed,
        kDisabled,
        kHeld,
        kMoved,
    }

    private internalButtonState internalState = internalButtonState.kNoTouch;
    private internalButtonState lastState = internalButtonState.kNoTouch;

    /// <summary>
    /// Every started button, kept sorted by z so that HitTest offers each touch to the lowest z
    /// first.
    /// </summary>
    private static List<rcHudButton> allButtons = new List<rcHudButton>();

    /// <summary>
    /// Moved buttons ignore hits and keep their state through PostUpdate; entering kMoved drops any
    /// current touch, and leaving it returns to kNormal only if the state is still kMoved.
    /// </summary>
    public void SetMoved(bool isMoved)
    {
        if (isMoved)
        {
            if (state != ButtonState.kDisabled)
            {
                state = ButtonState.kMoved;
                internalState = internalButtonState.kNoTouch;
            }
        }
        else if (state == ButtonState.kMoved)
        {
            state = ButtonState.kNormal;
        }
    }

    public bool Released
    {
        get
        {
            return released;
        }
    }

    public bool JustPressed
    {
        get
        {
            return justPressed;
        }
    }

    public bool JustReleased
    {
        get
        {
            return justReleased;
        }
    }

    public bool Pressed
    {
        get
        {
            return (state == ButtonState.kPressed);
        }
    }

    /// <summary>
    /// PostUpdate clears internalState at its end, so lastState keeps a touch visible for the frame
    /// after it was recorded.
    /// </summary>
    public bool Touched
    {
        get
        {
            return (internalState == internalButtonState.kTouch || lastState == internalButtonState.kTouch);
        }
    }

    /// <summary>
    /// Simulates a touch at the button's centre; because the centre lies inside screenExtent, the
    /// next PostUpdates produce the press edge and Released as a real touch would.
    /// </summary>
    public void Press()
    {
        internalState = internalButtonState.kTouch;
        lastTouchPosition = screenExtent.center;
    }

    /// <summary>
    /// PostUpdate resets the flag at its start, so it reads true only until then.
    /// </summary>
    public void Release()
    {
        released = true;

    }

    public void ResetHeldCounter()
    {
        heldCounter = 0.0f;
    }

    public bool TwoStateButton
    {
        set
        {
            twoStateButton = value;
        }
    }

    public TouchTracker CustomTouchTracker { get; set; }

    /// <summary>
    /// Cleared before base.AwakeVirtual runs, because this class writes per-button texture offsets
    /// and shader values to material.
    /// </summary>
    protected override void AwakeVirtual()
    {
        shareMaterials = false;
        base.AwakeVirtual();

        // Outside play mode the button stays visible for editing, whatever initVisible says.
        visible = Application.isPlaying ? initVisible : true;

        inputId = -1;

        if (useAutomaticGreyscale && multiState)
            twoStateButton = true;
    }

    public bool useAutomaticGreyscale = true;
    public float greyScaleValue = 1.0f;
    public Color disabledTint = Color.white;

    protected override void StartVirtual()
    {
        base.StartVirtual();
        allButtons.Add(this);
        // The list is sorted only when a button starts, so a z changed later takes effect only
        // when another button starts.
        allButtons.Sort((p1, p2) => p1.gameObject.transform.position.z.CompareTo(p2.gameObject.transform.position.z));
    }

    protected override void UpdateVirtual()
    {
        base.UpdateVirtual();
        // Only in play mode, the disabled state drives the greyscale amount and tint every frame,
        // overwriting hand-set values while automatic greyscale is on.
        if ( Application.isPlaying && useAutomaticGreyscale )
        {
            material.SetFloat("_Greyscale", disabled ? greyScaleValue : 0.0f);
            material.SetColor("_Color",disabled ? disabledTint : Color.white);
        }
    }

    // Force the material to either stay greyscale throughout the mission, or never greyscale.
    public void ForceGreyscale(bool b)
    {
        // Turning automatic greyscale off stops UpdateVirtual from overwriting the forced values;
        // false only resumes the automatic updates, which reset the look on the next
        // UpdateVirtual.
        if(b)
        {
            useAutomaticGreyscale = false;
            material.SetFloat("_Greyscale", greyScaleValue);
            material.SetColor("_Color",disabledTint);
        }
        else
        {
            useAutomaticGreyscale = true;
        }
    }

    /// <summary>
    /// Runs once per frame after hit testing and turns the touch from this frame and the previous
    /// one into state and edge flags.
    /// </summary>
    protected override void PostUpdate(Camera camera)
    {
        base.PostUpdate(camera);

        if (multiState)
        {
            // The atlas holds one row per state in enum order (kNormal 0, kPressed 1, kDisabled
            // 2), so a disabled button shifts the offset by -2 texel heights; held and moved reuse
            // the pressed and normal rows.
            ButtonState stateForImage = state;

            if (stateForImage == ButtonState.kHeld)
            {
                stateForImage = ButtonState.kPressed;
            }
            else if (twoStateButton && stateForImage == ButtonState.kDisabled)
            {
                stateForImage = ButtonState.kNormal;
            }
            else if (stateForImage == ButtonState.kMoved)
            {
                stateForImage = ButtonState.kNormal;
            }

            Vector2 t = new Vector2(0.0f, -((int)stateForImage) * GetTexelHeight());
            material.SetTextureOffset("_MainTex", t);
        }

        // A release counts only if the touch's last tracked position is still on the button;
        // dragging off before lifting leaves released false.
        released = false;
        if (lastState == internalButtonState.kTouch &&
            internalState == internalButtonState.kNoTouch)
        {
            if (screenExtent.Contains(lastTouchPosition))
            {
                released = true;
            }
            inputId = -1;
        }

        justPressed = (lastState == internalButtonState.kNoTouch && internalState == internalButtonState.kTouch);

        justReleased = (state != ButtonState.kMoved && (lastState == internalButtonState.kTouch &&
            internalState == internalButtonState.kNoTouch));

        // Toggle switches flip between pressed and normal on each press edge and ignore the
        // release; other buttons are pressed exactly while touched.
        if (toggleSwitch)
        {
            if (state != ButtonState.kDisabled && state != ButtonState.kMoved)
            {
                if (lastState == internalButtonState.kNoTouch &&
                    internalState == internalButtonState.kTouch)
                {
                    state = (state == ButtonState.kPressed ? ButtonState.kNormal : ButtonState.kPressed);
                }
            }
        }
        else
        {
            if (state != ButtonState.kDisabled && state != ButtonState.kMoved)
            {
                state = (internalState == internalButtonState.kTouch ? ButtonState.kPressed : ButtonState.kNormal);
            }
        }

        // The first touched frame resets the counter and later touched frames add deltaTime.
        // Example: with 0.4 s frames the counter reads 0.4, 0.8, then 1.2, and the state becomes
        // kHeld. While the touch lasts, the non-toggle branch above sets kPressed each frame
        // before this block sets kHeld again.
        if ((lastState == internalButtonState.kTouch
            && internalState == internalButtonState.kTouch)
            || loop)
        {
            heldCounter += Time.deltaTime;
            if (heldCounter > 1)
                state = ButtonState.kHeld;
        }
        else
        {
            heldCounter = 0.0f;
        }

        // Disabled and moved buttons keep internalState; every other button drops the touch here,
        // so it must be reported again next frame.
        lastState = internalState;
        if (state != ButtonState.kDisabled && state != ButtonState.kMoved)
            internalState = internalButtonState.kNoTouch;

    }

    /// <summary>
    /// Clears pending flags and the touch so that a re-enabled button does not report a stale
    /// press.
    /// </summary>
    void OnDisable()
    {
        released = false;
        justPressed = false;
        internalState = internalButtonState.kNoTouch;
    }

    void OnDestroy()
    {
        // Leaves the static list so that HitTest no longer reaches a destroyed button.
        allButtons.Remove(this);
        m_Texture = null;

        material = null;

    }

    public bool pressed
    {
        get
        {
            return (state == ButtonState.kPressed);
        }
    }

    public bool disabled
    {
        get
        {
            return (state == ButtonState.kDisabled);
        }
        // Clearing disabled sets kNormal from any state, including kMoved or kPressed.
        set
        {
            state = (value ? ButtonState.kDisabled : ButtonState.kNormal);
        }
    }

    public Vector2[] CapturedTouches
    {
        get
        {
            return capturedTouches;
        }
    }

    public int NumCapturedTouches
    {
        get
        {
            return numCapturedTouches;
        }
    }

    public static void Init()
    {
        if (Application.isPlaying)
        {
            // Adds HitTest to the shared touch tracker only in play mode; each call adds the
            // handler again.
            rcObjectMgr.touchTracker.hitTestDelegate += HitTest;
        }
    }

    /// <summary>
    /// Returns true when some button claimed the touch; a button takes part only if active,
    /// rendered or marked invisible, and neither disabled nor moved.
    /// </summary>
    public static bool HitTest(Vector2 pos, int id, TouchPhase phase)
    {

        bool gotHit = false;

        foreach (rcHudButton btn in allButtons)
        {
            if (btn.gameObject.activeInHierarchy)
            {
                if (btn.renderer.enabled || btn.invisible)
                    if (btn.state != ButtonState.kDisabled && btn.state != ButtonState.kMoved)
                    {
                        // A call with id -1 only clears each eligible button's captured-touch
                        // count.
                        if (id == -1)
                        {
                            btn.numCapturedTouches = 0;
                        }
                        else if (btn.screenExtent.Contains(pos))
                        {
                            if (!gotHit)
                            {
                                // A touch claims a button only when it begins on it or already
                                // owns it, so a finger sliding on from elsewhere does not press
                                // it.
                                if (phase == TouchPhase.Began || id == btn.inputId)
                                {
                                    if (btn.showHitting)
                                        rcLogger.LogError("Hitting " + btn.transform.parent.name + ". With id=" + id, rcLogger.LogFilters.all);

                                    btn.inputId = id;
                                    btn.internalState = internalButtonState.kTouch;
                                    btn.capturedTouches[btn.numCapturedTouches++] = pos;
                                    btn.lastTouchPosition = pos;
                                    gotHit = true;
                                }
                            }
                        }
                        else if (id >= 0 && btn.inputId == id)
                        {
                            btn.lastTouchPosition = pos;
                        }
                    }
            }
        }



        return gotHit;
    }
}


/// <summary>
/// newer version of the button controller for multis
/// </summary>
public class rcHudButtonController : MonoBehaviour
{
    public rcHudMultiStateButton[] m_buttons;

    /// <summary>
    /// The button most recently activated by a tap; Update selects it again whenever no button in
    /// the group is selected.
    /// </summary>
    private rcHudMultiStateButton lastActivatedButton = null;

    public int MaxNumActive;
    public bool CanAllBeDeactivated;
    public int[] InitialActive;

    private void Awake()
    {
        rcLogger.Log(name + ": Awake", rcLogger.LogFilters.all);
    }

    /// <summary>
    /// The given button keeps its own state.
    /// </summary>
    private void TurnOffExcept(rcHudMultiStateButton button)
    {
        rcLogger.Log(name + ": TurnOffExcept: " + button.name, rcLogger.LogFilters.all);
        foreach (rcHudMultiStateButton b in m_buttons)
        {
            if (b != button)
            {
                b.State = rcHudMultiStateButton.ButtonState.kNormal;
            }
        }

    }

    /// <summary>
    /// An index outside the array leaves none selected, and Update then selects lastActivatedButton
    /// again if it is set.
    /// </summary>
    public void SetSelected(int index)
    {
        rcLogger.Log(name + ": SetSelected: " + index, rcLogger.LogFilters.all);
        for (int i = 0; i < m_buttons.Length; i++)
        {
            if (i == index)
            {
                rcLogger.Log(name + ": Setting " + m_buttons[i].name + " selected", rcLogger.LogFilters.all);
                m_buttons[i].State = rcHudMultiStateButton.ButtonState.kSelected;
            }
            else
            {
                rcLogger.Log(name + ": Setting " + m_buttons[i].name + " deselected", rcLogger.LogFilters.all);
                m_buttons[i].State = rcHudMultiStateButton.ButtonState.kNormal;
            }
        }
    }

    void Update()
    {
        uint numSelected = 0;

        foreach (rcHudMultiStateButton button in m_buttons)
        {
            // A button that reports kSelected on its press, or on its release with
            // changeStateOnRelease, becomes the only selected one; the tap event fires only then.
            if ((button.JustPressed && !button.changeStateOnRelease) || (button.JustReleased && button.changeStateOnRelease))
            {
                if (button.State == rcHudMultiStateButton.ButtonState.kSelected)
                {
                    rcObjectMgr.eventMgr.FireTap();
                    TurnOffExcept(button);
                    lastActivatedButton = button;
                }
            }

            if (button.State == rcHudMultiStateButton.ButtonState.kSelected)
                numSelected++;

        }
        // Once any button has been activated, the group never ends a frame empty, because the last
        // activated button is selected again.
        if (numSelected == 0)
        {
            if (lastActivatedButton != null)
                lastActivatedButton.State = rcHudMultiStateButton.ButtonState.kSelected;
        }
    }
}
