/*
 * Drives a legacy Unity Animation component from an rcAnimFlow state graph and reports events and
 * root motion to its owner. Connect maps every flow anim to an AnimationState, finds the L0/L1/L2
 * root transforms and the bone list, then Reset starts the default state. Each frame, Update works
 * through UpdatePart2 and the graph's NextStateFor to decide when the current sub-anim has
 * finished or may be interrupted and which state plays next, filling the fired-trigger list as it
 * goes. LateUpdate then computes the new L0 position for the chosen anchoring mode and fades the
 * bones from the pose captured at the last transition. The Sample coroutines measure each clip's
 * horizontal root travel beforehand, and the anchoring code reads those measurements.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public partial class rcAnim
{
    /// <summary>
    /// How LateUpdate positions L0. Off reports L0 unchanged. Snap shifts it once per state change
    /// to absorb the skeleton's jump. LinearInForwardDir moves it continuously along L0's forward
    /// axis using the per-step distances from SampleAnimation. Reset also zeroes L1's local
    /// position for any mode but Off.
    /// </summary>
    public enum AnchoringMode
    {
        Off,
        Snap,
        LinearInForwardDir
    }
	
    /// <summary>
    /// One fired event, copied from an rcAnimFlow.Anim.Trigger when its time is reached; the
    /// Add*Triggers methods always set frame to 0.
    /// </summary>
    public struct Trigger
    {
        public int value;
        public int frame;
        public float userFloatData1;
        public int userIntData1;
        public GameObject userGameObjectData1;
    }
	
    /// <summary>
    /// Per-state bookkeeping held in stateInfos at the state's indexID: an optional fixed sub-anim,
    /// and the round-robin cursor used when none is fixed.
    /// </summary>
    private struct StateInfo
    {
        public rcAnimFlow.Anim defaultAnim;
        public int animAutoCycleIndex;
    }
	
    /// <summary>
    /// Null means nothing is playing yet, as after Reset; the next Update then adopts the wanted
    /// state directly with no blend.
    /// </summary>
    private rcAnimFlow.State _currentState;
    private rcAnimFlow.State _wantedState;
    /// <summary>
    /// Sentinel state meaning "no request". It becomes the wanted state after a promotion and after
    /// a looping state starts, and PlayCurrentState and the anchoring methods return early while it
    /// is current.
    /// </summary>
    private rcAnimFlow.State _noneState;
    private rcAnimFlow.State _defaultState;
    private rcAnimFlow.Anim _currentSubAnim;
    private rcAnimFlow.Anim _wantedSubAnim;
    /// <summary>
    /// Factor applied to L0 travel in the linear anchoring modes. Each wanted state carries its
    /// own, and entering an intermediate state resets it to 1.
    /// </summary>
    private float _currentScaleHorzDist;
    private float _wantedScaleHorzDist;
    private rcAnim.AnchoringMode _anchoringMode;
	
    public rcAnimFlow.State currentState
    {
        get
        { 
            return _currentState; 
        }
    }

    public rcAnimFlow.State wantedState
    {
        get
        { 
            return _wantedState; 
        }

        set
        { 
            SetWantedState(value, null);
        }
    }

    public rcAnimFlow.Anim currentSubAnim
    {
        get
        { 
            return _currentSubAnim; 
        }
    }

    public rcAnimFlow.Anim wantedSubAnim
    {
        get
        { 
            return _wantedSubAnim; 
        }
    }
	
    public rcAnim.AnchoringMode anchoringMode
    {
        get
        { 
            return _anchoringMode; 
        }
		
        set
        { 
            _anchoringMode = value; 
        }
    }

    /// <summary>
    /// AnimationStates in the order Connect found them; an Anim's animationStateIndex indexes this
    /// list.
    /// </summary>
    private List<AnimationState> animationStates = new List<AnimationState>();
    private Animation animation;
	
    /// <summary>
    /// Index into animationStates of the clip last started by PlayCurrentState; trigger timing,
    /// NormalizedTime, anchoring and the loop-restart check all read it.
    /// </summary>
    private int globalAnimationStateIndex;
    private StateInfo[] stateInfos;
    private AnimInfo[] animInfos;
    private Transform _rootTransL0;
    private Transform _rootTransL1;
    private Transform _rootTransL2;
    
    public Transform rootTransL0
    {
        get
        {
            return _rootTransL0;
        }
    }

    public Transform rootTransL1
    {
        get
        {
            return _rootTransL1;
        }
    }

    public Transform rootTransL2
    {
        get
        {
            return _rootTransL2;
        }
    }
	
    /// <summary>
    /// Normalized clip time, from 0 to 1, where linear anchoring last measured. Reset and each clip
    /// start in PlayCurrentState zero it, so travel is integrated from the clip's start.
    /// </summary>
    private float lastTime;
    /// <summary>
    /// State the anchoring methods saw last. A difference from _currentState marks a transition,
    /// and null means none has been seen since Reset.
    /// </summary>
    private rcAnimFlow.State _lastState;
    /// <summary>
    /// Index of the last one-shot trigger already fired in the current play; triggers at or below
    /// this index are skipped.
    /// </summary>
    private int lastTrigger;
    private int lastTriggerEveryLoop;
    private float lastTriggerEveryLoop_NormalizedTime;
    /// <summary>
    /// Loops the current looping sub-anim must complete before it counts as finished. -1 means it
    /// never finishes by count, and 0 finishes it on the next Update.
    /// </summary>
    private int numLoopsRequired;
    /// <summary>
    /// Sum of the zDT values passed to Update since the current clip started; loop counting divides
    /// this by the clip's effective length.
    /// </summary>
    private float curAnimationPlayTime;
    /// <summary>
    /// World position of L2 at the end of the previous anchoring pass, used to measure how far the
    /// skeleton jumped when the state changed.
    /// </summary>
    private Vector3 prevTransL2Pos_Global;
    private List<Trigger> _triggersFired = new List<Trigger>();
        
    /// <summary>
    /// Returns the live list, not a copy. It is cleared at the start of every Update and refilled
    /// during it, so read it after Update and before the next call.
    /// </summary>
    public List<Trigger> tiggersFired
    { 
        get
        { 
            return _triggersFired; 
        }
    }
		
    /// <summary>
    /// Debug text in the form "state, subAnim", with "null" for either missing part.
    /// </summary>
    public string currentInfo
    {
        get
        { 
            return (_currentState == null ? "null" : _currentState.name) + ", " + (_currentSubAnim == null ? "null" : _currentSubAnim.name); 
        }
    }
    
    public string wantedInfo
    {
        get
        { 
            return (_wantedState == null ? "null" : _wantedState.name) + ", " + (_wantedSubAnim == null ? "null" : _wantedSubAnim.name); 
        }
    }
	
    /// <summary>
    /// A non-null zAnim makes SetWantedState and intermediate transitions always pick that anim for
    /// this state; setting null brings back round-robin selection.
    /// </summary>
    public void SetDefaultAnimForState(rcAnimFlow.State zState, rcAnimFlow.Anim zAnim)
    {
        stateInfos[zState.indexID].defaultAnim = zAnim;
    }
    
    /// <summary>
    /// Returns the cursor index of the anim the next round-robin pick will use, not the anim
    /// itself.
    /// </summary>
    public int GetNextAutoCycleAnimForState(rcAnimFlow.State zState)
    {
        return stateInfos[zState.indexID].animAutoCycleIndex;
    }

    /// <summary>
    /// Records the request that UpdatePart2 acts on; nothing plays until then. A null sub-anim is
    /// resolved now: the state's default anim if one is set, otherwise the next anim in round-robin
    /// order, which advances the cursor. zState must not be null, since its indexID is read.
    /// </summary>
    public void SetWantedState(rcAnimFlow.State zState, rcAnimFlow.Anim zSubAnim, float zScaleHorzDist = 1.0f)
    {
        if (zSubAnim == null)
        {
            zSubAnim = stateInfos[zState.indexID].defaultAnim;
			
            if (zSubAnim == null)
            {
                // A state with no anims leaves the wanted sub-anim null; PlayCurrentState later
                // warns and plays nothing for it.
                if (zState.anims.Count == 0)
                {
                    _wantedSubAnim = null;
                }
                else
                {
                    // The post-increment takes the cursor's anim, then wraps. With 3 anims the
                    // cursor goes 0, 1, 2; after index 2 is picked it becomes 3, equals Count, and
                    // is set back to 0.
                    zSubAnim = zState.anims[stateInfos[zState.indexID].animAutoCycleIndex++];
					
                    if (stateInfos[zState.indexID].animAutoCycleIndex == zState.anims.Count)
                    {
                        stateInfos[zState.indexID].animAutoCycleIndex = 0;
                    }
                }
            }
        }
		
        _wantedState = zState;
        _wantedSubAnim = zSubAnim;
        _wantedScaleHorzDist = zScaleHorzDist;
    }
	
    /// <summary>
    /// zSubAnimIndex must be inside zState.anims, or the list indexer throws.
    /// </summary>
    public void SetWantedState(rcAnimFlow.State zState, int zSubAnimIndex, float zScaleHorzDist = 1.0f)
    {
        SetWantedState(zState, zState.anims[zSubAnimIndex], zScaleHorzDist);
    }

    /// <summary>
    /// Use this if you want to just transition to the next state right away without all the blending.
    /// </summary>
    public void NextState()
    {
        // Zeroing the loop count makes a looping sub-anim count as finished on the next Update, so
        // UpdatePart2 moves on. A non-looping clip is unaffected and still finishes only when the
        // Animation stops playing.
        numLoopsRequired = 0;
    }

    /// <summary>
    /// Use this if you want to just transition to the next state right away without all the blending.
    /// </summary>
    public void NextState(rcAnimFlow.Anim zSubAnim)
    {
        numLoopsRequired = 0;
        // Also replaces the wanted sub-anim while keeping the wanted state.
        _wantedSubAnim = zSubAnim;
    }
	
    /// <summary>
    /// Seconds of bone blending left, and the blend's starting length; LateUpdate turns their ratio
    /// into the blend weight.
    /// </summary>
    private float curBlendTime;
    private float curBlendTimeMax;
    
    private Transform[] bones;
    /// <summary>
    /// Bone local rotations captured when the current clip started, in the same order as bones;
    /// LateUpdate fades from these toward the animated pose.
    /// </summary>
    private Quaternion[] capturedState;

    /// <summary>
    /// Must run before Update, Reset or LateUpdate. It binds each flow anim to the AnimationState
    /// named by its filename, gives the found ones consecutive indices, sets their wrap modes and
    /// disables them. The Animation's transform must have a parent, which becomes L0, and a
    /// transform named zRootNodeNameL2 must exist under it, since bones and Reset read L2 right
    /// away.
    /// </summary>
    public void Connect(Animation zAnimation, rcAnimFlow zAnimFlow, 
        rcAnim.AnchoringMode zAnchoringMode, 
        string zRootNodeNameL1, string zRootNodeNameL2,
        rcAnimFlow.State zNoneState, rcAnimFlow.State zDefaultState, bool zAnimWhenOffScreen = false)
    {
        bool _allowMissingFiles = zAnimFlow.allowMissingFiles;
        _anchoringMode = zAnchoringMode;
        _noneState = zNoneState;
        _defaultState = zDefaultState;
        animation = zAnimation;
        ReadOnlyCollection<rcAnimFlow.State> states = zAnimFlow.getStates();
        stateInfos = new StateInfo[states.Count];
        int iAnim = 0;

        foreach (rcAnimFlow.State state in states)
        {
            foreach (rcAnimFlow.Anim anim in state.anims)
            {
                string filename = anim.filename;
                // Anims whose clip is missing get no index here; they are logged only when the
                // flow does not allow missing files.
                AnimationState _state = zAnimation[filename];

                if (_state == null)
                {
                    if (_allowMissingFiles == false)
                    {
                        rcLogger.LogError("rcAnim.Connect() - file not found! -> " + filename, rcLogger.LogFilters.all);
                    }
                }
                else
                {
                    _state.wrapMode = (anim.looping == rcAnimFlow.Looping.Yes) ? WrapMode.Loop : WrapMode.Once;
                    animationStates.Add(_state);
                    // iAnim advances only for found clips, so the indices match positions in
                    // animationStates with no gaps.
                    anim.animationStateIndex = iAnim;
                    iAnim++;
                    _state.enabled = false; // disable all animation
                }
            }
        }
		
        _rootTransL0 = zAnimation.transform.parent.transform;
				
        Transform[] transforms = zAnimation.GetComponentsInChildren<Transform>();

        // Searches the Animation's own object and all its descendants; if several share a name,
        // the last one in the returned order wins.
        foreach (Transform trans in transforms)
        {
            if (trans.name == zRootNodeNameL1)
            {
                _rootTransL1 = trans;
            }

            if (trans.name == zRootNodeNameL2)
            {
                _rootTransL2 = trans;
                
            }
        }
		
        // Includes L2 itself; these are the transforms blended after each transition.
        bones = _rootTransL2.GetComponentsInChildren<Transform>();
        capturedState = new Quaternion[bones.Length];

        if (zAnimWhenOffScreen)
        {
            zAnimation.cullingType = AnimationCullingType.AlwaysAnimate;
            // Disables all culling. Animations will always animate, even when completely out of the view frustum.
        }
		
        // Starts the default state at once so the model has a pose before the first Update.
        Reset();
    }
	
    /// <summary>
    /// Puts the default state back into play. It clears the current state and the anchoring
    /// history, then Update(0) promotes the wanted default into current with no blend. The start
    /// triggers raised by that promotion are cleared afterwards, so they are never reported.
    /// </summary>
    public void Reset()
    {
        lastTime = 0;
        if (anchoringMode != AnchoringMode.Off) 
        {
            _rootTransL1.transform.localPosition = Vector3.zero;
        }
        _currentState = null;
        _currentSubAnim = null;

        // Resolves the default state's sub-anim now, which advances its round-robin cursor.
        SetWantedState(_defaultState, null);
        _lastState = null;
		
        // Reference point for the first Snap or linear anchoring pass after the reset.
        prevTransL2Pos_Global = _rootTransL2.transform.position;
		
        Update(0);
        tiggersFired.Clear();
    }

    /// <summary>
    /// Coroutine that measures one clip's total horizontal root travel. It poses the clip at
    /// normalized times 0 and 0.99, reads L2's world position after each, and stores the XZ
    /// distance in zAnim.horzDist. It stops every other state, so it cannot share the Animation
    /// with the flow while running.
    /// </summary>
    public IEnumerator SampleAnimationSimple(rcAnimFlow.Anim zAnim)
    {
        // disable all animation
        
        foreach (AnimationState _state in animationStates)
        {
            _state.enabled = false;
            _state.weight = 0;
            // Speed 0 keeps time fixed, so Sample shows exactly the time set below.
            _state.speed = 0;
        }

        AnimationState animationState = animationStates[zAnim.animationStateIndex];
        animationState.wrapMode = WrapMode.Once;
        yield return null;
        animationState.normalizedTime = 0.0f;     
        animationState.weight = 1;
        animationState.enabled = true;
        animation.Sample();
        // The position is read only after the next physics step.
        yield return new WaitForFixedUpdate();
        Vector3 start = _rootTransL2.transform.position;

        yield return null;
        animationState.normalizedTime = 0.99f;     
        animationState.weight = 1;

        animation.Sample();
        
        yield return new WaitForFixedUpdate();
        Vector3 end = _rootTransL2.transform.position;
            
        Vector3 offset = end - start;
        // Only travel on the ground plane counts; vertical motion is dropped.
        offset.y = 0;
        float horzDist = offset.magnitude;

        // Sign rule shared by all the Sample methods: travel toward +z is stored negative, and
        // travel toward -z or no z change is stored positive. For example, start z 0 and end z 1.5
        // give horzDist -1.5.
        if (end.z > start.z)
        {
            horzDist = -horzDist;
            rcLogger.Log("SampleAnimation() - Flipped", rcLogger.LogFilters.all);
        }

        zAnim.horzDist = horzDist;
        rcLogger.Log("SampleAnimation() - Result for " + zAnim.name + " " + horzDist, rcLogger.LogFilters.all);
        
        animationState.enabled = false;
        animationState.weight = 0;
    }

    /// <summary>
    /// Coroutine that measures a clip's travel over time for v3 anchoring. zAnim.horzDists must
    /// already be allocated with at least one entry, since its length sets the step count and index
    /// numSteps - 1 is read. It poses the clip at each step boundary, then turns the positions into
    /// per-step signed distances whose sum equals the total horizontal travel.
    /// </summary>
    public IEnumerator SampleAnimation(rcAnimFlow.Anim zAnim)
    {
        // disable all animation
        
        foreach (AnimationState _state in animationStates)
        {
            _state.enabled = false;
            _state.weight = 0;
            _state.speed = 0;
        }

        AnimationState animationState = animationStates[zAnim.animationStateIndex];

        animationState.wrapMode = WrapMode.Once;
        
        int numSteps = zAnim.horzDists.Length;
        
        float stepSize = 1.0f / numSteps;

        List<Vector3> results = new List<Vector3>();
        
        // numSteps + 1 samples cover both ends. With 4 steps the times are 0, 0.25, 0.5, 0.75 and,
        // for the last, 0.99 in place of 1.
        for (int i = 0; i < (numSteps + 1); i++)
        {
            float nTime = i * stepSize;

            if (i == numSteps)
            {
                nTime = 0.99f;
            }
            
            yield return null;

            animationState.speed = 0;
            animationState.normalizedTime = nTime;
            animationState.weight = 1;
            animationState.enabled = true;
            
            animation.Sample();
            yield return new WaitForFixedUpdate();
            results.Add(_rootTransL2.transform.position);            
            rcLogger.Log("name: " + zAnim.name + ", zPos: " + _rootTransL2.transform.position.z + ", time: " + nTime, rcLogger.LogFilters.all);
        }
        
        // Restores the clip's wrap mode, which was forced to Once for sampling.
        animationState.wrapMode = (zAnim.looping == rcAnimFlow.Looping.Yes) ? WrapMode.Loop : WrapMode.Once;
        
        // Compute the horizontal distance over time
        
        Vector3 start = results[0];
        
        // Each entry becomes the straight XZ distance from the first sample to sample i + 1, so
        // the entries are cumulative.
        for (int i = 0; i < numSteps; i++)
        {
            Vector3 offset = results[i + 1] - start;
            
            offset.y = 0;
            float mag = offset.magnitude;
            zAnim.horzDists[i] = mag;
        }
        
        // The last cumulative entry is the total travel; it takes its sign from the z comparison.
        float horzDist = zAnim.horzDists[numSteps - 1];
        
        if (results[numSteps].z > results[0].z)
        {
            horzDist = -horzDist;
        }
        
        zAnim.horzDist = horzDist;
        
        rcLogger.Log("name: " + zAnim.name + ", horzDist: " + horzDist, rcLogger.LogFilters.all);
              
        // Make sure values only go up
        
        float high = zAnim.horzDists[numSteps - 1];
        
        // Walks backward and caps each value at the one after it. Example: 0.2, 0.5, 0.4, 0.9
        // becomes 0.2, 0.4, 0.4, 0.9.
        for (int i = numSteps - 1 - 1; i >= 0; i--)
        {
            if (zAnim.horzDists[i] > high)
            {
                zAnim.horzDists[i] = high;
            }

            high = zAnim.horzDists[i];
        }
        
        // Make them relative offsets instead of absolute
        
        float t = 0;
        
        // t holds the running cumulative value, so each entry becomes its increase over the
        // previous one. Continuing the example gives 0.2, 0.2, 0, 0.5, which still sums to 0.9.
        for (int i = 0; i < numSteps; i++)
        {
            zAnim.horzDists[i] -= t;
            t += zAnim.horzDists[i];
        }
		
        if (results[numSteps].z > results[0].z)
        {
            // ok flip them
            for (int i = 0; i < numSteps; i++)
            {
                zAnim.horzDists[i] = -zAnim.horzDists[i];
            }
        }
    }
	
    /// <summary>
    /// Coroutine that scans a clip in fixed time steps to find when the root actually moves. It
    /// stores the normalized start and end of movement for v2 anchoring, plus the total signed
    /// horizontal travel.
    /// </summary>
    public IEnumerator SampleAnimationForTimes(rcAnimFlow.Anim zAnim)
    {
        // disable all animation
        
        foreach (AnimationState _state in animationStates)
        {
            _state.enabled = false;
            _state.weight = 0;
            _state.speed = 0;
        }

        AnimationState animationState = animationStates[zAnim.animationStateIndex];

        animationState.wrapMode = WrapMode.Once;
        float speedUp = 2.0f;
        float timeStep = 0.01f * speedUp;
        float length = animationState.length;
        // Steps are 0.02 s of clip time. A 1 s clip gives 50 steps, and a clip shorter than one
        // step gives none.
        int numSteps = (int)(length / timeStep);

        rcLogger.Log("SampleAnimation() - length = " + length, rcLogger.LogFilters.all);
        rcLogger.Log("SampleAnimation() - numSteps = " + numSteps, rcLogger.LogFilters.all);  

        float curTime = 0.0f;
        Vector3 lastPos = new Vector3();
        Vector3 startPos = new Vector3();
        
        int firstStep = -1;
        int lastStep = -1;

        for (int iStep = 0; iStep < numSteps; iStep++)
        {
            yield return null;

            animationState.speed = 0;
            animationState.time = curTime;
            animationState.weight = 1;
            animationState.enabled = true;
            
            animation.Sample();
            yield return new WaitForFixedUpdate();

            Vector3 pos = _rootTransL2.transform.position;
            if (iStep == 0)
            {
                lastPos = pos;
                startPos = pos;
            }
            // Distance moved since the previous step; it is zero on the first step because lastPos
            // was just set to pos.
            Vector3 offset = lastPos - pos;
            offset.y = 0;
            float mag = offset.magnitude;
            lastPos = pos;
            mag *= 1000.0f;
            mag /= speedUp;
            // The distance times 1000, halved and truncated. A step counts as moving when this is
            // at least 1, which means it moved at least 0.002 units.
            int mm = (int)mag;
            if (firstStep == -1 && mm >= 1)
            {
                firstStep = iStep;
            }
            if (mm >= 1)
            {
                lastStep = iStep;
            }
            curTime += timeStep;
        }
        // Step indices become fractions of the step count: steps 10 and 40 out of 50 give 0.2 and
        // 0.8. If no step moved, both stay -1 and produce negative values.
        float startOfMovementNTime = (float)firstStep / (float)numSteps;
        float endOfMovementNTime = (float)lastStep / (float)numSteps;

        Vector3 offset2 = lastPos - startPos;
        offset2.y = 0;
        float horzDist = offset2.magnitude;
        
        // The end position is the last sampled step, not the clip's exact end.
        if (lastPos.z > startPos.z)
        {
            horzDist = -horzDist;
        }

        zAnim.horzDist = horzDist;
        zAnim.startOfMovementNTime = startOfMovementNTime;
        zAnim.endOfMovementNTime = endOfMovementNTime;
    }
	
    /// <summary>
    /// Scales only the state's first anim, which must exist, by its speedModifier: modifier 1.5 and
    /// zMod 2 set speed 3. The next PlayCurrentState of that clip resets the speed to the modifier
    /// alone.
    /// </summary>
    public void SetAnimSpeed(rcAnimFlow.State zState, float zMod)
    {
        rcAnimFlow.Anim anim = zState.anims[0];
        AnimationState _state = animationStates[anim.animationStateIndex];
        _state.speed = anim.speedModifier * zMod;
    }

    /// <summary>
    /// This has been put in because the animation stops playing automaticaly,
    /// even though it has repeat mode set.  It stops after the normalized time 
    /// gets to the end of the animation by some arbitrary quantity.
    /// </summary>
	
    private void FixAnimNotPlaying()
    {
        AnimationState _state = animationStates[globalAnimationStateIndex];

        // Only looping clips are restarted; a stopped once-only clip is how UpdatePart2 recognizes
        // that a non-looping anim has finished.
        if (_state.wrapMode == WrapMode.Loop)
        {
            if (animation.IsPlaying(_state.name) == false)
            {
                animation.Play(_state.name);
            }
        }
    }

    /// <summary>
    /// Starts the current sub-anim and resets all per-play bookkeeping: the loop target, play time,
    /// trigger cursors, anchoring time and the bone pose to blend from. For the none state or a
    /// null sub-anim it only logs, leaving the previous clip's index and bookkeeping in place.
    /// </summary>
    private void PlayCurrentState(float zBlendTime)
    {
        if (_currentState == _noneState)
        {
            rcLogger.LogError("PlayCurrentState() - _currentState: none", rcLogger.LogFilters.all);
            return;
        }

        if (_currentSubAnim == null)
        {
            rcLogger.LogWarning("PlayCurrentState() - _currentSubAnim: null, _currentState: " + _currentState.name, rcLogger.LogFilters.all);
            return;
        }
		
        globalAnimationStateIndex = _currentSubAnim.animationStateIndex;
        AnimationState _state = animationStates[globalAnimationStateIndex];
        _state.speed = _currentSubAnim.speedModifier;
                
        // firstFrame is assigned as a normalized time, so it is a fraction of the clip length.
        _state.normalizedTime = _currentSubAnim.firstFrame;
        // Play by name with the default mode stops other clips on the same layer.
        animation.Play(_state.name);

        // Non-looping clips keep 0 here; their end is detected from the Animation stopping, not
        // from loop counts.
        numLoopsRequired = 0;

        if (_currentSubAnim.looping == rcAnimFlow.Looping.Yes)
        {
            numLoopsRequired = _currentSubAnim.requiredNumLoops;
        }

        curAnimationPlayTime = 0;
        lastTrigger = -1;
        lastTriggerEveryLoop = -1;
        lastTriggerEveryLoop_NormalizedTime = -1;

        lastTime = 0;

        // Captured before the new clip is sampled, so this is the last pose of the outgoing clip.
        for (int i = 0; i < bones.Length; i++)
        {
            capturedState[i] = bones[i].localRotation;
        }

        // A blend time of 0 turns off the LateUpdate fade.
        curBlendTime = zBlendTime;
        curBlendTimeMax = zBlendTime;
    }

    /// <summary>
    /// Queues every start trigger of the current sub-anim at once; it is called right after a clip
    /// starts.
    /// </summary>
    private void AddStartTriggers()
    {
        if (_currentSubAnim == null)
        {
            return;
        }

        foreach (rcAnimFlow.Anim.Trigger trigger in _currentSubAnim.triggersStart) 
        {
            Trigger trig;
            trig.value = trigger.triggerValue;
            trig.frame = 0;
            trig.userFloatData1 = trigger.userFloatData1;
            trig.userIntData1 = trigger.userIntData1;
            trig.userGameObjectData1 = trigger.userGameObjectData1;
            _triggersFired.Add (trig);
        }
    }
	
    /// <summary>
    /// Queues every end trigger of the sub-anim that is still current. UpdatePart2 calls it before
    /// switching, so these triggers belong to the outgoing anim.
    /// </summary>
    private void AddEndTriggers()
    {
        if (_currentSubAnim == null)
        {
            return;
        }

        foreach (rcAnimFlow.Anim.Trigger trigger in _currentSubAnim.triggersEnd) 
        {
            Trigger trig;
            trig.value = trigger.triggerValue;
            trig.frame = 0;
            trig.userFloatData1 = trigger.userFloatData1;
            trig.userIntData1 = trigger.userIntData1;
            trig.userGameObjectData1 = trigger.userGameObjectData1;
            _triggersFired.Add (trig);
        }
    }
	
    /// <summary>
    /// Queues time-based triggers whose normalized time the clip has reached. One-shot triggers
    /// fire once per play, while every-loop triggers fire again on each loop.
    /// </summary>
    private void AddMiddleTriggers()
    {
        if (_currentSubAnim == null)
        {
            return;
        }

        AnimationState _state = animationStates[globalAnimationStateIndex];
        // The modulo folds looping time into the 0 to 1 range, so 2.3 reads as 0.3 of the third
        // loop.
        float normalizedTime = _state.normalizedTime % 1.0f;
        int iTrigger = 0;

        // Triggers

        foreach (rcAnimFlow.Anim.Trigger trigger in _currentSubAnim.triggers) 
        {
            if (normalizedTime >= trigger.normalizedTime) 
            {
                // Relies on triggers being sorted by ascending time: if a later entry fires first,
                // the cursor moves past earlier entries, which then never fire. Several triggers
                // can fire in one call if one step passes them all.
                if (lastTrigger < iTrigger) 
                {
                    lastTrigger = iTrigger;
                    Trigger trig;
                    trig.value = trigger.triggerValue;
                    trig.frame = 0;
                    trig.userFloatData1 = trigger.userFloatData1;
                    trig.userIntData1 = trigger.userIntData1;
                    trig.userGameObjectData1 = trigger.userGameObjectData1;
                    _triggersFired.Add (trig);
                }
            }
            iTrigger++;
        }
		
        // Triggers Every Loop

        if (normalizedTime < lastTriggerEveryLoop_NormalizedTime)
        {
            // Time went backward, meaning the clip wrapped (for example 0.95 then 0.05), so the
            // every-loop cursor restarts.
            lastTriggerEveryLoop = -1;
        }
		
        lastTriggerEveryLoop_NormalizedTime = normalizedTime;
		
        iTrigger = 0;

        foreach (rcAnimFlow.Anim.Trigger trigger in _currentSubAnim.triggersEveryLoop) 
        {
            if (normalizedTime >= trigger.normalizedTime) 
            {
                if (lastTriggerEveryLoop < iTrigger) 
                {
                    lastTriggerEveryLoop = iTrigger;
                    Trigger trig;
                    trig.value = trigger.triggerValue;
                    trig.frame = 0;
                    trig.userFloatData1 = trigger.userFloatData1;
                    trig.userIntData1 = trigger.userIntData1;
                    trig.userGameObjectData1 = trigger.userGameObjectData1;
                    _triggersFired.Add (trig);
                }
            }

            iTrigger++;
        }
    }
	
    /// <summary>
    /// Raw normalized time of the last started clip; for looping clips it keeps growing past 1.
    /// </summary>
    public float NormalizedTime()
    {
        return animationStates[globalAnimationStateIndex].normalizedTime;
    }
	
    private bool IsPlaying()
    {
        return animation.isPlaying;
    }

    private bool IsLooping()
    {
        if (_currentSubAnim == null)
        {
            return false;
        }

        return _currentSubAnim.looping == rcAnimFlow.Looping.Yes;
    }
	
    private bool CanBeInterrupted()
    {
        if (_currentSubAnim == null)
        {
            return false;
        }

        return _currentSubAnim.canBeInterrupted == rcAnimFlow.CanBeInterrupted.Yes;
    }
	
    private bool CanWantedStateInterrupt()
    {
        if (_wantedSubAnim == null)
        {
            return false;
        }

        return _wantedSubAnim.canInterrupt == rcAnimFlow.CanInterrupt.Yes;
    }
	
    /// <summary>
    /// Per-frame driver; loop counting accumulates zDT. The trigger list is cleared first, and with
    /// zNoUpdate nothing else happens. The first call after Reset adopts the wanted state and
    /// returns. Later calls let UpdatePart2 decide transitions, then queue middle triggers and
    /// restart a stopped looping clip.
    /// </summary>
    public void Update(float zDT, bool zNoUpdate = false)
    {
        _triggersFired.Clear();

        if (zNoUpdate)
        {
            return;
        }

        int iNumLoopsRemaining = 0;

        if (_currentState != null)
        {
            // A required count of -1 yields -1 remaining, which never equals 0, so the loop lasts
            // until it is interrupted or NextState is called.
            if (numLoopsRequired == -1)
            {
                iNumLoopsRemaining = -1;
            }
            else
            {
                // Checks all anims of the state; the last one found playing sets the remaining
                // count, which stays 0 if none is playing.
                foreach (rcAnimFlow.Anim anim in _currentState.anims)
                {
                    AnimationState _state = animationStates[anim.animationStateIndex];

                    if (animation.IsPlaying(_state.name))
                    {
                        float len = _state.length;
                        // Effective loop length is clip length divided by speed. A 2 s clip at
                        // speedModifier 2 lasts 1 s, so 2.5 s of play is 2 loops, and a
                        // requirement of 3 leaves 1.
                        int numLoopsPlayed = (int)(curAnimationPlayTime / (len / anim.speedModifier));
                        iNumLoopsRemaining = Mathf.Max(0, numLoopsRequired - numLoopsPlayed);
                    }
                }
            }
        }

        // Added after counting, so this frame's time only affects the next Update's count.
        curAnimationPlayTime += zDT;
			
        if (_currentState == null)
        {
            _currentState = _wantedState;
            _currentSubAnim = _wantedSubAnim;
            _currentScaleHorzDist = _wantedScaleHorzDist;
			
            // The request is consumed; the none state marks that nothing further is wanted.
            _wantedState = _noneState;
            _wantedSubAnim = null;
            _wantedScaleHorzDist = 1.0f;
			
            PlayCurrentState(0);
            AddStartTriggers();
            return;
        }
		
        UpdatePart2(iNumLoopsRemaining);
		
        AddMiddleTriggers();
        FixAnimNotPlaying();
    }
	
    /// <summary>
    /// Decides whether the current sub-anim is done and, if so, which state plays next: the wanted
    /// state when the graph's next hop reaches it, otherwise the intermediate state the graph
    /// returns. A null next hop keeps the current clip playing.
    /// </summary>
    private void UpdatePart2(int numLoopsRemaining)
    {
        float blendTime;
		
        // The flow graph gives the next hop toward the wanted state and the blend time for that
        // transition.
        rcAnimFlow.State nextState = _currentState.NextStateFor(_wantedState, out blendTime);
						
        bool animFinished = false;
        
        if (_currentSubAnim == null)
        {
            animFinished = true;
        }
        else
        {
            if (_currentSubAnim.looping == rcAnimFlow.Looping.Yes)
            {
                if (numLoopsRemaining == 0)
                {
                    animFinished = true;
                }
            }
            else
            {
                // Animation.isPlaying covers the whole component, so a non-looping clip counts as
                // finished once nothing plays.
                if (animation.isPlaying == false)
                {
                    animFinished = true;
                }
            }
        }
				
        // An interruptible current anim combined with an interrupting wanted anim ends the current
        // anim early, whatever its loop count.
        if (CanBeInterrupted() && CanWantedStateInterrupt())
        {
            animFinished = true;
        }
        
        if (animFinished)
        {
            // Reaching the wanted state fires the old anim's end triggers; the new anim then
            // starts with its own scale, blend and start triggers.
            if (nextState == _wantedState)
            {
                AddEndTriggers();
                _currentState = _wantedState;
                _currentSubAnim = _wantedSubAnim;
                _currentScaleHorzDist = _wantedScaleHorzDist;
                PlayCurrentState(blendTime);
                AddStartTriggers();

                // After a looping state the request is cleared to none, so that state keeps
                // looping. After a one-shot state it falls back to the default state with a
                // freshly resolved sub-anim.
                SetWantedState(IsLooping() ? _noneState : _defaultState, null);
            }
            else if (nextState != null)
            {
                // Passing through an intermediate state leaves the wanted request in place, so
                // later Updates keep routing toward it.
                AddEndTriggers();
                
                _currentScaleHorzDist = 1.0f;

                _currentState = nextState;
                
                // Same choice as SetWantedState, the default anim or else round-robin, but here a
                // state with no anims throws.
                _currentSubAnim = stateInfos[_currentState.indexID].defaultAnim;
                
                if (_currentSubAnim == null)
                {
                    _currentSubAnim = _currentState.anims[stateInfos[_currentState.indexID].animAutoCycleIndex++];
                    
                    if (stateInfos[_currentState.indexID].animAutoCycleIndex == 
                        _currentState.anims.Count)
                    {
                        stateInfos[_currentState.indexID].animAutoCycleIndex = 0;
                    }
                }

                PlayCurrentState(blendTime);
                AddStartTriggers();
            }
        }
    }

    /// <summary>
    /// Snap anchoring: on each state change after the first, shifts the reported L0 position by the
    /// skeleton's horizontal jump so the body stays in place. It only reports the position and does
    /// not move L0 itself.
    /// </summary>
    private void UpdateAchoring_Snap(out Vector3 newPosL0)
    {
        newPosL0 = _rootTransL0.position;
        
        if (_currentState == _noneState)
        {
            return;
        }

        // The first state seen after Reset is only recorded, with no shift.
        if (_lastState != _currentState)
        {
            if (_lastState == null)
            {
                // just do nothing in this start case
            }
            else
            {
                // stop any movement and adjust root transL0 to compensate
                
                if (_currentState.anchoringEnabled)
                {

                    // L2, which sits under L0, jumped from its previous position to its current
                    // one; adding the reverse jump to L0 cancels it. Example: L2 was at z -2 and
                    // the new clip starts it at z 0, so L0 moves by -2 in z.
                    Vector3 anchorPos = _rootTransL2.position;
                    Vector3 newObjectPos = prevTransL2Pos_Global - anchorPos;
                    newObjectPos.y = 0;
                    newPosL0 += newObjectPos;
                }
            }
            
            _lastState = _currentState;
        }
        
        prevTransL2Pos_Global = _rootTransL2.transform.position;
    }
    
    /// <summary>
	/// Useful for reversed and looping animation
	/// </summary>
    
    private void UpdateAchoring_LinearInForwardDir_v3(out Vector3 newPosL0)
    {
        // Linear anchoring used by LateUpdate. Within one state it integrates SampleAnimation's
        // per-step horzDists from lastTime to the current normalized time. The reported L0 moves
        // against forward by that distance times the state scale, and L1 moves along forward by
        // the unscaled distance. On a state change it only resets L1 and records the state, so
        // travel starts on the next frame.
        newPosL0 = _rootTransL0.position;

        if (_currentState == _noneState)
        {
            return;
        }
        else
        {
            // Requires a non-null current sub-anim whose horzDists were filled by SampleAnimation.
            if (_lastState == _currentState)
            {
                Vector3 forward = _rootTransL0.forward;

                AnimationState _state = animationStates[globalAnimationStateIndex];

                float normalizedTime = _state.normalizedTime;
                normalizedTime = Mathf.Repeat(normalizedTime, 1);

                int numSteps = _currentSubAnim.horzDists.Length;
                float numStepsF = (float)numSteps;
                float stepSize = 1.0f / numStepsF;

                // Each index is the step that contains the time. Example with 4 steps: lastTime
                // 0.1 is in step 0 and time 0.6 is in step 2, so step 0 adds 0.6 of its distance,
                // step 1 all of it, and step 2 0.4 of it.
                int lastSampleIndex = (int)(lastTime / stepSize);
                int currentSampleIndex = (int)(normalizedTime / stepSize);

                float diffDistForStep = 0;

                // If the time wrapped into an earlier step, currentSampleIndex is below
                // lastSampleIndex and the loop adds nothing this frame.
                for (int i = lastSampleIndex; i <= currentSampleIndex; i++)
                {
                    float horzDist = _currentSubAnim.horzDists[i];

                    if (i == lastSampleIndex)
                    {
                        // Fraction of the first step already covered at lastTime: for lastTime 0.1
                        // and step size 0.25 this is 0.4.
                        float offsetLowLerp = numStepsF * (lastTime - i * stepSize);
                        float offsetHighLerp = 1.0f;

                        // When both times fall in one step, only the part between them counts:
                        // going from 0.1 to 0.2 gives 0.8 - 0.4 = 0.4 of the step.
                        if (lastSampleIndex == currentSampleIndex)
                        {
                            offsetHighLerp = numStepsF * (normalizedTime - i * stepSize);
                        }

                        float lerpPer = offsetHighLerp - offsetLowLerp; // should be theoretically always 0 - 1 OR NumStepsF

                        diffDistForStep += horzDist * lerpPer;
                    }
                    else if (i == currentSampleIndex)
                    {
                        // Fraction of the last step reached: time 0.6 in step 2 gives (0.6 - 0.5)
                        // × 4 = 0.4.
                        float offsetHighLerpF = normalizedTime - (float)currentSampleIndex * stepSize;
                        
                        offsetHighLerpF *= numStepsF;  // just need to get to 0.0 - stepsize so numSteps + 1 times very close

                        diffDistForStep += horzDist * offsetHighLerpF;
                    }
                    else // fully include the whole step
                    {
                        diffDistForStep += horzDist;
                    }
                }

                {
                    lastTime = normalizedTime;
                    // L0 is reported shifted by the scaled distance; L1 below is moved by the
                    // unscaled distance in the opposite direction.
                    newPosL0 = _rootTransL0.position + (-forward * diffDistForStep * _currentScaleHorzDist);

                    // also change l1 to compensate but be counter to l0 ( I think this is right - not thoroughly tested )

                    _rootTransL1.position = _rootTransL1.position + forward * diffDistForStep;
                }
            }
            else 
            {
                // changing state

                Vector3 transL2Pos_Global = _rootTransL2.transform.position;
                // Only a change in z between L2's previous and current world positions resets L1;
                // a change in x alone does not.
                Vector3 diff = prevTransL2Pos_Global - transL2Pos_Global;
                diff.y = 0;

                // reset l1

                if (diff.z != 0)
                {
                    _rootTransL1.localPosition = new Vector3();
                }
                
                _lastState = _currentState;
            }
        }

        prevTransL2Pos_Global = _rootTransL2.transform.position;
    }
	    
    /// <summary>
    /// Linear anchoring based on SampleAnimationForTimes' results. The whole horzDist is spread
    /// over the movement window between startOfMovementNTime and endOfMovementNTime, and nothing
    /// moves outside it. lastTime is updated only inside the window, so the first frame inside
    /// measures from whatever value it held before.
    /// </summary>
    private void UpdateAchoring_LinearInForwardDir_v2(out Vector3 newPosL0)
    {
        newPosL0 = _rootTransL0.position;

        if (_currentState == _noneState)
        {
            return;
        }
        else
        {
            if (_lastState == _currentState)
            {
                Vector3 forward = _rootTransL0.forward;

                AnimationState _state = animationStates[globalAnimationStateIndex];

                float normalizedTime = _state.normalizedTime;
                normalizedTime = Mathf.Repeat(normalizedTime, 1);

                if (normalizedTime > _currentSubAnim.startOfMovementNTime && normalizedTime < _currentSubAnim.endOfMovementNTime)
                {
                    float range = _currentSubAnim.endOfMovementNTime - _currentSubAnim.startOfMovementNTime;
                    float mul = (1.0f / range);
                    rcLogger.Log("MUL " + mul, rcLogger.LogFilters.all);
                    // Example: a window from 0.2 to 0.8 gives mul 1/0.6, so horzDist 3 and a time
                    // step of 0.06 give 3 × 0.06 / 0.6 = 0.3.
                    float diffDistForStep = _currentSubAnim.horzDist * (normalizedTime - lastTime);
                    lastTime = normalizedTime;
                    diffDistForStep *= mul;
                    newPosL0 = _rootTransL0.position + (-forward * diffDistForStep);

                    // also change l1 to compensate but be counter to l0 ( I think this is right - not thoroughly tested )

                    _rootTransL1.position = _rootTransL1.position + forward * diffDistForStep;
                }
            }
            else
            {
                // changing state

                Vector3 transL2Pos_Global = _rootTransL2.transform.position;
                Vector3 diff = prevTransL2Pos_Global - transL2Pos_Global;
                diff.y = 0;

                // reset l1

                if (diff.z != 0)
                {
                    _rootTransL1.localPosition = new Vector3();
                }

                _lastState = _currentState;
            }
        }

        prevTransL2Pos_Global = _rootTransL2.transform.position;
    }
    
    /// <summary>
    /// Simplest linear anchoring: spreads the whole horzDist evenly over the clip's normalized
    /// time, scaled for L0 by the state scale.
    /// </summary>
    private void UpdateAchoring_LinearInForwardDir_v1(out Vector3 newPosL0)
    {
        newPosL0 = _rootTransL0.position;

        if (_currentState == _noneState)
        {
            return;
        }
        else
        {
            if (_lastState == _currentState)
            {
                Vector3 forward = _rootTransL0.forward;

                AnimationState _state = animationStates[globalAnimationStateIndex];

                float normalizedTime = _state.normalizedTime;
                normalizedTime = Mathf.Repeat(normalizedTime, 1);
                
                // Frames at normalized time exactly 0 are skipped and leave lastTime unchanged.
                if (normalizedTime != 0)
                { 
                    float diffDistForStep = _currentSubAnim.horzDist * (normalizedTime - lastTime);
                    lastTime = normalizedTime;
                    newPosL0 = _rootTransL0.position + (-forward * diffDistForStep * _currentScaleHorzDist);

                    // also change l1 to compensate but be counter to l0 ( I think this is right - not thoroughly tested )

                    _rootTransL1.position = _rootTransL1.position + forward * diffDistForStep;
                    rcLogger.Log("wantedScaleHorzDist: " + _wantedScaleHorzDist, rcLogger.LogFilters.all);
                }
            }
            else
            {
                // changing state

                Vector3 transL2Pos_Global = _rootTransL2.transform.position;
                Vector3 diff = prevTransL2Pos_Global - transL2Pos_Global;
                diff.y = 0;

                // reset l1

                if (diff.z != 0)
                {
                    _rootTransL1.localPosition = new Vector3();
                }

                _lastState = _currentState;
            }
        }

        prevTransL2Pos_Global = _rootTransL2.transform.position;
    }
	
    /// <summary>
    /// Returns where L0 should be for the current anchoring mode, then applies the transition bone
    /// fade; LinearInForwardDir uses the v3 method.
    /// </summary>
    public void LateUpdate(out Vector3 newPosL0)
    {
        switch (anchoringMode)
        {
            case AnchoringMode.Snap:
                UpdateAchoring_Snap(out newPosL0);
                break;

            case AnchoringMode.LinearInForwardDir:
                UpdateAchoring_LinearInForwardDir_v3(out newPosL0);
                break;

            default:
                newPosL0 = _rootTransL0.position;
                break;
        }

        // The weight starts at 1 and falls toward 0. Just after a transition the bones show the
        // captured pose, then they ease into their current rotations. With a 0.5 s blend, the
        // weight is 0.5 after 0.25 s.
        if (curBlendTime > 0)
        {
            float per = (curBlendTime / curBlendTimeMax);
            per = Mathf.Clamp01(per);

            for (int i = 0; i < bones.Length; i++)
            {
                bones [i].localRotation = Quaternion.Slerp(bones [i].localRotation, capturedState[i], per);
            }
            
            // Counts down with Unity's frame time rather than the zDT passed to Update.
            curBlendTime -= Time.deltaTime;
        }
    }
}
