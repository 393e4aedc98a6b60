/*
 * Tracks one player-tagged collider inside this trigger and reports weight only while that
 * collider stays inside and the hero is currently heavy.
 */
using UnityEngine;

public class MagiBalanceMagnet : MagiMono
{
    Collider2D m_WeightingCollider; 

    protected override void Pause()
    {
    }

    protected override void UnPause()
    {
    }

    protected override void Reset()
    {
        m_WeightingCollider = null;
    }

    void OnTriggerEnter2D(Collider2D a_collider)
    {
        // Only the first player collider is kept and later ones are ignored; only the exit of that
        // same collider clears it.
        if(m_WeightingCollider == null)
        {
            if(a_collider.tag == "Player")
            {
                m_WeightingCollider = a_collider;
            }
        }
    }

    void OnTriggerExit2D(Collider2D a_collider)
    {
        if (m_WeightingCollider != null)
        {
            if (a_collider == m_WeightingCollider)
            {
                m_WeightingCollider = null;
            }
        }
    }

    public bool HasWeight()
    {
        return m_WeightingCollider != null && MagiHero.Single != null && MagiHero.Single.CurrentHeavy;
    }
}
