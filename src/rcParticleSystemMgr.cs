/*
 * Keeps a list of particle systems started through Play and deactivates their game objects once
 * they stop being alive. The list is checked every LateUpdate. The static methods reach the list
 * through the last instance woken, and if there is none, Play still starts the system but does not
 * track it.
 */
using UnityEngine;
using System.Collections.Generic;

public class rcParticleSystemMgr : rcMonoBehaviourBase
{
	List<ParticleSystem> activeParticles = new List<ParticleSystem>();
	static rcParticleSystemMgr instance;
	
	protected override void AwakeVirtual()
	{
		instance = this;
	}
	
	protected override void StartVirtual() {}
	protected override void UpdateVirtual() {}
	
	protected override void LateUpdateVirtual()
	{
		// Systems that are destroyed, which compare equal to null, or no longer alive are dropped
		// from the list, and the live dead ones are deactivated first.
		activeParticles.RemoveAll(DeactivateDeadParticleSystems);
	}
	
	static bool DeactivateDeadParticleSystems(ParticleSystem particleSystem)
	{
		bool isDeadParticleSystem = particleSystem == null || !particleSystem.IsAlive();
		
		if(isDeadParticleSystem && particleSystem != null)
		{
			particleSystem.gameObject.SetActive(false);
		}
		
		return isDeadParticleSystem;	
	}
	
	/// <summary>
	/// Stops tracking without deactivating anything.
	/// </summary>
	public static void ClearActiveParticles()
	{
		if(instance != null)
		{
			instance.activeParticles.Clear();
		}
	}
	
	public static void DisableAllParticles()
	{
		// FindObjectsOfType only returns active objects, so this deactivates active systems that
		// are not playing and leaves the tracking list unchanged.
		ParticleSystem[] particleSystems = FindObjectsOfType(typeof(ParticleSystem)) as ParticleSystem[];
		
		foreach(ParticleSystem particles in particleSystems)
		{
			if(particles.isPlaying == false)
			{
			    particles.gameObject.SetActive(false);
			}
		}
	}

	public static void Play(ParticleSystem particleSystem)
	{
		// Passing true includes inactive children, so a fully deactivated effect hierarchy is
		// reactivated before it plays.
		ParticleSystem[] children = particleSystem.gameObject.GetComponentsInChildren<ParticleSystem>(true);
		
		foreach(ParticleSystem child in children)
		{
			child.gameObject.SetActive(true);
		}
		
		particleSystem.Play();
		
		if(instance != null)
		{
			instance.activeParticles.Add(particleSystem);
		}
	}
	public static void Play(ParticleSystem particleSystem, int particleCount)
	{
		ParticleSystem[] children = particleSystem.gameObject.GetComponentsInChildren<ParticleSystem>(true);
		
		foreach(ParticleSystem child in children)
		{
			child.gameObject.SetActive(true);
		}
		
		// This overload emits a fixed burst instead of calling Play.
		particleSystem.Emit(particleCount);
		
		if(instance != null)
		{
			instance.activeParticles.Add(particleSystem);
		}
	}
}
