/*
 * Each frame, sets the alpha of the particle system's start colour from a curve driven by the
 * distance between this object and MagiHero.Single.
 */
using UnityEngine;

public class ParticuleTransitionDistance : MonoBehaviour
{
    public ParticleSystem particle;
    public AnimationCurve transition;
    public float distanceMax;
    public float distanceMin;

    ParticleSystem.MainModule _startParticle;
    Color _cl;

    void Start()
    {
        _startParticle = particle.main;
        _cl = _startParticle.startColor.color;
    }

    void Update()
    {
        if (MagiHero.Single)
        {
            // For example, with distanceMin 2, distanceMax 10 and a distance of 6, (6 - 2) / 8
            // gives 0.5, which is clamped to [0, 1] before the curve is evaluated.
            _cl.a = transition.Evaluate(Mathf.Clamp01((Vector3.Distance(transform.position, MagiHero.Single.transform.position) - distanceMin) / (distanceMax - distanceMin)));
            _startParticle.startColor = _cl;
        }
    }
}
