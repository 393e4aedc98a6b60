// Stand-in for the Unity engine (not the real thing): ParticleSystem, with a particle list that a playing system fills and ages.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float remainingLifetime;
		}

		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		// A view on the system: setting through a copy writes to the system, as in Unity.
		public struct MainModule
		{
			readonly ParticleSystem m_System;
			internal MainModule(ParticleSystem system) { m_System = system; }
			public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value.color; } }
			public MinMaxCurve startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value.constant; } }
			public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value.constant; } }
		}

		[SerializeField] Color m_StartColor = Color.white;
		[SerializeField] float m_StartLifetime = 5f, m_StartSpeed = 5f;
		[SerializeField] int m_MaxParticles = 1000;
		// Particles emitted per second while playing.
		public float emissionRate = 10f;

		readonly List<Particle> m_Particles = new List<Particle>();
		bool m_Playing; // copied: a copy of a playing system plays
		[System.NonSerialized] float m_EmitDebt;

		public MainModule main { get { return new MainModule(this); } }
		public bool isPlaying { get { return m_Playing; } }

		List<ParticleSystem> Systems(bool withChildren)
		{
			var list = new List<ParticleSystem> { this };
			if (withChildren)
				foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
					if (ps != this) list.Add(ps);
			return list;
		}

		public void Play(bool withChildren = true)
		{
			// Re-subscribing each time keeps the hook after a player-loop reset, and never twice.
			PlayerLoop.AfterLateUpdate -= SimulateAll;
			PlayerLoop.AfterLateUpdate += SimulateAll;
			foreach (ParticleSystem ps in Systems(withChildren)) ps.m_Playing = true;
		}

		// Stops emitting; living particles age out.
		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) ps.m_Playing = false;
		}

		public void Clear(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) { ps.m_Particles.Clear(); ps.m_EmitDebt = 0f; }
		}

		public int GetParticles(Particle[] particles)
		{
			int n = Mathf.Min(particles.Length, m_Particles.Count);
			m_Particles.CopyTo(0, particles, 0, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			m_Particles.Clear();
			int n = Mathf.Min(Mathf.Min(size, particles.Length), m_MaxParticles);
			for (int i = 0; i < n; i++)
				if (particles[i].remainingLifetime > 0f) m_Particles.Add(particles[i]);
		}

		// Once a frame: every system on an active object of a loaded scene ages and, if playing, emits.
		static void SimulateAll()
		{
			float dt = Time.deltaTime;
			foreach (ParticleSystem ps in FindObjectsOfType<ParticleSystem>()) ps.Simulate(dt);
		}

		void Simulate(float dt)
		{
			for (int i = m_Particles.Count - 1; i >= 0; i--)
			{
				Particle p = m_Particles[i];
				p.remainingLifetime -= dt;
				if (p.remainingLifetime <= 0f) { m_Particles.RemoveAt(i); continue; }
				p.position += p.velocity * dt;
				m_Particles[i] = p;
			}
			if (!m_Playing) return;
			m_EmitDebt += emissionRate * dt;
			while (m_EmitDebt >= 1f)
			{
				m_EmitDebt -= 1f;
				if (m_Particles.Count >= m_MaxParticles) continue;
				// Emitted at the system's position in a random direction of the XY plane (world space).
				float angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
				m_Particles.Add(new Particle
				{
					position = transform.position,
					velocity = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * m_StartSpeed,
					remainingLifetime = m_StartLifetime,
				});
			}
		}
	}
}
