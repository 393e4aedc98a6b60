using UnityEngine;

/// <summary>
/// The particles of a wind zone (MagiWind). SetCurrent scales them to the wind's strength: at full
/// wind they keep the speed and colour they were set up with; weaker wind makes them slower and
/// fainter. A particle lives no longer than it takes to cross the zone's box along the wind.
/// </summary>
public class WindDataParticles
{
	public ParticleSystem[] Particles;

	private BoxCollider2D m_Collider;
	// The values the systems were set up with, read on first use (Particles is set after the
	// constructor).
	private ParticleSystem[] m_BaseOf;
	private float[] m_BaseSpeed;
	private float[] m_BaseLifetime;
	private Color[] m_BaseColor;

	public WindDataParticles(BoxCollider2D a_collider)
	{
		m_Collider = a_collider;
	}

	/// <summary>
	/// a_current: the wind's strength, 0 (calm) to 1 (full).
	/// </summary>
	public void SetCurrent(float a_current)
	{
		if (Particles == null)
			return;
		if (m_BaseOf != Particles)
			ReadBaseValues();

		float current = Mathf.Clamp01(a_current);
		// The box's length along the wind (its local x), in world units.
		float length = m_Collider != null ? Mathf.Abs(m_Collider.size.x * m_Collider.transform.lossyScale.x) : 0f;

		for (int i = 0; i < Particles.Length; i++)
		{
			ParticleSystem system = Particles[i];
			if (system == null)
				continue;

			ParticleSystem.MainModule main = system.main;
			float speed = m_BaseSpeed[i] * current;
			main.startSpeed = speed;
			float lifetime = m_BaseLifetime[i];
			if (length > 0f && speed > 0f)
			{
				lifetime = Mathf.Min(lifetime, length / speed);
			}
			main.startLifetime = lifetime;
			Color color = m_BaseColor[i];
			color.a *= current;
			main.startColor = color;
		}
	}

	private void ReadBaseValues()
	{
		m_BaseOf = Particles;
		m_BaseSpeed = new float[Particles.Length];
		m_BaseLifetime = new float[Particles.Length];
		m_BaseColor = new Color[Particles.Length];
		for (int i = 0; i < Particles.Length; i++)
		{
			if (Particles[i] == null)
				continue;
			ParticleSystem.MainModule main = Particles[i].main;
			m_BaseSpeed[i] = main.startSpeed.constant;
			m_BaseLifetime[i] = main.startLifetime.constant;
			m_BaseColor[i] = main.startColor.color;
		}
	}
}
