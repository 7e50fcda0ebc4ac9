// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// Keeps its parameters; there is no state machine to run.
	public sealed class Animator : Behaviour
	{
		Dictionary<string, object> m_Params = new Dictionary<string, object>();
		public float speed = 1f;
		internal override void AfterClone() { m_Params = new Dictionary<string, object>(m_Params); }

		T Get<T>(string n) { object v; return m_Params.TryGetValue(n, out v) && v is T ? (T)v : default(T); }
		public void SetBool(string n, bool v) { m_Params[n] = v; }
		public bool GetBool(string n) { return Get<bool>(n); }
		public void SetFloat(string n, float v) { m_Params[n] = v; }
		public void SetInteger(string n, int v) { m_Params[n] = v; }
		public int GetInteger(string n) { return Get<int>(n); }
		/// <summary>
		/// Does nothing here, whereas Unity jumps the current state to this normalized time.
		/// </summary>
		public void ForceStateNormalizedTime(float t) { }
	}
	// Enabled states advance by deltaTime * speed each frame.
	public sealed class Animation : Behaviour
	{
		List<AnimationState> m_States = new List<AnimationState>();
		bool m_Seen;
		internal AnimationClip clip;
		internal bool playAutomatically = true;
		internal WrapMode wrapMode = WrapMode.Default;
		public AnimationCullingType cullingType = AnimationCullingType.BasedOnRenderers;

		internal override void AfterClone()
		{
			m_States = m_States.ConvertAll(s => new AnimationState(this, s.clip, s.name));
		}
		public AnimationState this[string name] { get { return m_States.Find(s => s.name == name); } }
		public int GetClipCount() { return m_States.Count; }
		public bool isPlaying { get { return m_States.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
		internal bool Play() { return clip != null && Play(m_States.Find(s => s.clip == clip)?.name ?? ""); }
		// Starts the state (without rewinding it if it is playing) and stops the others.
		public bool Play(string name)
		{
			m_Seen = true;
			AnimationState st = this[name];
			if (st == null) return false;
			foreach (AnimationState s in m_States) if (s != st) s.Stop();
			st.enabled = true;
			st.weight = 1f;
			return true;
		}
		// Applies the states to the bones: there are no curves here, so nothing moves.
		public void Sample() { }

		internal void Step(float dt)
		{
			if (!m_Seen) { m_Seen = true; if (playAutomatically) Play(); }
			if (!enabled) return;
			foreach (AnimationState s in m_States)
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				WrapMode w = s.wrapMode;
				if ((w == WrapMode.Once || w == WrapMode.Default) && (s.speed >= 0f ? s.time >= s.length : s.time <= 0f)) s.Stop();
			}
		}
	}
	public sealed class AnimationState
	{
		readonly Animation m_Owner;
		WrapMode m_WrapMode;
		internal readonly AnimationClip clip;
		public string name;
		public bool enabled;
		public float weight, speed = 1f, time;
		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			m_Owner = owner; this.clip = clip; this.name = name;
			m_WrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		public WrapMode wrapMode
		{
			get { return m_WrapMode != WrapMode.Default ? m_WrapMode : m_Owner.wrapMode; }
			set { m_WrapMode = value; }
		}
		internal void Stop() { enabled = false; time = 0f; weight = 0f; }
	}
	internal sealed class AnimationClip : Object
	{
		internal float length;
		internal WrapMode wrapMode = WrapMode.Default;
	}
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers }
}
