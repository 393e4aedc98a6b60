/*
 * After each frame's particle update, while the system is playing, moves every live particle
 * toward the attractor transform. Each particle moves at its current offset divided by its
 * remaining lifetime, so the pull tightens as lifetime runs out.
 */
using UnityEngine;

public class ParticleAttractor : MonoBehaviour
{
    [SerializeField]
    private Transform _attractorTransform;
    private ParticleSystem _particleSystem;
    /// <summary>
    /// GetParticles fills at most the array length, so only 1000 particles are moved.
    /// </summary>
    ParticleSystem.Particle[] _particles = new ParticleSystem.Particle[1000];

    public void Start()
    {
        _particleSystem = GetComponent<ParticleSystem>();
    }

    public void LateUpdate()
    {
        if (GetComponent<ParticleSystem>().isPlaying)
        {
            int amountParticles = _particleSystem.GetParticles(_particles);
            Vector3 attPos = _attractorTransform.position;
            for (int i = 0; i < amountParticles; i++)
            {
                // For example, a particle 2 units away with 0.5 s of lifetime left moves at 4
                // units per second, times the frame's deltaTime.
                _particles[i].position += ((attPos - _particles[i].position) / _particles[i].remainingLifetime) * Time.deltaTime;
            }
            _particleSystem.SetParticles(_particles, amountParticles);
        }
    }
}
