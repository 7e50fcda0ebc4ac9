// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// No sound is made: the source keeps its settings and a play position that advances each frame.
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, dopplerLevel = 1f, time;
		public bool playOnAwake = true, ignoreListenerVolume;
		bool m_Playing, m_Paused, m_Seen;

		public bool isPlaying { get { return m_Playing && !m_Paused; } }
		public void Play() { m_Playing = true; m_Paused = false; m_Seen = true; }
		public void Stop() { m_Playing = m_Paused = false; time = 0f; m_Seen = true; }
		public void Pause() { if (m_Playing) m_Paused = true; }

		// Called once a frame with real (unscaled) time; plays on awake the first time it is seen.
		internal void Step(float dt)
		{
			if (!m_Seen) { m_Seen = true; if (playOnAwake && clip != null) Play(); }
			if (!isPlaying || AudioListener.pause || !enabled) return;
			time += dt;
			if (clip != null && clip.length > 0f && time >= clip.length) Stop();
		}
	}
	public sealed class AudioClip : Object
	{
		internal float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
		internal int samples { get; private set; }
		internal int frequency { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}
	public sealed class AudioListener : Behaviour
	{
		public static bool pause;
	}
}
