/*
 * Measures every anim of the assigned flow in turn on this object's child Animation and saves the
 * results into the flow asset; animFlow must be set before Connect, and Connect before Run.
 */
using UnityEngine;
using System.Collections;

public class rcAnimSampler : MonoBehaviour {

    protected rcAnimFlow _animFlow;
    protected rcAnim anim = new rcAnim();

    public rcAnimFlow   animFlow        { get { return _animFlow; } set {_animFlow = value;} }

    public void Connect() {
        anim.Connect(GetComponentInChildren<Animation>(), _animFlow, rcAnim.AnchoringMode.Snap, "Animation", _animFlow.rootNodeNameL2, _animFlow.none, _animFlow.none, false);
    }
    public void Run() {
        StartCoroutine("SampleAnimations");
    }
    /// <summary>
    /// Clears results first, waits for each SampleAnimation coroutine to finish before starting the
    /// next, and stores only once all are done.
    /// </summary>
    public IEnumerator SampleAnimations() {
        _animFlow.ClearSampleResults();
        foreach(rcAnimFlow.State state in animFlow.getStates()) {
            foreach(rcAnimFlow.Anim anim_ in state.anims) {
                yield return StartCoroutine(anim.SampleAnimation(anim_));
            }            
        }      
        _animFlow.StoreSampleResults();
    }

}
