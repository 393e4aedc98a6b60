using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public static class GameActions
{
    /// <summary>
    /// The first T on the transform or any of its descendants, inactive ones included, or null.
    /// </summary>
    public static T GetComponentHierarchy<T>(Transform a_root)
    {
        if (a_root == null)
        {
            return default(T);
        }
        return a_root.gameObject.GetComponentInChildren<T>(true);
    }

    /// <summary>
    /// Every T on the transform and its descendants, inactive ones included. Never null.
    /// </summary>
    public static T[] GetComponentsHierarchy<T>(Transform a_root)
    {
        if (a_root == null)
        {
            return new T[0];
        }
        T[] result = a_root.gameObject.GetComponentsInChildren<T>(true);
        return result ?? new T[0];
    }

    /// <summary>
    /// Waits a_seconds of game time, then calls a_done. Run it with StartCoroutine.
    /// </summary>
    public static IEnumerator Timer(float a_seconds, Action a_done)
    {
        yield return new WaitForSeconds(a_seconds);
        if (a_done != null)
        {
            a_done();
        }
    }

    /// <summary>
    /// Plays the animation that shows or hides a layer. Accepts null.
    /// </summary>
    public static void PlayAnimations(DataEnum_Animation a_animation)
    {
        if (a_animation != null)
        {
            a_animation.Play();
        }
    }

    /// <summary>
    /// Index of a_item in a_array, or -1 (also for a null array).
    /// </summary>
    public static int IndexOf<T>(T[] a_array, T a_item)
    {
        if (a_array == null)
        {
            return -1;
        }
        return Array.IndexOf(a_array, a_item);
    }

    /// <summary>
    /// Plays one of the clips, picked at random, on the source. With a_onlyIfIdle a source that is
    /// still playing is left alone, so a caller running every frame does not restart the sound.
    /// </summary>
    public static void PlaySound(AudioSource a_source, AudioClip[] a_clips, bool a_onlyIfIdle)
    {
        if (a_source == null || a_clips == null || a_clips.Length == 0)
        {
            return;
        }
        if (a_onlyIfIdle && a_source.isPlaying)
        {
            return;
        }
        AudioClip clip = a_clips[UnityEngine.Random.Range(0, a_clips.Length)];
        if (clip == null)
        {
            return;
        }
        a_source.clip = clip;
        a_source.Play();
    }
}
