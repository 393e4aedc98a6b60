/*
 * Forwards barrier contacts on this trigger collider to the MagiEnemyB on the parent object, which
 * must have one.
 */
using UnityEngine;

public class MagiEnemyBSpikesFront : MonoBehaviour
{
    MagiEnemyB m_enemy;

    void Start()
    {
        m_enemy = transform.parent.GetComponent<MagiEnemyB>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        GameObject go = other.gameObject;
        if (go.tag == "MagiBarrier")
        {
            MagiBareer barrier = go.GetComponentInParent<MagiBareer>();
            if (barrier != null)
            {
                m_enemy.OnHitBarrier(barrier);
            }
        }
    }

}
