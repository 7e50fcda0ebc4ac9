/*
 * High-variant checkpoint that registers with the high checkpoint controller on Initialise and
 * reports collection to it instead of the low controller, repeating its base's lateral tinting.
 */
using UnityEngine;

public class rcCheckpointHigh : rcCheckpointLow
{
	/// <summary>
	/// Static, so one lookup is shared by every high checkpoint; it hides the base field of the
	/// same name.
	/// </summary>
	static rcLevelControllerCheckpointHigh checkPointController = null;
	public override void Initialise()
	{
		base.Initialise();
		if (checkPointController == null)
		{
			checkPointController = rcLevelControllerCheckpointHigh.GetInstance();
		}
		
		checkPointController.RegisterCheckpoint(this);
		
		triggered = false;
		collected = false;
		
		Color tint = Color.white;
		// x below -1 takes rightTint: x -1.5 gives right, 0.5 gives centre.
		if (realDisplacement.x < -1.0f)
		{
			tint = rightTint;
		}
		else if (realDisplacement.x > 1.0f)
		{
			tint = leftTint;
		}
		else
		{
			tint = centreTint;
		}
		
		Renderer[] renderList = GetComponentsInChildren<Renderer>();
		foreach (var r in renderList)
		{
			r.material.color = tint;
		}
	}
	
	public override void Collected()
	{
		if(!collected && popEffect != null)
		{
			StartCoroutine(popEffectCoroutine());	
		}
		collected = true;
		checkPointController.CheckpointCollected();
	}
}
