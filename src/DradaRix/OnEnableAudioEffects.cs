/*
 * Each time the object is enabled, picks a random clip from clips, applies a random pitch between
 * pitchMin and pitchMax, and plays it on the required AudioSource.
 */
using UnityEngine;

namespace DradaRix
{
    [RequireComponent(typeof(AudioSource))]
    public class OnEnableAudioEffects : MonoBehaviour
    {
        public AudioClip[] clips;

        public float pitchMin = 1.0f;
        public float pitchMax = 1.0f;

        private AudioSource _audioSource;

        void Awake()
        {
            _audioSource = GetComponent<AudioSource>();
        }

        void OnEnable()
        {
            // The integer Random.Range excludes its upper bound, so any index from 0 to
            // clips.Length - 1 can be chosen.
            _audioSource.clip = clips[Random.Range(0, clips.Length)];
            _audioSource.pitch = Random.Range(pitchMin, pitchMax);
            _audioSource.Play();
        }
    }
}
