using UnityEngine;

/// <summary>
/// One playable step of an event. Runtime state (done, pause, currentSrc, the cycle index) lives
/// here, so each fire works on a clone.
/// </summary>
[System.Serializable]
public class rcAction
{
	public bool done;					// Flag to say that we are finished with this action. 
	public bool pause;

	public Type type;					// The action type. 
	public UserParams userParams;		// When setting parameters from the inspector, these are the variables we'll track. 
	public bool foldout;				// Used to fold out in the inspector. 
	private bool playedOnce;			
	private const int MAX_SIMULTANEOUS_SOUNDS = 8;
	private int currentSoundIndex;		// Used for the cycled sound type. 
	public AudioSource currentSrc; 	// Current audio source for sound playback. 
	
	private float desiredVolume = 1.0f; // Volume that all audio clips will abide by.

	public rcAction() 
	{ 
		userParams = new UserParams();
	}
	
	/// <summary>
	/// userParams is copied by reference, so clones share one UserParams with the original. pause
	/// is not copied and starts false.
	/// </summary>
	public rcAction Clone()
	{
		rcAction newAction = new rcAction(); 
		newAction.userParams = userParams;
		newAction.done = done;
		newAction.type = type;
		newAction.foldout = foldout;
		newAction.playedOnce = playedOnce;
		newAction.currentSoundIndex = currentSoundIndex;
		newAction.currentSrc = currentSrc;
		return newAction;
	}
	
	public void Update()
	{
		switch(type){
		case Type.PlaySoundAndWait: case Type.PlayRandomSoundAndWait:
			
			// A source taken by another action is set to null by RecycleAudioSource. If PlayClip
			// found no source, there is none at all. Either way the wait ends here.
			if( currentSrc == null ||
				!currentSrc.isPlaying)
			{
				done = true;
			}
			break;
		}
	}

	//Fade towards zero if amount <= 0;
	//Fade towards the desired volume if amount > 0;
	public bool Fade(float amount)
	{
		// With no source there is nothing to fade, and the target is never reported as reached.
		if(currentSrc != null)
		{
			// amount is applied once per call. The caller scales it by frame time.
			currentSrc.volume = currentSrc.volume + amount;
			if(amount <= 0) {
				//fading down
				if(currentSrc.volume <= 0)
				{
					return true;
				}
			} else {
				//fading up
				if(currentSrc.volume >= desiredVolume)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public virtual void Execute(GameObject obj)
	{
		// start off assuming the action will be done on this frame.
		done = true; 
		// Every case reads clips, so the array must not be empty. Random.Range with int bounds
		// excludes the max, so the index is 0 to Length - 1.
		switch(type){
			case Type.PlaySound:  				// Plays standard sound; this action can be done immediately
				PlayClip(obj, userParams.clips[0]);
				break;
			case Type.PlaySoundAndWait: 		// Plays sound and waits for the end of the sound file before the done flag is set.
				done = false;
				PlayClip(obj, userParams.clips[0]);
				break;
			case Type.PlayRandomSoundAndWait:	// Plays random sound and waits for the end of the sound file before the done flag is set.
				done = false;
				PlayClip(obj, userParams.clips[Random.Range(0, userParams.clips.Length)]);
				break;
			case Type.PlayRandomSound:		// Plays random sound and doesn't wait.
				PlayClip(obj, userParams.clips[Random.Range(0, userParams.clips.Length)]);
				break;
			case Type.PlayRandomAfterFirstSound:	// Plays optional sound if the object has not been played on yet; otherwise plays a random sound.
				if(playedOnce)
				{
					PlayClip(obj, userParams.clips[Random.Range(0, userParams.clips.Length)]);
				}
				else
				{
					PlayClip(obj, userParams.clips[0]);
					playedOnce = true;
				}
				break;
			case Type.PlayCycledSound:
				// The index wraps: with 3 clips, calls play 0, 1, 2, 0, and so on. Clones carry
				// the index forward.
				PlayClip(obj, userParams.clips[currentSoundIndex]);
				currentSoundIndex++;
				if(currentSoundIndex >= userParams.clips.Length){
					currentSoundIndex = 0;
				}
				break;
			case Type.PlayButNotAlways:
				// Random.value is in [0, 1], so a probability of 1 always plays and 0.5 plays
				// about half the time.
				float rollProb = Random.value;
				if( rollProb >= 0 && rollProb <= userParams.playbackProbability)
					PlayClip(obj, userParams.clips[0]);
				break;
			default:
				break;		
		}
	}
	
	// This function accepts a GameObject (that may not need to have data updated yet) or an AudioSource. 
	private AudioSource PlayClip(GameObject obj, AudioClip clip)
	{
		AudioSource audioSrc = null;
		rcAction firstMatchingAction;
		//If this is a voice cue, make sure that we aren't trying to play over another voice cue.
		if ( userParams.audioType == AudioType.Voice && 
            rcObjectMgr.eventMgr.AreAnyCurrentlyPlayingSoundsOfType(AudioType.Voice, out firstMatchingAction) == true)
		{
			if( rcObjectMgr.eventMgr.ShowVOClashes == true)
				Debug.Log("Voice clip: " + firstMatchingAction.currentSrc.clip.name + " is playing.  Discarding: " + clip.name);
			return null;
		}
		
		// Registered before a source is found, and with no duplicate check. An action with no
		// source is removed again by the next cleanup.
		rcObjectMgr.eventMgr.currentAudioActions.Add(this);
		
		// Pooled audio sources
		if( userParams.playbackType == PlaybackType.Default )
		{
			AudioSource[] audioArray = obj.GetComponents<AudioSource>();
			if( audioArray == null)
			{
				audioSrc = obj.AddComponent<AudioSource>();
				audioSrc.dopplerLevel = 0;

			}
			else
			{
				// Simple object pool check
				foreach( AudioSource src in audioArray)
				{
					// An enabled, idle source is reused. Recycling detaches it from any started
					// action that still referenced it.
					if(src.enabled == true && !src.isPlaying )
					{
						rcObjectMgr.eventMgr.RecycleAudioSource(src);
						audioSrc = src; 
						break;
					}
				}
				
				// AudioSource creation, if all others are full
				if( audioSrc == null)
				{
					// Capped at 8 sources per object. When all are busy, audioSrc stays null and
					// the clip is not played.
					if( audioArray.Length < MAX_SIMULTANEOUS_SOUNDS)
					{
						audioSrc = obj.AddComponent<AudioSource>();
						audioSrc.dopplerLevel = 0;
					}
				}
			}
		}
		// CASE: Custom audio source - allow a prefab to be used rather than an object pool.
		else if(userParams.playbackType == PlaybackType.Custom)
		{
			int audioPlaybackCounter = 0;
			foreach( Transform child in obj.transform )
			{
				// Pooled children are matched by name. There is no break, so the last idle match
				// is used.
				if(child.name == userParams.playbackPrefab.name)
				{
					audioPlaybackCounter += 1 ;
					AudioSource src = child.GetComponent<AudioSource> ();
					if(src.enabled == true && !src.isPlaying )
					{
						rcObjectMgr.eventMgr.RecycleAudioSource(src);
						audioSrc = src; 
					}
				}
			}
			
			if(audioSrc == null && audioPlaybackCounter < 8)
			{
				GameObject audioSrcGO = (GameObject) GameObject.Instantiate(userParams.playbackPrefab);
				// The instance is renamed to the prefab's name because Instantiate appends
				// "(Clone)". Without this, later calls would not find it in the pool.
				audioSrcGO.name = userParams.playbackPrefab.name;
				audioSrcGO.transform.parent = obj.transform;
				audioSrcGO.transform.localPosition = Vector3.zero;
				audioSrcGO.transform.localRotation = Quaternion.identity;
				audioSrcGO.transform.localScale = Vector3.one;
				audioSrc = audioSrcGO.audio;
			}
		}
		
		if(audioSrc != null)
		{
			audioSrc.clip = clip;
			audioSrc.Play();
		}
		
		currentSrc = audioSrc;
		// Pooled sources may keep a faded volume from earlier use, so they are reset. Custom
		// prefabs keep their own volume.
		if(currentSrc && userParams.playbackType == PlaybackType.Default)
			currentSrc.volume = 1f;
		return audioSrc;
	}
	
	public void SetCurrentSoundIndex(int index)
	{
		currentSoundIndex = index;
	}
	
	public void SetVolume(float volume)
	{
		if(currentSrc)
			currentSrc.volume = volume;
	}
	
	public override string ToString ()
	{
		if(currentSrc != null)	
			return currentSrc.ToString();	
		
		return string.Empty;
	}
	
	[System.Serializable]
	public class UserParams
	{
		public AudioClip[] clips;
		public AudioType audioType;
		public PlaybackType playbackType;
		public GameObject playbackPrefab;
		public float playbackProbability = 0.5f; 	// Used when the sound only sometimes plays
	}
	
	public enum AudioType
	{
		Undefined = 0,
		SFX,
		Voice,
		Music
		
	}

	public enum PlaybackType
	{
		Default = 0,
		Custom 
	}
	
	public enum Type
	{
		PlaySound = 0,
		PlayRandomSound,
		PlayRandomAfterFirstSound,
		PlayCycledSound,
		PlayButNotAlways,
		PlaySoundAndWait,
		PlayRandomSoundAndWait
	}
}
