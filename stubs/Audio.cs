// Stand-in for the Unity engine (not the real thing): AudioSource, AudioClip and AudioMixer (stored state, no sound).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		int m_Samples, m_Frequency;
		AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
		}

		// Seconds: samples per channel / frequency.
		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] bool m_Loop;
		[SerializeField] float m_Volume = 1f, m_Pitch = 1f, m_MinDistance = 1f;
		[NonSerialized] bool m_Playing; // a copy starts silent
		[NonSerialized] float m_StartTime;
		[NonSerialized] AudioClip m_LastOneShot;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public float minDistance { get { return m_MinDistance; } set { m_MinDistance = value; } }

		// Host side: the clip given to the latest PlayOneShot.
		public AudioClip lastOneShot { get { return m_LastOneShot; } }

		// From Play until Stop, or until the clip has run its length (pitch-scaled) unless looping.
		// Sound runs on real time, so a paused game (timeScale 0) does not hold it.
		public bool isPlaying
		{
			get
			{
				if (!m_Playing || !isActiveAndEnabled) return false;
				if (m_Loop || m_Clip == null) return true;
				return (Time.realtimeSinceStartup - m_StartTime) * Mathf.Abs(m_Pitch) < m_Clip.length;
			}
		}

		// Like Unity, a disabled source or one on an inactive object does not start.
		public void Play()
		{
			if (!isActiveAndEnabled) return;
			m_Playing = true;
			m_StartTime = Time.realtimeSinceStartup;
		}

		public void Stop() { m_Playing = false; }

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { m_LastOneShot = clip; }

		void OnDisable() { m_Playing = false; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		public bool SetFloat(string name, float value) { m_Floats[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return m_Floats.TryGetValue(name, out value); }
	}
}
