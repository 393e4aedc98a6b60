using UnityEngine;

/// <summary>
/// Sons d'un sélectionnable : à la sélection et à la validation
/// </summary>
public class SelectableSound : MonoBehaviour
{
    [SerializeField]
    AudioSource source;
    [SerializeField]
    AudioClip selected;
    [SerializeField]
    AudioClip submit;

    AudioSource Source
    {
        get
        {
            if (!source)
                source = GetComponent<AudioSource>();

            return source;
        }
    }

    /// <summary>
    /// Joue le son de sélection
    /// </summary>
    public void PlaySelected()
    {
        Play(selected);
    }

    /// <summary>
    /// Joue le son de validation
    /// </summary>
    public void PlaySubmit()
    {
        Play(submit);
    }

    // Without a clip of its own, the source's clip is played.
    void Play(AudioClip clip)
    {
        if (!Source)
            return;

        if (clip)
            Source.PlayOneShot(clip);
        else if (Source.clip)
            Source.Play();
    }
}
