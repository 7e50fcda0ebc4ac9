/*
 * Keeps a table of event name to rcActionList assets loaded from the Resources Events folder, and
 * plays an event by cloning its list and running the actions one after another in a coroutine on a
 * chosen GameObject. Clones go into startedActions, which Update prunes once none of their actions
 * has a source that is playing or paused. currentAudioActions is filled by rcAction.PlayClip
 * through rcObjectMgr.eventMgr, and the voice-clash check and the global stop, pause and resume
 * calls walk it. A list starts only if its audio type is enabled in player settings and its name
 * passes the start gate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rcEventMgr : MonoBehaviour 
{

    /// <summary>
    /// Keyed by asset name when preloaded, or by event id when loaded one by one. The string Fire
    /// overload overwrites an entry with the copy it runs.
    /// </summary>
    private Dictionary<string, rcActionList> eventTable = new Dictionary<string, rcActionList>();

    private AudioSource defaultAudioSrc;    // Not used

    /// <summary>
    /// Set once a preload pass has run, even if it found nothing, so later lookups skip
    /// Resources.LoadAll until Clear resets it.
    /// </summary>
    private bool audioLoaded;
    private bool bPreloadAllEvents = true;
	/// <summary>
	/// Holds actions that have started a clip. Each rcAction.PlayClip adds itself here, and
	/// CleanupCurrentlyPlayingAudioActions drops finished ones each frame.
	/// </summary>
	[HideInInspector]
	public List<rcAction> currentAudioActions;
	/// <summary>
	/// Names still allowed to start while canStartAnyNewActionList is false.
	/// DisableCanStartAnyNewActionList empties it, so names must be added after that call.
	/// </summary>
	[HideInInspector]
	public List<string> canStartSpecificActionList;
	/// <summary>
	/// When true, PlayClip logs each voice clip it discards because another voice clip is playing.
	/// </summary>
	[HideInInspector]
	public bool ShowVOClashes;
    
    /// <summary>
    /// Running clones returned by Fire. Stop, RecycleAudioSource and the pause and resume calls
    /// walk these.
    /// </summary>
    private List<rcActionList> startedActions = new List<rcActionList>();
    private bool canStartAnyNewActionList = true;

    private void Awake()
    {
        defaultAudioSrc = gameObject.AddComponent<AudioSource>();
		// The lists are built here, so methods that read currentAudioActions before Awake see null
		// and return early through their null checks.
		currentAudioActions = new List<rcAction>();
		canStartSpecificActionList = new List<string>();
    }

    /// <summary>
    /// audioLoaded is reset, so with preloading on, the next lookup reloads the table.
    /// Only sources on this object lose their clip.
    /// </summary>
    public void Clear()
    {
        eventTable.Clear();
        audioLoaded = false;
        AudioSource[] aSource = GetComponents<AudioSource>();
        foreach (AudioSource src in aSource)
        {
            src.clip = null;
        }
    }

    void OnDestroy()
    {
        // Disables every AudioSource on this object and its children; PlayClip's pool only reuses
        // enabled sources.
        AudioSource[] audioSrcs = gameObject.GetComponentsInChildren<AudioSource>();
        foreach( AudioSource audio in audioSrcs)
        {
            audio.enabled = false;
        }
    }

    void Start()
    {
        loadAllEvents();
    }

    private void loadAllEvents()
    {
        // Does nothing when preloading is off or a pass has already run. Assets that are not
        // rcActionList are skipped, and of two assets with the same name the one loaded later
        // stays in the table.
        if (bPreloadAllEvents && !audioLoaded)
        {
            // Preload audio
            Object[] eventControllers = Resources.LoadAll("Events", typeof(rcActionList));
            if (eventControllers != null && eventControllers.Length > 0)
            {
                foreach (Object eObj in eventControllers)
                {
                    rcActionList eventController = eObj as rcActionList;
                    if (eventController != null)
                    {
                        eventTable[eObj.name] = eventController;
                    }
                }
            }
            audioLoaded = true;
        }
    }

    public void ClearActiveActionLists()
    {
        startedActions.Clear();
    }

    // Update the started actions. We'll use these to determine which actions are still going/done. 
    void Update()
    {
		CleanupCurrentlyPlayingAudioActions();
        // Lists to drop are gathered first and removed after the loop, because removing from
        // startedActions inside its foreach would throw.
        List<rcActionList> destroyedActions = new List<rcActionList>();
        // 1. Loop through started actions
        foreach (rcActionList startedList in startedActions)
        {
            // isDone stays true only if no action holds a source, and isPaused stays true only if
            // no held source is playing or paused; either one marks the list for removal. For
            // example, one action whose clip has ended plus one with no source gives isDone false
            // and isPaused true, so the list is removed.
            bool isDone = true;
            bool isPaused = true;
            // 2. Loop through these actions
            foreach (rcAction action in startedList.actions)
            {
                // if the action is still playing, set our flag to false, stating that the event is still processing
                if (action.currentSrc != null) isDone = false;
                if (action.currentSrc != null)
                {
                    if (action.currentSrc.isPlaying || action.pause)
                    {
                        isPaused = false;
                    }
                }
            }

            // Any that are done (no audio sources) can be discarded
            if (isDone || isPaused)
            {
                destroyedActions.Add(startedList);
            }
        }

        foreach (rcActionList destroyedList in destroyedActions)
        {
            startedActions.Remove(destroyedList);
        }
    }

	/// <summary>
	/// Called by PlayClip before it reuses an idle source, so no started action keeps pointing at a
	/// source that now plays another clip. Entries in currentAudioActions are not touched.
	/// </summary>
	public void RecycleAudioSource(AudioSource src)
	{
		// Find action with AudioSource if it exists
		foreach (rcActionList startedList in startedActions)
		{
			foreach (rcAction action in startedList.actions)
			{
				if (action.currentSrc == src)
				{
					action.currentSrc = null;
				}
			}
		}
	}
	
    public void Stop(rcActionList actionList) 
	{
        // Setting actionList.done makes ExecuteAsync for this list break after the current action,
        // and the per-action done ends that action's wait loop, so later actions in the list do
        // not start. Actions without a source are left as they are.
        if (actionList == null) return;
        foreach (rcAction a in actionList.actions)
        {
            if (a != null && a.currentSrc != null)
            {
                a.currentSrc.Stop();
                a.done = true;
            }
        }
        actionList.done = true;
        if (startedActions.Contains(actionList))
        {
            startedActions.Remove(actionList);
        }
    }

    public void SetVolume(rcActionList actionList, float volume)
    {
        // Sets the volume on each action's current source; actions with none are skipped.
        if (actionList != null)
        {
            foreach (rcAction action in actionList.actions)
            {
                action.SetVolume(volume);
            }
        }
    }

    //Used to fade the actionList. Adding (+amount) to the volume per second.
    public bool Fade(rcActionList actionList, float amount)
    {
        // amount is per second: with amount -0.5 and a 0.02 s frame, each source drops by 0.01.
        // Returns true as soon as any one action reaches 0 when fading down, or its desired volume
        // of 1 when fading up, not when all do. Actions without a source never report true.
        bool targetReached = false;
        if (actionList != null)
        {
            foreach (rcAction action in actionList.actions)
            {
                if (action.Fade(amount * Time.deltaTime))
                {
                    targetReached = true;
                }
            }
        }
        return targetReached;       
    }

    public bool IsPlaying(rcActionList actionList)
    {
        // A null list counts as finished, so it is reported as not playing.
        return !AllSoundsFinished(actionList);
    }

    public bool AllSoundsFinished(rcActionList actionList)
    {
        // Actions without a source count as finished. Any action with a source that is playing, or
        // that is not yet done, keeps the list unfinished.
        bool finished = true;
        if (actionList != null)
        {
            foreach (rcAction action in actionList.actions)
            {
                if (action != null && action.currentSrc != null)
                {
                    if (action.currentSrc.isPlaying || !action.done )
                    {
                        finished = false;
                        break;
                    }
                }
            }
        }
        return finished;
    }

    public rcActionList FindActionList(string eventId)
    {
        // With preloading off, an id not yet cached is loaded from Events/<id> and cached, or null
        // is returned. Otherwise loadAllEvents runs, which loads only once, and the id is read
        // from the table, giving null if no asset had that name.
        rcActionList actionList = null;
        // If a particular action list is not preloaded, try to find it in the resources folder under /Events/
        if (!bPreloadAllEvents && !eventTable.ContainsKey(eventId))
        {
            string eventResource = "Events/" + eventId;
            actionList = Resources.Load(eventResource) as rcActionList;
            if (actionList != null)
            {
                rcLogger.Log("eventTable[" + eventId + "] = " + actionList);
                eventTable[eventId] = actionList; 
            }
            else
            {
                rcLogger.Log("Could not load event: " + eventResource);
                return null;
            }
        }
        else
        {
            // lazy-loading
            loadAllEvents();
        }
        if (eventTable.ContainsKey(eventId))	
        {
            actionList = eventTable[eventId];
        }

        return actionList;
    }

    public rcActionList Fire(rcActionList actionList, rcAction.AudioType type, bool addToStartedList = true)
    {
		// Cloning gives this run its own done flags, sources and indices, and it plays on this
		// manager's GameObject. Unlike the string overloads, it does not write the type into the
		// actions. It returns null if either gate fails.
		if( CanPlayType(type) == false )
			return null;
		
        rcActionList newList = null;
        if( actionList != null && CanPlayActionList(actionList.name))
        {
            newList = actionList.Clone();
            StartCoroutine(ExecuteAsync(newList, gameObject));
        }
        if (addToStartedList && newList != null)
        {
            startedActions.Add(newList);
        }
        return newList;
    }

	public rcActionList Fire(rcActionList actionList, rcAction.AudioType type, GameObject obj, bool addToStartedList = true)
    {
		// Works like the overload above, but the actions' sources are pooled on obj.
		if(CanPlayType(type) == false)
			return null;
		
        rcActionList newList = null;
        if( actionList != null && CanPlayActionList(actionList.name))
        {
            newList = actionList.Clone();
            StartCoroutine(ExecuteAsync(newList, obj));
        }
        if (addToStartedList && newList != null)
        {
            startedActions.Add(newList);
        }
        return newList;
    }
	
	public rcActionList FireTap()
	{
		// Fires a fixed sound-effect event on this manager's object.
		return Fire("ID_Event_SFX_Tap_Screen", rcAction.AudioType.SFX, true);
	}

    public rcActionList Fire(string eventId, rcAction.AudioType type, bool addToStartedList = true)
    {
        // Both gates are checked here and again in the overload it calls; it returns null if
        // either fails.
        if (CanPlayActionList(eventId) == false ||
            CanPlayType(type) == false)
            return null;
		
        return Fire(eventId, type, gameObject, addToStartedList);
    }

    public rcActionList FireType(string eventId, rcAction.AudioType type, bool addToStartedList = true)
    {
        // Behaves the same as the Fire overload that takes an id, a type and the flag.
        if (CanPlayActionList(eventId) == false ||
            CanPlayType(type) == false)
            return null;

        rcActionList newList = Fire(eventId, type, gameObject, addToStartedList);

        return newList;
    }

    public rcActionList Fire(string eventId, rcAction.AudioType type, GameObject obj, bool addToStartedList = true)
    {
        if (CanPlayActionList(eventId) == false ||
            CanPlayType(type) == false)
            return null;

        rcActionList actionList = FindActionList(eventId);
        if (actionList == null)
            return null;

		// A concrete type is written into the table's list before cloning. rcAction.Clone shares
		// UserParams by reference, so every copy made from that list sees the new type too.
		if(type != rcAction.AudioType.Undefined)
		{
			actionList.SetAudioType(type);
		}
        
        rcActionList newActionList = actionList.Clone();
		
        // The running copy replaces the table entry, so the next Fire of this id clones it and
        // carries on its played-once flag and cycle index. For example, a PlayCycledSound list
        // with three clips plays clip 0, then 1, then 2 over three fires.
        eventTable[eventId] = newActionList;
        StartCoroutine(ExecuteAsync(newActionList, obj));

        if (addToStartedList)
        {
            startedActions.Add(newActionList);
        }

        return newActionList;
    }


    private IEnumerator ExecuteAsync(rcActionList actionList, GameObject obj)
    {
        // Execute sets done, and wait-type actions keep it false until their source stops, so each
        // such action is polled once per frame before the next one starts. Stop sets the list's
        // done flag, which breaks the loop after the current action.
        foreach (rcAction action in actionList.actions)
        {
            action.Execute(obj);
            while (action.done == false)
            {
                action.Update();
                yield return new WaitForEndOfFrame();			
            }
            if( actionList.done == true){
                break;
            }
        }
        yield return null;
    }
	
    public bool AreAnyCurrentlyPlayingSoundsOfType(rcAction.AudioType audioType, out rcAction firstMatchingAction)
    {
        // Returns the first action, in list order, of the given type whose source still exists and
        // is playing. Paused sounds do not count.
        firstMatchingAction = null;
        if (currentAudioActions == null)
            return false;
        for (int i = 0; i < currentAudioActions.Count; ++i)
        {
            if (currentAudioActions[i].userParams.audioType == audioType && currentAudioActions[i].currentSrc && currentAudioActions[i].currentSrc.isPlaying)
            {
                firstMatchingAction = currentAudioActions[i];
                return true;
            }
        }
        return false;
    }
	
    public void CleanupCurrentlyPlayingAudioActions()
	{
	    if (currentAudioActions == null)
	        return;
	    // Walks backwards so RemoveAt does not skip entries. An action is kept while its source
	    // exists and is playing, flagged as paused, or is music, so stopped or paused music stays
	    // until its source is gone.
	    for (int i = currentAudioActions.Count - 1; i >= 0; --i)
	    {
	        if (!currentAudioActions[i].currentSrc
	            || (!currentAudioActions[i].currentSrc.isPlaying && !currentAudioActions[i].pause && currentAudioActions[i].userParams.audioType != rcAction.AudioType.Music))
	        {
	            currentAudioActions.RemoveAt(i);
	        }
	    }
	}
	
	// [Event,Type] Determine if we're allowed to play this specific event type
	private bool CanPlayType(rcAction.AudioType type)
	{
        // Only music and sound effects are gated, by the player settings. Voice, undefined and any
        // other value always pass.
        switch (type)
        {
            // music settings
            case rcAction.AudioType.Music:
			return rcObjectMgr.playerSettings.MusicEnabled;
            
            // sound effect settings
            case rcAction.AudioType.SFX:
			return rcObjectMgr.playerSettings.SoundEffectsEnabled;
            
            // voice is allowed to play always
            case rcAction.AudioType.Voice:
			return true;
            
            // undefined is allowed to play always
            case rcAction.AudioType.Undefined:
			return true;

            // all types not defined above are defaulted to true
            default:
			return true;
        }
	}
	
	/// <summary>
	/// While disabled, only names listed in canStartSpecificActionList may start.
	/// </summary>
	private bool CanPlayActionList(string actionListName)
	{
		// While the gate is open, every name passes.
		if( canStartAnyNewActionList == true)
			return true;

        return canStartSpecificActionList != null && canStartSpecificActionList.Contains(actionListName);
	}
	
	public void EnableCanStartAnyNewActionList()
	{
		canStartAnyNewActionList = true;
	}
	
	public void DisableCanStartAnyNewActionList()
	{
		// This indicates that only 'special' actionlist names can play (intended for the pause menu)
		canStartAnyNewActionList = false;
		canStartSpecificActionList.Clear();
	}
	
	public void StopAllPlayingAudio()
	{
		// Stops sources in currentAudioActions only, leaving done flags and startedActions as they
		// are. Waiting actions then see their source stopped and finish on their next Update.
		if (currentAudioActions == null)
	        return;
	    for (int i = currentAudioActions.Count - 1; i >= 0; --i)
	    {
	        if (currentAudioActions[i].currentSrc) 
			{
				currentAudioActions[i].currentSrc.Stop();
			}
	    }
	}
	
	public void PauseAllPlayingAudio()
	{
        // Returns early when no list is started, even if currentAudioActions has entries. The
        // pause flag keeps these actions from being pruned by Update and
        // CleanupCurrentlyPlayingAudioActions while silent. Music is left playing.
        if (currentAudioActions == null ||
            startedActions.Count <= 0)
            return;
		for (int i = currentAudioActions.Count - 1; i >= 0; --i)
		{
			if( currentAudioActions[i].currentSrc && currentAudioActions[i].userParams.audioType != rcAction.AudioType.Music)
			{
				currentAudioActions[i].pause = true;
				currentAudioActions[i].currentSrc.Pause();
			}
		}
        foreach (rcActionList action in startedActions)
        {
            foreach (rcAction subaction in action.actions)
            {
                if (subaction != null && subaction.currentSrc != null && subaction.userParams.audioType != rcAction.AudioType.Music)
                {
                    subaction.pause = true;
                    subaction.currentSrc.Pause();
                }
            }
        }
	}

    public void ResumeAllPlayingAudio()
    {
        // Every non-music type, voice included, resumes only if sound effects are enabled;
        // otherwise the pause flags stay set.
        if (currentAudioActions == null ||
            startedActions.Count <= 0)
            return;
        for (int i = currentAudioActions.Count - 1; i >= 0; --i)
        {
            if (currentAudioActions[i].currentSrc && currentAudioActions[i].userParams.audioType != rcAction.AudioType.Music && CanPlayType(rcAction.AudioType.SFX))
            {
                currentAudioActions[i].pause = false;
                currentAudioActions[i].currentSrc.Play();
            }
        }
        foreach (rcActionList action in startedActions)
        {
            foreach (rcAction subaction in action.actions)
            {
                if (subaction != null && subaction.currentSrc != null 
                    && subaction.userParams.audioType != rcAction.AudioType.Music 
                    && CanPlayType(rcAction.AudioType.SFX))
                {
                    subaction.pause = false;
                    subaction.currentSrc.Play();
                }
            }
        }
    }
	
	public void StopAllPlayingAudioExcept(rcAction.AudioType audioTypeException)
	{
		// Stops every tracked source whose type differs from the given one.
		if (currentAudioActions == null)
	        return;
	    for (int i = currentAudioActions.Count - 1; i >= 0; --i)
	    {
	        if (currentAudioActions[i].currentSrc && currentAudioActions[i].userParams.audioType != audioTypeException)
			{
				currentAudioActions[i].currentSrc.Stop();
			}
	    }
	}
	
	public void StopAllPlayingAudioOfType(rcAction.AudioType audioType)
	{
        // Music is paused rather than stopped, without setting the pause flag. Cleanup keeps music
        // entries regardless, so ResumeAllPlayingAudioOfType can restart them.
        if (currentAudioActions == null)
            return;
        for (int i = currentAudioActions.Count - 1; i >= 0; --i)
        {
			if( currentAudioActions[i].currentSrc && currentAudioActions[i].userParams.audioType == audioType )
			{
                switch (audioType)
                {
                    case rcAction.AudioType.Music:
					currentAudioActions[i].currentSrc.Pause();
                    break;

                    default:
					currentAudioActions[i].currentSrc.Stop();
                    break;
                }
			}
								
		}
	}

    public void ResumeAllPlayingAudioOfType(rcAction.AudioType audioType)
    {
        // Resumes only when the type is enabled and at least one list is started, and it walks
        // both lists.
        if (currentAudioActions == null ||
            startedActions.Count <= 0)
            return;
        for (int i = currentAudioActions.Count - 1; i >= 0; --i)
        {
            if (currentAudioActions[i].currentSrc && currentAudioActions[i].userParams.audioType == audioType && CanPlayType(audioType))
            {
                currentAudioActions[i].pause = false;
                currentAudioActions[i].currentSrc.Play();
            }
        }
        foreach (rcActionList action in startedActions)
        {
            foreach (rcAction subaction in action.actions)
            {
                if (subaction != null && subaction.currentSrc != null 
                    && subaction.userParams.audioType == audioType 
                    && CanPlayType(audioType))
                {
                    subaction.pause = false;
                    subaction.currentSrc.Play();
                }
            }
        }
    }
}
