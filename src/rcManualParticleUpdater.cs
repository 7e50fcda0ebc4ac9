/*
 * Each update advances every listed particle system by a fixed 0.016-second step, including
 * children, then emits one particle.
 */
using UnityEngine;

public class rcManualParticleUpdater : rcMonoBehaviourBase
{
    public ParticleSystem[] particles;

	void Start () {
	
	}

    protected override void UpdateVirtual()
    {
        base.UpdateVirtual();
        foreach (ParticleSystem ps in particles)
        {
            ps.Simulate(0.016f, true, false);
            ps.Emit(1);
        }
    }
}
