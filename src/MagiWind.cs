/*
 * Defines a box-shaped wind zone that pushes the hero and the rigidbodies of enemies and grenades
 * inside its trigger. Update samples an amplitude curve over a repeating cycle, turns it into a
 * force along the object's local right axis and drives looping audio and particles from it;
 * FixedUpdate applies that force. Trigger callbacks maintain the affected bodies, and Pause and
 * UnPause rewrite a phase offset so the cycle resumes where it stopped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class MagiWind : MagiMono {
	/// <summary>
	/// Zones register here in Setup and leave in Stop, so GetAll lists started winds.
	/// </summary>
	private static List<MagiWind> All = new List<MagiWind>();

	public Color m_EditionColor = Color.green;
	public float m_CycleDuration = 5f;
	public AnimationCurve m_CycleAmplitudeRatio;
	public float m_Magnitude = 1f;
	private float m_CurAmplitude = 1f;
	private Vector2 m_CurWorldForce;
	/// <summary>
	/// Default curves are flat at 1, so pitch and volume stay constant unless edited.
	/// </summary>
	public AnimationCurve pitchToAmplitude = AnimationCurve.Linear(0,1,1,1);
	public AnimationCurve volumeToAmplitude = AnimationCurve.Linear(0,1,1,1);

	private List<Rigidbody2D> m_AppliedBodies;
	private MagiHero m_AppliedHero;
	private BoxCollider2D m_Collider;
	private GameObject m_Fx;
	private bool m_Started;

	[Header("Sound")]
	public AudioClip audioClip;
	private AudioSource _audioSource;
	private WindDataParticles systems;
	private float timeLapse;
	private bool pause;
	private bool wind;

	public static List<MagiWind> GetAll() {
		return All;
	}

	protected override void Init() {
		base.Init();

		if (gameObject.layer != MagiUtils.GetWindLayer()) {
			gameObject.layer = MagiUtils.GetWindLayer();
			Debug.LogWarning("Warning: " + name + " layer isn't wind");
		}

		m_Collider = GetComponent<BoxCollider2D>();
		Transform fx = transform.Find("FX__Wind");
		m_Fx = fx ? fx.gameObject : null;
		if (m_Fx && m_Collider) {
			systems = new WindDataParticles(m_Collider) {
				Particles = GameActions.GetComponentsHierarchy<ParticleSystem>(transform)
			};
		}

		_audioSource = GetComponent<AudioSource>();
		// A generated source gets a minimum distance equal to the box's shorter side; clip, pitch
		// and loop are then set for any source.
		if (_audioSource == null) {
			_audioSource = gameObject.AddComponent<AudioSource>();
			_audioSource.volume = 1;
			_audioSource.minDistance = Mathf.Min(m_Collider.size.x, m_Collider.size.y);
			_audioSource.loop = true;
		}
		_audioSource.clip = audioClip;
		_audioSource.pitch = 1;
		_audioSource.loop = true;
		_audioSource.Play();
	}

	protected override void Setup() {
		base.Setup();

		m_Started = true;
		if (!All.Contains(this)) All.Add(this);
		// Offset so the cycle restarts at ratio 0 on setup: with a 5 s cycle at time 12, timeLapse
		// is 3 and (12 + 3) % 5 gives 0.
		timeLapse = m_CycleDuration - Time.time % m_CycleDuration;

		m_CurAmplitude = 1f;
		m_CurWorldForce = Vector2.zero;
		m_AppliedBodies = new List<Rigidbody2D>();
		m_AppliedHero = null;
	}

	protected override void Pause() {
		pause = true;
		// Stores the phase reached in the cycle instead of an offset.
		timeLapse = (Time.time + timeLapse) % m_CycleDuration;
	}
	protected override void UnPause() {
		pause = false;
		// Turns the stored phase back into an offset: phase 2 with a 5 s cycle, resumed at time
		// 23, gives -(3 - 2) = -1, and (23 - 1) % 5 is 2 again.
		timeLapse = -((Time.time % m_CycleDuration) - timeLapse);
	}

	private void Stop() {
		All.Remove(this);
		m_Started = false;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		Stop();
	}

	private void Update() {
		if (pause) return;

		// Cycles shorter than 0.01 s give ratio 0, avoiding division by a near-zero duration.
		float cycleRatio = m_CycleDuration > 0.01f ? ((Time.time + timeLapse) % m_CycleDuration) / m_CycleDuration : 0f;
		m_CurAmplitude = Mathf.Clamp01(m_CycleAmplitudeRatio.Evaluate(cycleRatio));
		m_CurWorldForce = transform.TransformDirection(Vector2.right) * m_Magnitude * m_CurAmplitude;

		if (m_Fx != null) {
			// Effects start and stop only when the amplitude crosses zero, not every frame.
			if (m_CurAmplitude > 0 && !wind) {
				wind = true;
				MagiFx.PlayFxGroup(m_Fx);
			} else if (m_CurAmplitude <= 0 && wind) {
				wind = false;
				MagiFx.StopClearFxGroup(m_Fx);
			}

			if (wind) {
				if (_audioSource != null) {
					_audioSource.pitch = pitchToAmplitude.Evaluate(m_CurAmplitude);
					_audioSource.volume = volumeToAmplitude.Evaluate(m_CurAmplitude);
				}
				systems.SetCurrent(m_CurAmplitude);
			} else if (_audioSource != null) {
				_audioSource.pitch = pitchToAmplitude.Evaluate(0);
				_audioSource.volume = volumeToAmplitude.Evaluate(0);
			}
		}
	}

	private void FixedUpdate() {
		if (pause) return;
		if (m_CurAmplitude > 0) {
			if (m_AppliedHero != null) {
				m_AppliedHero.ApplyWind(m_CurWorldForce);
			}

			// Entries whose body was destroyed compare equal to null and are dropped before
			// AddForce.
			m_AppliedBodies.RemoveAll(body => body == null);
			m_AppliedBodies.ForEach(body => body.AddForce(m_CurWorldForce));
		}
	}

	private void OnDrawGizmos() {
		if (m_Collider == null) {
			m_Collider = GetComponent<BoxCollider2D>();
		}

		Gizmos.color = m_EditionColor;
		MagiUtils.DrawArrow(transform.position, transform.right * 10f, 0.25f, 0.1f);

		if (m_Collider != null) {
			MagiUtils.DrawBoxCollider2D(m_Collider, transform.position);
			// Fill opacity follows the live amplitude once started, and is half in the editor.
			Gizmos.color = MagiExt_Color.MulAlpha(m_EditionColor, m_Started ? m_CurAmplitude : 0.5f);
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.DrawCube(new Vector3(m_Collider.offset.x, m_Collider.offset.y, 0f),
			                new Vector3(m_Collider.size.x, m_Collider.size.y, 0f));
		}
	}

	private void OnTriggerEnter2D(Collider2D a_collider) {
		switch (a_collider.tag) {
			case "Player": {
				// Only the hero singleton is tracked, one at a time.
				if (m_AppliedHero == null && a_collider.gameObject == MagiHero.Single.gameObject) {
					m_AppliedHero = MagiHero.Single;
				}
				break;
			}
			case "MagiEnemy":
			case "MagiGrenadeBullet": {
				Rigidbody2D bdy = a_collider.GetComponent<Rigidbody2D>();
				if (bdy != null && !m_AppliedBodies.Contains(bdy)) {
					m_AppliedBodies.Add(bdy);
				}
				break;
			}
		}
	}
	private void OnTriggerExit2D(Collider2D a_collider) {
		switch (a_collider.tag) {
			case "Player": {
				if (m_AppliedHero != null && a_collider.gameObject == m_AppliedHero.gameObject) {
					m_AppliedHero = null;
				}
				break;
			}
			case "MagiEnemy":
			case "MagiGrenadeBullet": {
				Rigidbody2D bdy = a_collider.GetComponent<Rigidbody2D>();
				if (bdy != null) {
					m_AppliedBodies.Remove(bdy);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Returns true only when the body was being pushed and is now detached.
	/// </summary>
	public bool RemoveAppliedBody(Rigidbody2D a_colliderBody) {
		if (a_colliderBody != null) {
			return m_AppliedBodies.Remove(a_colliderBody);
		}
		return false;
	}
}
