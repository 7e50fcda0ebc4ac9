/*
 * Speed-boost pickup on the track spline. Initialisation tints its non-particle renderers
 * according to its side of the track and turns particle emission off. The player's touch reports
 * the boost to the player dragger and to the race level controller, and EnableParticles lets other
 * code switch the emission back on.
 */
using UnityEngine;

public class rcPowerupSpeed : rcSplineObstacle
{
    public Color leftTint;
    public Color centreTint;
    public Color rightTint;

    public float lifetime = 4.0f;

    public override void Initialise( )
    {
        base.Initialise();

        Color targetColour = Color.white;
        // An offset below -1 picks leftTint, above 1 rightTint, and -1 to 1 inclusive centreTint;
        // for example, -3 gives leftTint.
        if (realDisplacement.x < -1)
        {
            targetColour = leftTint;
        }
        else if (realDisplacement.x > 1)
        {
            targetColour = rightTint;
        }
        else
        {
            targetColour = centreTint;
        }

        Renderer[] childRenderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer childRenderer in childRenderers)
        {
            // Renderers on objects that carry a particle system are skipped, so their particle
            // colours are left as set on the prefab.
            if (childRenderer.gameObject.GetComponent<ParticleSystem>() == null)
            {
                childRenderer.material.color = targetColour;
            }
        }
        EnableParticles(false);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 11) //player
        {
            bool ignoreTutorialCondition = true;
            // The tutorial condition is ignored unless the pickup's local scale is exactly zero.
            if (transform.localScale == Vector3.zero)
            {
                ignoreTutorialCondition = false;
            }
            rcPlayerDragger.GetInstance().HitSpeedBoost( this, ignoreTutorialCondition );
            rcLevelControllerRace.GetInstance().SpeedUpCollected(this);
        }
    }

    /// <summary>
    /// Sets emission on every particle system under this object, including one on the object
    /// itself.
    /// </summary>
    public void EnableParticles(bool enabled)
    {
        ParticleSystem[] childrenParticles = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < childrenParticles.Length; i++)
        {
            childrenParticles[i].enableEmission = enabled;
        }
    }
}
