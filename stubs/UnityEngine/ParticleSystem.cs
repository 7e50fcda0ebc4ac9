// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// Particles are kept as data: emitted at the object's position, moved by their velocity and
	// dropped when their lifetime runs out. Nothing is drawn.
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public float lifetime;
			internal Vector3 velocity;
		}
		List<Particle> m_Particles = new List<Particle>();
		bool m_Playing, m_Paused, m_Seen;
		float m_EmitDebt;
		public float duration = 5f, time;
		public bool playOnAwake = true, enableEmission = true;
		internal float emissionRate = 10f, startLifetime = 5f, startSpeed = 5f;
		internal bool loop = true;
		internal int maxParticles = 1000;

		internal override void AfterClone() { m_Particles = new List<Particle>(m_Particles); }
		public bool isPlaying { get { return m_Playing && !m_Paused; } }
		public int particleCount { get { return m_Particles.Count; } }
		ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) { if (!p.m_Playing) p.time = 0f; p.m_Playing = true; p.m_Paused = false; p.m_Seen = true; } }
		public void Stop() { foreach (ParticleSystem p in Family(true)) { p.m_Playing = p.m_Paused = false; p.m_Seen = true; } }
		public bool IsAlive() { return Array.Exists(Family(true), p => p.m_Playing || p.m_Particles.Count > 0); }
		public void Emit(int count)
		{
			Vector3 pos = transform.position, vel = transform.forward * startSpeed;
			for (int i = 0; i < count && m_Particles.Count < maxParticles; i++)
				m_Particles.Add(new Particle { position = pos, velocity = vel, lifetime = startLifetime });
		}
		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, m_Particles.Count);
			m_Particles.CopyTo(0, particles, 0, n);
			return n;
		}
		// Particles given a lifetime of zero or less are dropped, as in Unity.
		public void SetParticles(Particle[] particles, int size)
		{
			m_Particles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++) if (particles[i].lifetime > 0f) m_Particles.Add(particles[i]);
		}
		// By default with children, and restarted (cleared and rewound) first; the system is left paused.
		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				if (restart) { p.m_Particles.Clear(); p.time = 0f; p.m_EmitDebt = 0f; }
				p.m_Playing = true;
				p.Advance(t);
				p.m_Paused = true; p.m_Seen = true;
			}
		}

		void Advance(float dt)
		{
			for (int i = m_Particles.Count - 1; i >= 0; i--)
			{
				Particle q = m_Particles[i];
				q.lifetime -= dt;
				q.position += q.velocity * dt;
				if (q.lifetime <= 0f) m_Particles.RemoveAt(i); else m_Particles[i] = q;
			}
			if (!m_Playing) return;
			float end = loop ? float.MaxValue : duration;
			float run = Math.Max(0f, Math.Min(dt, end - time));
			if (enableEmission)
			{
				m_EmitDebt += emissionRate * run;
				int n = (int)m_EmitDebt;
				m_EmitDebt -= n;
				Emit(n);
			}
			time += dt;
			if (loop && duration > 0f) time %= duration;
			else if (time >= duration) { time = duration; if (m_Particles.Count == 0) m_Playing = false; }
		}
		// Called once a frame; plays on awake the first time it is seen.
		internal void Step(float dt)
		{
			if (!m_Seen) { m_Seen = true; if (playOnAwake) { m_Playing = true; time = 0f; } }
			if (!m_Paused) Advance(dt);
		}
	}
	// The legacy emitter keeps its settings; it emits nothing (nothing here calls Emit).
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float maxEnergy = 3f;
		public void ClearParticles() { }
	}
}
