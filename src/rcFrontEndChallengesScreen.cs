/*
 * Shows the player's current challenges, one display slot per challenge with a title, icon,
 * progress bar, tick and skip button, and animates their progress. OnActivate or OnPauseActivate
 * takes the challenge list from rcChallengeManager and fills every slot through
 * UpdateChallengeText. It then either shows a one-time message prompt or starts the progress
 * animation. On the first screen after a game, DoEndGameChallengeStuff moves each bar from shown
 * to real progress in turn, slides completed challenges out and replaces them, then clears the
 * last game data. Otherwise DoNoGameUpdate sets every bar at once. UpdateVirtual shares the
 * isEndGameStuffDone and isSkippingUpdate flags with that coroutine, so the next button can cut
 * the sequence short or move on once it has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rcFrontEndChallengesScreen : rcFrontEndScreen
{
    /// <summary>
    /// When set, the back button returns to the main menu through this controller. Otherwise
    /// frontEndShopController handles going back.
    /// </summary>
    public rcFrontEnd frontEndController;
    public rcFrontEndShop frontEndShopController;
    public rcHudButton backButton;
    public rcHudButton nextButton;
    public GameObject messagePrompt;
    public rcHudButton messageOkButton;
    /// <summary>
    /// Holds icons keyed by a challenge's iconType. UpdateChallengeText takes icons from here and
    /// reparents them onto the display slots.
    /// </summary>
    public ChallengeIconManager ChallengesIconManager;

    private rcChallengeManager challengeManager;

    /// <summary>
    /// Slot i shows displayChallenges[i], so there must be at least as many slots as challenges on
    /// screen.
    /// </summary>
    public rcFrontEndChallengeInfo[] challengeDisplays;

    private bool isFirstScreen;
    /// <summary>
    /// Keeps the value of isFirstScreen while the message prompt is open, so pressing OK can still
    /// choose between the end-of-game sequence and the instant update.
    /// </summary>
    private bool isFirstScreenOnPrompt;
    /// <summary>
    /// Becomes true only when DoEndGameChallengeStuff has finished. Until then the next button only
    /// asks the sequence to skip.
    /// </summary>
    private bool isEndGameStuffDone;
    /// <summary>
    /// Set by a next press during the end-of-game sequence. The coroutine then stops waiting and
    /// plays every remaining animation instantly.
    /// </summary>
    private bool isSkippingUpdate;
    /// <summary>
    /// Set by OnPauseActivate and cleared by OnActivate. It stops the prompt's OK button from
    /// starting the end-of-game sequence while paused.
    /// </summary>
    private bool isInPause;

    private List<rcBaseChallenge> displayChallenges;

    protected override void AwakeVirtual()
    {
        base.AwakeVirtual();
    }

    /// <summary>
    /// When not NONE, its integer value is used as the slot index that DelayReplaceChallenge
    /// replaces after activation. Once that replacement finishes, it is reset and the screen goes
    /// back.
    /// </summary>
    public rcChallengeManager.ChallengeLength manualSkip = rcChallengeManager.ChallengeLength.NONE;

    /// <summary>
    /// Seconds left before the next button acts as if pressed, counted down in UpdateVirtual. For
    /// example, at 60 frames per second, 4.0 drops below zero after about 240 frames.
    /// </summary>
    private float timeout = 4.0f;

    // Use this for initialization
    protected override void StartVirtual()
    {
        base.StartVirtual();
        // UpdateChallengeText fetches the singleton again if this is still null when it runs.
        challengeManager = rcChallengeManager.GetInstance();

        manualSkip = rcChallengeManager.ChallengeLength.NONE;
        timeout = 4.0f;
    }

    public override void OnExit()
    {
        base.OnExit();
        // Icons from ChallengesIconManager stay parented under the slots, so they are hidden when
        // the screen is left.
        foreach (rcFrontEndChallengeInfo displayChallenge in challengeDisplays)
        {
            displayChallenge.icon.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    protected override void UpdateVirtual()
    {
        base.UpdateVirtual();

        // While the prompt is visible, only its OK button is handled and the timeout does not
        // count down.
        if (messagePrompt && messagePrompt.activeSelf)
        {
            if (messageOkButton.Released)
            {
                rcObjectMgr.eventMgr.FireTap();
                messagePrompt.SetActive(false);
                rcObjectMgr.playerSettings.HasSeenChallengePrompt = true;

                // The end-of-game sequence runs only if the screen was opened as the first screen
                // and not from the pause menu. In every other case the bars are set instantly.
                if (isFirstScreenOnPrompt && !isInPause)
                {
                    StartCoroutine(DoEndGameChallengeStuff());
                }
                else
                {
                    SetChallengeProgess();
                }
                UpdateSnowflakes();
                isFirstScreenOnPrompt = false;
            }
        }
        else
        {
            // When a back button is assigned, the next button is never checked, so one screen uses
            // one or the other.
            if (backButton)
            {
                if (backButton.Released)
                {
                    foreach (rcFrontEndChallengeInfo displayChallenge in challengeDisplays)
                    {
                        displayChallenge.icon.gameObject.SetActive(false);
                    }

                    rcObjectMgr.eventMgr.FireTap();
                    if (frontEndController)
                    {
                        frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.MAIN_MENU, false);
                    }
                    else if (frontEndShopController)
                    {
                        frontEndShopController.GoBack();
                    }
                }
            }
            else if (nextButton)
            {
                // Auto-advance happens only once the timeout has run out and the end-of-game
                // sequence is done.
                if (nextButton.Released || (timeout < 0.0f && isEndGameStuffDone))
                {
                    rcObjectMgr.eventMgr.FireTap();
                    // A press during the sequence only sets the skip flag. DoEndGameChallengeStuff
                    // then changes to the results screen itself.
                    if (!isEndGameStuffDone)
                    {
                        isSkippingUpdate = true;
                    }
                    else if (frontEndController.resultsScreen != null)
                    {
                        frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.RESULTS, false);
                    }
                }
            }

            // The timeout runs only when there is a shop or a results screen to move on to.
            if (frontEndShopController || (frontEndController && frontEndController.resultsScreen != null))
            {
                timeout -= Time.deltaTime;
            }
        }
    }

    private void SetChallengeProgess()
    {
        StartCoroutine(DoNoGameUpdate());
    }

    /// <summary>
    /// Sets every bar in a single frame. UpdateProgress is started with skip true, so it never
    /// yields and completes inside StartCoroutine.
    /// </summary>
    private IEnumerator DoNoGameUpdate()
    {
        for (int i = 0; i < displayChallenges.Count; ++i)
        {
            rcBaseChallenge challenge = displayChallenges[i];
            float shownProgress = challenge.GetShownProgress();
            float realProgress = challenge.GetRealProgress();

            // A completed challenge is forced to a full bar, so the tick icon shows even when its
            // real progress is below 1.
            if (challenge.IsComplete(false))
            {
                realProgress = shownProgress = 1.0f;
            }

            StartCoroutine(UpdateProgress(i, shownProgress, realProgress, true));

            // Update runs after shown and real progress were read, so the bar uses the values from
            // before this update.
            challenge.Update();
        }

        yield return null;
    }

    private IEnumerator DoEndGameChallengeStuff()
    {
        if (nextButton)
        {
            nextButton.gameObject.SetActive(true);
        }

        isEndGameStuffDone = false;
        isSkippingUpdate = false;

        // Waits up to one second in 0.1 s steps, checking the skip flag at each step so a next
        // press cuts the wait short.
        float totalDelay = 1.0f;
        float currentDelay = 0.0f;
        while (currentDelay < totalDelay && !isSkippingUpdate)
        {
            currentDelay += 0.1f;
            yield return new WaitForSeconds(0.1f);
        }

        for (int i = 0; i < displayChallenges.Count; ++i)
        {
            rcBaseChallenge challenge = displayChallenges[i];
            float shownProgress = challenge.GetShownProgress();
            float realProgress = challenge.GetRealProgress();

            if (realProgress != shownProgress)
            {
                // Without skipping, each animation is awaited and followed by a 0.5 s pause, so
                // the slots animate one after another. With skipping, the instant version is
                // started instead.
                if (!isSkippingUpdate)
                {
                    yield return StartCoroutine(UpdateProgress(i, shownProgress, realProgress));
                    yield return new WaitForSeconds(0.5f);
                }
                else
                {
                    StartCoroutine(UpdateProgress(i, shownProgress, realProgress, true));
                }
            }

            challenge.Update();

            // A completed challenge is replaced in the same slot, using the same awaited or
            // instant choice as the progress animation.
            if (challenge.IsComplete(false))
            {
                if (!isSkippingUpdate)
                {
                    yield return StartCoroutine(ReplaceChallenge(i));
                    yield return new WaitForSeconds(0.5f);
                }
                else
                {
                    StartCoroutine(ReplaceChallenge(i, true));
                }
            }
        }

        if (!isSkippingUpdate)
        {
            yield return new WaitForSeconds(1.0f);
        }

        isEndGameStuffDone = true;
        rcObjectMgr.playerSettings.ClearLastGameData();

        // A skipping press did not change screen itself, so the coroutine moves to the results
        // screen here.
        if (isSkippingUpdate)
        {
            frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.RESULTS, false);
        }
    }

    /// <summary>
    /// Lerps the bar from shownProgress to realProgress over one second of Time.time. For example,
    /// going from 0.2 to 0.6, halfway through draws 40%. With skip, timePassed starts just under
    /// one second, so one near-final value is drawn, then the loop exits without yielding.
    /// </summary>
    private IEnumerator UpdateProgress(int index, float shownProgress, float realProgress, bool skip = false)
    {
        rcFrontEndChallengeInfo challengeDisplay = challengeDisplays[index];

        float timeToUpdate = 1.0f;
        float startTime = Time.time;
        float timePassed = Time.time - startTime;
        if (skip)
        {
            timePassed = timeToUpdate - 0.0001f;
        }
        while (timePassed < timeToUpdate)
        {
            float factor = timePassed / timeToUpdate;

            float progress = Mathf.Lerp(shownProgress, realProgress, factor);

            challengeDisplay.progressBar.SetBarPercentage(progress * 100.0f);

            if (!skip)
            {
                yield return null;
            }

            timePassed = Time.time - startTime;
            if (skip)
            {
                timePassed = timeToUpdate;
            }
        }

        // The tick is shown once real progress reaches 1, whether the bar was animated or skipped.
        if (realProgress >= 1.0f)
        {
            challengeDisplay.tickIcon.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Slides the slot 1.5 units left over 0.5 s, assigns and shows a new challenge while it is off
    /// position, then slides it in from 1.5 units right back to its start. ignoreAnchor on the
    /// bar's parent stays set for the whole move. For example, a slot at x 2 moves to 0.5, then
    /// returns from 3.5 to 2.
    /// </summary>
    private IEnumerator ReplaceChallenge(int index, bool skip = false)
    {
        rcFrontEndChallengeInfo challengeDisplay = challengeDisplays[index];

        rcHudElement anchorElement = challengeDisplay.progressBar.transform.parent.GetComponent<rcHudElement>();
        anchorElement.ignoreAnchor = true;

        // Finds the skip button by its child name and caches it on the slot the first time.
        if (challengeDisplay.skipButton == null)
        {
            challengeDisplay.skipButton = challengeDisplay.transform.FindChild("SkipButton").gameObject;
        }
        challengeDisplay.skipButton.SetActive(false);

        rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Challenge_Skip", rcAction.AudioType.SFX, false);

        float startPos = challengeDisplay.gameObject.transform.position.x;
        float endPos = startPos - 1.5f;
        float timeToMoveOff = 0.5f;

        Vector3 pos = challengeDisplay.gameObject.transform.position;

        float startTime = Time.time;
        float timePassed = Time.time - startTime;
        if (skip)
        {
            // Starting just below the end time makes the skip path draw one position near the end.
            timePassed = timeToMoveOff - 0.0001f;
        }
        while (timePassed < timeToMoveOff)
        {
            float factor = timePassed / timeToMoveOff;

            pos.x = Mathf.Lerp(startPos, endPos, factor);
            challengeDisplay.gameObject.transform.position = pos;


            if (!skip)
            {
                yield return null;
            }

            timePassed = Time.time - startTime;
            if (skip)
            {
                // Pushing timePassed past the end leaves the loop after that single draw.
                timePassed = timeToMoveOff + 1.0f;
            }
        }

        challengeDisplay.tickIcon.gameObject.SetActive(false);

        challengeDisplay.icon.gameObject.SetActive(false);

        // The manager puts a new challenge in this slot, and UpdateChallengeText then refreshes
        // the title, bar, icon and skip button before the slot slides back.
        challengeManager.AssignNewChallenge(index);
        UpdateChallengeText(index);

        endPos = startPos;
        startPos += 1.5f;

        startTime = Time.time;
        timePassed = Time.time - startTime;
        if (skip)
        {
            timePassed = timeToMoveOff - 0.0001f;
        }
        while (timePassed < timeToMoveOff)
        {
            float factor = timePassed / timeToMoveOff;

            pos.x = Mathf.Lerp(startPos, endPos, factor);
            challengeDisplay.gameObject.transform.position = pos;


            if (!skip)
            {
                yield return null;
            }

            timePassed = Time.time - startTime;
            if (skip)
            {
                timePassed = timeToMoveOff + 1.0f;
            }
        }

        // Snaps to the exact start x, since the loop stops before the lerp factor reaches 1.
        pos.x = endPos;
        challengeDisplay.gameObject.transform.position = pos;

        anchorElement.ignoreAnchor = false;

        challengeDisplay.skipButton.SetActive(true);

        // A manual skip ends by leaving the screen: at once through frontEndController, or after
        // three seconds through DelayGoBack in the shop.
        if (manualSkip != rcChallengeManager.ChallengeLength.NONE)
        {
            manualSkip = rcChallengeManager.ChallengeLength.NONE;
            if (frontEndController)
            {
                frontEndController.GoBack();
            }
            else if (frontEndShopController)
            {
                Invoke("DelayGoBack", 3.0f);
            }
        }
    }

    /// <summary>
    /// Pause entry point. It shows OnScreenChallenges and calls Update on each challenge, then
    /// shows the prompt or sets the bars instantly. It never starts the end-of-game sequence here,
    /// and isInPause keeps the prompt's OK button from starting it.
    /// </summary>
    public void OnPauseActivate()
    {
        isFirstScreen = true;
        isInPause = true;

        displayChallenges = rcChallengeManager.GetInstance().OnScreenChallenges;
        rcLogger.Log("challenges=" + displayChallenges.Count, rcLogger.LogFilters.all);
        for (int i = 0; i < displayChallenges.Count; ++i)
        {
            UpdateChallengeText(i);
            displayChallenges[i].Update();
        }

        if (messagePrompt)
        {
            if (!rcObjectMgr.playerSettings.HasSeenChallengePrompt)
            {
                messagePrompt.SetActive(true);
                isFirstScreenOnPrompt = isFirstScreen;
                return;
            }
            else
            {
                messagePrompt.SetActive(false);
                SetChallengeProgess();
            }
        }
        else
        {
            SetChallengeProgess();
        }

        UpdateSnowflakes();
    }

    public override void OnActivate(bool firstScreen)
    {
        isInPause = false;
        isFirstScreen = firstScreen;
        if (backButton)
        {
            // After a game the back button is hidden. The next button stays hidden until
            // DoEndGameChallengeStuff shows it.
            if (isFirstScreen)
            {
                backButton.gameObject.SetActive(false);
            }
            else
            {
                backButton.gameObject.SetActive(true);
            }
        }
        if (nextButton)
        {
            nextButton.gameObject.SetActive(false);
        }
        if (frontEndController && frontEndController.MainController)
        {
            displayChallenges = challengeManager.CurrentChallenges;
        }
        else
        {
            // Outside the main controller, the manager is initialised on first use before its
            // challenges are read.
            if (challengeManager && !challengeManager.IsInitialised)
            {
                challengeManager.Init(true);
            }
            displayChallenges = challengeManager.CurrentChallenges;
        }
        rcLogger.Log("challenges=" + displayChallenges.Count, rcLogger.LogFilters.all);
        for (int i = 0; i < displayChallenges.Count; ++i)
        {
            UpdateChallengeText(i);
        }

        if (messagePrompt)
        {
            if (!rcObjectMgr.playerSettings.HasSeenChallengePrompt)
            {
                messagePrompt.SetActive(true);
                isFirstScreenOnPrompt = isFirstScreen;
                // Returning here also skips the frontEndController lookup and the manual-skip
                // scheduling below.
                return;
            }
            else
            {
                messagePrompt.SetActive(false);
            }
        }

        if (isFirstScreen)
        {
            StartCoroutine(DoEndGameChallengeStuff());
        }
        else
        {
            SetChallengeProgess();
        }

        // Without an assigned controller, the screen borrows the HUD controller's front end, which
        // the next button and the skip path rely on.
        if (!this.frontEndController && rcHUDController.GetInstance())
        {
            frontEndController = rcHUDController.GetInstance().frontEnd;
        }

        UpdateSnowflakes();

        if (manualSkip != rcChallengeManager.ChallengeLength.NONE)
        {
            // The manual replacement starts two seconds after activation.
            Invoke("DelayReplaceChallenge", 2.0f);
        }
    }

    private void DelayReplaceChallenge()
    {
        // The manager's info for the slot is replaced first, then the animated replacement runs.
        // That animation also calls AssignNewChallenge for the same index.
        challengeManager.ReplaceChallengeInfo((int)manualSkip);

        StartCoroutine(ReplaceChallenge((int)manualSkip));
    }

    private void DelayGoBack()
    {
        frontEndShopController.GoBack();
    }

    /// <summary>
    /// Fills slot index from displayChallenges[index]: the title, the bar at shown progress, an
    /// icon chosen by iconType, and skip button visibility.
    /// </summary>
    private void UpdateChallengeText(int index)
    {
        if (challengeManager == null)
        {
            challengeManager = rcChallengeManager.GetInstance();
        }

        if (challengeDisplays == null)
        {
            Debug.LogError("Challenge display null");
        }
        if (challengeDisplays.Length <= index)
        {
            Debug.LogError("Index out of range");
        }
        if (challengeDisplays[index].progressBar == null)
        {
            Debug.LogError("progress bar null");
        }
        if (displayChallenges == null)
        {
            Debug.LogError("CurrentChallenges null");
        }
        if (index >= displayChallenges.Count)
        {
            Debug.LogError("index out of range");
        }

        challengeDisplays[index].title.SetText(displayChallenges[index].Title);
        challengeDisplays[index].progressBar.SetBarPercentage(displayChallenges[index].GetShownProgress() * 100.0f);

        if (displayChallenges[index] != null)
        {
            // If the key is missing, the slot keeps whatever icon it held before.
            if (ChallengesIconManager.ChallengeIconDictionary.ContainsKey(displayChallenges[index].iconType))
            {
                challengeDisplays[index].icon = ChallengesIconManager.ChallengeIconDictionary[displayChallenges[index].iconType];
            }
            else
            {
                Debug.LogError("No Key");
            }

            challengeDisplays[index].icon.transform.parent = challengeDisplays[index].backgroundIcon.transform;
            // Centres the icon on its background, with a small negative local z offset from it.
            challengeDisplays[index].icon.transform.localPosition = new Vector3(0, 0, -0.1f);
            challengeDisplays[index].icon.GetComponent<MeshRenderer>().enabled = true;
            challengeDisplays[index].icon.gameObject.SetActive(true);

            if (challengeDisplays[index].skipButton == null)
            {
                challengeDisplays[index].skipButton = challengeDisplays[index].transform.FindChild("SkipButton").gameObject;
            }
            // Only incomplete challenges offer a skip button.
            challengeDisplays[index].skipButton.gameObject.SetActive(!displayChallenges[index].IsComplete(false));
        }
    }

    private void UpdateSnowflakes()
    {
    }

    /// <summary>
    /// Public entry point that sets every bar to the current progress without animation.
    /// </summary>
    public void InGameUpdate()
    {
        SetChallengeProgess();
    }
}
