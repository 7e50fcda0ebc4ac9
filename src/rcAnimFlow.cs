/*
 * Describes an animation state graph as a ScriptableObject asset. A derived class's BuildNow adds
 * states with AddState, gives them anims, triggers and direct links via SetCanFlowTo, then calls
 * BuildTree. BuildTree sorts each anim's triggers. For each ordered pair of distinct states it
 * runs a depth-first search over direct links and records on the source the first hop and blend
 * time toward the target, so NextStateFor answers with a list lookup. Per-anim movement
 * measurements are flattened into the public animList_ lists by StoreSampleResults.
 * TransferPreComputedData reads them back, but only while the anims still match in count, filename
 * order and step count.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class rcAnimFlow : ScriptableObject {

    public enum Looping                         { Yes=0,  No=1 };
    public enum CanBeInterrupted                { Yes=0,  No=1 };
    public enum CanInterrupt                    { Yes=0,  No=1 };
    public enum Location                        { Start=0, End=1 };

    public GameObject animationPrefab;
    /// <summary>
    /// Number of horzDists entries per anim when results were last stored; TransferPreComputedData
    /// rejects the stored data when this differs from the current array length it reads.
    /// </summary>
    public int numSteps;

    /// <summary>
    /// Set only by BuildTree and exposed read-only through allowMissingFiles.
    /// </summary>
    private bool _allowMissingFiles = false;

    public State none;
    public string rootNodeNameL2 = "ROOT";
    /// <summary>
    /// The animList_ lists are parallel, one entry per anim in state order then anim order, as
    /// written by StoreSampleResults; Unity serializes these public lists with the asset, unlike
    /// the private states list.
    /// </summary>
    public List<string> animList_filename = new List<string>();
    public List<float> animList_horzDist = new List<float>();
    public List<float> animList_startOfMovementNTime = new List<float>();
    public List<float> animList_endOfMovementNTime = new List<float>();
    /// <summary>
    /// Concatenation of every anim's horzDists: with 3 anims of 8 steps it holds 24 values, and the
    /// second anim's values sit at indices 8 to 15.
    /// </summary>
    public List<float> animList_allHorzDists = new List<float>();
    /// <summary>
    /// A state's position in this list equals its indexID, since AddState passes the current count
    /// before adding.
    /// </summary>
    List<State> states = new List<State>();


    /// <summary>
    /// One clip entry of a state, holding its playback settings, measured movement data and trigger
    /// lists.
    /// </summary>
    public class Anim {
        /// <summary>
        /// A value raised at a point in the clip, with optional user payload; both AddTrigger
        /// overloads initialise the float and int payloads to -1.
        /// </summary>
        public class Trigger {
            public int      triggerValue;
            public float    normalizedTime;
            public float    userFloatData1;
            public int      userIntData1;
            public GameObject userGameObjectData1;

            public void SetUserFloatData1(float zValue)             {userFloatData1         = zValue;}
            public void SetUserIntData1(int zValue)                 {userIntData1           = zValue;}
            public void SetUserGameObjectData1(GameObject zValue)   {userGameObjectData1    = zValue;}
        }
        string          _name;
        string          _filename;
        Looping         _looping;
        CanBeInterrupted _canBeInterrupted;
        CanInterrupt     _canInterrupt;
        int             _requiredNumLoops;
        float           _speedModifier              = 1f;
        float           _translationSpeed           = 1f;
        float           _firstFrame;
        int             _animationStateIndex;
        float           _horzDist;              // allows animations assets to store the horizontal computed distance during the anim from first to last frame.
        float           _startOfMovementNTime;  // allows animations assets to store the normalized time of the anim at which movement was first detected.
        float           _endOfMovementNTime;    // allows animations assets to store the normalized time of the anim after which movement was last detected.
        /// <summary>
        /// Its length is what StoreSampleResults writes to numSteps, so replacing the array through
        /// the setter changes the stored step count.
        /// </summary>
        float[]         _horzDists              = new float[8]; // to be set via the animation sampler gui tool.

        /// <summary>
        /// _triggers and _triggersEveryLoop are placed by normalizedTime and ordered by
        /// SortTriggers; _triggersStart and _triggersEnd are chosen by Location instead and keep
        /// normalizedTime at 0.
        /// </summary>
        List<Trigger>   _triggers                   = new List<Trigger>();
        List<Trigger>   _triggersEveryLoop          = new List<Trigger>();
        List<Trigger>   _triggersStart              = new List<Trigger>();
        List<Trigger>   _triggersEnd                = new List<Trigger>();

        public Anim(string zName, string zFilename, Looping zLooping, CanBeInterrupted zCanBeInterrupted, CanInterrupt zCanInterrupt) {
            _name               = zName;
            _filename           = zFilename;
            _looping            = zLooping;
            _canBeInterrupted   = zCanBeInterrupted;
            _canInterrupt       = zCanInterrupt;
        }
      
        public string               name                    { get { return _name;                   } }
        public string               filename                { get { return _filename;               } }
        public Looping              looping                 { get { return _looping;                } }
        public CanBeInterrupted     canBeInterrupted        { get { return _canBeInterrupted;       } }
        public CanInterrupt         canInterrupt            { get { return _canInterrupt;           } }
        public int                  requiredNumLoops        { get { return _requiredNumLoops;       } set { _requiredNumLoops       = value; } }
        public float                speedModifier           { get { return _speedModifier;          } set { _speedModifier          = value; } }
        public float                translationSpeed        { get { return _translationSpeed;       } set { _translationSpeed       = value; } }
        public float                firstFrame              { get { return _firstFrame;             } set { _firstFrame             = value; } }
        public int                  animationStateIndex     { get { return _animationStateIndex;    } set { _animationStateIndex    = value; } }
        public float                horzDist                { get { return _horzDist;               } set { _horzDist               = value; } }
        public float                startOfMovementNTime    { get { return _startOfMovementNTime;   } set { _startOfMovementNTime   = value; } }
        public float                endOfMovementNTime      { get { return _endOfMovementNTime;     } set { _endOfMovementNTime     = value; } }
        public float[]              horzDists               { get { return _horzDists;              } set { _horzDists              = value; } }

        public List<Trigger>        triggers                { get { return _triggers;               } }
        public List<Trigger>        triggersEveryLoop       { get { return _triggersEveryLoop;      } }
        public List<Trigger>        triggersStart           { get { return _triggersStart;          } }
        public List<Trigger>        triggersEnd             { get { return _triggersEnd;            } }

        /// <summary>
        /// Zeroes the summary distance and every per-step distance; ClearSampleResults uses -1
        /// instead.
        /// </summary>
        public void ClearHorzDists() {
            _horzDist = 0f;
            for(int i=0; i<_horzDists.Length; i++) {
                _horzDists[i] = 0f;
            }
        }
        /// <summary>
        /// Multiplies all distances by one factor, e.g. a scale of 0.5 turns a horzDist of 2 into 1
        /// and halves each step value.
        /// </summary>
        public void ScaleHorzDists(float zScale) {
            _horzDist *= zScale;
            for(int i=0; i<_horzDists.Length; i++) {
                _horzDists[i] *= zScale;
            }
        }
        /// <summary>
        /// Puts the trigger in the every-loop list when zEveryLoop is true, else in the main list,
        /// and returns it so the caller can attach user data.
        /// </summary>
        public Trigger AddTrigger(int zTriggerValue, float zNormalizedTime, bool zEveryLoop=false) {
            Trigger trigger         = new Trigger();
            trigger.triggerValue    = zTriggerValue;
            trigger.normalizedTime  = zNormalizedTime;
            trigger.userFloatData1  = -1f;
            trigger.userIntData1    = -1;

            if(zEveryLoop) {
               _triggersEveryLoop.Add(trigger);
            }
            else {
               _triggers.Add(trigger);
            }
            return trigger;
        }

        /// <summary>
        /// The list chosen by zLocation carries the position, so normalizedTime is fixed at 0.
        /// </summary>
        public Trigger AddTrigger(int zTriggerValue, Location zLocation) {
            Trigger trigger         = new Trigger();
            trigger.triggerValue    = zTriggerValue;
            trigger.normalizedTime  = 0.0f;
            trigger.userFloatData1  = -1f;
            trigger.userIntData1    = -1;
            if(zLocation == Location.Start) {
               _triggersStart.Add(trigger);
            }
            if(zLocation == Location.End) {
               _triggersEnd.Add(trigger);
            }
            return trigger;
        }

        /// <summary>
        /// Orders both time-based lists by ascending normalizedTime; the comparer returns -1 when x
        /// is earlier and 1 otherwise, so triggers with equal times may end in either order.
        /// </summary>
        public void SortTriggers() {
            _triggers.Sort( 
                delegate(Trigger x, Trigger y) {
                    return (y.normalizedTime > x.normalizedTime ? -1 : 1);
                }
            );
            _triggersEveryLoop.Sort( 
                delegate(Trigger x, Trigger y) {
                    return (y.normalizedTime > x.normalizedTime ? -1 : 1);
                }
            );
        }
    }
    /// <summary>
    /// A node of the flow graph holding its anims, its direct links and the indirect routes that
    /// BuildTree computes.
    /// </summary>
    public class State {
        // bit flags to allow user-code to set & test various conditions in the state (ie: only transition from this state if this is no flagged that an event has occured).
        public class BitFlags {
            int data;
            /// <summary>
            /// True only if every bit of zFlag is set: with data 0b101, IsSet(0b100) is true and
            /// IsSet(0b110) false; IsSet(0) is always true.
            /// </summary>
            public bool        IsSet(int zFlag)     {return (data & zFlag)==zFlag; }
            /// <summary>
            /// ORs bits in; BitFlags has no member that clears them.
            /// </summary>
            public void        Set(int zFlags)      {data |= zFlags;           }
        }

        // define structs to hold required data to allow transitions between/to states..
        struct Direct {
            public State        state;
            public float        blendTime;
        }
        struct Indirect {
            public State        targetState;            // final target required from this state.
            public State        nextState;              // to arrive at this target state..
            public float        blendTime;
        }

        string          _name;
        int             _indexID;       // set by animation flow class, used internally for efficient state-lookups..


        List<Anim>      _anims                  = new List<Anim>();
        List<Direct>    _directTo               = new List<Direct>();   // states this state can flow direct to.
        List<Indirect>  _indirectTo             = new List<Indirect>(); // states this state can travel to via another state to a final targetState...

        BitFlags        _userFlags              = new BitFlags();       // be for user check on certain cases...
        int             _userSeqNum             = -1;                   // user can use this to validate expected sequence as code jumps around the behavioural state machines/animation flows.
        bool            _anchoringEnabled       = true;                 // to allow certain states to disable anchoring..

        public State(string zName, int zIndexID) {
            _name                   = zName;
            _indexID                = zIndexID;
        }

        public string                   name                        { get { return _name;           } }
        public int                      indexID                     { get { return _indexID;        } }
        public ReadOnlyCollection<Anim> anims                       { get { return _anims.AsReadOnly(); } }
        /// <summary>
        /// Private view that FindTarget walks to follow direct links.
        /// </summary>
        ReadOnlyCollection<Direct>      directTo                    { get { return _directTo.AsReadOnly(); } }
        public BitFlags                 userFlags                   { get { return _userFlags;      } }
        public int                      userSeqNum                  { get { return _userSeqNum;     } set { _userSeqNum         = value; } }
        public bool                     anchoringEnabled            { get { return _anchoringEnabled; } set { _anchoringEnabled  = value; } }


        public Anim AddAnim(string zName, string zFilename, Looping zLooping, CanBeInterrupted zCanBeInterrupted=CanBeInterrupted.No, CanInterrupt zCanInterrupt=CanInterrupt.No) {
            Anim anim = new Anim(zName, zFilename, zLooping, zCanBeInterrupted, zCanInterrupt);
            _anims.Add(anim);
            return anim;
        }
        /// <summary>
        /// Appends without checking for duplicates; _IsDirectTo takes the first match, so a later
        /// link to the same state with another blend time is not used.
        /// </summary>
        public void SetCanFlowTo(State zState, float zBlendTime=0f) {
            Direct direct;
            direct.state        = zState;
            direct.blendTime    = zBlendTime;
            _directTo.Add(direct);
        }
        /// <summary>
        /// With no match Find returns a default Direct whose state is null, which the null test
        /// detects; zBlendTime is then 0.
        /// </summary>
        bool _IsDirectTo(State zState, out float zBlendTime) {
            Direct direct       = _directTo.Find( a=> a.state==zState ? true : false);
            zBlendTime          = direct.blendTime;
            return direct.state!=null ? true : false; 
        }
        /// <summary>
        /// BuildTreeBetween calls this once per reachable target to record which neighbour to step
        /// to first.
        /// </summary>
        public void SetIndirect(State zTarget, State zNext, float zBlendTime) {
            Indirect indirect;
            indirect.targetState    = zTarget;
            indirect.nextState      = zNext;
            indirect.blendTime      = zBlendTime;
            _indirectTo.Add(indirect);
        }
        /// <summary>
        /// With no matching route Find yields a default Indirect, so this returns null and a blend
        /// time of 0.
        /// </summary>
        State _NextStateFor(State zState, out float zBlendTime) {
            Indirect indirect   = _indirectTo.Find( a => a.targetState == zState ? true : false);
            zBlendTime          = indirect.blendTime;
            return indirect.nextState;
        }
        /// <summary>
        /// Gives the state to move to next when heading for zState: zState itself if directly
        /// linked, else the first hop stored by BuildTree, else null. E.g. with only links
        /// A-&gt;B-&gt;C, A.NextStateFor(C) returns B with the A-&gt;B blend time.
        /// </summary>
        public State NextStateFor(State zState, out float zBlendTime) {
            if(_IsDirectTo(zState, out zBlendTime)) {
                return zState;
            }
            return  _NextStateFor(zState, out zBlendTime);
        }

        /// <summary>
        /// Depth-first search that leaves the route from this state to zTarget in zPathToTarget and
        /// returns true when found. Each call pushes itself and increments zLevel, and on failure
        /// pops itself and decrements zLevel, so on success the list holds the whole path from
        /// source to target. Only states on the current path are skipped, so a state can be
        /// searched again through another branch, and the route kept is the first found in link
        /// order, not necessarily the shortest.
        /// </summary>
        public bool FindTarget(State zTarget, List<State> zPathToTarget, ref int zLevel, ref int zDbgCount, ref float zBlendTime) {
            bool result = false;
            zDbgCount++; // break for debug..
            zPathToTarget.Add(this);
            zLevel++;
            if(this == zTarget) {
               return true;
            }
            
            foreach(Direct directState in directTo) {
                State state = directState.state;
                State alreadyFound = zPathToTarget.Find(a => a == state ? true : false);
                if(alreadyFound == null) {
                    result = state.FindTarget(zTarget, zPathToTarget, ref zLevel, ref zDbgCount, ref zBlendTime);
                    if(result==true) {
                       // Each frame on the way back overwrites zBlendTime, so the outermost frame
                       // leaves the blend time of the first link from the source, matching the
                       // first hop BuildTreeBetween stores.
                       zBlendTime = directState.blendTime;
                       return true;
                    }
                }
            }
                     
            zLevel--;
            zPathToTarget.RemoveAt(zPathToTarget.Count-1);
            return result;
        }
    }
    protected State AddState(string zName) {
        State state = new State(zName, states.Count);
        states.Add(state);
        return state;
    }

    public bool allowMissingFiles { get { return _allowMissingFiles;  } }
    public ReadOnlyCollection<State>    getStates() {
        return states.AsReadOnly();
    }
    public int                          stateCount {
        get {
            return states.Count;
        }
    }

    public virtual void BuildNow() {
        // must be overriden by derived class to initialise the anim flow.
    }

    /// <summary>
    /// Copies the stored animList_ values back onto the anims only after three checks pass: total
    /// anim count equals the stored filename count, each filename matches the stored one in the
    /// same order, and numSteps equals the horzDists length read below. On any failure it logs an
    /// error and leaves the anims unchanged. With no anims at all the length compared is 0.
    /// </summary>
    protected bool TransferPreComputedData() {
        bool transferSuccessful = true;
        int totalAnims=0;
        foreach( State state in states) {
            totalAnims += state.anims.Count;
        }
        if(totalAnims != animList_filename.Count) {
            transferSuccessful = false;
        }
        if(transferSuccessful) {
            int i=0;
            foreach( State state in states) {
                foreach(Anim anim in state.anims) {
                    if(anim.filename != animList_filename[i]) {
                        transferSuccessful = false;
                        break;
                    }
                    i++;
                }
            }
        }
        if(transferSuccessful) {
            int i=0;
            foreach( State state in states) {
                foreach(Anim anim in state.anims) {
                    // The break leaves only the inner loop, so each state that has anims
                    // overwrites i with its first anim's length.
                    i=anim.horzDists.Length;
                    break;
                }
            }
            if(numSteps != i) {
                transferSuccessful = false;
            }

        }

        if(!transferSuccessful) {
            rcLogger.LogError("rcAnimFlow.BuildTree() - Animations need resampling as pre-computed data is now out of date!", rcLogger.LogFilters.all);
        }
        else {
            // arrayIndex advances once per anim and distIndex once per step, mirroring the layout
            // StoreSampleResults writes.
            int             arrayIndex      = 0;
            int             distIndex       = 0;
            foreach( State state in states) {
                foreach(Anim anim in state.anims) {
                    anim.horzDist = animList_horzDist[arrayIndex];
                    anim.startOfMovementNTime = animList_startOfMovementNTime[arrayIndex];
                    anim.endOfMovementNTime = animList_endOfMovementNTime[arrayIndex];
                    for(int i=0; i<anim.horzDists.Length; i++) {
                        anim.horzDists[i] = animList_allHorzDists[distIndex];
                        distIndex++;
                    }
                    arrayIndex++;
                }
            }
        }
        return transferSuccessful;
    }
 
    /// <summary>
    /// Needs the states and their direct links in place first, since routes are computed from them;
    /// it makes n*(n-1) searches, e.g. 12 for 4 states.
    /// </summary>
    protected void BuildTree(string zName="", bool zAllowMissingFiles=false) {
        _allowMissingFiles = zAllowMissingFiles;

        foreach(State state in states) {
            foreach(Anim anim in state.anims) {
                anim.SortTriggers();
            }
        }

            // Counts every FindTarget call across all pairs.
            int dbgCount = 0;
            foreach( State state1 in getStates()) {
                foreach( State state2 in getStates()) {
                    if(state1 != state2) {
                        BuildTreeBetween(state1, state2, ref dbgCount);
                    }
                }
            }
    }
    /// <summary>
    /// pathToTarget[0] is zSource itself, so index 1 is the first hop. An unreachable target gets
    /// no entry, and NextStateFor then returns null for it.
    /// </summary>
    protected void BuildTreeBetween(State zSource, State zTarget, ref int zDbgCount) {
        List<State> pathToTarget    = new List<State>();
        int level                   = 0;
        float blendTime             = 0f;
        bool found                  = zSource.FindTarget(zTarget, pathToTarget, ref level, ref zDbgCount, ref blendTime);
        if(found) {
            State nextState = pathToTarget[1];
            zSource.SetIndirect(zTarget, nextState, blendTime);
        }
    }
    /// <summary>
    /// Marks every measurement with -1 before sampling, so any value the sampler does not write
    /// stays -1.
    /// </summary>
    public void ClearSampleResults() {
        foreach(State state in states) {
            foreach(Anim anim in state.anims) {
                anim.horzDist = -1f;
                anim.startOfMovementNTime = -1f;
                anim.endOfMovementNTime = -1f;
                for(int i=0; i<anim.horzDists.Length; i++) {
                    anim.horzDists[i] = -1f;
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds the parallel lists in state then anim order, the order TransferPreComputedData
    /// expects; numSteps ends as the last anim's horzDists length.
    /// </summary>
    public void StoreSampleResults() {
        animList_filename.Clear();
        animList_horzDist.Clear();
        animList_startOfMovementNTime.Clear();
        animList_endOfMovementNTime.Clear();
        animList_allHorzDists.Clear();

        foreach(State state in states) {
            foreach(Anim anim in state.anims) {
                animList_filename.Add(anim.filename);
                animList_horzDist.Add(anim.horzDist);
                animList_startOfMovementNTime.Add(anim.startOfMovementNTime);
                animList_endOfMovementNTime.Add(anim.endOfMovementNTime);
                foreach(float dist in anim.horzDists) {
                    animList_allHorzDists.Add(dist);
                }
                numSteps=anim.horzDists.Length;
            }
        }
    }
}
