using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The screen transition of the root scene. Intro plays the half that covers the screen and calls
/// back once it is covered; Outro plays the half that reveals it again. Each transition style
/// other than None is an Animator state pair named after it, e.g. "deadIn" and "deadOut"; the
/// wait is the length of the state's clip. None, or no clip, calls back at once.
/// </summary>
public class TransitionCamera : MonoBehaviour
{
	public enum ETransition
	{
		None,
		dead
	}

	public Animator animator;

	[Tooltip("How many times faster a half plays after the animator's \"quick\" trigger")]
	public float m_QuickSpeed = 4f;

	// Found on demand: MagiManageLevels starts its first transition from its own Awake, which
	// may run before this one's.
	public static TransitionCamera instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<TransitionCamera>();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// Covers the screen, then calls a_onCovered (at once when there is nothing to play).
	/// </summary>
	public static void Intro(ETransition a_transition, Action a_onCovered)
	{
		if (instance == null)
		{
			if (a_onCovered != null)
				a_onCovered();
			return;
		}
		instance.PlayHalf(a_transition, "In", a_onCovered);
	}

	/// <summary>
	/// Reveals the screen again.
	/// </summary>
	public static void Outro(ETransition a_transition)
	{
		if (instance != null)
		{
			instance.PlayHalf(a_transition, "Out", null);
		}
	}

	private void Awake()
	{
		m_Instance = this;
		GetAnimator();
	}

	private void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	private Animator GetAnimator()
	{
		// Callers (MagiHero's quick death) set triggers on it, so there always is one.
		if (animator == null)
		{
			animator = GetComponent<Animator>();
			if (animator == null)
			{
				animator = gameObject.AddComponent<Animator>();
			}
		}
		return animator;
	}

	private void PlayHalf(ETransition a_transition, string a_half, Action a_done)
	{
		Animator anim = GetAnimator();
		if (a_transition == ETransition.None || !isActiveAndEnabled || !anim.isActiveAndEnabled)
		{
			if (a_done != null)
				a_done();
			return;
		}

		string state = a_transition.ToString() + a_half;
		anim.Play(state);

		float duration = 0f;
		AnimatorClipInfo[] clips = anim.GetCurrentAnimatorClipInfo(0);
		if (clips.Length > 0 && clips[0].clip != null)
		{
			duration = clips[0].clip.length;
		}
		// The quick trigger (a death that reloads at once) speeds up the next half.
		if (anim.GetBool("quick"))
		{
			anim.ResetTrigger("quick");
			duration /= m_QuickSpeed;
		}

		if (duration <= 0f)
		{
			if (a_done != null)
				a_done();
			return;
		}
		StartCoroutine(GameActions.Timer(duration, a_done));
	}

	private static TransitionCamera m_Instance;
}
