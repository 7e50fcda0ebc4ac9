/*
 * Spline checkpoint that the player collects by entering its trigger. Initialise resets its flags,
 * tints every child renderer by lateral offset and reads the fly-away length from the curve.
 * Collection plays a pop effect once and notifies the low checkpoint controller. StartFlyAway
 * disables colliders and lifts the checkpoint along the curve before deactivating it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rcCheckpointLow : rcSplineObstacle
{
	public bool triggered = false;
	public bool collected = false;
	
	public Transform popPosition;	
	public GameObject popEffect;
	
	public AnimationCurve checkpointFlyAwayAnimCurve;
	/// <summary>
	/// Time of the curve's last key, so the curve needs at least one key; a last key at 1.5 gives a
	/// 1.5 second flight.
	/// </summary>
	private float flyTime;
	
	public float lifetime = 4.0f;
	
	public Color leftTint;
	public Color centreTint;
	public Color rightTint;
	
	/// <summary>
	/// Looked up on first collection and shared by every low checkpoint.
	/// </summary>
	static rcLevelControllerCheckpointLow checkPointController = null;
	
	public override void Initialise()
	{
		base.Initialise();
		triggered = false;
		collected = false;
		
		Color tint = Color.white;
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
			// Reading material gives each renderer its own material copy, so tints do not reach
			// other objects sharing it.
			r.material.color = tint;
		}
		
		Keyframe last = checkpointFlyAwayAnimCurve[checkpointFlyAwayAnimCurve.length - 1];
		flyTime = last.time;
	}
	
	public virtual void Collected()
	{
		// The effect plays only on the first collection, but the controller is notified on every
		// call.
		if(!collected && popEffect != null)
		{
			StartCoroutine(popEffectCoroutine());	
		}
		collected = true;
		if (checkPointController == null)
		{
			checkPointController = rcLevelControllerCheckpointLow.GetInstance();
		}
		
		checkPointController.CheckpointCollected();
	}
	
	private IEnumerator FadeCollected()
	{
		float fadeTime = 1.0f;
		// fadeTime drops by 2 per second, so children shrink to zero in about half a second while
		// moving outward by 1% per frame.
		while(fadeTime > 0)
		{
			for(int c = 0; c < transform.childCount; c++)
			{
				GameObject child = transform.GetChild(c).gameObject;
				child.transform.localScale = Vector3.one * fadeTime;
				child.transform.localPosition = child.transform.localPosition * 1.01f;
			}
			fadeTime -= Time.deltaTime * 2.0f;
			yield return null;
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Only objects on layer 11 count, and only after the game has started.
		if(other.gameObject.layer == 11 && rcPlayerDragger.GetInstance().hasGameStarted && !collected)
		{
			Collected();
		}
	}
	
	protected IEnumerator popEffectCoroutine()
	{
		GameObject burstInstance = Instantiate(popEffect) as GameObject;
		burstInstance.transform.parent = transform;
		burstInstance.transform.localPosition = Vector3.zero;
		burstInstance.SetActive(true);
		
		// Waits at least 5 seconds, or longer if a particle system's duration is longer.
		float duration = 5.0f;
		ParticleSystem[] particleSystems = burstInstance.GetComponentsInChildren<ParticleSystem>();
		foreach (var p in particleSystems) 
		{
			p.playOnAwake = true;//hack fix for mb padding
			p.gameObject.SetActive(true);
			p.Play(true);
			if (duration < p.duration)
			{
				duration = p.duration;
			}
		}
		yield return new WaitForSeconds(duration);
		
		particleSystems = burstInstance.GetComponentsInChildren<ParticleSystem>();
		foreach (var p in particleSystems) 
		{
			p.Stop();
			p.time = 0;
			p.gameObject.SetActive(false);
		}
		
		Destroy(burstInstance);
		popEffect.SetActive(false);
	}
	
	public void StartFlyAway()
	{
		DisableColliders();
		StartCoroutine(FlyAway());
	}
	
	private IEnumerator FlyAway()
	{
		// Waits one frame before recording the start time.
		yield return null;
		float timeStarted = Time.time;
		Vector3 originalLocalPosition = transform.localPosition;
		
		float currentTime = Time.time - timeStarted;
	    while(currentTime < flyTime)
	    {
	        yield return null;
	        currentTime = Time.time - timeStarted;
			
			// The vertical offset follows the curve, while x and z stay fixed.
			transform.localPosition = new Vector3(originalLocalPosition.x, 
				originalLocalPosition.y + checkpointFlyAwayAnimCurve.Evaluate(currentTime), 
				originalLocalPosition.z);
	    }
		
		gameObject.SetActive(false);
	}
}
