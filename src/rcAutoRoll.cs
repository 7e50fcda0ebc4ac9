/*
 * Drives roll and pitch blend values from the frame-to-frame movement of a point held ahead of the
 * current snowman model. Each UpdateManual call measures velocity against the position and base
 * axes stored by the previous call. It eases roll and pitch toward clamped targets and writes roll
 * to the snowman and bike animators. The stored axes start at zero and gate the work, so the first
 * call only records state. Calls made while disabled also only record state.
 */
using UnityEngine;

public class rcAutoRoll : MonoBehaviour 
{
    private Vector3 lastPosition = Vector3.zero;
    private Vector3 lastBaseObjRight = Vector3.zero;
    private Vector3 lastBaseObjUp = Vector3.zero;
    public Transform baseObj;
    public float animationResponsiveness = 0.1f;

    private float currentRoll;
    private float currentRollVelocity;
    private float currentPitch;
    private float currentPitchVelocity;
    private float goalUp;
    private float goalLeft;
    public rcPlayerDragger dragger;

    private bool isEnabled = true;
    /// <summary>
    /// World distance along this transform's forward that is added to the model position to get the
    /// sampled point.
    /// </summary>
    private float posAdj = 5.0f;

    private void Start()
    {
        currentRoll = transform.localEulerAngles.z;
        currentRollVelocity = 0f;

        currentPitch = transform.localEulerAngles.y;
        currentPitchVelocity = 0f;
        isEnabled = true;
    }

    public void SetEnabled(bool newValue)
    {
        isEnabled = newValue;
    }

    /// <summary>
    /// Velocity is measured against what the previous call stored, and the step uses
    /// Time.deltaTime, so this should run once per rendered frame.
    /// </summary>
    public void UpdateManual(float zDT) 
    {
        float dt = Time.deltaTime;
        Vector3 pos = dragger.CurrentSnowmanModel.transform.position + (posAdj * transform.forward);
        if (isEnabled && (lastBaseObjRight != Vector3.zero) && (lastBaseObjUp != Vector3.zero))
        {
			// Previous minus current, so the vector points opposite to the motion, scaled to units
			// per second.
			var velocity = (lastPosition - pos) / dt;
            // Each call moves the goal a fraction animationResponsiveness of the way to the
            // clamped component; with 0.1 and a steady target of 1, goalUp goes 0, 0.1, 0.19,
            // 0.271.
            goalUp += (boundFloat(-velocity.y, -1, 1) - goalUp) * animationResponsiveness;
			goalLeft += (boundFloat(velocity.x, -1, 1) - goalLeft) * animationResponsiveness;
			
			float ldotR = Vector3.Dot(lastBaseObjRight, velocity);
            // The velocity is projected on last frame's right axis and scaled by 8, then clamped
            // to ±60; 5 units/s gives 40, 10 units/s gives 80 and clamps to 60.
            float target = Mathf.Clamp(ldotR * 8f, -60f, 60f);

            float udotD = -Vector3.Dot(lastBaseObjUp, velocity);
            float udotP = Mathf.Clamp(udotD * 8f, -60f, 60f);

            // SmoothDamp with a 0.1 s smoothing time; the velocity fields carry its internal state
            // between calls.
            currentRoll = Mathf.SmoothDamp(currentRoll, target, ref currentRollVelocity, 0.1f);
            currentPitch = Mathf.SmoothDamp(currentPitch, udotP, ref currentPitchVelocity, 0.1f);

            if (dragger.CurrentSnowmanAnimator != null)
            {
                // Dividing by 60 maps the clamped roll to -1..1 for the animator parameter. The
                // bike animator is only written when the snowman animator exists and the bike
                // model is active.
                dragger.CurrentSnowmanAnimator.SetFloat("left", currentRoll / 60f);
                if (dragger.CurrentBikeModel.activeInHierarchy)
                {
                    dragger.CurrentBikeAnimator.SetFloat("Blend", currentRoll / 60f); 
                }
            }
        }
        lastPosition = pos;

        // Saved after use so the next call projects against this frame's orientation.
        lastBaseObjRight = baseObj.right;
        lastBaseObjUp = baseObj.up;
    }
    
    float boundFloat(float value, float lower, float upper) {
        if (value > upper) {
            return upper;
        } else if (value < lower) {
            return lower;
        } else {
            return value;
        }        
    }
}
