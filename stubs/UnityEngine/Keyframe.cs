// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		float m_Time, m_Value, m_InTangent, m_OutTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		internal Keyframe(float time, float value, float inTangent, float outTangent) { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }
		public float time { get { return m_Time; } }
		internal float value { get { return m_Value; } }
		internal float inTangent { get { return m_InTangent; } }
		internal float outTangent { get { return m_OutTangent; } }
	}
}
