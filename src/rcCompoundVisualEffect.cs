/*
 * Turns a group of child legacy particle emitters, trail renderers and LightningBolt objects on or
 * off as one effect. Setting Emit only records the request, and the next Update applies it to
 * every child. For one-shot effects, emission lasts one frame and is then turned off. A countdown
 * set to the longest particle energy then reports when the spawned particles have died out.
 */
using UnityEngine;

public class rcCompoundVisualEffect : MonoBehaviour
{
    public bool isOneShot;

    public Transform proceduralVFXTarget; //used for any child gameobjects that have Super Lightning Bolt attached to them

    public bool Emit
    {
        get { return emit; }
        set
        {
            this.emit = value;
            changed = true;
        }
    }

    private ParticleEmitter[] emitters;

    private bool emit;
    private bool changed;

    private float allOneShotParticlesDeadTimer;

    public bool AllOneShotParticlesDead { get; private set; }

    /// <summary>
    /// Everything starts switched off, with bolt objects deactivated. One-shot effects read as
    /// finished until they are first emitted.
    /// </summary>
    void Awake()
    {
        emitters = transform.GetComponentsInChildren< ParticleEmitter >();

        foreach( ParticleEmitter emitter in emitters )
        {
            emitter.emit = false;

            TrailRenderer trailRenderer = emitter.GetComponent< TrailRenderer >();
            if( trailRenderer != null )
            {
                trailRenderer.enabled = false;
            }

            LightningBolt bolt = emitter.GetComponent< LightningBolt >();
            if(bolt != null)
            {
                bolt.gameObject.SetActive(false);
            }
        }

        if( isOneShot )
        {
            AllOneShotParticlesDead = true;
        }
    }

    void Update()
    {
        if( changed )
        {
            if( emit && isOneShot )
            {
                allOneShotParticlesDeadTimer = 0;
                AllOneShotParticlesDead = false;
            }

            foreach( ParticleEmitter emitter in emitters )
            {
                emitter.emit = emit;

                // The countdown becomes the largest maxEnergy among the emitters, so with energies
                // 1.5 and 3, AllOneShotParticlesDead turns true about 3 seconds later.
                if( emit && isOneShot && emitter.maxEnergy > allOneShotParticlesDeadTimer )
                {
                    allOneShotParticlesDeadTimer = emitter.maxEnergy;
                }

                TrailRenderer trailRenderer = emitter.GetComponent< TrailRenderer >();
                if( trailRenderer != null )
                {
                    trailRenderer.enabled = emit;
                }

                LightningBolt bolt = emitter.GetComponent< LightningBolt >();
                if( bolt != null )
                {
                    // Bolts are retargeted on every change, so proceduralVFXTarget can be set any
                    // time before Emit is changed.
                    bolt.target = proceduralVFXTarget;
                    bolt.gameObject.SetActive( emit );
                }
            }

            changed = false;
        }
        else if( emit && !changed && isOneShot )
        {
            foreach( ParticleEmitter emitter in emitters )
            {
                emitter.emit = false;

                TrailRenderer trailRenderer = emitter.GetComponent< TrailRenderer >();
                if( trailRenderer != null )
                {
                    trailRenderer.enabled = false;
                }

                LightningBolt bolt = emitter.GetComponent< LightningBolt >();
                if( bolt != null )
                {
                    bolt.gameObject.SetActive( false );
                }
            }

            emit = false;
        }

        if( isOneShot && allOneShotParticlesDeadTimer > 0 )
        {            
            allOneShotParticlesDeadTimer -= Time.deltaTime;

            if( allOneShotParticlesDeadTimer <= 0 )
            {
                AllOneShotParticlesDead = true;
            }
        }
    }

    public void ClearExistingParticles()
    {
        foreach( ParticleEmitter emitter in emitters )
        {
            emitter.ClearParticles();
        }    
    }
}
