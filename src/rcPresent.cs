/*
 * Collectable present on the track spline that spins with a slight wobble and is tinted by its
 * side of the track. On the player's first touch it reports itself to the presents level
 * controller, hides its renderers and shows its burst effect. Initialise undoes everything
 * Collected changes, so the same object can be set up again after being collected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rcPresent : rcSplineObstacle
{
    public Color leftTint;
    public Color centreTint;
    public Color rightTint;

    public float lifetime = 4.0f;

    public float rotationSpeed = 1.0f;
    public int numberInCircle = 3;
    /// <summary>
    /// Multiplied by the spline distance to give each present its own starting phase, so
    /// neighbouring presents do not spin in step.
    /// </summary>
    private float rippleSize = 1.5705f;
    private float elapsedTime = 0;

    public bool triggered = false;
    public bool collected = false;
    BoxCollider colliderRef;
    public bool isBig = false;
    static rcLevelControllerPresents presentController;
    public ParticleSystem burstEffect;

    // Use this for initialization
    void Start()
    {
        elapsedTime = rippleSize * distance;
    }

    // Update is called once per frame
    void Update()
    {
        // One unit of elapsedTime is 180 degrees of turn, plus a sine wobble of at most 9 degrees
        // (0.05 × 180); with rotationSpeed 1, a present turns half a revolution per second.
        elapsedTime += Time.deltaTime * rotationSpeed;
        float yAng = (elapsedTime + Mathf.Sin(elapsedTime * 6.28f + 1.57f)*0.05f) * 180;
        transform.localRotation = Quaternion.Euler(0, yAng, 0);

        Vector3 pos = transform.localPosition;
        float temp = (Mathf.Cos(elapsedTime * 6.28f + 1.57f) + 0.66f);
        pos.y = temp < 0 ? 0 : temp;

    }

    /// <summary>
    /// Switches back on the renderers that Collected turned off and clears the state flags before
    /// the tint is chosen.
    /// </summary>
    public override void Initialise()
    {
        base.Initialise();
        
        if (burstEffect != null)
        {
            burstEffect.gameObject.SetActive( false );
        }

        Renderer[] childRenderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer childRenderer in childRenderers)
        {
            childRenderer.enabled = true;
        }

        elapsedTime = rippleSize * distance;

        triggered = false;
        collected = false;
        isBig = false;

        Color targetColour = Color.white;
        // Same mapping as the slow-down pickup: below -1 gives rightTint, above 1 gives leftTint,
        // and anything else gives centreTint.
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

        Renderer[] childRenderers2 = GetComponentsInChildren<Renderer>();
        foreach (Renderer childRenderer in childRenderers2)
        {
            childRenderer.material.color = targetColour;
        }
    }

    public void Collected()
    {
        // The controller lookup is cached in a static field shared by all presents, so it is done
        // only once.
        if (presentController == null)
        {
            presentController = rcLevelControllerPresents.GetInstance();
        }

        // OnTriggerEnter checks collected, so a present is reported only once until Initialise
        // clears the flag.
        collected = true;
        presentController.PresentCollected(this);

        Renderer[] childRenderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer childRenderer in childRenderers)
        {
            childRenderer.enabled = false;
        }

        if (burstEffect != null)
        {
            burstEffect.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shrinks every child from scale 1 toward 0 at two units per second, which takes about half a
    /// second, while pushing each child 1% further from the centre every frame.
    /// </summary>
    IEnumerator FadeCollected()
    {
        float fadeTime = 1;
        while (fadeTime > 0)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject g = transform.GetChild(i).gameObject;
                g.transform.localScale = Vector3.one * fadeTime;
                g.transform.localPosition = g.transform.localPosition * 1.01f;
            }
            fadeTime -= Time.deltaTime * 2;
            yield return null;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 11) //player
        {
            if (!collected)
            {
                Collected();
            }            
        }
    }
}
