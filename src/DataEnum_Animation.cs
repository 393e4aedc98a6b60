using System;
using UnityEngine;

/// <summary>
/// Animation à jouer pour afficher ou cacher un calque (GameActions.PlayAnimations) : un Animator
/// et le trigger à déclencher, ou à défaut l'état à jouer.
/// </summary>
[Serializable]
public class DataEnum_Animation
{
    public Animator animator;
    public string trigger;
    public string state;

    /// <summary>
    /// Sets the trigger, or plays the state when there is no trigger. Does nothing without an
    /// Animator.
    /// </summary>
    public void Play()
    {
        if (!animator)
            return;

        if (!string.IsNullOrEmpty(trigger))
            animator.SetTrigger(trigger);
        else if (!string.IsNullOrEmpty(state))
            animator.Play(state);
    }
}
