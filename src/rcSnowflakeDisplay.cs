/*
 * A HUD element that shows the player's snowflake total and ticket count, slides horizontally
 * between startXOffset and targetXOffset, and animates changes to the total. UpdateVirtual polls
 * playerSettings every frame. When the total differs from reflectedCount, it starts a
 * RollUpToNewTotal coroutine and records the new total at once, and queued roll-ups run one after
 * another by waiting on rollUpRoutineActive. Show and Hide start the MoveOn and MoveOff
 * coroutines, guarded by movingIn and movingOut, and Show can schedule an automatic Hide. The
 * ticket text follows TicketCount unless SetTicketsNumber has pinned it until
 * AllowTicketNumberToUpdate is called.
 */
using UnityEngine;
using System.Collections;

public class rcSnowflakeDisplay : rcHudElement
{
    public TextMesh snowflakeText;
    public TextMesh increaseText;
    public TextMesh ticketsText;
    public GameObject ticketsIcon;
    
    public GameObject TicketDisplay;

    
    public GameObject increaseDisplay;
    
    private bool ticketsVisible;

    public float moveTime = 0.75f;

    /// <summary>
    /// Shown in place of the total while BoughtUnlimitedSnowflakes is set.
    /// </summary>
    private string unlimitedText = "999999";

    protected override void StartVirtual()
    {
        base.StartVirtual();

        ShowTicketCount(false);

        // Outside play mode reflectedCount stays 0, so the text shows "0".
        if (Application.isPlaying == true)
        {
            reflectedCount = rcObjectMgr.playerSettings.TotalSnowflakeCount;
        }

        startTicketDisplacement = this.TicketDisplay.transform.localPosition;
        
        // The offset at start is the hidden position that MoveOn leaves from and MoveOff returns
        // to.
        startXOffset = this.offsetFromAnchor.x;
        snowflakeText.text = reflectedCount.ToString();
        this.increaseDisplay.SetActive(false);

        this.offsetFromAnchor.x = startXOffset;

        shown = false;
        movingOut = false;
    }
    
    protected override void UpdateVirtual()
    {
        base.UpdateVirtual();
        
        if (Application.isPlaying == true)
        {
            if (ticketsVisible == true && manualTicketSet == false )
            {
                ticketsText.text = string.Empty + rcObjectMgr.playerSettings.TicketCount.ToString();
            }

            // In unlimited mode reflectedCount is not updated, so no roll-up starts.
            if (rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes)
            {
                this.snowflakeText.text = this.unlimitedText;
                this.increaseText.text = string.Empty;

            }
            else if (reflectedCount != rcObjectMgr.playerSettings.TotalSnowflakeCount)
            {
                // reflectedCount is updated right after, so the next frame sees no difference and
                // does not start a second coroutine for the same change.
                StartCoroutine(RollUpToNewTotal(reflectedCount, rcObjectMgr.playerSettings.TotalSnowflakeCount));
                reflectedCount = rcObjectMgr.playerSettings.TotalSnowflakeCount;
            }
        }
    }


    public void SetUnlimited()
    {
        if (rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes == true)
        {
            this.snowflakeText.text = this.unlimitedText;
            this.increaseText.text = string.Empty;

        }
    }
    public void SetTicketsNumber(int num)
    {
        ticketsText.text = num.ToString();
        // Stops UpdateVirtual from overwriting this number until AllowTicketNumberToUpdate is
        // called.
        manualTicketSet = true;
    }

    public void AllowTicketNumberToUpdate()
    {
        manualTicketSet = false;
    }

    public void ShowTicketCount(bool visible)
    {
        // Hides by disabling renderers rather than deactivating objects; ticketsVisible also gates
        // the per-frame text refresh.
        ticketsText.renderer.enabled = visible;

        foreach (Renderer r in ticketsIcon.GetComponentsInChildren<Renderer>())
        {
            r.enabled = visible;
        }

        ticketsVisible = visible;
    }
    
    private int reflectedCount;

    private float startXOffset;
    public float targetXOffset;

    private bool manualTicketSet;

    private bool shown;

    private bool movingIn;
    private bool movingOut;

    private Vector3 startTicketDisplacement = Vector3.zero;
    public float increaseDisplayYDisplacement = -0.2f;
    public float additionalYDisplacementNeeded = 0f;

    // Show the snowflakes on the screen.  You can also set a time here so that they always
    // get removed after a while.
    public void Show(float time = -1, float altMoveTime = 0f)
    {
        // A time above zero schedules Hide after that many seconds, but only while not yet fully
        // shown; the default -1 keeps the display up. An altMoveTime of 0 means moveTime is used.
        if (!movingIn)
        {
            if(this.gameObject.activeSelf)
            {
                movingIn = true;
                StartCoroutine(MoveOn(altMoveTime));
            }
        }
        
        if (!shown)
        {
            if (time > 0)
            {
                StartCoroutine(WaitAndRemove(time));
            }
        }
    }

    public void Hide(float altMoveTime = 0f)
    {
        if (!movingOut)
        {
            if(this.gameObject.activeSelf)
            {
                movingOut = true;
                StartCoroutine(MoveOff(altMoveTime));
            }
        }
    }

    /// Update the display so that the numbers roll up to the new target over a period
    /// of time.
    private bool rollUpRoutineActive;
    
    private IEnumerator RollUpToNewTotal(int start, int end)
    {
        // Wait for any previous roll-up to finish
        while (rollUpRoutineActive)
        {
            yield return null;
        }

        this.increaseDisplay.SetActive(true);

        rollUpRoutineActive = true;
        float timer = 0;

        // Negative when snowflakes are spent, e.g. 300 to 100 gives -200, which is shown as "-200"
        // with no plus prefix.
        int increase = end - start;

        if (!rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes)
        {
            // A gain of 0 to 15 sets timer to 1, so the loop below never runs and the total jumps
            // straight to end with no increase text.
            if (increase >= 0 && increase <= 15)
            {
                timer = 1;
                this.increaseText.text = string.Empty;
            }
            else
            {
                increaseText.text = (increase > 0 ? "+ " : string.Empty) + increase.ToString();
            }
        }
        else
        {
            this.snowflakeText.text = this.unlimitedText;
            this.increaseText.text = "infi";
        }

        while (timer < 1)
        {
            // Mathf.Lerp clamps its fraction to 0..1, so the number holds at start until timer
            // reaches about 0.18 and reaches end near 0.78. Example: 100 to 300 at timer 0.48
            // gives a fraction of 0.49968 and shows 199.
            snowflakeText.text = ((int)Mathf.Lerp(start, end, (timer * 1.666f) - 0.3f)).ToString();
            // At 0.75 per second the roll-up lasts about 1.33 seconds.
            timer += Time.deltaTime * 0.75f;

            if (!rcObjectMgr.playerSettings.BoughtUnlimitedSnowflakes)
            {
                if (increase >= 0 && increase <= 15)
                {
                    timer = 1;
                }
                else
                {
                    increaseText.text = (increase > 0 ? "+ " : string.Empty) + increase.ToString();

                    // In the first fifth the increase display and ticket display slide down toward
                    // increaseDisplayYDisplacement; with the default -0.2, timer 0.1 gives -0.1.
                    // The last fifth slides them back, and in between they hold the full offset.
                    // additionalYDisplacementNeeded exposes the current offset.
                    if (timer < 0.2f)
                    {
                        Vector3 dis = new Vector3(0, Mathf.Clamp01(timer*5f)*increaseDisplayYDisplacement, 0);

                        increaseDisplay.transform.localPosition = new Vector3(increaseDisplay.transform.localPosition.x, dis.y,
                                                                              increaseDisplay.transform.localPosition.z);
                        additionalYDisplacementNeeded = dis.y;
                        TicketDisplay.transform.localPosition = startTicketDisplacement + dis;
                    }
                    else if(timer > 0.8f)
                    {
                        Vector3 dis = new Vector3(0, Mathf.Clamp01((1f - timer)*5f)*increaseDisplayYDisplacement, 0);
                        increaseDisplay.transform.localPosition = new Vector3(increaseDisplay.transform.localPosition.x, dis.y,
                            increaseDisplay.transform.localPosition.z);

                        additionalYDisplacementNeeded = dis.y;
                        TicketDisplay.transform.localPosition = startTicketDisplacement + dis;
                    }
                    else
                    {
                        TicketDisplay.transform.localPosition = startTicketDisplacement + new Vector3(0, increaseDisplayYDisplacement, 0);
                        additionalYDisplacementNeeded = increaseDisplayYDisplacement;
                        
                    }
                }
            }
            else
            {
                this.snowflakeText.text = this.unlimitedText;
                this.increaseText.text = "infi";

            }
            yield return null;
        }

        // Restores the rest positions and the exact total once the roll-up ends.
        increaseText.text = string.Empty;
        TicketDisplay.transform.localPosition = startTicketDisplacement;
        additionalYDisplacementNeeded = 0;
        snowflakeText.text = end.ToString();
        this.increaseDisplay.SetActive(false);
        rollUpRoutineActive = false;
    }

    private IEnumerator WaitAndRemove(float time)
    {
        yield return new WaitForSeconds(time);

        Hide(0f);
    }
    
    private IEnumerator MoveOn(float altMoveTime = 0)

    {
        // When already shown, this only delays one frame; it does not stop the move.
        if (shown)
        {
            yield return null;
        }

        if (altMoveTime == 0)
        {
            altMoveTime = moveTime;
        }

        float timer = 0;
        
        // Already in place: a timer of 1 makes the loop run once and snap to the target.
        if (offsetFromAnchor.x == targetXOffset)
        {
            timer = 1f;
        }
        
        while (timer <= 1f)
        {
            
            offsetFromAnchor.x = Mathf.Lerp(startXOffset, targetXOffset, timer);
            yield return null;
            // Time.deltaTime is 0 while Time.timeScale is 0, so falling back to fixedDeltaTime
            // keeps the slide moving during a pause. With moveTime 0.75 at 60 frames per second,
            // the slide takes about 45 frames.
            timer += Time.deltaTime == 0f ? Time.fixedDeltaTime / altMoveTime : Time.deltaTime / altMoveTime;
        }
        
        yield return null;

        offsetFromAnchor.x = targetXOffset;
        shown = true;
        movingIn = false;
    }

    private IEnumerator MoveOff(float altMoveTime = 0)
    {
        if (!shown)
        {
            yield return null;
        }

        if (altMoveTime == 0)
        {
            altMoveTime = moveTime;
        }

        float timer = 0;

        if (offsetFromAnchor.x == startXOffset)
        {
            timer = 1f;
        }
        
        while (timer <= 1f)
        {
            offsetFromAnchor.x = Mathf.Lerp(targetXOffset, startXOffset, timer);
            yield return null;
            // Uses the same pause-proof step as MoveOn.
            timer += Time.deltaTime == 0f ? Time.fixedDeltaTime / altMoveTime : Time.deltaTime / altMoveTime;
        }

        yield return null;

        offsetFromAnchor.x = startXOffset;

        shown = false;
        movingOut = false;
    }

}
