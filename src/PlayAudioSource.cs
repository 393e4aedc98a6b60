/*
 * Controls the required AudioSource through public calls: play its current clip, play a given clip
 * once, loop a given clip, or stop.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PlayAudioSource : MonoBehaviour
{
    private AudioSource _audioSource;

    void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
    }
    public void PlayAudio()
    {
        _audioSource.loop = false;
        _audioSource.Play();
    }
    public void PlayOneAudio(AudioClip clip)
    {
        _audioSource.clip = clip;
        _audioSource.loop = false;
        // The clip is assigned even when the active scene is named "root". In that case nothing
        // plays, but a later PlayAudio would play this clip.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "root")
        {
            _audioSource.Play();
        }
    }
    public void PlayOneAudioLoop(AudioClip clip)
    {
        _audioSource.clip = clip;
        _audioSource.loop = true;
        _audioSource.Play();
    }

    public void StopAudio()
    {
        _audioSource.Stop();
    }
}
