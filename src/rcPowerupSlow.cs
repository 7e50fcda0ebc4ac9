/*
 * Slow-down pickup placed on the track spline. On initialisation it tints its renderers according
 * to the side of the track it sits on. When the player touches it, it reports the hit to the
 * player dragger and to the race level controller.
 */
using UnityEngine;

public class rcPowerupSlow : rcSplineObstacle
{
    public Color leftTint;
    public Color centreTint;
    public Color rightTint;
    public Animator animator;

    public float lifetime = 4.0f;

    public override void Initialise()
    {
        base.Initialise();

        Color targetColour = Color.white;
        // A lateral offset below -1 picks rightTint and one above 1 picks leftTint; anything from
        // -1 to 1 inclusive, such as 0.5, gets centreTint.
        if (realDisplacement.x < -1)
        {
            targetColour = rightTint;
        }
        else if (realDisplacement.x > 1)
        {
            targetColour = leftTint;
        }
        else
        {
            targetColour = centreTint;
        }

        Renderer[] childRenderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer childRenderer in childRenderers)
        {
            childRenderer.material.color = targetColour;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 11) //player
        {
            bool ignoreTutorialCondition = true;
            // The dragger is told to ignore the tutorial condition unless the pickup has been
            // scaled to exactly zero.
            if (transform.localScale == Vector3.zero)
            {
                ignoreTutorialCondition = false;
            }
            rcPlayerDragger.GetInstance().HitSlowDown(this, ignoreTutorialCondition);
            rcLevelControllerRace.GetInstance().SpeedDownCollected(this);
        }
    }

}
