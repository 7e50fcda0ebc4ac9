/*
 * Eases m_currentValue toward m_valTo each frame with an explicit Euler spring whose acceleration
 * is the remaining distance minus twice the velocity; SetTarget records the current value as the
 * start, so ValueNormalised reports progress (from 2 to 6, at 3 it gives 0.25).
 */
using UnityEngine;

public class rcCriticallyDampedSpring : MonoBehaviour 
{
	public float m_valFrom;
	public float m_valTo;

	public float m_springVel;
	public float m_currentValue;

	public float m_smoothTime 	 	= 0.3f;
	public float m_quadraticCoef 	= 0.48f;
	public float m_cubicCoef 	 	= 0.235f;

	public bool  m_canJump = true;
	public float m_speed = 1f;

	public float ValueNormalised
	{
		get
		{
			float n = m_valTo - m_valFrom;
			float o = 0f;

			if( n != 0f)
			{
				o = ( m_currentValue - m_valFrom) / n;
			}

			return o;
		}
	}

	// Use this for initialization
	void Start () 
	{
	
	}

	public void SetTarget( float target )
	{
		m_valFrom = m_currentValue;
		m_valTo = target;
	}
	
	// Update is called once per frame
	public void Update () 
	{
		float dt = Time.deltaTime * m_speed * 3.75f / 0.666f;
		
		// With m_speed 1 at 60 fps dt is about 0.094; a step of 1 or more instead snaps straight
		// to the target and zeroes the velocity.
		if( dt >= 1f && m_canJump ) 
		{
			m_currentValue = m_valTo;
			m_springVel = 0f;
			return;
		}
		
		float a = m_valTo - m_currentValue;
		float b = a - 2 * m_springVel;
		
		m_currentValue += m_springVel * dt;
		m_springVel += b * dt;		
	}
}
