using UnityEngine;
using System.Collections;

/// <summary>
/// Waits until no other tutorial is running, runs the base timed tutorial, then marks the
/// checkpoint tutorial as done.
/// </summary>
public class rcCheckpointTutorial : rcTimedTutorial {
	public rcCheckpointTutorial () {}
	// Use this for initialization
	protected override void StartVirtual ()
	{
		base.StartVirtual ();
	}
	
	// Update is called once per frame
	protected override void UpdateVirtual ()
	{
		base.UpdateVirtual ();
	}
	
	/// <summary>
	/// The completion flag is set only after the base sequence has finished.
	/// </summary>
	protected override System.Collections.IEnumerator DoTutorial ()
	{
		// If other tutorials are running, wait for them to finish
		while (tutorialManager.IsDoingAnyTutorial())
		    yield return null;

		// Wait for base tutorial to finish
		yield return StartCoroutine(base.DoTutorial());
		// The tutorial is now complete
		rcObjectMgr.playerSettings.CheckpointTutorialCompleted = true;
		
		yield break;
			
	}
	
}
