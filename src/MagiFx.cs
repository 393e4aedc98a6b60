using UnityEngine;

/// <summary>
/// Plays and stops effect groups: a GameObject with particle systems under it. Every call accepts
/// null, so an effect left unset in a scene is simply skipped.
/// </summary>
public static class MagiFx
{
    /// <summary>
    /// Switches the optional effects (checked by their callers). On by default.
    /// </summary>
    public static bool FxEnabled = true;

    /// <summary>
    /// Activates the group and plays every particle system under it, inactive children included.
    /// </summary>
    public static void PlayFxGroup(GameObject a_group)
    {
        if (a_group == null)
        {
            return;
        }
        PlayGroup(a_group);
    }

    /// <summary>
    /// The same as PlayFxGroup, for the world map, where there is no hero.
    /// </summary>
    public static void PlayFxGroupWithoutHero(GameObject a_group)
    {
        if (a_group == null)
        {
            return;
        }
        PlayGroup(a_group);
    }

    /// <summary>
    /// Stops every particle system under the group and clears its live particles. The group stays
    /// active.
    /// </summary>
    public static void StopClearFxGroup(GameObject a_group)
    {
        if (a_group == null)
        {
            return;
        }
        foreach (ParticleSystem system in GameActions.GetComponentsHierarchy<ParticleSystem>(a_group.transform))
        {
            system.Stop();
            system.Clear();
        }
    }

    private static void PlayGroup(GameObject a_group)
    {
        a_group.SetActive(true);
        foreach (ParticleSystem system in GameActions.GetComponentsHierarchy<ParticleSystem>(a_group.transform))
        {
            system.Play();
        }
    }
}
