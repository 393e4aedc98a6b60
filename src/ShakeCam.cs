using System;
using UnityEngine;

/// <summary>
/// On the main camera. Shakes the camera's position for the strength and time of a preset, then
/// puts it back. The shake fades out over its time and is weaker the farther its source is from
/// the camera. It is applied in LateUpdate, on top of wherever the camera scripts moved the
/// camera in Update.
/// </summary>
public class ShakeCam : MonoBehaviour
{
	[Serializable]
	public class ShakePreset
	{
		public float m_Strength;
		public float m_Duration;

		public ShakePreset()
		{
		}

		public ShakePreset(float a_strength, float a_duration)
		{
			m_Strength = a_strength;
			m_Duration = a_duration;
		}
	}

	// Preset 0 is no shake: it is what the callers' parameters default to (MagiBullet, MagiHero).
	public ShakePreset[] m_Presets = new ShakePreset[]
	{
		new ShakePreset(0f, 0f),
		new ShakePreset(0.1f, 0.2f),
		new ShakePreset(0.25f, 0.3f),
		new ShakePreset(0.5f, 0.5f)
	};
	[Tooltip("Beyond this distance (x, y) from the camera a source does not shake it")]
	public float m_MaxDistance = 30f;

	public static ShakeCam Single
	{
		get
		{
			if (m_Single == null)
			{
				m_Single = FindObjectOfType<ShakeCam>();
			}
			return m_Single;
		}
	}

	/// <summary>
	/// Shakes the main camera (does nothing without one).
	/// </summary>
	public static void Shake(int a_preset, Vector3 a_from)
	{
		if (Single != null)
		{
			Single.ShakeIt(a_preset, a_from);
		}
	}

	/// <summary>
	/// Starts the preset's shake, unless a stronger one is still running.
	/// </summary>
	public void ShakeIt(int a_preset, Vector3 a_from)
	{
		if (m_Presets == null || a_preset < 0 || a_preset >= m_Presets.Length)
		{
			Debug.LogWarning("ShakeCam: no preset " + a_preset);
			return;
		}
		ShakePreset preset = m_Presets[a_preset];
		if (preset.m_Strength <= 0f || preset.m_Duration <= 0f)
		{
			return;
		}

		Vector2 distance = new Vector2(a_from.x - transform.position.x, a_from.y - transform.position.y);
		float strength = preset.m_Strength * (m_MaxDistance > 0f ? Mathf.Clamp01(1f - distance.magnitude / m_MaxDistance) : 1f);
		if (strength <= 0f || strength < CurrentStrength())
		{
			return;
		}
		m_Strength = strength;
		m_Duration = preset.m_Duration;
		m_TimeLeft = preset.m_Duration;
	}

	private void Awake()
	{
		m_Single = this;
	}

	private void OnDestroy()
	{
		if (m_Single == this)
		{
			m_Single = null;
		}
	}

	private void OnDisable()
	{
		// The camera is put back where the shake found it.
		transform.localPosition = BasePosition();
		m_Offset = Vector3.zero;
		m_TimeLeft = 0f;
	}

	private void LateUpdate()
	{
		Vector3 basePosition = BasePosition();
		m_TimeLeft -= Time.deltaTime;
		if (m_TimeLeft > 0f)
		{
			float strength = CurrentStrength();
			m_Offset = new Vector3(UnityEngine.Random.Range(-1f, 1f) * strength, UnityEngine.Random.Range(-1f, 1f) * strength, 0f);
		}
		else
		{
			m_TimeLeft = 0f;
			m_Offset = Vector3.zero;
		}
		transform.localPosition = basePosition + m_Offset;
		m_ShakenPosition = transform.localPosition;
	}

	// The position without the shake: when nothing moved the camera since the last shaken frame,
	// the last offset is taken off; otherwise a camera script has placed it afresh.
	private Vector3 BasePosition()
	{
		Vector3 position = transform.localPosition;
		if (m_Offset != Vector3.zero && position == m_ShakenPosition)
		{
			position -= m_Offset;
		}
		return position;
	}

	// Fades linearly to 0 over the shake's time.
	private float CurrentStrength()
	{
		if (m_TimeLeft <= 0f || m_Duration <= 0f)
		{
			return 0f;
		}
		return m_Strength * m_TimeLeft / m_Duration;
	}

	private static ShakeCam m_Single;

	private float m_Strength;
	private float m_Duration;
	private float m_TimeLeft;
	private Vector3 m_Offset;
	private Vector3 m_ShakenPosition;
}
