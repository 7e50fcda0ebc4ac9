/*
 * A firework decoration that stays idle until something on layer 11 enters its trigger. It then
 * plays every assigned particle system and a one-shot firework sound.
 */
using UnityEngine;

public class rcFireworksObstacle : rcObstacleInfo
{
    public ParticleSystem[] fireworks;

    public rcFireworksObstacle()
    {
    }
    public override void Init()
    {
        // A kinematic, gravity-free Rigidbody is added if missing, so trigger events fire without
        // the object moving.
        if(gameObject.rigidbody == null)
        {
            gameObject.AddComponent<Rigidbody>();
            gameObject.rigidbody.useGravity = false;
            gameObject.rigidbody.isKinematic = true;
        }
		
        colliders = gameObject.GetComponentsInChildren<Collider>();
        foreach(ParticleSystem ps in fireworks)
        {
            ps.Stop();
        }
    }
	
    void OnTriggerEnter(Collider other)
    {
        bool triggered = false;

        if (other.gameObject.layer == 11 && !triggered)
        {
            foreach(ParticleSystem ps in fireworks)
            {
                ps.Play();
            }
            rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Firework_OneShot", rcAction.AudioType.SFX, true);
        }
    }
}
