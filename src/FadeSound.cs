using UnityEngine;

/// <summary>
/// Fades the AudioSource it sits on in and out, for the music groups of MagiManageMusic. The
/// fade runs in unscaled time, so the music still changes while the game is paused.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class FadeSound : MonoBehaviour {
	//Duration of a fade, in seconds
	[SerializeField]
	float m_FadeTime = 1f;

	AudioSource m_Source;
	//Volume set on the source in the scene, scaled by the music volume
	float m_BaseVolume = 1f;
	float m_MaxVolume = 1f;
	float m_MusicVolume = 1f;

	bool m_FadingIn = false;
	float m_StartVolume = 0f;
	float m_Percentage = 1f;

	/// <summary>
	/// Progress of the current fade, from 0 to 1; 1 once it is over (and before any fade).
	/// </summary>
	public float FadePercentage { get { return m_Percentage; } }

	AudioSource Source
	{
		get
		{
			if (!m_Source)
			{
				m_Source = GetComponent<AudioSource>();
				if (m_Source)
				{
					m_BaseVolume = m_Source.volume;
					m_MaxVolume = m_BaseVolume * m_MusicVolume;
					// Silent until its group fades in.
					m_Source.volume = 0f;
				}
			}
			return m_Source;
		}
	}

	void Awake()
	{
		// Reads the source's own volume and silences it.
		if (!Source)
			Debug.LogWarning("FadeSound without AudioSource on " + name);
	}

	void Update()
	{
		if (m_Percentage >= 1f || !Source)
			return;

		m_Percentage = m_FadeTime > 0f ? Mathf.Clamp01(m_Percentage + Time.unscaledDeltaTime / m_FadeTime) : 1f;
		Apply();
	}

	void Apply()
	{
		float target = m_FadingIn ? m_MaxVolume : 0f;
		Source.volume = Mathf.Lerp(m_StartVolume, target, m_Percentage);

		// Faded out: the source stops.
		if (m_Percentage >= 1f && !m_FadingIn && Source.isPlaying)
			Source.Stop();
	}

	/// <summary>
	/// Starts the source if needed and raises its volume to the maximum.
	/// </summary>
	public void FadeIn()
	{
		if (!Source)
			return;

		m_FadingIn = true;
		m_StartVolume = Source.isPlaying ? Source.volume : 0f;
		Source.volume = m_StartVolume;
		if (!Source.isPlaying)
			Source.Play();

		Begin();
	}

	/// <summary>
	/// Lowers the volume to 0, then stops the source.
	/// </summary>
	public void FadeOut()
	{
		if (!Source)
			return;

		m_FadingIn = false;
		m_StartVolume = Source.volume;
		Begin();
	}

	void Begin()
	{
		m_Percentage = 0f;
		// Update does not run on an inactive object: the fade ends at once there.
		if (!isActiveAndEnabled || m_FadeTime <= 0f)
		{
			m_Percentage = 1f;
			Apply();
		}
	}

	/// <summary>
	/// Sets the music volume (0 to 1) that scales the source's own volume; a playing source
	/// follows it at once, a fading one reaches it at the end of the fade.
	/// </summary>
	public void ChangeMaxVolume(float a_volume)
	{
		m_MusicVolume = a_volume;
		if (!Source)
			return;

		m_MaxVolume = m_BaseVolume * a_volume;
		if (m_FadingIn && m_Percentage >= 1f)
			Source.volume = m_MaxVolume;
	}
}
